/*
 * Drives the game end to end through Host's text commands and checks the screen text they return,
 * and also calls component methods directly, the private ones by reflection. Tests that need a
 * scene make a new Host, which clears the engine stub's static world, and Play takes that Host
 * through the menu into Day1. Time passes only as frames of 0.02 seconds, because real-time pacing
 * is off when Host is not started from Main. JokeDisplay.busy is static and outlives a test, so
 * the tests that set it put it back to false.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using static JokeFormat.FormatMarkers;

// The engine stand-in keeps its scene in static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Unlike Host's helper, this throws when no active component of the type exists, so the test
    /// fails at once.
    /// </summary>
    static T One<T>() => GameObject.FindObjectsOfType<T>()[0];

    /// <summary>
    /// The empty command lets the first frames load the menu, and play then opens Day1.
    /// </summary>
    static Host Play()
    {
        var host = new Host();
        host.Run("");
        host.Run("play");
        return host;
    }

    /// <summary>
    /// Only non-public instance methods are found, and the method must take no arguments.
    /// </summary>
    static object Call(object target, string method) => target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);

    static InputAction.CallbackContext Performed() => new InputAction.CallbackContext(InputActionPhase.Performed, 0f);

    [Fact]
    public void SplitJokePiecesMarksTextBreaksSlotsAndReferences()
    {
        // Underscores become slots numbered 0 and 1 in order, and the two line breaks become
        // speaker changes carrying true and then false. The 0 opening the second line becomes
        // reference 0, while the 9 after a space stays in the text.
        var format = new JokeFormat { skeletonText = "Hi _\n0 9_\n" };
        var expected = new List<(JokeFormat.FormatMarkers, object)>
        {
            (Text, "Hi "), (Slot, 0), (NewSpeaker, true), (Reference, 0), (Text, " 9"), (Slot, 1), (NewSpeaker, false)
        };
        Assert.Equal(expected, format.SplitJokePieces());
    }

    [Fact]
    public void MenuLoadsDaysAndQuits()
    {
        var host = new Host();
        Assert.StartsWith("== main menu", host.Run(""));
        Assert.StartsWith("== Day2", host.Run("scene 2"));
        Assert.StartsWith("== main menu", host.Run("menu"));
        Assert.StartsWith("== Day1", host.Run("play"));
        host.Run("menu");
        host.Run("quit");
        Assert.True(host.ended);
    }

    [Fact]
    public void JokeIsToldLineByLineOnAlternatingSides()
    {
        Host host = Play();
        // 0.9 seconds is about 45 frames, which is before the second line appears.
        host.Run("wait 0.9");
        Assert.Single(One<JokeDisplay>().dialogueBoxes);
        // After about two seconds three lines are up and their sides alternate. The older lines
        // are fainter: alpha 1.00 for the newest, then 0.75 and 0.50.
        string screen = host.Run("wait 1.1");
        Assert.Contains("right 0.50 : Knock knock, my king!\nleft  0.75 king's font: Who's there?\nright 1.00 : ______.\n"
            + "  1) Lettuce  2) Orange  3) Cow  4) in  5) out  6) go\n", screen);
        Vector3 fifth = One<JokeDisplay>().displayedAnswers[4].transform.position;
        Assert.Equal((0f, -5.5f), (fifth.x, fifth.y));
    }

    [Fact]
    public void ClickedAnswerFillsTheSlotWithALaugh()
    {
        Host host = Play();
        host.Run("wait 3");
        // Clicking the first answer writes Lettuce into the blank and starts the hand's laugh at a
        // pitch between 1 and 3.
        Assert.Contains("right 1.00 : Lettuce.", host.Run("click 1"));
        AudioSource laugh = GameObject.Find("Hand").GetComponent<AudioSource>();
        Assert.True(laugh.isPlaying);
        Assert.InRange(laugh.pitch, 1, 3);
        Assert.Equal(new[] { "Lettuce" }, One<JokeDisplay>().chosenAnswers);
        Assert.Contains("left  1.00 king's font: Lettuce who?", host.Run("wait 1"));
        // The stub AudioSource never stops by itself, so the laugh falling silent within about
        // three seconds shows that the game stops it.
        host.Run("wait 2.1");
        Assert.False(laugh.isPlaying);
    }

    [Fact]
    public void ScoredJokeMovesMoodThenTheNextJokeAndDayFollow()
    {
        Host host = Play();
        MoodMeter king = One<MoodMeter>();
        host.Run("wait 3");
        host.Run("click 1");
        host.Run("wait 3");
        // Mood is set to 0.5 just before the fifth answer is clicked. That answer scores one of
        // two, worth +0.2 with Chuckle as the HeardJoke test shows, and about a second of drain
        // then leaves the mood just under 0.7.
        king.Mood = 0.5f;
        host.Run("click 5");
        Assert.Contains("Chuckle", host.Run("wait 1"));
        Assert.InRange(king.Mood, 0.69f, 0.7f);
        Assert.Contains("Why did the chicken cross the road?", host.Run("wait 2"));
        host.Run("wait 3");
        host.Run("click 1");
        Assert.Contains("left  1.00 king's font: The other side?", host.Run("wait 2"));
        Assert.StartsWith("== Day2", host.Run("wait 3"));
    }

    [Fact]
    public void MoodDrainsIntoBarMusicAndAnimatorUntilTheKingLunges()
    {
        Host host = Play();
        MoodMeter king = One<MoodMeter>();
        AudioSource music = GameObject.Find("Music").GetComponent<AudioSource>();
        host.Run("wait 10");
        Assert.InRange(king.Mood, 0.9f, 0.97f);
        // The bar is 100 units wide per full mood, the music's pitch is 2 minus mood, and the
        // animator gets the mood as MoodMeter; a mood of 0.93 gives a bar 93 wide and a pitch of
        // 1.07.
        Assert.Equal(100 * king.Mood, king.bar.GetComponent<RectTransform>().sizeDelta.x, 3);
        Assert.Equal(2 - king.Mood, music.pitch, 3);
        Assert.Equal(king.Mood, (float)king.Animator.values["MoodMeter"]);
        // A mood this low runs out within one command's frame: the music stops, the king's own
        // sound starts and the camera gets its Death trigger.
        king.Mood = 0.00005f;
        host.Run("");
        Assert.False(music.isPlaying);
        Assert.True(king.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(true, Camera.main.GetComponent<Animator>().values["Death"]);
    }

    [Fact]
    public void FlipHidesAnswersAndSwapsHands()
    {
        Host host = Play();
        host.Run("wait 3");
        // After the flip the sleeve reads 1.00, whatever it read before.
        One<SleeveController>().sleeveProgress = 0.5f;
        Assert.Contains("up: Other hand, sleeve 1.00", host.Run("flip"));
        Assert.Null(GameObject.Find("Answers"));
        Assert.True(One<MoodMeter>().lookingAtHand);
        Assert.Contains("up: Hand,", host.Run("flip"));
        Assert.NotNull(GameObject.Find("Answers"));
    }

    [Fact]
    public void SleeveMovesWithinZeroAndOneAndItsSpriteFollows()
    {
        Host host = Play();
        SleeveController sleeve = One<SleeveController>();
        host.Run("sleeve -100");
        // From its starting value, -100 moves the sleeve to 0.8, and the sprite's height is 4.333
        // times that progress.
        Assert.Equal(0.8f, sleeve.sleeveProgress, 3);
        Assert.Equal(4.333f * 0.8f, sleeve.GetComponent<SpriteRenderer>().size.y, 3);
        Assert.Equal(0.1f * 4.33f, sleeve.transform.localPosition.x, 3);
        host.Run("sleeve -1000");
        // Large pushes either way stop at the ends, 0 and 1.
        Assert.Equal(0, sleeve.sleeveProgress);
        host.Run("sleeve 1000");
        Assert.Equal(1, sleeve.sleeveProgress);
    }

    [Fact]
    public void DeathPanelShowsAndDaysLoadUntilQuit()
    {
        Host host = Play();
        Assert.Contains("DEATH PANEL", host.Run("death"));
        Assert.True(GameObject.Find("Death panel").GetComponent<AudioSource>().isPlaying);
        // From Day1, dayover opens Day2.
        Assert.StartsWith("== Day2", host.Run("dayover"));
        Assert.StartsWith("== Lunge", host.Run("lunge"));
        // Lunge has no SceneSwitcher, so quit goes through LungeDeath.
        host.Run("quit");
        Assert.True(host.ended);
    }

    [Fact]
    public void GroupingDropsEmptyLinesAndTextAfterTheLastBreak()
    {
        var display = new JokeDisplay { joke = new Joke { format = new JokeFormat { skeletonText = "a\n\nb _\nc" } } };
        // From the skeleton a\n\nb _\nc, the empty line and the c after the last break are
        // dropped, leaving a group of one piece and a group of two pieces that begins with the
        // text b.
        var lines = (List<List<(JokeFormat.FormatMarkers, object)>>)Call(display, "GroupJokeLine");
        Assert.Equal(new[] { 1, 2 }, lines.Select(line => line.Count));
        Assert.Equal((Text, "b "), lines[1][0]);
    }

    [Fact]
    public void ClickedFillsEverySlotOfTheLastLineUnlessBusy()
    {
        Host host = Play();
        host.Run("wait 3");
        JokeDisplay display = One<JokeDisplay>();
        TalkBox last = display.dialogueBoxes[2].GetComponent<TalkBox>();
        last.text = "______ and ______.";
        Answer cow = display.displayedAnswers[2].GetComponent<Answer>();
        JokeDisplay.busy = true;
        cow.Clicked();
        Assert.Empty(display.chosenAnswers);
        // busy is static, so it is put back here for the tests that follow.
        JokeDisplay.busy = false;
        cow.Clicked();
        // Every slot in the last box is filled with the same answer.
        Assert.Equal("Cow and Cow.", last.text);
    }

    [Fact]
    public void EndJokeScoresEachAnswerAgainstItsOwnSlot()
    {
        Play();
        JokeDisplay display = One<JokeDisplay>();
        MoodMeter king = One<MoodMeter>();
        king.Mood = 0.5f;
        // in and Lettuce are put in each other's slots, so the score is 0 and the mood drops by
        // 0.2, from 0.5 to 0.3.
        display.chosenAnswers.AddRange(new[] { "in", "Lettuce" });
        Call(display, "EndJoke");
        Assert.Equal(0.3f, king.Mood, 3);
    }

    [Fact]
    public void HeardJokeRaisesCapsOrLowersMoodWithItsClip()
    {
        Play();
        MoodMeter king = One<MoodMeter>();
        // Each row holds the start mood, the score out of 2, the mood after and the clip index. A
        // full score adds 0.4 with Laugh (0.3 to 0.7), but capped at 1 it plays Cheer (0.7 to 1).
        // One of two adds 0.2 with Chuckle, and none takes 0.2 away with Groan.
        foreach (var (mood, score, after, clip) in new[] { (0.7f, 2, 1f, 1), (0.3f, 2, 0.7f, 3), (0.3f, 1, 0.5f, 2), (0.3f, 0, 0.1f, 0) })
        {
            king.Mood = mood;
            king.clips.ForEach(source => source.Stop());
            king.HeardJoke(score, 2);
            Assert.Equal(after, king.Mood, 3);
            Assert.True(king.clips[clip].isPlaying);
        }
        Assert.True(king.Animator.values.ContainsKey("FunnyJoke") && king.Animator.values.ContainsKey("NotFunnyJoke"));
    }

    [Fact]
    public void DecreaseMoodDoublesTheBaseLossWhileLookingAndDiesOnce()
    {
        Play();
        MoodMeter king = One<MoodMeter>();
        king.Mood = 0.5f;
        king.DecreaseMood();
        float loss = 0.5f - king.Mood;
        king.lookingAtHand = true;
        king.DecreaseMood();
        // The second call, made while looking at the hand, loses twice the first call's loss, so
        // after both the mood is down three times the first loss.
        Assert.Equal(0.5f - 3 * loss, king.Mood, 5);
        AudioSource lunge = king.GetComponent<AudioSource>();
        king.Mood = 0.0001f;
        king.DecreaseMood();
        Assert.True(lunge.isPlaying);
        lunge.Stop();
        // After dying once, a further drain does not play the lunge sound again.
        king.DecreaseMood();
        Assert.False(lunge.isPlaying);
    }

    [Fact]
    public void ShownHandLetsItsFirstCallPassAndBusyBlocksFlips()
    {
        Host host = Play();
        host.Run("wait 3");
        HandMovement hand = One<HandMovement>();
        JokeDisplay.busy = true;
        // While busy the flip is refused and the hand stays up.
        hand.OnFlipHand(Performed());
        Assert.True(hand.gameObject.activeSelf);
        JokeDisplay.busy = false;
        hand.OnFlipHand(Performed());
        HandMovement other = One<HandMovement>();
        // The first call reaching the newly shown hand passes without flipping; the second one
        // flips back.
        other.OnFlipHand(Performed());
        Assert.True(other.gameObject.activeSelf);
        other.OnFlipHand(Performed());
        Assert.True(hand.gameObject.activeSelf && !other.gameObject.activeSelf);
    }

    [Fact]
    public void LoadNextDayStaysOnTheLastScene()
    {
        Host host = Play();
        host.Run("dayover");
        host.Run("dayover");
        Assert.StartsWith("== Lunge", host.Run("dayover"));
        // Past the last scene, LoadNextDay leaves Lunge in place.
        One<SceneController>().LoadNextDay();
        Assert.StartsWith("== Lunge", host.Run(""));
    }
}
