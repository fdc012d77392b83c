// The gameplay jobs, each through the scene as the example joins it, then the rules that they
// rest on.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameplayTests : Game
{
    /// <summary>
    /// TowerParts is the parent of every spawned tutorial part, tower part and portal, so counting
    /// or reading its children shows what the tower has built.
    /// </summary>
    static Transform Parts => Find("TowerParts").transform;

    [Fact]
    public void PlayFadesTheMenuAndBuildsTheTowerAsTheCameraGoesDown()
    {
        Start();
        Do("click Play");
        Wait(1);
        Assert.False(Find("MainMenu"));
        Assert.True(Ball.isRunning && Ball.GetComponent<Rigidbody2D>().simulated);
        Assert.Equal(1f, Field<Material>(Ball, "towerMaterial").GetFloat("_Opacity"));
        // The logo must have faded to zero alpha, compared to three decimal places.
        Assert.Equal(0f, Find("Logo").GetComponent<SpriteRenderer>().color.a, 3);
        Assert.Equal("TutorialPart(Clone)", Parts.GetChild(0).name);

        int parts = Parts.childCount;
        float floor = Find("Floor").transform.position.y;
        // Moving the ball 20 units down and running half a second must spawn new parts and move
        // the floor more than 10 units lower, so building follows the descent.
        Ball.transform.position = new Vector3(0, -20);
        Wait(0.5f);
        Assert.True(Parts.childCount > parts);
        Assert.True(Find("Floor").transform.position.y < floor - 10);
    }

    [Fact]
    public void LaterTriesStartWithThreePartsAndAPortalPerPack()
    {
        // A TryCount of 1 skips the tutorial. The first child must be a tower part, and a portal
        // clone must be among the first four children.
        PlayerPrefs.SetInt("TryCount", 1);
        Start();
        Do("click Play");
        var names = Enumerable.Range(0, Parts.childCount).Select(i => Parts.GetChild(i).name).ToList();
        Assert.StartsWith("TowerPart", names[0]);
        Assert.DoesNotContain("TutorialPart(Clone)", names);
        Assert.Contains("Portal(Clone)", names.Take(4));
    }

    [Fact]
    public void TutorialStepsAllowOnlyTheTargetBlockAndPauseTheBall()
    {
        Start();
        Do("click Play");
        var tutorial = Parts.GetChild(0);
        // The tutorial part's first three children are its blocks. Block 0 is the first target;
        // the others are the later steps.
        var blocks = Enumerable.Range(0, 3).Select(i => tutorial.GetChild(i).gameObject).ToArray();
        var body = Ball.GetComponent<Rigidbody2D>();
        Wait(0.6f);
        // After 0.6 s the first hint is up and the ball is frozen as a static body until the
        // target block is tapped.
        Assert.True(Find("PointerHand"));
        Assert.Equal(RigidbodyType2D.Static, body.bodyType);

        // Tapping a block that is not the target leaves it standing. A GameObject tests false once
        // destroyed, which the asserts on these references rely on.
        Tap(blocks[1]);
        Assert.True(blocks[1]);
        Tap(blocks[0]);
        Wait(0.02f);
        Assert.False(blocks[0]);
        Assert.Equal(1, Ball.Score);
        Assert.Equal(RigidbodyType2D.Dynamic, body.bodyType);

        // Step two has a negative delay: the hint shows at once and the ball is not paused.
        Wait(0.1f);
        Assert.Equal(RigidbodyType2D.Dynamic, body.bodyType);
        Tap(blocks[1]);
        Wait(0.5f);
        Tap(blocks[2]);
        Wait(0.1f);
        Assert.Equal(3, Ball.Score);
        Assert.False(Find("PointerHand"));
        // Once the tutorial ends, the blocks of the next part carry the Destroyable tag, so
        // ordinary taps work on them.
        Assert.Equal("Destroyable", Parts.GetChild(1).GetChild(0).tag);
    }

    [Fact]
    public void TapDestroysTheBlockWithEffectsAndScores()
    {
        PlayLaterTry();
        var block = FirstBlock();
        Tap(block);
        Assert.False(block);
        Assert.Equal(1, Ball.Score);
        Assert.Equal("1", Get<Text>("Score").text);
        Assert.True(Find("TapEffect(Clone)"));
        Assert.Equal("+1", Get<Text>("ScorePlus(Clone)").text);
        // The tap is expected to emit 15 block particles and play the hit sound exactly once.
        // After one second, the tap effect and the +1 label must both be gone.
        Assert.Equal(15, Get<ParticleSystem>("BlockParticles").particleCount);
        Assert.Equal(1, Count("Sound Hit"));
        Wait(1);
        Assert.False(Find("TapEffect(Clone)"));
        Assert.False(Find("ScorePlus(Clone)"));
    }

    [Fact]
    public void PortalTimerRunsByScoreBandThenThePortalIsDestroyed()
    {
        PlayLaterTry();
        var portal = NewPortal();
        Touch(portal, Find("PortalActivator"));
        // At score 0, the timer band is 3 s. The portal must survive 2.5 s and be gone by 3.7 s,
        // which leaves room for its destruction after the timer ends.
        Wait(2.5f);
        Assert.True(portal);
        Wait(1.2f);
        Assert.False(portal);
    }

    [Fact]
    public void PortalsAbsorbTheBallSlowTimeAndFiveInARowGivePerfect()
    {
        PlayLaterTry();
        Touch(Find("Ball"), NewPortal());
        Wait(0.2f);
        // At 0.2 s the ball is still being absorbed, so it is below full scale.
        Assert.True(Ball.transform.localScale.x < 1);
        Wait(0.3f);
        // By 0.5 s the portal has scored 3, and the ball has been released at ReleasePoint, at
        // full scale, with time slowed below half speed.
        Assert.Equal(3, Ball.Score);
        Assert.Equal(Find("ReleasePoint").transform.position, Ball.transform.position);
        Assert.Equal(Vector3.one, Ball.transform.localScale);
        Assert.True(Time.timeScale < 0.5f);
        Wait(1.5f);
        // Slow motion ends two seconds after the portal, when the time scale returns to 1.
        Assert.Equal(1f, Time.timeScale);

        for (int i = 0; i < 4; i++)
        {
            Touch(Find("Ball"), NewPortal());
            Wait(2);
        }
        Assert.True(Ball.IsInPerfectState);
        // The five portals give 5 × 3 = 15 and start perfect, which shows the perfect material,
        // plays the ball's particles and fills the side bar.
        Assert.Equal(15, Ball.Score);
        Assert.Equal(1f, Field<Material>(Ball, "perfectMaterial").GetFloat("_Opacity"));
        Assert.True(Ball.GetComponentInChildren<ParticleSystem>().isPlaying);
        Assert.True(Find("LeftBar").transform.localScale.x > 0);
        // Perfect lasts less than six seconds. When it ends, the bar is back at zero width.
        Wait(6);
        Assert.False(Ball.IsInPerfectState);
        Assert.Equal(0f, Find("LeftBar").transform.localScale.x);

        // A portal entered during slow motion: slow motion lasts to the end of the second, then
        // normal speed comes back.
        Touch(Find("Ball"), NewPortal());
        Wait(0.5f);
        Touch(Find("Ball"), NewPortal());
        // The second portal comes during the first portal's slow motion. After these frames, a
        // tapped block must still score 2, so slow motion is still on.
        for (int frame = 0; frame < 96; frame++) PlayerLoop.Step();
        int score = Ball.Score;
        Tap(FirstBlock());
        Assert.Equal(score + 2, Ball.Score);
        Wait(3);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void HardLandingShakesAtMostOnceEveryTwoSeconds()
    {
        PlayLaterTry();
        // PlayLaterTry already ran 1 s, and this wait makes it 2.1 s since play, past the landing
        // cooldown.
        Wait(1.1f);
        var camera = Find("Main Camera").transform;
        Vector3 before = camera.position;
        // A landing at speed 14 counts as hard. It plays the sound and vibrates once each, sets
        // the tower's vertex distortion to 2 and shakes the camera.
        Touch(Find("Ball"), FirstBlock(), 14);
        Assert.Equal(1, Count("Sound DroppedOnBlock"));
        Assert.Equal(1, Count("Handheld vibrate"));
        Assert.Equal(2f, Field<Material>(Ball, "towerMaterial").GetFloat("_VertexDistortSize"));
        Wait(0.2f);
        Assert.NotEqual(before, camera.position);
        // Two more landings inside the cooldown must add no sound.
        Touch(Find("Ball"), FirstBlock(), 14);
        Touch(Find("Ball"), FirstBlock(), 13);
        Assert.Equal(1, Count("Sound DroppedOnBlock"));
        Wait(1);
        // One second later the shake is over, and the camera is back where it started.
        Assert.Equal(before, camera.position);

        // With vibration switched off, a hard landing after the cooldown plays its sound again,
        // which makes two, but must not vibrate.
        Get<UIManager>("MenuCanvas").ToggleVibration();
        Wait(1.1f);
        Touch(Find("Ball"), FirstBlock(), 14);
        Assert.Equal(2, Count("Sound DroppedOnBlock"));
        Assert.Equal(1, Count("Handheld vibrate"));
    }

    [Fact]
    public void GameOverSavesTheFiguresAndShowsThePanel()
    {
        PlayLaterTry();
        // A block (1) and a portal (3) make 4, which becomes Score, HighScore and the leaderboard
        // record. TryCount rises from 1 to 2.
        Tap(FirstBlock());
        Touch(Find("Ball"), NewPortal());
        Wait(2);
        Touch(Find("Ball"), Find("Dead"));
        Wait(1);
        Assert.Equal(2, PlayerPrefs.GetInt("TryCount"));
        Assert.Equal(1, PlayerPrefs.GetInt("TimesPlayed"));
        Assert.Equal(4, PlayerPrefs.GetInt("Score"));
        Assert.Equal(4, PlayerPrefs.GetInt("HighScore"));
        Assert.Equal(1, PlayerPrefs.GetInt("NumberOfPortalsUsed"));
        Assert.Equal(1, PlayerPrefs.GetInt("NumberOfBlocksDestroyed"));
        Assert.Equal(4, PlayerPrefs.GetInt("LeaderboardRecordedScore"));
        Assert.Equal("4", Get<Text>("BestScore").text);
        Assert.True(Find("GameOver"));
        Assert.True(Find("LargePromoImage"));
        Assert.True(Printed("Analytics Difficulty:Score = 4"));
        Assert.Equal(1, Count("Sound GameOver"));
        // Game over must muffle the soundtrack through a low-pass cutoff of 300, and it must reset
        // the ball's score and stop it running.
        Assert.Equal(300f, Get<AudioLowPassFilter>("Soundtrack").cutoffFrequency, 0);
        Assert.Equal(0, Ball.Score);
        Assert.False(Ball.isRunning);
    }

    [Fact]
    public void ReviewIsRequestedWhenTheBestFirstReaches150()
    {
        // HighScore starts at 148. Firing score 150 directly crosses 150 without playing blocks,
        // and the first death then asks for a store review.
        PlayerPrefs.SetInt("HighScore", 148);
        PlayLaterTry();
        NotificationManager.FireEvent("OnScoreChange", 150);
        Touch(Find("Ball"), Find("Dead"));
        Assert.Equal(1, Count("Store review requested"));
        // A later best of 160 must not ask again: the review is requested only on the first
        // crossing.
        NotificationManager.FireEvent("OnScoreChange", 160);
        Do("click Restart");
        Do("click Play");
        Touch(Find("Ball"), Find("Dead"));
        Assert.Equal(1, Count("Store review requested"));
    }

    [Fact]
    public void RestartClearsTheTowerAndPlayWorksAgain()
    {
        PlayLaterTry();
        Tap(FirstBlock());
        Touch(Find("Ball"), Find("Dead"));
        Wait(1);
        Do("click Restart");
        Wait(1);
        // Restart must empty the tower, zero the score, bring back the menu and put the ball at
        // (0, 2).
        Assert.Equal(0, Parts.childCount);
        Assert.Equal(0, Ball.Score);
        Assert.True(Find("MainMenu"));
        Assert.False(Find("GameOver"));
        Assert.Equal(new Vector3(0, 2), Ball.transform.position);

        Do("click Play");
        Assert.Equal("0", Get<Text>("Score").text);
        // Play must then rebuild at least three parts, and tapping still scores.
        Assert.True(Parts.childCount >= 3);
        Tap(FirstBlock());
        Assert.Equal(1, Ball.Score);
    }

    [Fact]
    public void DestroyerDestroysAllButPlayerPortalAndUndestroyable()
    {
        PlayLaterTry();
        var destroyer = Find("Destroyer");
        var block = FirstBlock();
        var portal = NewPortal();
        // Retagging the second block of the first part as Undestroyable must let it survive the
        // Destroyer.
        var kept = Parts.GetChild(0).GetChild(1).gameObject;
        kept.tag = "Undestroyable";
        // The Destroyer touches a block, a portal, the retagged block and the ball; of these, only
        // the ordinary block must be destroyed.
        foreach (var other in new[] { block, portal, kept, Find("Ball") }) Touch(destroyer, other);
        Assert.False(block);
        Assert.True(portal && kept && Find("Ball"));
    }

    [Fact]
    public void EditorGizmosFollowTheParticlePointsAndThePlayableZone()
    {
        PlayLaterTry();
        // Only runs both gizmo handlers. The base class's Dispose fails the test if either one
        // threw.
        FirstBlock().SendMessage("OnDrawGizmosSelected");
        Find("Ball").SendMessage("OnDrawGizmosSelected");
    }
}
