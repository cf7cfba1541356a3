/*
 * Loads a scene by name after removing the ad and showing any object tagged "loading", and
 * sometimes routes through the Help scene first.
 */
using Prime31.WinPhoneAdProxy;
using UnityEngine;


public class ScreenLoader : MonoBehaviour
{
    /// <summary>
    /// Scene names for LoadLevel.
    /// </summary>
    public static class Level
    {
        public const string Intro = "Intro";
        public const string PlayTrack = "PlayTrack";
    }

    public static void LoadLevel(string name)
    {
        LoadLevel(name, false);
    }

    public static void LoadLevel(string name, bool suppressHelp)
    {
        WinPhoneAd.removeAd();

        GameObject loadingImageObj = GameObject.FindGameObjectWithTag("loading");
        if (loadingImageObj != null)
        {
            loadingImageObj.GetComponent<Renderer>().enabled = true;
        }

        if (!suppressHelp) {
            // Help appears only for PlayTrack, at most three times, and only when exactly 5 or 10
            // tracks are complete. Help.nextScene holds the scene to load afterward, and the
            // raised counter is saved at once so it survives a restart.
            if (name == "PlayTrack" && Settings.Instance.PlayFirstTime < 3) {
                if (Settings.Instance.NumCompletedTracks == 5 || Settings.Instance.NumCompletedTracks == 10) {
                    Help.nextScene = name;
                    Settings.Instance.PlayFirstTime++;
                    Settings.Instance.Write();
                    Application.LoadLevel("Help");
                } else {
                    Application.LoadLevel(name);
                }
            } else {
                Application.LoadLevel(name);
            }
        } else {
            Application.LoadLevel(name);
        }

    }
}
