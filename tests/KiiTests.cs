using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The shared tracks and the global rank, through KiiManager and the
/// Kii stand-in's folder ("kii" under the test's persistentDataPath); and GetRank's rule.</summary>
public class KiiTests
{
    // An object in a bucket of the server's folder, as another player's save left it.
    static void Put(Game g, string bucket, string json)
    {
        Directory.CreateDirectory(Path.Combine(g.Dir, "kii", bucket));
        File.WriteAllText(Path.Combine(g.Dir, "kii", bucket, Path.GetRandomFileName() + ".json"), json);
    }

    [Fact]
    public void ASharedTrackIsMarkedDownloadedAndListedAmongTheCustomTracks()
    {
        using (var g = new Game())
        {
            Put(g, "tracks", "{\"user\":\"ann\",\"name\":\"Hills\",\"data\":\"Hills|0|1/1/2014|0,-2|1.0|20\\nterrain:-20,0|40,0|\\ngascan:10,-1\\n\"}");
            g.Start().Do(g.TapOn("searchBtn"));
            Assert.Contains("Texture \"marked\"", g.Do(g.TapOn("\"Hills\"")));
            Assert.StartsWith("== TrackSelect", g.Do(g.TapOn("downloadBtn")));
            Assert.Equal("Hills", TrackManager.GetTrackAssetsForWorld(3).Single().DisplayName);
        }
    }

    // A new track's share asks its name first; a later share saves what was added since.
    [Fact]
    public void ATrackSharedInTheEditorIsSavedFirstAndListedForDownload()
    {
        using (var g = new Game().Start())
        {
            g.Do(g.TapOn("createBtn"), "wait 0.1");
            g.Do(g.TapOn("share ["));
            g.Do("type Hill", g.TapOn("\"Save\""));
            g.Do(g.TapOn("zombie ["), "tap 500 350", g.TapOn("share ["));
            string[] shared = Directory.GetFiles(Path.Combine(g.Dir, "kii", "tracks")).Select(File.ReadAllText).ToArray();
            Assert.Equal(2, shared.Length);
            Assert.Single(shared, t => t.Contains("zombie:"));
            Assert.Contains("zombie:", File.ReadAllText(Path.Combine(g.Dir, "Hill.custom")));
            Application.LoadLevel("TrackDownload");
            Assert.Contains("Button \"Hill\"", g.Do("wait 0.1"));
        }
    }

    [Fact]
    public void AResultAheadOfEarlierOnesShowsFirstPlaceForAPlayerTheServerDoesNotKnow()
    {
        using (var g = new Game())
        {
            Settings.Instance.PlayerId = "gone";
            Settings.Instance.Write();
            Put(g, "results", "{\"track\":\"City 1\",\"points\":1,\"time\":9}");
            Put(g, "results", "{\"track\":\"City 2\",\"points\":99999,\"time\":9}");
            g.Start().Do(g.TapOn("playBtn"));
            g.Do(g.TapOn("\"City 1\""), "wait 2.5", "place frame 5 1", "key D", "place frame 190 1", "wait 3.5");
            Assert.Contains("globalRank \"1st\"", g.Do("show"));
            Assert.NotEqual("gone", Settings.Instance.PlayerId);
        }
    }

    // Ties: equal points beat only in less time; the player's own result (same points and time,
    // the float time as stored) never beats itself.
    [Fact]
    public void OnlyMorePointsOrEqualPointsInLessTimeBeatAResult()
    {
        using (var g = new Game().Start())
        {
            foreach (var r in new[] { ("T", 500, 9.3f), ("T", 500, 9.28f), ("T", 400, 1f), ("T", 600, 20f), ("U", 900, 1f) })
                KiiManager.Instance.SaveResult(string.Empty, r.Item1, r.Item2, r.Item3);
            KiiManager.Instance.GetRank("T", 500, 9.3f);
            Assert.Equal(2, LevelComplete.rank);
        }
    }
}
