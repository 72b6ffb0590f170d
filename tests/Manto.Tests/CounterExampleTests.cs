using System;
using System.Collections.Generic;
using System.Linq;
using Cvb;
using Xunit;
using static Cvb.Manto;

namespace MantoTests
{
  public class CounterExampleTests
  {
    // Samples of "I" and "O"; the background shows two O's with a gap in the right side, which
    // the classifier first takes for O's.
    static SIL Samples()
    {
      Image.IMG scene = Draw.Line("I", "O");
      Assert.True(Teach.CreateImageList(7, 7, 3, 3, 1, 0, 0, 0, out SIL sil));
      Assert.True(Teach.AddImageListItem(sil, scene, 10, 7, "I"));
      Assert.True(Teach.AddImageListItem(sil, scene, 25, 7, "O"));
      return sil;
    }

    static Image.IMG Background()
    {
      Image.IMG background = Draw.NewImage(40, 15);
      foreach (int x in new[] { 12, 28 })
      {
        Draw.Glyph(background, "O", x, 7);
        // Clears column x + 2, rows 6 to 8, which is the middle of the O's right side, leaving the
        // gap.
        Draw.Rect(background, x + 2, 6, 1, 3, 0);
      }
      return background;
    }

    static bool Find(SIL sil, TLrnFPNotify onTrial, ref TMantoNotifyRec learn, ref TLrnFPNotifyRec trial, ref TMantoNotifyRec search, out SharedMCF mcf) =>
      Teach.MCFindCounterExamples(sil, Background(), 0, 0, 39, 14, 5, "IO", TDecisionBoundary.TDB_Soft, (d, r) => true, ref learn,
        onTrial, ref trial, (d, r) => true, ref search, 0.7, 3, false, false, 0, out mcf);

    [Fact]
    public void FalsePositivesAreLearnedUntilNoneIsLeft()
    {
      SIL sil = Samples();
      var trials = new List<(int, LFPState, int, string)>();
      TLrnFPNotify onTrial = (data, rec) =>
      {
        var found = Enumerable.Range(0, Math.Max(0, Search.MCSearchResultsCount(rec.SearchResults))).Select(i => Search.MCSearchResult(rec.SearchResults, i).X);
        trials.Add((rec.TrialNr, rec.State, rec.NFalsePos, string.Join(" ", found.OrderBy(x => x))));
        return true;
      };
      var learn = new TMantoNotifyRec();
      var trial = new TLrnFPNotifyRec();
      var search = new TMantoNotifyRec();
      Assert.True(Find(sil, onTrial, ref learn, ref trial, ref search, out SharedMCF mcf));
      Assert.Equal(2, trials.Count);
      // Trial 0 takes the two gapped O's at x 12 and 28 for glyphs; once they are learned, trial 1
      // finds nothing and finishes.
      Assert.Equal((0, LFPState.LFPUpdating, 2, "12 28"), trials[0]);
      Assert.Equal((1, LFPState.LFPFinished, 0, ""), trials[1]);
      Assert.Equal((1.0, LFPState.LFPLearning), (learn.FractionDone, learn.State));
      Assert.Equal((1.0, LFPState.LFPSearchAll), (search.FractionDone, search.State));
      Assert.Equal((1, LFPState.LFPFinished, 0, IntPtr.Zero), (trial.TrialNr, trial.State, trial.NFalsePos, (IntPtr)trial.SearchResults));

      using (mcf)
      {
        // The counter examples become a fourth class "*", index 3, which is also the excluded
        // class, so searching the background finds nothing.
        Assert.Equal(("*", "*"), (Search.GetMCExcludedClass(mcf), Search.MCClassIndexToClassID(mcf, 3)));
        Assert.False(Search.MCSearchAll(mcf, Background(), 0, 0, 39, 14, false, false, 10, 0.7, 1, out SEARCHRESULTS _));
      }
      // the caller's list is as it was
      Assert.Equal((2, ""), (Teach.GetImageListNumClasses(sil), Teach.GetImageListExcludedClass(sil)));
      Teach.ReleaseImageList(sil);
    }

    [Fact]
    public void AFalseAnswerInterruptsTheLearning()
    {
      SIL sil = Samples();
      var learn = new TMantoNotifyRec();
      var trial = new TLrnFPNotifyRec();
      var search = new TMantoNotifyRec();
      // Stopping at the first trial gives false and no classifier, with the record left at that
      // trial.
      Assert.False(Find(sil, (data, rec) => false, ref learn, ref trial, ref search, out SharedMCF mcf));
      Assert.Null(mcf);
      Assert.Equal((0, LFPState.LFPInterrupted, 2), (trial.TrialNr, trial.State, trial.NFalsePos));

      Assert.False(Teach.MCFindCounterExamples(sil, Background(), 0, 0, 39, 14, 5, "IO", TDecisionBoundary.TDB_Soft, (d, r) => r.FractionDone < 0.5, ref learn,
        null, ref trial, null, ref search, 0.7, 3, false, false, 0, out MCF plain));
      Assert.Equal(IntPtr.Zero, (IntPtr)plain);
      Teach.ReleaseImageList(sil);
    }

    [Fact]
    public void CentreOfWeightAndBlackBoxOfABlob()
    {
      Image.IMG img = Draw.NewImage(20, 12);
      Draw.Rect(img, 10, 5, 3, 3, 255);
      Draw.Rect(img, 13, 6, 1, 1, 200);
      Assert.True(Teach.CenterOfWeight(img, false, 0, 0, 0, 19, 11, out int x, out int y));
      // Weights 9 x 255 + 200 = 2495; x = (255 x 99 + 200 x 13) / 2495 = 11.16, giving 11; y =
      // (255 x 54 + 200 x 6) / 2495 = 6.0.
      Assert.Equal((11, 6), (x, y));
      Assert.True(Teach.BlackBox(img, 0, 0, 0, 19, 11, 128, out int left, out int top, out int right, out int bottom));
      // The 200 pixel at x 13 reaches the threshold of 128, so the box ends at 13.
      Assert.Equal((10, 5, 13, 7), (left, top, right, bottom));
      // At threshold 255 the 200 pixel drops out; the window past the image edges is cut to the
      // image.
      Assert.True(Teach.BlackBox(img, 0, -5, -5, 100, 100, 255, out left, out top, out right, out bottom));
      Assert.Equal((10, 5, 12, 7), (left, top, right, bottom));

      // A window without the blob gives false and -1 for every coordinate.
      Assert.False(Teach.CenterOfWeight(img, false, 0, 0, 0, 5, 11, out x, out y));
      Assert.Equal((-1, -1), (x, y));
      Assert.False(Teach.BlackBox(img, 0, 0, 0, 5, 11, 128, out left, out top, out right, out bottom));
      Assert.Equal((-1, -1, -1, -1), (left, top, right, bottom));

      // black on white: the weights are the darkness
      Image.IMG inverse = Draw.Pattern(20, 12, 1, (px, py, p) => 255 - Image.GetPixel(img, 0, px, py));
      // With true, a white background weighs nothing and the dark blob gives the same centre.
      Assert.True(Teach.CenterOfWeight(inverse, true, 0, 0, 0, 19, 11, out x, out y));
      Assert.Equal((11, 6), (x, y));
      Assert.False(Teach.CenterOfWeight(inverse, true, 0, 0, 0, 5, 11, out x, out y));
    }
  }
}
