using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cvb;
using Xunit;
using static Cvb.Manto;

namespace MantoTests
{
  public class ImageListTests
  {
    // 4 x 4 samples around the reference point (2, 2), cut from an image whose pixel (x, y) is x + 20 y.
    static readonly Image.IMG Scene = Draw.Pattern(20, 10, 1, (x, y, p) => x + 20 * y);

    static SIL NewList(params (int x, string id)[] samples)
    {
      Assert.True(Teach.CreateImageList(4, 4, 2, 2, 1, 0, 0, 0, out SIL sil));
      foreach (var (x, id) in samples)
        Assert.True(Teach.AddImageListItem(sil, Scene, x, 5, id));
      return sil;
    }

    // The top left pixel of a sample cut at reference point (x, 5) of Scene.
    static int Corner(int x) => x - 2 + 60;

    static int First(Image.IMG img) => Image.GetPixel(img, 0, 0, 0);

    [Fact]
    public void CreateImageListKeepsGeometryAndDisplacements()
    {
      // Width 8, height 6, reference point (4, 3), two planes, then dAlpha 12, dX 2 and dY 1,
      // which read back in the order dX, dY, dAlpha.
      Assert.True(Teach.CreateImageList(8, 6, 4, 3, 2, 12, 2, 1, out SIL sil));
      Teach.GetImageListDimensions(sil, out int width, out int height, out int x, out int y, out int dimension);
      Assert.Equal((8, 6, 4, 3, 2), (width, height, x, y, dimension));
      Teach.GetImageListDisplacements(sil, out int dX, out int dY, out int dAlpha);
      Assert.Equal((2, 1, 12), (dX, dY, dAlpha));
      Teach.SetImageListDX(sil, 5);
      Teach.SetImageListDY(sil, 6);
      Teach.SetImageListDAlpha(sil, 7);
      Assert.Equal((5, 6, 7), (Teach.GetImageListDX(sil), Teach.GetImageListDY(sil), Teach.GetImageListDAlpha(sil)));
      Teach.ReleaseImageList(sil);

      Assert.True(Teach.CreateImageList(8, 6, 4, 3, 1, 0, 0, 0, out SharedSIL shared));
      using (shared)
        Assert.Equal(0, Teach.GetImageListNumClasses(shared));
      // A zero width fails, and the shared form then gives null.
      Assert.False(Teach.CreateImageList(0, 6, 4, 3, 1, 0, 0, 0, out SharedSIL none));
      Assert.Null(none);
    }

    [Fact]
    public void AddedSamplesAreCountedByClass()
    {
      SIL sil = NewList((5, "a"), (9, "b"), (13, "a"));
      Assert.Equal(2, Teach.GetImageListNumClasses(sil));
      Assert.Equal(2, Teach.GetImageListNumSamples(sil, "a"));
      // Class indices start at 1 in the order the classes first appear: "a" is 1 and "b" is 2, so
      // index 0 gives -1.
      Assert.Equal(1, Teach.GetImageListNumSamplesX(sil, 2));
      Assert.Equal(2, Teach.ImageListClassIDToClassIndex(sil, "b"));
      Assert.Equal("a", Teach.ImageListClassIndexToClassID(sil, 1));

      // An empty class ID is refused.
      Assert.False(Teach.AddImageListItem(sil, Scene, 5, 5, ""));
      // At x = 1 the sample would start at column -1; at x = 19 it would end at column 20, past
      // the last column, 19.
      Assert.False(Teach.AddImageListItem(sil, Scene, 1, 5, "a"));
      Assert.False(Teach.AddImageListItem(sil, Scene, 19, 5, "a"));
      // Columns 16 to 19 and rows 6 to 9 fit exactly in the 20 x 10 scene.
      Assert.True(Teach.AddImageListItem(sil, Scene, 18, 8, "a"));
      Assert.Equal(-1, Teach.GetImageListNumSamples(sil, "z"));
      Assert.Equal(-1, Teach.GetImageListNumSamplesX(sil, 0));
      Assert.Equal(-1, Teach.ImageListClassIDToClassIndex(sil, "z"));
      Assert.Equal("", Teach.ImageListClassIndexToClassID(sil, 3));
      Teach.ReleaseImageList(sil);
    }

