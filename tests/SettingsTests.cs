/*
 * Checks that Settings saves scores and unlock counters to settings2.xml and reads them back after
 * its static state is cleared. It also checks that stored times keep their value under a culture
 * that uses a comma as the decimal separator.
 */
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class SettingsTests
{
    static TrackAsset Track(string name)
    {
        // Builds a minimal named track with one flat terrain segment, used as CurrentLevel before
        // RecordScore.
        return new TrackAsset(new TextAsset(name, name + "|0|1/1/2014|0,-2|1.0|20\nterrain:-20,0|40,0|\n"));
    }

    [Fact]
    public void ScoresAndUnlockCountersSurviveAFreshRead()
    {
        using (var game = new Game())
        {
            for (int i = 1; i <= 9; i++)
            {
                Level.CurrentLevel = Track("T" + i);
                // A first score for a track is not an improvement, so each call returns false.
                Assert.False(Settings.Instance.RecordScore("T" + i, 1000 + i, 2, 12.5f));
            }
            Assert.True(Settings.Instance.BikeJustUnlocked);
            Assert.True(File.Exists(Path.Combine(game.Dir, "settings2.xml")));

            // Clearing statics forces Settings.Instance to be built again, so the asserts below
            // read what was saved.
            Player.ResetStatics(typeof(Settings).Assembly);
            int points, stars;
            float time;
            Assert.True(Settings.Instance.GetScore("T9", out points, out stars, out time));
            Assert.Equal(1009, points);
            Assert.Equal(2, stars);
            Assert.Equal(12.5f, time);
            Assert.Equal(1, Settings.Instance.SelectedBikeSkin);
            Assert.Equal(2, Settings.Instance.NumUnlockedBikes);
            Assert.False(Settings.Instance.IsBikeSkinLocked(1));
            Assert.True(Settings.Instance.IsBikeSkinLocked(2));

            // Scores are kept in the same form whatever the culture: a better time is a new best.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE formats 12.25 as 12,25. At equal points 12.25 beats 12.5, so the stored time
            // must read back as the same number.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Level.CurrentLevel = Track("T9");
                Assert.True(Settings.Instance.RecordScore("T9", 1009, 2, 12.25f));
                Assert.True(Settings.Instance.GetScore("T9", out points, out stars, out time));
            }
            finally
            {
                // Restored in finally so a failed assert cannot leave the culture changed for
                // later tests.
                CultureInfo.CurrentCulture = culture;
            }
            Assert.Equal(12.25f, time);
        }
    }
}
