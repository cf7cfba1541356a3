using System;
using UnityEngine;

/// <summary>
/// One short example for the components that no scene of the game uses: each goes on an object
/// with just what it reads, frames run with input where it takes any, and a line or two tells
/// what it did.
/// </summary>
public static class Example
{
    static Rigidbody2D frame;
    static FollowCam followCam;
    static Trackball ball;

    public static void Main()
    {
        Engine.AddScene("Example", Build);
        Engine.Boot("Example");

        Ride(50, 0f);
        Console.WriteLine("FollowCam: bike on the ground at " + frame.transform.position + ", camera at " + followCam.transform.position);
        Ride(100, 5f);
        Console.WriteLine("FollowCam: bike 2 s in the air at " + frame.transform.position + ", camera at " + followCam.transform.position);
        Ride(60, 0f, -0.1f);
        Ride(2, 0f);
        Console.Write("FollowCam: back 6 units, then 0.2 forward: going backwards " + followCam.goingBackwards);
        Ride(43, 0f);
        Console.WriteLine(", at 4.5 forward: " + followCam.goingBackwards);

        // A swipe up and right on the pad, as touches; it acts once the finger leaves the pad.
        Swipe(new Vector2(350f, 200f), new Vector2(420f, 260f));
        Console.WriteLine("Touchpad: swipe (350,200)->(420,260): frame angularVelocity " + frame.angularVelocity.ToString("F1") + ", velocity " + frame.velocity);

        // A mouse drag to the right spins the ball, whose spin turns the frame every step.
        ball.enabled = true;
        float before = frame.angularVelocity;
        Input.HostMouse(100f, 240f, true);
        Frames(2);
        Input.HostMouse(250f, 240f, true);
        Engine.Frame();
        Input.HostMouseRelease();
        Frames(12);
        Console.WriteLine("Trackball: drag (100,240)->(250,240): ball spin " + ball.GetComponent<Rigidbody>().angularVelocity + ", frame angularVelocity " + before.ToString("F1") + " -> " + frame.angularVelocity.ToString("F1"));
        ball.enabled = false;
        // A tap of one step on the pad, then a sub-pixel swipe.
        Input.HostTouches(new[] { new Touch { position = new Vector2(380f, 230f) } });
        Engine.Frame();
        Input.HostTouches(new Touch[0]);
        Engine.Frame();
        Swipe(new Vector2(350f, 200f), new Vector2(350.5f, 200f));
        Console.WriteLine("Touchpad: a tap, then swipe (350,200)->(350.5,200): frame angularVelocity " + frame.angularVelocity.ToString("F1"));

        var looped = new GameObject("loopedEffect");
        looped.AddComponent<CFX3_Demo_Translate>();
        looped.AddComponent<CFX3_AutoStopLoopedEffect>().GetComponent<ParticleSystem>().Play();
        Frames(100);
        Console.WriteLine("CFX3_AutoStopLoopedEffect: at 2 s playing " + looped.GetComponent<ParticleSystem>().isPlaying + ", moved to " + looped.transform.position);
        Frames(50);
        Console.WriteLine("  at 3 s playing " + looped.GetComponent<ParticleSystem>().isPlaying + ", CFX3_Demo_Translate enabled " + looped.GetComponent<CFX3_Demo_Translate>().enabled + ", stopped at " + looped.transform.position);

        var burst = new GameObject("burst").AddComponent<CFX_AutoDestructShuriken>();
        var kept = new GameObject("keptBurst").AddComponent<CFX_AutoDestructShuriken>();
        kept.OnlyDeactivate = true;
        foreach (var fx in new[] { burst, kept })
        {
            fx.GetComponent<ParticleSystem>().loop = false;
            fx.GetComponent<ParticleSystem>().Play();
        }
        Frames(80);
        Console.WriteLine("CFX_AutoDestructShuriken: 1 s burst after 1.6 s: destroyed " + (burst == null) + "; with OnlyDeactivate: kept " + (kept != null) + ", active " + kept.gameObject.activeSelf);

        var effect = new GameObject("effect");
        var sparks = Scenes.Obj("sparks", effect.transform, 0f, 0f).AddComponent<ParticleSystem>();
        effect.AddComponent<CFX_ShurikenThreadFix>();
        Console.WriteLine("CFX_ShurikenThreadFix: on enable, child emission " + sparks.enableEmission + ", playing " + sparks.isPlaying);
        Engine.Frame();
        Console.WriteLine("  a frame later, emission " + sparks.enableEmission + ", playing " + sparks.isPlaying);

        var demoCam = Scenes.Cam("demoCamera", 0f, 0f);
        var turn = demoCam.gameObject.AddComponent<CFX_Demo_RotateCamera>();
        turn.rotationCenter = Scenes.Obj("centre", null, 0f, 0f).transform;
        Console.WriteLine("CFX_Demo_RotateCamera: camera at " + demoCam.transform.position + " facing " + demoCam.transform.forward);
        float start = Time.time;
        Frames(150);
        Console.WriteLine("  after " + (Time.time - start).ToString("F1") + " s: at " + demoCam.transform.position + " facing " + demoCam.transform.forward + ", turned " + demoCam.transform.eulerAngles.y.ToString("F0") + " deg round the centre");
    }

