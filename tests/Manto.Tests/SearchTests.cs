using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Cvb;
using Xunit;
using static Cvb.Manto;

namespace MantoTests
{
  public class SearchTests
  {
    // "I", "O" and "L" centred on (10, 7), (25, 7) and (40, 7).
    static readonly Image.IMG Scene = Draw.Line("I", "O", "L");

    static SIL Samples()
    {
      Assert.True(Teach.CreateImageList(7, 7, 3, 3, 1, 0, 0, 0, out SIL sil));
      for (int i = 0; i < 3; i++)
        Assert.True(Teach.AddImageListItem(sil, Scene, 10 + 15 * i, 7, "IOL".Substring(i, 1)));
      return sil;
    }

    static MCF Learned()
    {
      SIL sil = Samples();
      // The control word lists the classes to learn; without one, or from an empty list, learning
      // fails.
      Assert.True(Search.CreateMCFromImageList(sil, "IOL", null, IntPtr.Zero, TDecisionBoundary.TDB_Soft, out MCF mcf));
      Teach.ReleaseImageList(sil);
      return mcf;
    }

    static List<(int X, int Y, string Class)> Read(MCF mcf, SEARCHRESULTS results) =>
      Enumerable.Range(0, Search.MCSearchResultsCount(results)).Select(i => Search.MCSearchResult(results, i))
        .Select(r => (r.X, r.Y, Search.MCClassIndexToClassID(mcf, r.CLS))).ToList();

    static readonly (int, int, string)[] AllThree = { (10, 7, "I"), (25, 7, "O"), (40, 7, "L") };

    [Fact]
    public void LearningReportsProgressAndCanBeCancelled()
    {
      SIL sil = Samples();
      var reports = new List<(IntPtr, double, LFPState)>();
      TMantoNotify notify = (data, rec) => { reports.Add((data, rec.FractionDone, rec.State)); return true; };
      Assert.True(Search.CreateMCFromImageList(sil, "IOL", notify, (IntPtr)7, TDecisionBoundary.TDB_Soft, out SharedMCF mcf));
      using (mcf)
        Assert.Equal(3, Search.GetMCNumClasses(mcf));
      // One report per class with fraction k / 3, and the data pointer handed through unchanged.
      Assert.Equal(new[] { ((IntPtr)7, 1 / 3.0, LFPState.LFPLearning), ((IntPtr)7, 2 / 3.0, LFPState.LFPLearning), ((IntPtr)7, 1.0, LFPState.LFPLearning) }, reports);

      // A false answer cancels the learning, and the shared form gives null.
      Assert.False(Search.CreateMCFromImageList(sil, "IOL", (data, rec) => rec.FractionDone < 0.5, IntPtr.Zero, TDecisionBoundary.TDB_Soft, out SharedMCF cancelled));
      Assert.Null(cancelled);
      Assert.False(Search.CreateMCFromImageList(sil, null, null, IntPtr.Zero, TDecisionBoundary.TDB_Soft, out MCF _));
      Assert.True(Teach.CreateImageList(7, 7, 3, 3, 1, 0, 0, 0, out SIL empty));
      Assert.False(Search.CreateMCFromImageList(empty, "IOL", null, IntPtr.Zero, TDecisionBoundary.TDB_Soft, out MCF _));
      Teach.ReleaseImageList(sil);
      Teach.ReleaseImageList(empty);
    }