    [Fact]
    public void SamplesAreReadBackAsTheMeanOfThePlanes()
    {
      Image.IMG colour = Draw.Pattern(20, 10, 3, (x, y, p) => x + 20 * y + 10 * p);
      SIL sil = NewList((5, "a"));
      Assert.True(Teach.AddImageListItem(sil, colour, 9, 5, "a"));
      Image.IMG sample = Teach.GetImageListItem(sil, "a", 1);
      Assert.Equal((4, 4, 1), (Image.ImageWidth(sample), Image.ImageHeight(sample), Image.ImageDimension(sample)));
      // The sample holds the mean of the planes: x + 20 y + 10 for values x + 20 y + 10 p with p
      // from 0 to 2, so its pixel (3, 3) is Corner(9) + 3 + 60 + 10.
      Assert.Equal(Corner(9) + 10 + 3 * 20 + 3, Image.GetPixel(sample, 0, 3, 3));
      Assert.Equal(Corner(5), First(Teach.GetImageListItemX(sil, 1, 0)));
      using (SharedImg shared = Teach.GetImageListItemShared(sil, "a", 0))
        Assert.Equal(Corner(5), First(shared));
      using (SharedImg shared = Teach.GetImageListItemXShared(sil, 1, 1))
        Assert.Equal(Corner(9) + 10, First(shared));
      // the shared forms gave their own references back: the list's samples are still there
      Assert.Equal(Corner(5), First(Teach.GetImageListItem(sil, "a", 0)));
      // Out of range sample numbers give a zero handle, not a failure.
      Assert.Equal(IntPtr.Zero, (IntPtr)Teach.GetImageListItem(sil, "a", 2));
      Assert.Equal(IntPtr.Zero, (IntPtr)Teach.GetImageListItemX(sil, 2, 0));
      Teach.ReleaseImageList(sil);
    }

    [Fact]
    public void EditingMovesDeletesAndRenames()
    {
      SIL sil = NewList((5, "a"), (9, "a"), (13, "b"));
      // Deleting sample 0 moves the later samples of the class down by one.
      Assert.True(Teach.DeleteImageListItem(sil, "a", 0));
      Assert.Equal(Corner(9), First(Teach.GetImageListItem(sil, "a", 0)));
      // Moving the last "a" sample empties the class "a", which disappears; the sample goes to the
      // end of "b".
      Assert.True(Teach.ChangeImageListItemClassID(sil, "a", 0, "b"));
      Assert.Equal(1, Teach.GetImageListNumClasses(sil));
      Assert.Equal(Corner(9), First(Teach.GetImageListItem(sil, "b", 1)));
      Assert.True(Teach.ChangeImageListClassID(sil, "b", "c"));
      Assert.Equal(2, Teach.GetImageListNumSamples(sil, "c"));
      Assert.True(Teach.AddImageListItem(sil, Scene, 17, 5, "d"));
      // Renaming onto an existing class merges the two, with the samples of "d" after those of
      // "c".
      Assert.True(Teach.ChangeImageListClassID(sil, "d", "c"));
      Assert.Equal(Corner(17), First(Teach.GetImageListItem(sil, "c", 2)));
      Assert.Equal(1, Teach.GetImageListNumClasses(sil));

      // "c" holds samples 0 to 2 only; the empty ID on the next line is refused, as it is when
      // adding.
      Assert.False(Teach.DeleteImageListItem(sil, "c", 3));
      Assert.False(Teach.ChangeImageListItemClassID(sil, "c", 0, ""));
      Assert.False(Teach.DeleteImageListClass(sil, "z"));
      Assert.True(Teach.DeleteImageListClass(sil, "c"));
      Assert.Equal(0, Teach.GetImageListNumClasses(sil));
      Teach.ReleaseImageList(sil);
    }

