/*
 * Drives the results screens through the Game harness. Each scene test sets Level.CurrentLevel,
 * and where needed TrackManager.currentWorld, then loads a scene with Application.LoadLevel. It
 * then sends scripted commands through g.Do and checks the screen text that comes back. City and
 * Finish are shared helpers. The last test skips the screens and calls Settings.RecordScore
 * directly to pin down the improvement and unlock rules.
 */
using UnityEngine;
using Xunit;

/// <summary>The results screens (LevelComplete, EndOfWorld) and the score rules they rest on.</summary>
public class ResultTests
{
    static TrackAsset City(int i)
    {
        TrackAsset[] city = TrackManager.GetTrackAssetsForWorld(0);
        // Wraps the index so negatives count from the end: with n City tracks, City(-1) gives (-1
        // + n) % n = n - 1, the last track. This holds only for i no lower than -n.
        return city[(i + city.Length) % city.Length];
    }

    // Plays City 1 from its start to the gascan at x 190, the clock running a while, and waits out
    // the results animation.
    static string Finish(Game g, string seconds)
    {
        g.Do("wait 0.1", "place frame 5 1", "key D", "wait " + seconds, "place frame 190 1");
        // Returns the screen text after the wait, so callers assert on the finished results
        // screen.
        return g.Do("wait 7");
    }

    [Fact]
    public void LevelCompleteShowsAndRecordsTheScoreThenResetsGoesOnAndEscapes()
    {
        // Eight tracks are completed beforehand, so this finish is the ninth, and the first
        // results screen must show newBike.
        using (var g = new Game(completedTracks: 8).Start())
        {
            Level.CurrentLevel = City(0);
            Application.LoadLevel("PlayTrack");
            string screen = Finish(g, "2");
            int points, stars;
            float time;
            Assert.True(Settings.Instance.GetScore("City 1", out points, out stars, out time));
            // With no tricks or zombies, the total is the time score alone, so both must equal the
            // stored points. The time is shown to two decimals.
            foreach (string shown in new[] { "trickScore \"0\"", "zombieScore \"0\"", $"timeScore \"{points}\"", $"totalScore \"{points}\"", $"finalTime \"{time:0.00}\"", "stars [3star]", "newBike [newBike]" })
                Assert.Contains(shown, screen);
            Assert.DoesNotContain("improvedResult", screen);

            g.Do(g.TapOn("reset [reset]"));
            // A shorter second run is reported as an improvement, and the bike unlock is not shown
            // again.
            Assert.Contains("improvedResult [improvedResult]", Finish(g, "1"));
            Assert.DoesNotContain("newBike", g.Player.Screen());
            Assert.StartsWith("== PlayTrack", g.Do(g.TapOn("next @")));
            Assert.Equal("City 2", Level.CurrentLevel.DisplayName);
            // Reloading the scene directly checks that Escape leaves for track selection.
            Application.LoadLevel("LevelComplete");
            Assert.StartsWith("== TrackSelect", g.Do("wait 0.1", "key Escape"));
        }
    }

    [Fact]
    public void AtTheFirstWorldsEndTheRateOfferShrinksOnNoAndYesPlaysTheRatePack()
    {
        using (var g = new Game().Start())
        {
            Level.CurrentLevel = TrackManager.GetTrackAssetsForWorld(2)[0];
            TrackManager.currentWorld = 2;
            Application.LoadLevel("EndOfWorld");
            // The end of world 2 offers no rating, and a tap there goes on to play.
            Assert.DoesNotContain("rateYes", g.Do("wait 0.1"));
            Assert.StartsWith("== PlayTrack", g.Do("tap 400 240"));

            TrackManager.currentWorld = 0;
            // This is the last City track, so Next leads to the first world's end screen.
            Level.CurrentLevel = City(-1);
            Application.LoadLevel("LevelComplete");
            g.Do("wait 0.1");
            Assert.Contains("endOfWorld [EndOfWorld1]", g.Do(g.TapOn("next @")));
            string yes = g.TapOn("rateYes");
            g.Do(g.TapOn("rateNo"), "wait 1");
            // TapOn yields the tap command for the button's current place, so a different command
            // after No shows the Yes button has changed.
            Assert.NotEqual(yes, g.TapOn("rateYes"));
            Assert.StartsWith("== PlayTrack", g.Do(g.TapOn("rateYes")));
            Assert.Equal("Bonus 1", Level.CurrentLevel.DisplayName);
            Assert.True(Settings.Instance.UserRated);
        }
    }

    [Fact]
    public void NextAfterTheLastSpaceTrackWithNoCustomTrackShowsTheEndThenTrackSelect()
    {
        using (var g = new Game(completedTracks: 60).Start())
        {
            TrackManager.currentWorld = 2;
            Level.CurrentLevel = TrackManager.GetTrackAssetsForWorld(2)[20];
            Application.LoadLevel("LevelComplete");
            g.Do("wait 0.1");
            // Index 20 is the last world-2 track here. Next shows the third end screen, and a tap
            // returns to track selection with the world unchanged.
            Assert.Contains("endOfWorld [EndOfWorld3]", g.Do(g.TapOn("next @"), "wait 0.1"));
            Assert.StartsWith("== TrackSelect", g.Do("tap 400 240"));
            Assert.Equal(2, TrackManager.currentWorld);
        }
    }

    [Fact]
    public void ImprovedOnlyOnMorePointsOrSamePointsFasterRiderAt15TricksFrom10()
    {
        using (new Game(completedTracks: 9))
        {
            Settings s = Settings.Instance;
            // RecordScore runs with CurrentLevel set to a minimal one-segment track built from
            // text.
            Level.CurrentLevel = new TrackAsset(new TextAsset("T", "T|0|1/1/2014|0,-2|1.0|20\nterrain:-20,0|40,0|\n"));
            s.RecordScore("T10", 1000, 1, 10f);
            // With nine tracks already completed, the tenth record sets TrickJustUnlocked.
            Assert.True(s.TrickJustUnlocked);
            s.RecordScore("T11", 1000, 1, 10f);
            Assert.Equal(2, s.TricksPerformed);
            // Equal points and time are no improvement, and fewer points lose even with a faster
            // time. Equal points with a lower time, or more points at any time, count as improved.
            Assert.False(s.RecordScore("T10", 1000, 1, 10f));
            Assert.False(s.RecordScore("T10", 999, 1, 5f));
            Assert.True(s.RecordScore("T10", 1000, 1, 9f));
            Assert.True(s.RecordScore("T10", 1001, 1, 20f));
            // T12 to T15 take the count to fifteen, which unlocks a rider and selects rider skin
            // 1.
            for (int i = 12; i <= 15; i++)
                s.RecordScore("T" + i, 1000, 1, 10f);
            Assert.Equal(2, s.TricksPerformed);
            Assert.True(s.RiderJustUnlocked);
            Assert.Equal(1, s.SelectedRiderSkin);
        }
    }
}