    static void Swipe(Vector2 from, Vector2 to)
    {
        Input.HostTouches(new[] { new Touch { position = from } });
        Engine.Frame();
        Input.HostTouches(new[] { new Touch { position = to } });
        Engine.Frame();
        Input.HostTouches(new Touch[0]);
        Engine.Frame();
    }

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
            Engine.Frame();
    }

    /// <summary>Moves the bike dx units a frame (0.1 forward unless told), at a height over the ground.</summary>
    static void Ride(int frames, float y, float dx = 0.1f)
    {
        for (int i = 0; i < frames; i++)
        {
            frame.transform.position = new Vector3(frame.transform.position.x + dx, y, 0f);
            Engine.Frame();
        }
    }

    static void Build()
    {
        GameObject ground = Scenes.Obj("ground", null, 0f, -1f, null, Utils.GROUND);
        ground.AddComponent<BoxCollider2D>().size = new Vector2(1000f, 1f);

        // Only the bike's frame body is used; the Bike stays disabled, so its Start (which looks
        // up the parts of a whole bike) does not run.
        frame = Scenes.Obj("frame", null, 0f, 0f).AddComponent<Rigidbody2D>();
        var bike = frame.gameObject.AddComponent<Bike>();
        bike.frame = frame;
        bike.enabled = false;
        var check = frame.gameObject.AddComponent<Groundcheck>();
        check.frame = frame.transform;
        check.backWheel = Scenes.Obj("backWheel", frame.transform, -1f, -0.2f).transform;
        check.frontWheel = Scenes.Obj("frontWheel", frame.transform, 1f, -0.2f).transform;
        // Groundcheck and FollowCam ask the tagged rider (fire clock, death time).
        Scenes.Obj("rider", null, 0f, 0f, "Rider").AddComponent<Rider>().enabled = false;

        Camera cam = Scenes.Cam("MainCamera", 0f, 0f, 5f, "MainCamera");
        cam.gameObject.AddComponent<tk2dCamera>();
        followCam = cam.gameObject.AddComponent<FollowCam>();
        followCam.xOffset = 2f;
        followCam.minXAndY = new Vector2(-100f, -100f);
        followCam.maxXAndY = new Vector2(100f, 100f);
        followCam.followObj = frame.gameObject;
        followCam.groundCheck = check;
        followCam.cameraTracker = Scenes.Obj("cameraTracker", null, 0f, 0f);

        // The pad (4 x 4 units) and the ball stand apart, in their own UI camera's view.
        Camera uiCam = Scenes.Cam("uiCam", 1000f, 0f);
        var pad = Scenes.Sprite("touchpad", null, 1000f, 0f, "pad", 4f, 4f).gameObject.AddComponent<Touchpad>();
        pad.gameObject.AddComponent<Rigidbody>();
        pad.uiCam = uiCam;
        pad.bike = bike;
        ball = Scenes.Obj("trackball", null, 1000f, 3f).AddComponent<Trackball>();
        ball.gameObject.AddComponent<Rigidbody>();
        ball.uiCam = uiCam;
        ball.bike = bike;
        ball.enabled = false;
    }
}
