using UnityEngine;

/// <summary>The results screen after a track (LevelComplete) and the picture at a world's end
/// with the rate offer (EndOfWorld).</summary>
public static partial class Scenes
{
    static partial void RegisterResults()
    {
        Engine.AddScene("LevelComplete", BuildLevelComplete);
        Engine.AddScene("EndOfWorld", BuildEndOfWorld);
    }

    static void BuildLevelComplete()
    {
        Camera cam = Cam("levelCompleteCam", 0f, 0f, tag: "MainCamera");
        // Transparent at first, so that LevelComplete's FadeIn runs before the animation starts.
        tk2dSprite background = Sprite("background", null, 0f, 0f, "levelComplete1", 16.7f, 10f);
        background.tag = "Background";
        background.color = new Color(1f, 1f, 1f, 0f);

        GameObject results = Obj("levelComplete", null, 0f, 0f);
        var lc = results.AddComponent<LevelComplete>();
        results.AddComponent<AudioSource>().clip = Clip("scoreSound");
        lc.anim = results.AddComponent<Animator>();
        // The results animation: each piece appears in turn once it starts; the stamp only on the
        // improved-result branch.
        for (int piece = 1; piece <= 6; piece++)
            lc.anim.AddEvent(piece == 5 ? "ImprovedResult" : "start", true, 0.3f * piece, "PlayScoreSound", piece);
        lc.trickScore = Text("trickScore", null, -3f, 2f, "0");
        lc.zombieScore = Text("zombieScore", null, -3f, 1f, "0");
        lc.timeScore = Text("timeScore", null, -3f, 0f, "0");
        lc.totalScore = Text("totalScore", null, -3f, -1f, "0");
        lc.finalTime = Text("finalTime", null, 3f, 2f, "0.00");
        lc.globalRank = Text("globalRank", null, 3f, 1f, string.Empty);
        lc.stars = Sprite("stars", null, 3f, 0f, "1star", 3f, 1f);
        lc.improvedResultStamp = Sprite("improvedResult", null, 3f, -1f, "improvedResult", 2f, 1f);
        lc.newBike = Sprite("newBike", null, -6f, -3f, "newBike", 1.5f, 1.5f);
        lc.newRider = Sprite("newRider", null, -4f, -3f, "newRider", 1.5f, 1.5f);
        lc.newTrick = Sprite("newTrick", null, -2f, -3f, "tricks/0", 1.5f, 1.5f);
        foreach (Component c in new Component[] { lc.trickScore, lc.timeScore, lc.totalScore, lc.stars, lc.improvedResultStamp, lc.newBike, lc.newRider, lc.newTrick })
            c.GetComponent<Renderer>().enabled = false;
        foreach (tk2dSprite notice in new[] { lc.newBike, lc.newRider, lc.newTrick })
            notice.gameObject.AddComponent<Animator>();

        // The in-level menu. Menu lets "next" act only while the button's alpha is at most 0.5, so
        // it is drawn half faded.
        var menu = Obj("menu", null, 0f, 0f).AddComponent<Menu>();
        menu.IsMainMenu = false;
        menu.uiCam = cam;
        menu.playBtn = Obj("next", null, 6f, -3.5f);
        menu.playBtn.transform.localScale = new Vector3(2f, 1.5f, 1f);
        var next = menu.playBtn.AddComponent<SpriteRenderer>();
        next.spriteName = "next";
        next.color = new Color(1f, 1f, 1f, 0.5f);
        menu.resetBtn = Sprite("reset", null, 3.5f, -3.5f, "reset", 2f, 1.5f).gameObject;
    }

    /// <summary>Stands in for the offer's refused clip: the offer shrinks to half into the
    /// bottom right corner.</summary>
    class RateOfferClip : MonoBehaviour
    {
        void Shrink()
        {
            transform.position = new Vector3(5f, -3f, 0f);
            transform.localScale = new Vector3(0.5f, 0.5f, 1f);
        }
    }

    static void BuildEndOfWorld()
    {
        Camera cam = Cam("endOfWorldCam", 0f, 0f, tag: "MainCamera");
        GameObject picture = Sprite("endOfWorld", null, 0f, 0f, "EndOfWorld0", 16.7f, 10f).gameObject;
        var end = picture.AddComponent<EndOfWorld>();
        end.uiCam = cam;
        // Off the view until EndOfWorld brings it to the centre.
        end.rateOffer = Obj("rateOffer", null, 0f, -20f);
        end.anim = end.rateOffer.AddComponent<Animator>();
        end.anim.AddEvent("offerRefused", true, 0.5f, "Shrink");
        end.rateOffer.AddComponent<RateOfferClip>();
        Sprite("rateText", end.rateOffer.transform, 0f, -19f, "rateOffer", 8f, 3f);
        end.rateYesBtn = Sprite("rateYes", end.rateOffer.transform, -2f, -22f, "rateYes", 2f, 1f).gameObject;
        end.rateNoBtn = Sprite("rateNo", end.rateOffer.transform, 2f, -22f, "rateNo", 2f, 1f).gameObject;
    }
}
