/*
 * Unit checks on plain value types and parsers that need no booted world: Coordinate2D rotation
 * and row-major filling, FarmRegion overlap, normalization and union, ItemCounter's add and remove
 * rules, and the note tokens that Beat turns into a play mode, note groups and a duration. The
 * assembly attribute makes xUnit run every test of the assembly one after another.
 */
using System;
using System.Linq;
using Xunit;

// The engine stand-in is one world with one clock: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The grid and parsing pieces that the farm builder and the music game rest on.
public class GridTests
{
    [Fact]
    public void CoordinateRotatesAboutAnOriginAndFillsRowMajor()
    {
        var origin = new Coordinate2D(1, 1);
        // The offset of (2,1) from the origin is (1,0). One step turns it to (0,-1), giving (1,0);
        // -1 turns it to (0,1), giving (1,2); two steps give (-1,0), which is (0,1).
        Assert.Equal(new Coordinate2D(1, 0), new Coordinate2D(2, 1).GetRotated(1, origin));
        Assert.Equal(new Coordinate2D(1, 2), new Coordinate2D(2, 1).GetRotated(-1, origin));
        Assert.Equal(new Coordinate2D(0, 1), new Coordinate2D(2, 1).GetRotated(2, origin));
        // Starting at (3,4) with size (2,2), x runs fastest: (3,4) and (4,4) come first, then the
        // next row, (3,5) and (4,5).
        Assert.Equal(new[] { new Coordinate2D(3, 4), new Coordinate2D(4, 4), new Coordinate2D(3, 5), new Coordinate2D(4, 5) },
            Coordinate2D.FillGrids(new Coordinate2D(3, 4), new Coordinate2D(2, 2)).ToArray());
        // ToList enumerates the result, so a negative size throws here even if FillGrids yields
        // its cells lazily.
        Assert.Throws<ArgumentOutOfRangeException>(() => Coordinate2D.FillGrids(Coordinate2D.zero, new Coordinate2D(-1, 1)).ToList());
    }

    [Fact]
    public void RegionsOverlapInclusivelyAndBoundTheirUnion()
    {
        var a = new FarmRegion(0, 0, 4, 4);
        // A region at 0 with size 4 covers cells 0 to 3. A region starting at (3,3) shares cell
        // (3,3), while one starting at x 4 only touches it and does not count.
        Assert.True(a.Overlaps(new FarmRegion(3, 3, 2, 2)));
        Assert.False(a.Overlaps(new FarmRegion(4, 0, 2, 2)));
        // A negative width counts back from x: 7 - 3 + 1 = 5, so x 7 with width -3 spans 5 to 7,
        // the same as x 5 with width 3.
        Assert.Equal(new FarmRegion(5, 0, 3, 1), new FarmRegion(7, 0, -3, 1));
        // The union's far corner is (5+1, 4+1) = (6,5), so the bounding region starts at (0,0) and
        // measures 6 by 5.
        Assert.Equal(new FarmRegion(0, 0, 6, 5), FarmRegion.Boundary(a, new FarmRegion(5, 4, 1, 1)));
    }

    [Fact]
    public void CounterRemovesAnItemAtZeroAndRefusesTakingTooMany()
    {
        var counter = new ItemCounter<int>();
        Assert.Equal(3, counter.Add(7, 3));
        // Taking 4 when only 3 are held throws and leaves the count at 3, as the next assert
        // checks.
        Assert.Throws<ArgumentOutOfRangeException>(() => counter.Add(7, -4));
        Assert.Equal(3, counter[7]);
        // Reaching exactly zero returns 0 and removes the key, so Contains becomes false.
        Assert.Equal(0, counter.Add(7, -3));
        Assert.False(counter.Contains(7));
    }
}

public class BeatTests
{
    [Fact]
    public void NoteTokensGiveModeNotesAndDuration()
    {
        var plain = new Beat("C4VW");
        Assert.Equal(NoteDef.BeatPlayMode.single, plain.BeatMode);
        // The VW suffix on a single note gives a duration of 0.75, and a bare note gives 1.
        Assert.Equal(0.75f, plain.Duration);
        Assert.Equal(1f, new Beat("C4").Duration);

        // Parentheses group notes, dots between them make them play at the same time, and ~2 sets
        // the duration to 2; the parsed notes are read from AudioNote[0].
        var chord = new Beat("(C4.E4.G4)~2");
        Assert.Equal(NoteDef.BeatPlayMode.sametime, chord.BeatMode);
        Assert.Equal(new[] { "C4", "E4", "G4" }, chord.AudioNote[0]);
        Assert.Equal(2f, chord.Duration);

        // Within a group, ^ between the notes selects the average mode and % selects the asap
        // mode.
        Assert.Equal(NoteDef.BeatPlayMode.average, new Beat("(C4^D4)~1").BeatMode);
        Assert.Equal(NoteDef.BeatPlayMode.asap, new Beat("(C4%D4)~1").BeatMode);
    }
}