    [Fact]
    public void MergeAppendsByClassAndReleasesTheSecondList()
    {
      SIL first = NewList((5, "a")), second = NewList((9, "b"), (13, "a"));
      Assert.True(Teach.MergeImageLists(first, second));
      // A merge releases the second list, so its handle answers -1 afterwards.
      Assert.Equal(-1, Teach.GetImageListNumClasses(second));
      Assert.Equal(Corner(13), First(Teach.GetImageListItem(first, "a", 1)));
      // "b" comes after "a" in the first list, so it is class index 2 there.
      Assert.Equal(Corner(9), First(Teach.GetImageListItemX(first, 2, 0)));

      Assert.True(Teach.CreateImageList(5, 4, 2, 2, 1, 0, 0, 0, out SIL other));
      // A list of another sample size (5 x 4) is not merged and stays with the caller, unchanged.
      Assert.False(Teach.MergeImageLists(first, other));
      Assert.Equal(0, Teach.GetImageListNumClasses(other));
      Teach.ReleaseImageList(first);
      Teach.ReleaseImageList(other);
    }

    static IEnumerable<int> Corners(SIL sil, string classID) =>
      Enumerable.Range(0, Math.Max(0, Teach.GetImageListNumSamples(sil, classID))).Select(i => First(Teach.GetImageListItem(sil, classID, i)));

    [Fact]
    public void SplitDealsEachClassIntoTwoLists()
    {
      SIL sil = NewList((3, "a"), (5, "a"), (7, "a"), (9, "a"), (11, "a"), (13, "b"), (15, "b"), (17, "b"));
      // Two samples of each class go to part1 and the rest to part2; the return value counts part1
      // and the source list is released. Which samples go where is left open, so only the union is
      // checked.
      Assert.Equal(4, Teach.ImageListSplit(sil, 2, -1, out SIL part1, out SIL part2));
      Assert.Equal(-1, Teach.GetImageListNumClasses(sil));
      Assert.Equal((2, 2), (Teach.GetImageListNumSamples(part1, "a"), Teach.GetImageListNumSamples(part1, "b")));
      Assert.Equal((3, 1), (Teach.GetImageListNumSamples(part2, "a"), Teach.GetImageListNumSamples(part2, "b")));
      Assert.Equal(new[] { 3, 5, 7, 9, 11 }.Select(Corner), Corners(part1, "a").Concat(Corners(part2, "a")).OrderBy(c => c));

      // From part2's three "a" and one "b", at most 2 per class go to the second part here, and
      // the empty first part is null.
      Assert.Equal(0, Teach.ImageListSplit(part2, 0, 2, out SharedSIL none, out SharedSIL shared));
      Assert.Null(none);
      using (shared)
        Assert.Equal((2, 1), (Teach.GetImageListNumSamples(shared, "a"), Teach.GetImageListNumSamples(shared, "b")));
      Teach.ReleaseImageList(part1);
    }

    [Fact]
    public void StoredListsLoadBackWithSettingsAndSamples()
    {
      string file = Path.GetTempFileName();
      SIL sil = NewList((5, "a"), (9, "b"));
      Teach.SetImageListName(sil, "digits");
      Teach.SetImageListExcludedClass(sil, "b");
      Teach.SetImageListSamplesPerImage(sil, 3);
      Image.IMG mask = Draw.Pattern(4, 4, 1, (x, y, p) => x);
      Assert.True(Teach.SetImageListMask(sil, mask));
      Assert.True(Teach.StoreImageList(file, sil));
      Assert.Contains("digits", File.ReadAllText(file));

      Assert.True(Teach.LoadImageList(file, out SIL loaded));
      Assert.Equal(("b", 3), (Teach.GetImageListExcludedClass(loaded), Teach.GetImageListSamplesPerImage(loaded)));
      Assert.Equal(Corner(9), First(Teach.GetImageListItem(loaded, "b", 0)));
      Image.IMG loadedMask = Teach.GetImageListMask(loaded);
      // The mask pixel (3, 2) held x, which is 3.
      Assert.Equal(3, Image.GetPixel(loadedMask, 0, 3, 2));
      Image.ReleaseImage(loadedMask);
      Teach.GetSILVersion(loaded, out int version, out int current);
      Assert.Equal(current, version);
      Assert.True(current > 0);

      Assert.True(Teach.LoadImageList(file, out SharedSIL shared));
      using (shared)
        Assert.Equal(Corner(5), First(Teach.GetImageListItem(shared, "a", 0)));

      byte[] bytes = File.ReadAllBytes(file);
      // A file one byte short does not load, and neither does text that is not a stored list or a
      // missing file.
      File.WriteAllBytes(file, bytes.Take(bytes.Length - 1).ToArray());
      Assert.False(Teach.LoadImageList(file, out SharedSIL cut));
      Assert.Null(cut);
      File.WriteAllText(file, "not an image list at all");
      Assert.False(Teach.LoadImageList(file, out SIL foreign));
      Assert.Equal(IntPtr.Zero, (IntPtr)foreign);
      File.Delete(file);
      Assert.False(Teach.LoadImageList(file, out foreign));
      Teach.ReleaseImageList(sil);
      Teach.ReleaseImageList(loaded);
      Image.ReleaseImage(mask);
    }

