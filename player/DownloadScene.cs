using UnityEngine;

/// <summary>
/// TrackDownload: the tracks shared on the server (TrackDownloadCam lists them through KiiManager,
/// marks them and downloads the marked ones).
/// </summary>
public static partial class Scenes
{
    static partial void RegisterDownload()
    {
        Engine.AddScene("TrackDownload", () =>
        {
            var cam = Cam("TrackDownloadCam", 0f, 0f, tag: "MainCamera").gameObject.AddComponent<TrackDownloadCam>();
            cam.trackSkin = new GUISkin { name = "trackSkin" };
            cam.unmarked = Tex("unmarked");
            cam.marked = Tex("marked");
            cam.inCollection = Tex("inCollection");
            cam.bannerTexture = Tex("downloadBanner");
            cam.downloadBtnStyle = new GUIStyle { name = "downloadBtn" };
            cam.backBtnStyle = new GUIStyle { name = "backBtn" };
        });
    }
}
