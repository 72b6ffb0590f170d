using Cvb;
using Xunit;

namespace MantoTests
{
  /// <summary>
  /// Draws the test images through Cvb.Image.
  /// </summary>
  static class Draw
  {
    public static Image.IMG NewImage(int width, int height, int dimension = 1)
    {
      Assert.True(Image.CreateImage(width, height, dimension, out Image.IMG img));
      return img;
    }

    /// <summary>
    /// An image whose pixel (x, y) of plane p is value(x, y, p).
    /// </summary>
    public static Image.IMG Pattern(int width, int height, int dimension, System.Func<int, int, int, int> value)
    {
      Image.IMG img = NewImage(width, height, dimension);
      for (int p = 0; p < dimension; p++)
        for (int y = 0; y < height; y++)
          for (int x = 0; x < width; x++)
            Image.SetPixel(img, p, x, y, value(x, y, p));
      return img;
    }

    public static void Rect(Image.IMG img, int left, int top, int width, int height, int value)
    {
      for (int p = 0; p < Image.ImageDimension(img); p++)
        for (int y = top; y < top + height; y++)
          for (int x = left; x < left + width; x++)
            Image.SetPixel(img, p, x, y, value);
    }
  }
}
