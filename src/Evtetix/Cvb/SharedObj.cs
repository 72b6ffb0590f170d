using System;

namespace Evtetix.Cvb
{
  /// <summary>
  /// Base class of the wrappers that own one native reference to a shared object.
  /// </summary>
  public abstract class SharedObj : IDisposable
  {
    /// <summary>
    /// The native handle; zero once released.
    /// </summary>
    protected IntPtr handle_;

    /// <summary>
    /// Initializes a new instance of the <see cref="SharedObj"/> class.
    /// </summary>
    /// <param name="handle">Handle to an object created in C++</param>
    /// <param name="share">If <c>true</c> the new instance of this class increases the reference counter on the unmanaged object.</param>
    protected SharedObj(IntPtr handle, bool share)
    {
      this.handle_ = handle;
      if (share)
        ShareObject();
    }

    ~SharedObj()
    {
      Dispose(false);
    }

    /// <summary>
    /// The native handle.
    /// </summary>
    public IntPtr Handle
    {
      get { return this.handle_; }
    }

    /// <summary>
    /// True once the object has been disposed.
    /// </summary>
    public bool Disposed { get; private set; }

    /// <summary>
    /// Increments the reference counter on the unmanaged shared object.
    /// </summary>
    protected virtual void ShareObject() {}

    /// <summary>
    /// Releases the native reference.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Marks the object disposed; derived classes release their handle first.
    /// </summary>
    /// <param name="disposing"> <c>true</c> to release both managed and unmanaged resources
    /// <c>false</c> to release only unmanaged resources.
    /// </param>
    protected virtual void Dispose(bool disposing)
    {
      this.Disposed = true;
    }

    /// <summary>
    /// The native handle of the shared object; a null wrapper gives a null handle.
    /// </summary>
    /// <param name="obj">Shared object wrapper</param>
    public static explicit operator IntPtr(SharedObj obj)
    {
      return obj != null ? obj.handle_ : IntPtr.Zero;
    }
  }
}