    [Fact]
    public void EnumerationCallsBackForEachSampleUntilToldToStop()
    {
      SIL sil = NewList((5, "a"), (9, "b"), (13, "a"));
      var calls = new List<(IntPtr, int, string)>();
      TOnImageEvent record = (data, img, classID) => { calls.Add((data, First(img), classID)); return true; };
      Assert.Equal(3, Teach.ImageListEnumerate(sil, null, record, (IntPtr)42));
      // Enumeration runs class by class in index order, samples in order within a class, so 13 "a"
      // comes before 9 "b"; the data pointer is handed through unchanged.
      Assert.Equal(new[] { ((IntPtr)42, Corner(5), "a"), ((IntPtr)42, Corner(13), "a"), ((IntPtr)42, Corner(9), "b") }, calls);
      calls.Clear();
      Assert.Equal(1, Teach.ImageListEnumerate(sil, "b", record, IntPtr.Zero));
      Assert.Equal(1, Teach.ImageListEnumerateSample(sil, "a", 1, record, IntPtr.Zero));
      Assert.Equal(new[] { Corner(9), Corner(13) }, calls.Select(c => c.Item2));
      Assert.Equal(-1, Teach.ImageListEnumerate(sil, "z", record, IntPtr.Zero));
      Assert.Equal(-1, Teach.ImageListEnumerateSample(sil, "b", 1, record, IntPtr.Zero));

      int seen = 0;
      // An empty class ID enumerates all classes; a false answer stops at once and gives
      // int.MaxValue, so the second call is the last.
      Assert.Equal(int.MaxValue, Teach.ImageListEnumerate(sil, "", (data, img, classID) => ++seen < 2, IntPtr.Zero));
      Assert.Equal(2, seen);
      Teach.ReleaseImageList(sil);
    }

    [Fact]
    public void SettingsAreKept()
    {
      SIL sil = NewList();
      Teach.GetImageListSymmetries(sil, out bool id, out bool mirrorX, out bool mirrorY, out bool mirrorXY);
      // A new list has only the identity symmetry, one sample per image and no excluded class.
      Assert.Equal((true, false, false, false), (id, mirrorX, mirrorY, mirrorXY));
      Assert.True(Teach.SetImageListSymmetries(sil, false, true, true, false));
      Teach.GetImageListSymmetries(sil, out id, out mirrorX, out mirrorY, out mirrorXY);
      Assert.Equal((false, true, true, false), (id, mirrorX, mirrorY, mirrorXY));
      Assert.Equal((1, ""), (Teach.GetImageListSamplesPerImage(sil), Teach.GetImageListExcludedClass(sil)));
      Teach.SetImageListExcludedClass(sil, "*");
      Assert.Equal("*", Teach.GetImageListExcludedClass(sil));
      Teach.SetImageListEnumeration(sil, 1, 2, 3);
      Teach.GetImageListEnumeration(sil, out int shiftX, out int shiftY, out int rotation);
      Assert.Equal((1, 2, 3), (shiftX, shiftY, rotation));
      Teach.ReleaseImageList(sil);
    }

