// The rules that the gameplay jobs rest on: difficulty stages, portal placement, portal timers and
// scoring.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameplayRuleTests : Game
{
    /// <summary>
    /// The TowerGenerator sits on the Ball object and is looked up in the scene again on each use,
    /// so it stays valid after a restart.
    /// </summary>
    static TowerGenerator Generator => Get<TowerGenerator>("Ball");

    /// <summary>
    /// GetRandomPortalPosition is reached by reflection through Call, so renaming or changing its
    /// signature breaks these tests at run time rather than at compile time.
    /// </summary>
    static PortalPosition RandomPortal() => (PortalPosition)Call(Generator, "GetRandomPortalPosition");

    [Fact]
    public void TowerGeneratorFollowsTheStageOfTheScore()
    {
        Start();
        var stages = Field<DifficultyStage[]>(Generator, "difficultyStages");
        // Scores 0 and 9 must give stage 0, 10 and 29 stage 1, and 30 and 500 stage 2, so 10 and
        // 30 are inclusive lower bounds. Assert.Same demands the very array element, not an equal
        // copy.
        foreach (var (score, stage) in new[] { (0, 0), (9, 0), (10, 1), (29, 1), (30, 2), (500, 2) })
        {
            NotificationManager.FireEvent("OnScoreChange", score);
            Assert.Same(stages[stage], Field<DifficultyStage>(Generator, "currentDifficultyStage"));
        }
    }

    [Fact]
    public void TowerGeneratorMapsCumulativeProbabilitiesToPortalPositions()
    {
        Start();
        // Score 5 keeps stage 0 current. Its probabilities are then overwritten in place, so the
        // generator must read them on each draw rather than keep a copy.
        NotificationManager.FireEvent("OnScoreChange", 5);
        var stage = Field<DifficultyStage[]>(Generator, "difficultyStages")[0];
        // A weight of 1 in the fourth slot must give Right and in the fifth Both; with every
        // weight 0 nothing is drawn and Unset comes back.
        foreach (var (probabilities, expected) in new[] {
            (new float[] { 0, 0, 0, 1, 0 }, PortalPosition.Right),
            (new float[] { 0, 0, 0, 0, 1 }, PortalPosition.Both),
            (new float[] { 0, 0, 0, 0, 0 }, PortalPosition.Unset) })
        {
            stage.probabilities = probabilities;
            Assert.Equal(expected, RandomPortal());
        }
    }

    [Fact]
    public void TowerGeneratorGivesOnlyLeftOrRightAtScoreZero()
    {
        Start();
        // Across 200 draws at score 0, each of Left and Right must appear at least once and
        // nothing else may appear. Sorting makes the check independent of draw order.
        var seen = Enumerable.Range(0, 200).Select(_ => RandomPortal()).Distinct().OrderBy(p => p);
        Assert.Equal(new[] { PortalPosition.Left, PortalPosition.Right }, seen);
    }

    /// <summary>
    /// Rewinds the pack, then advances part by part and reads each part's portal slot, which gives
    /// the layout one pack lays out.
    /// </summary>
    static List<PortalPosition> Slots(TowerPartPack pack, int size)
    {
        pack.ResetIterator();
        return Enumerable.Range(0, size).Select(_ => { pack.GetNextPart(); return pack.GetPortalPosition(); }).ToList();
    }

    [Fact]
    public void TowerPartPackPlacesOneSideInOneSlotAndBothInTwoOrOne()
    {
        var pack = new TowerPartPack();
        pack.InitPack(3);
        pack.SetPortalPosition(PortalPosition.Left);
        // Sorting in descending order puts Left ahead of the two empty slots, because Left sorts
        // above Unset in the enum.
        Assert.Equal(new[] { PortalPosition.Left, PortalPosition.Unset, PortalPosition.Unset }, Slots(pack, 3).OrderByDescending(p => p));
        // Both is placed at random, so fifty trials check that it either splits into one Left and
        // one Right slot or stays whole in a single slot.
        for (int i = 0; i < 50; i++)
        {
            pack.SetPortalPosition(PortalPosition.Both);
            var placed = Slots(pack, 3).Where(p => p != PortalPosition.Unset).OrderBy(p => p).ToArray();
            Assert.True(placed.SequenceEqual(new[] { PortalPosition.Left, PortalPosition.Right }) || placed.SequenceEqual(new[] { PortalPosition.Both }));
        }

        // With a single slot, Both cannot be split, so it must stay whole in that slot.
        var single = new TowerPartPack();
        single.InitPack(1);
        single.SetPortalPosition(PortalPosition.Both);
        Assert.Equal(new[] { PortalPosition.Both }, Slots(single, 1));
    }

    [Fact]
    public void PortalActivatorTimesByScoreBandAndUsesTheLastDurationPastTheRanges()
    {
        Start();
        var activator = Get<PortalActivator>("PortalActivator");
        // Score 5 must give 3 s, 20 and 49 give 2 s, and 50 gives 1.5 s. A score of 1000 lies past
        // every range and must still get the last duration, 1.5 s.
        foreach (var (score, duration) in new[] { (5, 3f), (20, 2f), (49, 2f), (50, 1.5f), (1000, 1.5f) })
        {
            NotificationManager.FireEvent("OnScoreChange", score);
            Assert.Equal(duration, (float)Call(activator, "GetTimerDuration"));
        }
    }

    [Fact]
    public void BlocksScoreDoubleInSlowMotionAndPerfectAndPortalsFiveInPerfect()
    {
        PlayLaterTry();
        // Traced: the portal gives 3. A block tapped during the following slow motion gives 2 (3 +
        // 2 = 5). Once normal speed returns, a block gives 1 (6).
        Touch(Find("Ball"), NewPortal());
        Wait(0.5f);
        Tap(FirstBlock());
        Assert.Equal(3 + 2, Ball.Score);
        Wait(2);
        Tap(FirstBlock());
        Assert.Equal(6, Ball.Score);

        // The first portal plus four more makes five in a row, which starts perfect. The score is
        // 6 + 4 × 3 = 18.
        for (int i = 0; i < 4; i++) { Touch(Find("Ball"), NewPortal()); Wait(2); }
        Assert.True(Ball.IsInPerfectState);
        Assert.Equal(18, Ball.Score);
        // A portal entered in perfect gives 5 (23), and a block tapped in perfect gives 2 (25).
        Touch(Find("Ball"), NewPortal());
        Assert.Equal(23, Ball.Score);
        Wait(2);
        Tap(FirstBlock());
        Assert.Equal(25, Ball.Score);
    }

    [Fact]
    public void GameOverResetsTheSessionCountersAndKeepsTheBestPerfects()
    {
        PlayLaterTry();
        // Five portals give 15 and perfect; a block tapped in perfect adds 2, so the saved Score
        // is 17.
        for (int i = 0; i < 5; i++) { Touch(Find("Ball"), NewPortal()); Wait(2); }
        Tap(FirstBlock());
        Touch(Find("Ball"), Find("Dead"));
        Assert.Equal(1, PlayerPrefs.GetInt("NumberOfPerfectsInOneSession"));
        Assert.Equal(17, PlayerPrefs.GetInt("Score"));

        // The last game's bonus cooldown does not cut the new game's streak.
        Do("click Restart");
        Do("click Play");
        Touch(Find("Ball"), NewPortal());
        // A 6 s gap after the first portal; the four portals that follow must still complete a
        // perfect streak.
        Wait(6);
        for (int i = 0; i < 4; i++) { Touch(Find("Ball"), NewPortal()); Wait(2); }
        Assert.True(Ball.IsInPerfectState);
        Touch(Find("Ball"), Find("Dead"));
        // Portals (5 + 5) add up across both games, and the block count keeps the first game's one
        // block. The second game scores 5 × 3 = 15. TryCount went from 1 to 3 over two game overs.
        Assert.Equal(10, PlayerPrefs.GetInt("NumberOfPortalsUsed"));
        Assert.Equal(1, PlayerPrefs.GetInt("NumberOfBlocksDestroyed"));
        Assert.Equal(1, PlayerPrefs.GetInt("NumberOfPerfectsInOneSession"));
        Assert.Equal(15, PlayerPrefs.GetInt("Score"));
        Assert.Equal(2, PlayerPrefs.GetInt("TimesPlayed"));
        Assert.Equal(3, PlayerPrefs.GetInt("TryCount"));
        Assert.False(Ball.IsInPerfectState);
    }
}
