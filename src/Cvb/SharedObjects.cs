using System;

using static Cvb.Manto;
using Evtetix.Cvb;


namespace Cvb
{
  /// <summary>
  /// Owns one native reference to an image list for as long as it is not disposed.
  /// </summary>
  public class SharedSIL : Evtetix.Cvb.SharedObj
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="SharedSIL"/> class.
    /// </summary>
    /// <param name="handle">Handle to an object created in C++</param>
    /// <param name="share">If <c>true</c> the new instance of this class increases the reference counter on the unmanaged object.</param>
    public SharedSIL(IntPtr handle, bool share) : base(handle, share) {}
    /// <summary>
    /// Initializes a new instance of the <see cref="SharedSIL"/> class.
    /// </summary>
    /// <param name="handle">Handle to an object created in C++</param>
    public SharedSIL(IntPtr handle) : this(handle, true) { }
    /// <summary>
    /// Initializes a new instance of the <see cref="SharedSIL"/> class.
    /// </summary>
    /// <param name="handle">Handle to an object created in C++</param>
    public SharedSIL(Int64 handle) : this(new IntPtr(handle)) { }
    /// <summary>
    /// Initializes a new instance of the <see cref="SharedSIL"/> class.
    /// </summary>
    /// <param name="handle">Handle to an object created in C++</param>
    /// <param name="share">If <c>true</c> the new instance of this class increases the reference counter on the unmanaged object.</param>
    public SharedSIL(SIL handle, bool share) : this(handle.ToIntPtr(), share) {} 
    /// <summary>
    /// Initializes a new instance of the <see cref="SharedSIL"/> class.
    /// </summary>
    /// <param name="handle">Handle to an object created in C++</param>
    public SharedSIL(SIL handle) : this(handle, true) {}

    /// <summary>
    /// Initializes a new instance of the <see cref="SharedSIL"/> class and initializes it with a <c>null</c> handle.
    /// </summary>
    public SharedSIL() : this(IntPtr.Zero, false) {}

    /// <summary>
    /// Increments the reference counter on the unmanaged shared object.
    /// </summary>
    protected override void ShareObject()
    {
      // Called by the base class only when sharing was requested, so every wrapper built with
      // share set to true holds one extra native reference, which Dispose gives back.
      MantoLib.ShareImageList(this.handle_);
    }


