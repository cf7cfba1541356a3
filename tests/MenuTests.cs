/*
 * Tests start the game in a fresh data folder and walk its menus by tapping what the printout
 * shows: the first-launch comic, the main menu buttons, track select with scores, locks and
 * scrolling, options, help, about and its store, settings kept across runs, world ambience and the
 * rule that opens worlds. Scenes outside these menus are replaced by camera-only builders after
 * each Start, so only their loading is checked. A second Start on the same Game reads back what
 * the first run saved.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>The menu screens, driven through the player.</summary>
public class MenuTests
{
    // Scenes that other parts build stand here as a bare camera: these tests see only that the
    // menus ask for them. The next Start registers the real ones again.
    static void Stand(params string[] scenes)
    {
        // Each name gets a builder that makes only a main camera, so loading it shows a bare
        // screen; call this after Start, which registers the real builders again.
        foreach (string s in scenes)
            Engine.AddScene(s, () => Scenes.Cam(s, 0f, 0f, 5f, "MainCamera"));
    }

    // Taps each named thing in turn, each found on the screen that the tap before left.
    static string Tap(Game g, params string[] what)
    {
        // TapOn reads the screen that the previous tap left, so one list of names can cross from
        // one scene into the next.
        foreach (string w in what)
            g.Do(g.TapOn(w));
        return g.Player.Screen();
    }

    static string Taps(Game g, string what, int times)
    {
        // Taps the same name the given number of times, each time on the newest screen.
        return Tap(g, Enumerable.Repeat(what, times).ToArray());
    }

    [Fact]
    public void FirstLaunchShowsTheComicAndEscapeQuitsTheMainMenu()
    {
        using (var g = new Game(playFirstTime: 0))
            Assert.StartsWith("== Comic", g.Start().Do("show"));
        using (var g = new Game())
        {
            Assert.Contains("playBtn [play]", g.Start().Do("show"));
            g.Do("key Escape");
            Assert.True(g.Player.Quit);
        }
    }

    [Fact]
    public void MainMenuButtonsLoadTheirScenesAndRateAddsThePack()
    {
        using (var g = new Game())
        {
            foreach (string b in new[] { "playBtn TrackSelect", "optionsBtn Options", "createBtn Editor", "searchBtn TrackDownload", "storyBtn Comic", "learnBtn Help", "aboutBtn About" })
            {
                // Start returns to the main menu on each round and re-registers every scene, so
                // Editor and TrackDownload are swapped out again after it; each pair is a button
                // and the scene it must load.
                g.Start();
                Stand("Editor", "TrackDownload");
                g.Do(g.TapOn(b.Split(' ')[0]));
                Assert.Equal(b.Split(' ')[1], Application.loadedLevelName);
            }
            Tap(g.Start(), "rateBtn");
            Assert.True(Settings.Instance.UserRated);
            // World 0 holds 21 tracks before rating, so index 21 is the first of the pack's three.
            Assert.Equal("Bonus 1", TrackManager.GetTrackAssetsForWorld(0)[21].DisplayName);
        }
    }

    [Fact]
    public void TrackSelectShowsScoresLocksAndPlaysAnOpenTrack()
    {
        using (var g = new Game())
        {
            // With City 1 as the current level and a 3-star, 1234-point record for it, the list
            // must show that score and that star texture.
            Level.CurrentLevel = new TrackAsset(Scenes.Tracks("world1")[0]);
            Settings.Instance.RecordScore("City 1", 1234, 3, 10f);
            g.Start();
            Stand("PlayTrack");
            string s = Tap(g, "playBtn");
            Assert.Contains("Label \"1234\"", s);
            Assert.Contains("Texture \"stars3\"", s);
            Assert.Equal(2, Regex.Matches(s, "Toolbar \"locked\"").Count); // worlds 1 and 2
            Assert.Equal(18, Regex.Matches(s, "Texture \"locked\"").Count); // on screen: all but City 1 and City 2
            Assert.Contains("ad banner", s);
            // City 3 is locked with no tracks completed, so tapping it leaves track select
            // showing.
            Assert.StartsWith("== TrackSelect", Tap(g, "\"City 3\""));
            string row2 = g.TapOn("\"City 6\"");
            g.Do("drag 400 200 400 260");
            // Dragging the list 60 px down moves City 6, so its tap points read before and after
            // the drag must differ.
            Assert.NotEqual(row2, g.TapOn("\"City 6\""));
            Assert.DoesNotContain("ad banner", g.Do("key Escape"));
            Assert.Equal("Intro", Application.loadedLevelName);
            Tap(g, "playBtn");
            Assert.Contains("\"TRACKS YOU CREATE OR DOWNLOAD WILL BE AVAILABLE HERE\"", Tap(g, "customWorld"));
            Assert.StartsWith("== Intro", Tap(g, "\"backBtn\""));
            Tap(g, "playBtn", "cityWorld");
            Tap(g, "\"City 2\"");
            Assert.Equal("PlayTrack", Application.loadedLevelName);
            Assert.Equal("City 2", Level.CurrentLevel.DisplayName);
        }
    }

    [Fact]
    public void OptionsBrowseWithLocksAndBackKeepsOnlyUnlockedChoices()
    {
        using (var g = new Game(completedTracks: 9))
        {
            Tap(g.Start(), "optionsBtn");
            string s = Tap(g, "bikeNextBtn");
            // Nine completed tracks open the second bike, so it shows with no lock, while the next
            // rider still carries one.
            Assert.Contains("bikeDisplay [bike2]", s);
            Assert.DoesNotContain("bikeLock", s);
            Assert.Contains("riderLock [lock]", Tap(g, "riderNextBtn"));
            Assert.Contains("trickDisplay [tricks/4]", Tap(g, "trickBackBtn"));
            Assert.Contains("soundBtn [soundOff]", Tap(g, "soundBtn"));
            Assert.StartsWith("== Intro", Tap(g, "backBtn"));
            // Back applies the bike shown (index 1) and the sound mute, but the rider stays 0
            // because the one shown was locked.
            Assert.Equal(1, Settings.Instance.SelectedBikeSkin);
            Assert.Equal(0, Settings.Instance.SelectedRiderSkin);
            Assert.True(Settings.Instance.SoundMuted);
            // Escape saves but does not apply the bike shown.
            Tap(g, "optionsBtn", "bikeBackBtn");
            Assert.StartsWith("== Intro", g.Do("key Escape"));
            Assert.Equal(1, Settings.Instance.SelectedBikeSkin);
        }
    }

    [Fact]
    public void HelpTurnsItsPagesAndShowsThoseForThisPlayFirstTime()
    {
        using (var g = new Game())
        {
            string s = Tap(g.Start(), "learnBtn");
            Assert.Contains("page0 [help/0]", s);
            Assert.DoesNotContain("thumb", s);
            Assert.Contains("thumb [thumb]", g.Do("tap 400 240"));
            s = Taps(g, "page", 5);
            Assert.Contains("page6 [help/6]", s);
            Assert.Contains("trickButtons", s);
            Assert.DoesNotContain("controls", s);
            Assert.StartsWith("== Intro", g.Do("tap 400 240"));
        }
        // Before the 6th track Help shows pages 3 to 5, then goes on to the track.
        using (var g = new Game(playFirstTime: 1, completedTracks: 5))
        {
            g.Start();
            Stand("PlayTrack");
            // With PlayFirstTime 1, tapping a track opens Help at page 3 instead of the track;
            // three page taps finish it, load the track and raise PlayFirstTime to 2.
            Assert.Contains("page3 [help/3]", Tap(g, "playBtn", "\"City 1\""));
            Taps(g, "page", 3);
            Assert.Equal("PlayTrack", Application.loadedLevelName);
            Assert.Equal(2, Settings.Instance.PlayFirstTime);
        }
    }

    [Fact]
    public void ComicPagesAndItsEndOnTheFirstPlayGoThroughHelpToTheDefaultTrack()
    {
        using (var g = new Game(playFirstTime: 0))
        {
            g.Start();
            Stand("PlayTrack");
            Assert.Contains("page [comic/1]", g.Do("tap 400 240"));
            Assert.Contains("page [comic/0]", Tap(g, "backBtn"));
            // Ten next taps from page 0 reach page 10, and one more opens Help.
            Assert.Contains("page [comic/10]", Taps(g, "nextBtn", 10));
            Assert.StartsWith("== Help", Tap(g, "nextBtn"));
            Taps(g, "page", 3);
            Assert.Equal("PlayTrack", Application.loadedLevelName);
            // No level was picked, so CurrentLevel stays null while PlayTrack loads; PlayFirstTime
            // is now 1.
            Assert.Null(Level.CurrentLevel);
            Assert.Equal(1, Settings.Instance.PlayFirstTime);
        }
        using (var g = new Game())
        {
            Assert.StartsWith("== Intro", Tap(g.Start(), "storyBtn", "skipBtn"));
            Assert.StartsWith("== Intro", Tap(g, "storyBtn", "backBtn"));
        }
    }

    [Fact]
    public void AboutDonateAsksTheStoreThenMakesTheUserProForThisRunOrForGoodWhenPaid()
    {
        using (var g = new Game())
        {
            Assert.StartsWith("== Intro", Tap(g.Start(), "aboutBtn", "backBtn"));
            Tap(g, "aboutBtn");
            // The store answers unpaid; About sets IsProUser anyway (not saved) and goes on.
            string s = Tap(g, "donateBtn");
            Assert.StartsWith("== Intro", s);
            Assert.Contains("proMark", s);
            Assert.False(Settings.Instance.IsProUser);
            Assert.DoesNotContain("ad banner", Tap(g, "playBtn"));
        }
        using (var g = new Game())
        {
            // A store that answers paid: the pro edition is saved and kept on the next launch.
            Prime31.WinPhoneStore.Store.TestAnswersPaid = true;
            // The flag is static, so it is cleared in finally to keep later tests on an unpaid
            // store.
            try { Tap(g.Start(), "aboutBtn", "donateBtn"); }
            finally { Prime31.WinPhoneStore.Store.TestAnswersPaid = false; }
            // A fresh Start reloads settings from the folder; proMark still showing means the paid
            // state was written.
            Assert.Contains("proMark", g.Start().Do("show"));
            Assert.DoesNotContain("ad banner", Tap(g, "playBtn"));
        }
    }

    [Fact]
    public void MuteSkinAndRatingAreKeptForTheNextRun()
    {
        using (var g = new Game(completedTracks: 9))
        {
            Tap(g.Start(), "optionsBtn", "bikeNextBtn", "musicBtn", "backBtn", "rateBtn");
            // Settings now come from the files the first run wrote.
            string s = g.Start().Do("show"); // a second run on the same folder
            Assert.DoesNotContain("music ", s);
            Assert.Equal(1, Settings.Instance.SelectedBikeSkin);
            // The 21 built-in tracks plus the rate pack's 3.
            Assert.Equal(24, TrackManager.GetTrackAssetsForWorld(0).Length);
            Assert.Contains("musicBtn [musicOff]", Tap(g, "optionsBtn"));
        }
    }

    [Fact]
    public void AWorldPickedOnAnEarlierRunCanBePickedAgain()
    {
        using (var g = new Game(completedTracks: 21))
        {
            Tap(g.Start(), "playBtn", "parkWorld");
            Tap(g.Start(), "playBtn");
            Assert.Contains("\"Park 1\"", Tap(g, "parkWorld"));
        }
    }

    [Fact]
    public void EachWorldPlaysItsAmbienceAndMuteStopsIt()
    {
        using (var g = new Game(completedTracks: 21))
        {
            Assert.Contains("music cityAmbience", g.Start().Do("show"));
            Tap(g, "playBtn");
            Assert.Contains("music parkAmbience", Tap(g, "parkWorld"));
            Tap(g, "\"backBtn\"", "optionsBtn");
            Assert.DoesNotContain("music ", Tap(g, "musicBtn"));
            Assert.Contains("music parkAmbience", Tap(g, "musicBtn"));
        }
    }

    [Fact]
    public void AWorldOpensWhenAsManyTracksAreCompletedAsTheWorldsBeforeItHold()
    {
        using (var g = new Game(completedTracks: 20))
        {
            g.Start();
            // World 1 needs as many completed tracks as world 0 holds: 20 is one short of 21.
            Assert.True(TrackManager.WorldIsLocked(1));
            Settings.Instance.NumCompletedTracks = 21;
            Assert.False(TrackManager.WorldIsLocked(1));
            Assert.True(TrackManager.WorldIsLocked(2));
            Assert.False(TrackManager.WorldIsLocked(3));
            Tap(g, "rateBtn"); // the rate pack's 3 tracks join world 0
            // After rating, world 0 holds 24, so 21 completed tracks no longer open world 1.
            Assert.True(TrackManager.WorldIsLocked(1));
        }
    }
}