    [Fact]
    public void ClassifierKeepsWhatItWasLearnedWith()
    {
      SIL sil = Samples();
      // The classifier takes the excluded class from the list when it learns; it can be changed on
      // the classifier afterwards.
      Teach.SetImageListExcludedClass(sil, "L");
      Assert.True(Search.CreateMCFromImageList(sil, "IOL", null, IntPtr.Zero, TDecisionBoundary.TDB_Medium, out MCF mcf));
      Search.GetMCDimensions(mcf, out int width, out int height, out int x, out int y, out int dimension);
      Assert.Equal((7, 7, 3, 3, 1), (width, height, x, y, dimension));
      Assert.Equal(3, Search.GetMCNumClasses(mcf));
      Assert.Equal("IOL", Search.GetMCControlword(mcf));
      Assert.Equal("", Search.GetMCComment(mcf));
      Search.SetMCComment(mcf, "three glyphs");
      Assert.Equal("three glyphs", Search.GetMCComment(mcf));
      Assert.Equal(100.0, Search.GetMCLearnResult(mcf));
      Assert.Equal("L", Search.GetMCExcludedClass(mcf));
      Search.SetMCExcludedClass(mcf, "O");
      Assert.Equal("O", Search.GetMCExcludedClass(mcf));
      Assert.Equal(TDecisionBoundary.TDB_Medium, Search.GetMCBoundaryType(mcf));
      // Class indices follow the control word from 1: I 1, O 2, L 3; unknown IDs give -1 and out
      // of range indices "".
      Assert.Equal(2, Search.MCClassIDToClassIndex(mcf, "O"));
      Assert.Equal("L", Search.MCClassIndexToClassID(mcf, 3));
      Assert.Equal(-1, Search.MCClassIDToClassIndex(mcf, "Q"));
      Assert.Equal("", Search.MCClassIndexToClassID(mcf, 4));
      Teach.ReleaseImageList(sil);
      Search.ReleaseMC(mcf);
    }

    [Fact]
    public void StoredClassifierLoadsBackAndSearchesAlike()
    {
      string file = Path.GetTempFileName();
      MCF mcf = Learned();
      Search.SetMCComment(mcf, "kept");
      Assert.True(Search.StoreMC(file, mcf));
      Assert.True(Search.LoadMC(file, out MCF loaded));
      Assert.Equal(("kept", "IOL"), (Search.GetMCComment(loaded), Search.GetMCControlword(loaded)));
      Assert.True(Search.MCSearchAll(loaded, Scene, 0, 0, 59, 14, false, false, 10, 0.9, 1, out SEARCHRESULTS results));
      Assert.Equal(AllThree, Read(loaded, results).OrderBy(r => r.X));
      Search.MCReleaseResults(results);
      Assert.True(Search.LoadMC(file, out SharedMCF shared));
      using (shared)
        Assert.Equal(100.0, Search.GetMCLearnResult(shared));

      SIL sil = Samples();
      Assert.True(Teach.StoreImageList(file, sil));
      // A stored image list does not load as a classifier, nor a stored classifier as an image
      // list.
      Assert.False(Search.LoadMC(file, out SharedMCF foreign));
      Assert.Null(foreign);
      Assert.True(Search.StoreMC(file, mcf));
      Assert.False(Teach.LoadImageList(file, out SIL _));
      File.Delete(file);
      Teach.ReleaseImageList(sil);
      Search.ReleaseMC(mcf);
      Search.ReleaseMC(loaded);
    }

    [Fact]
    public void TestingWithAListCountsWrongLabels()
    {
      MCF mcf = Learned();
      SIL test = Samples();
      Assert.True(Search.MCTestCLFWithImageList(mcf, test, false, out double errorRate));
      Assert.Equal(0.0, errorRate);
      Assert.True(Teach.AddImageListItem(test, Scene, 25, 7, "I"));
      Assert.True(Search.MCTestCLFWithImageList(mcf, test, false, out errorRate));
      // One of the four samples, the O labelled "I", is read wrongly: 25 percent.
      Assert.Equal(25.0, errorRate);

      Assert.True(Teach.CreateImageList(5, 7, 2, 3, 1, 0, 0, 0, out SIL other));
      Assert.False(Search.MCTestCLFWithImageList(mcf, other, false, out errorRate));
      Assert.True(Teach.AddImageListItem(other, Scene, 10, 7, "I"));
      // This fails even with a sample in the list, because the 5 x 7 samples do not match the
      // classifier's 7 x 7.
      Assert.False(Search.MCTestCLFWithImageList(mcf, other, false, out errorRate));
      Teach.ReleaseImageList(test);
      Teach.ReleaseImageList(other);
      Search.ReleaseMC(mcf);
    }