    /// <summary>
    /// Releases the unmanaged resources used by the <see cref="T:Cvb.SharedSIL"/> and
    /// optionally releases the managed resources.
    /// </summary>
    /// <param name="disposing"> <c>true</c> to release both managed and unmanaged resources
    /// <c>false</c> to release only unmanaged resources.
    /// </param>
    protected override void Dispose(bool disposing)
    {
      // The Disposed check keeps a second Dispose call or a finalizer run from releasing the image
      // list twice and dropping someone else's reference.
      if (!this.Disposed)
      {
        // The native handle is released before base.Dispose runs, and the field is zeroed so that
        // a later Handle read or cast yields a null handle rather than a released one.
        MantoLib.ReleaseImageList(this.handle_); this.handle_ = IntPtr.Zero;
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Casts the shared object to its native type of the unmanaged object.
    /// </summary>
    /// <param name="obj">Shared object wrapper</param>
    public static implicit operator SIL(SharedSIL obj)
    {
      // A null wrapper converts to a null image list instead of throwing, so callers can pass an
      // unset field straight to native calls.
      return (SIL)(obj != null ? obj.Handle : IntPtr.Zero);
    }
  }



  /// <summary>
  /// Owns one native reference to a classifier for as long as it is not disposed.
  /// </summary>
  public class SharedMCF : Evtetix.Cvb.SharedObj
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="SharedMCF"/> class.
    /// </summary>
    /// <param name="handle">Handle to an object created in C++</param>
    /// <param name="share">If <c>true</c> the new instance of this class increases the reference counter on the unmanaged object.</param>
    public SharedMCF(IntPtr handle, bool share) : base(handle, share) {}
    /// <summary>
    /// Initializes a new instance of the <see cref="SharedMCF"/> class.
    /// </summary>
    /// <param name="handle">Handle to an object created in C++</param>
    public SharedMCF(IntPtr handle) : this(handle, true) { }
    /// <summary>
    /// Initializes a new instance of the <see cref="SharedMCF"/> class.
    /// </summary>
    /// <param name="handle">Handle to an object created in C++</param>
    public SharedMCF(Int64 handle) : this(new IntPtr(handle)) { }
    /// <summary>
    /// Initializes a new instance of the <see cref="SharedMCF"/> class.
    /// </summary>
    /// <param name="handle">Handle to an object created in C++</param>
    /// <param name="share">If <c>true</c> the new instance of this class increases the reference counter on the unmanaged object.</param>
    public SharedMCF(MCF handle, bool share) : this(handle.ToIntPtr(), share) {} 
    /// <summary>
    /// Initializes a new instance of the <see cref="SharedMCF"/> class.
    /// </summary>
    /// <param name="handle">Handle to an object created in C++</param>
    public SharedMCF(MCF handle) : this(handle, true) {}

    /// <summary>
    /// Initializes a new instance of the <see cref="SharedMCF"/> class and initializes it with a <c>null</c> handle.
    /// </summary>
    public SharedMCF() : this(IntPtr.Zero, false) {}

    /// <summary>
    /// Increments the reference counter on the unmanaged shared object.
    /// </summary>
    protected override void ShareObject()
    {
      MantoLib.ShareMC(this.handle_);
    }


    /// <summary>
    /// Releases the unmanaged resources used by the <see cref="T:Cvb.SharedMCF"/> and
    /// optionally releases the managed resources.
    /// </summary>
    /// <param name="disposing"> <c>true</c> to release both managed and unmanaged resources
    /// <c>false</c> to release only unmanaged resources.
    /// </param>
    protected override void Dispose(bool disposing)
    {
      if (!this.Disposed)
      {
        // Same order as the image-list wrapper: release the native classifier, zero the field,
        // then let the base class mark the instance disposed, so this release happens at most once
        // per instance.
        MantoLib.ReleaseMC(this.handle_); this.handle_ = IntPtr.Zero;
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Casts the shared object to its native type of the unmanaged object.
    /// </summary>
    /// <param name="obj">Shared object wrapper</param>
    public static implicit operator MCF(SharedMCF obj)
    {
      return (MCF)(obj != null ? obj.Handle : IntPtr.Zero);
    }
  }



  /// <summary>
  /// Owns a search-results handle without adding a reference, since results have no share call
  /// here.
  /// </summary>
  public class SharedMantoResults : Evtetix.Cvb.SharedObj
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="SharedMantoResults"/> class.
    /// </summary>
    /// <param name="handle">Handle to an object created in C++</param>
    public SharedMantoResults(IntPtr handle) : base(handle, false) { }

    /// <summary>
    /// Releases the unmanaged resources used by the <see cref="T:Cvb.SharedMantoResults"/> and
    /// optionally releases the managed resources.
    /// </summary>
    /// <param name="disposing"> <c>true</c> to release both managed and unmanaged resources
    /// <c>false</c> to release only unmanaged resources.
    /// </param>
    protected override void Dispose(bool disposing)
    {
      if (!this.Disposed)
      {
        // Search results are released just like the other wrappers, yet this class never adds a
        // reference of its own, so this call consumes the one reference the handle arrived with.
        MantoLib.MCReleaseResults(this.handle_); this.handle_ = IntPtr.Zero;
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Casts the shared object to its native type of the unmanaged object.
    /// </summary>
    /// <param name="obj">Shared object wrapper</param>
    public static implicit operator SEARCHRESULTS(SharedMantoResults obj)
    {
      return (SEARCHRESULTS)(obj != null ? obj.Handle : IntPtr.Zero);
    }
  }

}
