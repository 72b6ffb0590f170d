// Stand-in for the image library behind Cvb.Image and Cvb.SharedImg: images of 8-bit planes, kept
// by the native stand-in libCvbImage.so (stubs/CvbImage.c), with only the calls the bindings need.
using System;
using System.Runtime.InteropServices;

namespace Cvb
{
  /// <summary>
  /// Native images of <c>dimension</c> planes of 8-bit pixels, handed out as handles.
  /// </summary>
  public static class Image
  {
    private const string IMAGELIB = "CvbImage";

    /// <summary>
    /// Handle of a native image.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct IMG
    {
      private IntPtr handle_;

      public static explicit operator IntPtr(IMG img)
      {
        return img.handle_;
      }

      public static explicit operator IMG(IntPtr handle)
      {
        return new IMG { handle_ = handle };
      }
    }

    /// <summary>
    /// Creates an image of <paramref name="dimension"/> planes with all pixels 0.
    /// </summary>
    [DllImport(IMAGELIB)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool CreateImage(int width, int height, int dimension, out IMG img);

    [DllImport(IMAGELIB)]
    public static extern int ImageWidth(IMG img);

    [DllImport(IMAGELIB)]
    public static extern int ImageHeight(IMG img);

    [DllImport(IMAGELIB)]
    public static extern int ImageDimension(IMG img);

    /// <summary>
    /// The pixel value, or -1 outside the image.
    /// </summary>
    [DllImport(IMAGELIB)]
    public static extern int GetPixel(IMG img, int plane, int x, int y);

    /// <summary>
    /// Sets a pixel; false outside the image.
    /// </summary>
    [DllImport(IMAGELIB)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool SetPixel(IMG img, int plane, int x, int y, int value);

    [DllImport(IMAGELIB)]
    public static extern void ShareImage(IMG img);

    [DllImport(IMAGELIB)]
    public static extern void ReleaseImage(IMG img);
  }

  /// <summary>
  /// Owns one native reference to an image for as long as it is not disposed.
  /// </summary>
  public class SharedImg : Evtetix.Cvb.SharedObj
  {
    public SharedImg(IntPtr handle, bool share) : base(handle, share) {}

    public SharedImg(IntPtr handle) : this(handle, true) {}

    protected override void ShareObject()
    {
      Image.ShareImage((Image.IMG)this.handle_);
    }

    protected override void Dispose(bool disposing)
    {
      if (!this.Disposed)
      {
        Image.ReleaseImage((Image.IMG)this.handle_); this.handle_ = IntPtr.Zero;
      }
      base.Dispose(disposing);
    }

    public static implicit operator Image.IMG(SharedImg obj)
    {
      return (Image.IMG)(obj != null ? obj.Handle : IntPtr.Zero);
    }
  }
}