    [Fact]
    public void BestMatchSearchFindsTheGlyphAndCanPasteIt()
    {
      MCF mcf = Learned();
      Image.IMG scene = Draw.Line("I", "L");
      // A faint mark in the background of the L keeps the quality below 1 but above 0.9.
      Image.SetPixel(scene, 0, 24, 6, 40);
      // The window from x 20 to 45 holds only the L; without pasting, the image handed back is the
      // scene itself.
      Assert.True(Search.MCSearch(mcf, scene, 20, 0, 45, 14, false, false, false, out double x, out double y, out double quality, out string classID, out Image.IMG same));
      Assert.Equal((25.0, 7.0, "L"), (x, y, classID));
      Assert.True(quality > 0.9 && quality < 1);
      Assert.Equal((IntPtr)scene, (IntPtr)same);
      Assert.True(Search.MCSearch(mcf, scene, 20, 0, 45, 14, false, false, false, out x, out y, out quality, out classID, out SharedImg sharedSame));
      Assert.Equal((IntPtr)scene, (IntPtr)sharedSame);
      sharedSame.Dispose();
      // The shared wrapper held its own reference, so the scene outlives its disposal.
      Assert.Equal(40, Image.GetPixel(scene, 0, 24, 6));

      // Pasting gives a new image with the learned sample over the match: the L's stroke at (23,
      // 10) is 255 and the mark is gone, while the scene keeps it.
      Assert.True(Search.MCSearch(mcf, scene, 20, 0, 45, 14, false, false, true, out x, out y, out quality, out classID, out SharedImg pasted));
      using (pasted)
      {
        Assert.Equal(255, Image.GetPixel(pasted, 0, 23, 10));
        Assert.Equal((40, 0), (Image.GetPixel(scene, 0, 24, 6), Image.GetPixel(pasted, 0, 24, 6)));
      }
      // A window 3 pixels wide cannot hold a 7 x 7 sample.
      Assert.False(Search.MCSearch(mcf, scene, 0, 0, 2, 14, false, false, false, out x, out y, out quality, out classID, out SharedImg none));
      Assert.Null(none);
      Search.ReleaseMC(mcf);
    }

    [Fact]
    public void SearchAllFindsEveryGlyphButTheExcludedClass()
    {
      MCF mcf = Learned();
      Assert.True(Search.MCSearchAll(mcf, Scene, 0, 0, 59, 14, false, false, 10, 0.9, 5, out SEARCHRESULTS results));
      Assert.Equal(AllThree, Read(mcf, results).OrderBy(r => r.X));
      // The last argument becomes the ID of every result.
      Assert.Equal(5, Search.MCSearchResult(results, 2).ID);
      Assert.True(Search.MCSearchResultRef(results, 1, out TSResult result));
      Assert.Equal(Search.MCSearchResult(results, 1).X, result.X);
      // An out of range index gives a default result, or false from the Ref form.
      Assert.Equal(default(TSResult), Search.MCSearchResult(results, 3));
      Assert.False(Search.MCSearchResultRef(results, 3, out result));
      Search.MCReleaseResults(results);

      Assert.True(Search.MCSearchAllEx(mcf, Scene, 0, 0, 59, 14, false, false, 2, 0.9, 1, 3, out SharedMantoResults two));
      using (two)
        Assert.Equal(2, Search.MCSearchResultsCount(two));
      // Up to 100 results at 0.5 gives several per glyph; MCSeparateResults with 6 thins them to
      // one per glyph, 15 apart.
      Assert.True(Search.MCSearchAllEx(mcf, Scene, 0, 0, 59, 14, false, false, 100, 0.5, 1, 0, out SEARCHRESULTS crowded));
      Assert.True(Search.MCSearchResultsCount(crowded) > 3);
      Assert.True(Search.MCSeparateResults(crowded, 6));
      Assert.Equal(AllThree, Read(mcf, crowded).OrderBy(r => r.X));
      Search.MCReleaseResults(crowded);

      Search.SetMCExcludedClass(mcf, "O");
      Assert.True(Search.MCSearchAll(mcf, Scene, 0, 0, 59, 14, false, false, 10, 0.5, 1, out SharedMantoResults kept));
      using (kept)
        Assert.DoesNotContain(Read(mcf, kept), r => r.Class == "O");
      // No confidence exceeds 1, so a threshold of 1.01 finds nothing and gives null.
      Assert.False(Search.MCSearchAllEx(mcf, Scene, 0, 0, 59, 14, false, false, 10, 1.01, 1, 3, out SharedMantoResults none));
      Assert.Null(none);
      Search.ReleaseMC(mcf);
    }

