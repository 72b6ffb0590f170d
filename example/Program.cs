// Teaches four glyphs, learns a classifier from them and reads a line of glyphs that leaves one
// of them out.
using System;
using System.Collections.Generic;
using Cvb;
using static Cvb.Manto;

var glyphs = new Dictionary<string, string>
{
  ["I"] = "..###.. ...#... ...#... ...#... ...#... ...#... ..###..",
  ["O"] = ".#####. .#...#. .#...#. .#...#. .#...#. .#...#. .#####.",
  ["L"] = ".#..... .#..... .#..... .#..... .#..... .#..... .#####.",
  ["T"] = "####### ...#... ...#... ...#... ...#... ...#... ...#...",
};

// Draws the glyphs of text side by side, 12 pixels apart, each centred on (8 + 12 i, 7).
Image.IMG DrawLine(string text)
{
  Image.CreateImage(12 * text.Length + 4, 15, 1, out Image.IMG img);
  for (int i = 0; i < text.Length; i++)
  {
    string[] rows = glyphs[text.Substring(i, 1)].Split(' ');
    for (int y = 0; y < 7; y++)
      for (int x = 0; x < 7; x++)
        if (rows[y][x] == '#')
          Image.SetPixel(img, 0, 8 + 12 * i - 3 + x, 7 - 3 + y, 255);
  }
  return img;
}

// 7 x 7 samples around their centre, one of each glyph
Image.IMG samples = DrawLine("IOLT");
Teach.CreateImageList(7, 7, 3, 3, 1, 0, 0, 0, out SharedSIL sil);
for (int i = 0; i < 4; i++)
  Teach.AddImageListItem(sil, samples, 8 + 12 * i, 7, "IOLT".Substring(i, 1));
Console.WriteLine($"Taught {Teach.GetImageListNumClasses(sil)} glyphs: I O L T");

Search.CreateMCFromImageList(sil, "IOLT", null, IntPtr.Zero, TDecisionBoundary.TDB_Soft, out SharedMCF mcf);
Console.WriteLine($"Learned a classifier of {Search.GetMCNumClasses(mcf)} classes, learn result {Search.GetMCLearnResult(mcf)} %");

Image.IMG line = DrawLine("TOTL");
Image.SetPixel(line, 0, 20, 8, 128); // a smudge inside the O
if (!Search.MCSearchAll(mcf, line, 0, 0, Image.ImageWidth(line) - 1, 14, false, false, 10, 0.9, 1, out SharedMantoResults results))
{
  Console.WriteLine("Found nothing");
  return 1;
}
Search.MCSortResultsByPosition(results, 1, 0);
var read = "";
for (int i = 0; i < Search.MCSearchResultsCount(results); i++)
{
  TSResult found = Search.MCSearchResult(results, i);
  string classID = Search.MCClassIndexToClassID(mcf, found.CLS);
  read += classID;
  Console.WriteLine($"  {classID} at ({found.X}, {found.Y}), confidence {found.Conf:0.00}");
}
Console.WriteLine($"Read \"{read}\"");

results.Dispose();
mcf.Dispose();
sil.Dispose();
Image.ReleaseImage(line);
Image.ReleaseImage(samples);
return 0;
