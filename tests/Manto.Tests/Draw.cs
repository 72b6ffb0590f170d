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

    /// <summary>
    /// 7 x 7 glyphs, '#' for ink.
    /// </summary>
    public static readonly System.Collections.Generic.Dictionary<string, string> Glyphs = new()
    {
      ["I"] = "..###.. ...#... ...#... ...#... ...#... ...#... ..###..",
      ["O"] = ".#####. .#...#. .#...#. .#...#. .#...#. .#...#. .#####.",
      ["L"] = ".#..... .#..... .#..... .#..... .#..... .#..... .#####.",
    };

    /// <summary>
    /// Draws a glyph in ink 255 centred on (x, y).
    /// </summary>
    public static void Glyph(Image.IMG img, string glyph, int x, int y)
    {
      string[] rows = Glyphs[glyph].Split(' ');
      for (int row = 0; row < 7; row++)
        for (int column = 0; column < 7; column++)
          if (rows[row][column] == '#')
            Rect(img, x - 3 + column, y - 3 + row, 1, 1, 255);
    }

    /// <summary>
    /// A 60 x 15 image with the glyphs centred on (10, 7), (25, 7), (40, 7) ...
    /// </summary>
    public static Image.IMG Line(params string[] glyphs)
    {
      Image.IMG img = NewImage(60, 15);
      for (int i = 0; i < glyphs.Length; i++)
        Glyph(img, glyphs[i], 10 + 15 * i, 7);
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