    [Fact]
    public void ResultSetsAreSortedTrimmedAndJoined()
    {
      MCF mcf = Learned();
      Assert.True(Search.MCSearchAll(mcf, Scene, 0, 0, 59, 14, false, false, 10, 0.9, 1, out SEARCHRESULTS results));
      // With (-1, 0) the results run right to left, so index 0 is the L.
      Assert.True(Search.MCSortResultsByPosition(results, -1, 0));
      Assert.Equal(AllThree.Reverse(), Read(mcf, results));
      Assert.True(Search.MCRetractSearchResult(results, 0));
      Assert.Equal(AllThree.Take(2).Reverse(), Read(mcf, results));
      Assert.False(Search.MCRetractSearchResult(results, 2));
      Assert.True(Search.MCSortResultsByConfidence(results));
      Assert.Equal(3, Search.MCSearchResultsCount(results));
      Assert.True(Search.MCSortResultsByPosition(results, 1, 0));
      Assert.True(Search.MCTruncateResults(results, 2));
      Assert.Equal(AllThree.Take(2), Read(mcf, results));
      Assert.False(Search.MCTruncateResults(results, -1));

      Assert.True(Search.MCSearchAll(mcf, Scene, 0, 0, 30, 14, false, false, 10, 0.9, 2, out SEARCHRESULTS more));
      SEARCHRESULTS first = results;
      // Appending releases both sets and puts a new one in results; the first set's results come
      // first.
      Assert.True(Search.MCAppendResults(ref results, more));
      Assert.Equal(-1, Search.MCSearchResultsCount(first));
      Assert.Equal(-1, Search.MCSearchResultsCount(more));
      Assert.Equal(new[] { 1, 1, 2, 2 }, Enumerable.Range(0, 4).Select(i => Search.MCSearchResult(results, i).ID));
      // With 0 the pairs found at the same places collapse to one result each.
      Assert.True(Search.MCSeparateResults(results, 0));
      Assert.Equal(AllThree.Take(2), Read(mcf, results).OrderBy(r => r.X));

      SharedMantoResults joined = null;
      // Appending to null makes a new set and releases results, so appending it again fails.
      Assert.True(Search.MCAppendResults(ref joined, results));
      using (joined)
        Assert.Equal(2, Search.MCSearchResultsCount(joined));
      Assert.Equal(-1, Search.MCSearchResultsCount((SEARCHRESULTS)joined.Handle));
      Assert.False(Search.MCAppendResults(ref joined, results));
      Search.ReleaseMC(mcf);
    }