    [Fact]
    public void TheMaskIsKeptByReference()
    {
      SIL sil = NewList();
      Assert.Equal(IntPtr.Zero, (IntPtr)Teach.GetImageListMask(sil));
      Image.IMG mask = Draw.Pattern(4, 4, 1, (x, y, p) => y);
      Assert.True(Teach.SetImageListMask(sil, mask));
      // The list keeps its own reference, so releasing the caller's mask leaves it usable.
      Image.ReleaseImage(mask);
      using (SharedImg shared = Teach.GetImageListMaskShared(sil))
        Assert.Equal(3, Image.GetPixel(shared, 0, 0, 3));
      Image.IMG kept = Teach.GetImageListMask(sil);
      Assert.Equal(2, Image.GetPixel(kept, 0, 1, 2));
      Image.ReleaseImage(kept);

      // A mask must have the sample size, 4 x 4, and one plane; a zero handle removes the mask.
      Assert.False(Teach.SetImageListMask(sil, Draw.NewImage(4, 5)));
      Assert.False(Teach.SetImageListMask(sil, Draw.NewImage(4, 4, 3)));
      Assert.True(Teach.SetImageListMask(sil, (Image.IMG)IntPtr.Zero));
      Assert.Equal(IntPtr.Zero, (IntPtr)Teach.GetImageListMask(sil));
      // Removing the mask released the list's last reference, so the image kept earlier is gone.
      Assert.Equal(-1, Image.GetPixel(kept, 0, 1, 2));
      Teach.ReleaseImageList(sil);
    }

    [Fact]
    public void MaxSampleRectHoldsTheReferencePointsOfWholeSamples()
    {
      SIL sil = NewList();
      Assert.True(Teach.GetImageListMaxSampleRect(sil, Scene, out int left, out int top, out int right, out int bottom));
      // With 4 x 4 samples around (2, 2) in a 20 x 10 image the reference points run from 2 to 20
      // - 4 + 2 = 18 and from 2 to 10 - 4 + 2 = 8.
      Assert.Equal((2, 2, 18, 8), (left, top, right, bottom));
      // An image narrower than a sample has no such point.
      Assert.False(Teach.GetImageListMaxSampleRect(sil, Draw.NewImage(3, 10), out left, out top, out right, out bottom));
      Teach.ReleaseImageList(sil);
    }

    [Fact]
    public void ColourTransformWeighsTheThreePlanes()
    {
      Image.IMG colour = Draw.Pattern(2, 1, 3, (x, y, p) => new[] { 100, 200, 50 }[p] + x);
      Assert.True(Teach.MantoColourTransform(colour, out Image.IMG grey));
      // The planes (100, 200, 50) give 153, and one more in each plane gives 154.
      Assert.Equal((1, 153, 154), (Image.ImageDimension(grey), Image.GetPixel(grey, 0, 0, 0), Image.GetPixel(grey, 0, 1, 0)));
      Image.ReleaseImage(grey);
      Assert.True(Teach.MantoColourTransform(colour, out SharedImg shared));
      using (shared)
        Assert.Equal(153, Image.GetPixel(shared, 0, 0, 0));
      // A single-plane image is refused, and the shared form gives null.
      Assert.False(Teach.MantoColourTransform(Scene, out SharedImg none));
      Assert.Null(none);
    }

    [Fact]
    public void SharingAndDisposingCountReferences()
    {
      SIL sil = NewList((5, "a"));
      Teach.ShareImageList(sil);
      Teach.ReleaseImageList(sil);
      // Share then release leaves one reference, so the list is still alive.
      Assert.Equal(1, Teach.GetImageListNumClasses(sil));
      // The one-argument form adds a reference, so disposing it leaves the list alive.
      using (var shared = new SharedSIL(sil))
        Assert.Equal(1, Teach.GetImageListNumClasses(shared));
      Assert.Equal(1, Teach.GetImageListNumClasses(sil));
      // With false the wrapper takes over the last reference; disposing it twice releases once and
      // zeroes the handle.
      var owner = new SharedSIL(sil, false);
      owner.Dispose();
      owner.Dispose();
      Assert.True(owner.Disposed);
      Assert.Equal(IntPtr.Zero, owner.Handle);
      Assert.Equal(-1, Teach.GetImageListNumClasses(sil));
      Assert.False(Teach.AddImageListItem(sil, Scene, 5, 5, "a"));
      Teach.ReleaseImageList(sil);

      Image.IMG img = Draw.NewImage(2, 2);
      // This wrapper shares the image, so disposing it leaves the pixels readable; the next one
      // takes over and frees it.
      new SharedImg((IntPtr)img).Dispose();
      Assert.Equal(0, Image.GetPixel(img, 0, 1, 1));
      new SharedImg((IntPtr)img, false).Dispose();
      Assert.Equal(-1, Image.GetPixel(img, 0, 1, 1));
    }
  }
}