    [Fact]
    public void SearchCallbackReportsRowsAndCanStopTheSearch()
    {
      MCF mcf = Learned();
      var fractions = new List<double>();
      TMantoNotify notify = (data, rec) => { fractions.Add(rec.FractionDone); return data == IntPtr.Zero && rec.State == LFPState.LFPSearchAll; };
      var rec = new TMantoNotifyRec();
      Search.SetMCSearchCallback(mcf, ref rec, notify);
      Assert.True(Search.MCSearchAll(mcf, Scene, 0, 0, 59, 14, false, false, 10, 0.9, 1, out SharedMantoResults results));
      results.Dispose();
      // A 7-row sample around row 3 fits in 15 rows at reference rows 3 to 11: nine rows, one
      // report each.
      Assert.Equal(new[] { 1 / 9.0, 2 / 9.0, 3 / 9.0, 4 / 9.0, 5 / 9.0, 6 / 9.0, 7 / 9.0, 8 / 9.0, 1.0 }, fractions);

      TMantoNotify stop = (data, r) => r.FractionDone < 0.5;
      Search.SetMCSearchCallback(mcf, ref rec, stop);
      // The answer turns false at 5 / 9, which fails the search; null removes the callback.
      Assert.False(Search.MCSearch(mcf, Scene, 0, 0, 59, 14, false, false, false, out _, out _, out _, out _, out Image.IMG _));
      Search.SetMCSearchCallback(mcf, ref rec, null);
      Assert.True(Search.MCSearch(mcf, Scene, 0, 0, 59, 14, false, false, false, out _, out _, out _, out _, out Image.IMG _));
      // The delegates must stay reachable while the classifier may call them.
      GC.KeepAlive(notify);
      GC.KeepAlive(stop);

      // a callback that only the classifier refers to still answers after collections
      var rows = new List<double>();
      // Kept out of line so the lambda is referenced only through the classifier; nine rows
      // afterwards show it survived the collections.
      CollectRows(mcf, rows);
      SIL sil = Samples();
      for (int i = 0; i < 300; i++)
      {
        Teach.ImageListEnumerate(sil, null, (data, img, id) => i >= 0, IntPtr.Zero);
        if (i % 50 == 0)
        {
          GC.Collect();
          GC.WaitForPendingFinalizers();
        }
      }
      Assert.True(Search.MCSearch(mcf, Scene, 0, 0, 59, 14, false, false, false, out _, out _, out _, out _, out Image.IMG _));
      Assert.Equal(9, rows.Count);
      Teach.ReleaseImageList(sil);
      Search.ReleaseMC(mcf);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    static void CollectRows(MCF mcf, List<double> rows)
    {
      var rec = new TMantoNotifyRec();
      Search.SetMCSearchCallback(mcf, ref rec, (data, r) => { rows.Add(r.FractionDone); return true; });
    }

    [Fact]
    public void ReadTokenTakesTheBestMatchOfEachCell()
    {
      MCF mcf = Learned();
      Image.IMG scene = Draw.Line("O", "I", "I", "L");
      // One best match per 15 x 15 cell reads each of the four glyphs, 15 apart; 30-wide cells
      // give two results and a zero width fails.
      Assert.True(Teach.MCReadToken(mcf, scene, 0, 0, 59, 14, false, false, 10, 0.9, 3, 15, 15, 5, out SEARCHRESULTS tokens));
      Assert.True(Search.MCSortResultsByPosition(tokens, 1, 0));
      Assert.Equal(new[] { (10, 7, "O"), (25, 7, "I"), (40, 7, "I"), (55, 7, "L") }, Read(mcf, tokens));
      Search.MCReleaseResults(tokens);
      Assert.True(Teach.MCReadToken(mcf, scene, 0, 0, 59, 14, false, false, 10, 0.9, 3, 30, 15, 5, out SharedMantoResults wide));
      using (wide)
        Assert.Equal(2, Search.MCSearchResultsCount(wide));
      Assert.False(Teach.MCReadToken(mcf, scene, 0, 0, 59, 14, false, false, 10, 0.9, 3, 0, 15, 5, out SharedMantoResults none));
      Assert.Null(none);
      Search.ReleaseMC(mcf);
    }

    [Fact]
    public void SharingAndDisposingCountReferences()
    {
      MCF mcf = Learned();
      Search.ShareMC(mcf);
      Search.ReleaseMC(mcf);
      using (var shared = new SharedMCF(mcf))
        Assert.Equal(3, Search.GetMCNumClasses(shared));
      // With false the wrapper takes over the last reference, so the classifier is gone
      // afterwards.
      new SharedMCF(mcf, false).Dispose();
      Assert.Equal(-1, Search.GetMCNumClasses(mcf));
      Assert.False(Search.MCSearchAll(mcf, Scene, 0, 0, 59, 14, false, false, 10, 0.9, 1, out SEARCHRESULTS _));

      MCF other = Learned();
      Assert.True(Search.MCSearchAll(other, Scene, 0, 0, 59, 14, false, false, 10, 0.9, 1, out SEARCHRESULTS results));
      // This one-argument wrapper takes over the results' reference: disposing it releases them,
      // and releasing them again fails.
      new SharedMantoResults((IntPtr)results).Dispose();
      Assert.Equal(-1, Search.MCSearchResultsCount(results));
      Assert.False(Search.MCReleaseResults(results));
      Search.ReleaseMC(other);
    }
  }
}
