using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// The host's part: builds each scene by name, loads Intro, runs the frame loop, turns typed
/// commands into input and prints what the screen shows.
/// </summary>
public class Player
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    /// <summary>Starts the game afresh: the game's static state as at launch, then Intro.</summary>
    public void Start()
    {
        ResetStatics(typeof(Settings).Assembly);
        Prime31.WinPhoneAdProxy.WinPhoneAd.removeAd();
        Scenes.Register();
        Engine.Boot("Intro");
        Frames(1);
    }

    public bool Quit
    {
        get { return Engine.QuitRequested; }
    }

    // The rider's poses since the last command began, the last one current; the rider is looked
    // up again only once its scene is gone.
    readonly List<int> poses = new List<int>();
    GameObject rider;

    public void Frames(int count)
    {
        for (int i = 0; i < count && !Engine.QuitRequested; i++)
        {
            Engine.Frame();
            if (rider == null)
                rider = GameObject.FindGameObjectWithTag("Rider");
            if (rider == null)
            {
                poses.Clear();
                continue;
            }
            int pose = rider.GetComponent<Animator>().GetInteger("RiderPose");
            if (poses.Count == 0 || poses[poses.Count - 1] != pose)
                poses.Add(pose);
        }
    }

    /// <summary>Runs one command; returns an error text, or null.</summary>
    public string Run(string line)
    {
        string[] a = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0)
            return null;
        if (poses.Count > 1)
            poses.RemoveRange(0, poses.Count - 1);
        try
        {
            switch (a[0])
            {
                case "tap":
                    Input.HostMouse(F(a[1]), F(a[2]), true);
                    Frames(1);
                    Input.HostMouseRelease();
                    Frames(2);
                    return null;
                case "drag":
                    Drag(F(a[1]), F(a[2]), F(a[3]), F(a[4]));
                    return null;
                case "pinch":
                    Pinch(F(a[1]), F(a[2]), F(a[3]), F(a[4]));
                    return null;
                case "scroll":
                    Input.HostScroll(F(a[1]));
                    Frames(2);
                    return null;
                case "key":
                    Input.HostKey(Key(a[1]), true);
                    Frames(1);
                    Input.HostKey(Key(a[1]), false);
                    Frames(2);
                    return null;
                case "hold":
                case "release":
                    Input.HostKey(Key(a[1]), a[0] == "hold");
                    Frames(1);
                    return null;
                case "type":
                    GUI.HostType(line.Trim().Substring(4).Trim());
                    Frames(1);
                    return null;
                case "wait":
                    Frames((int)Math.Round(F(a[1]) / Time.fixedDeltaTime));
                    return null;
                case "place":
                    if (PhysicsHost.Place(a[1], F(a[2]), F(a[3]), a.Length > 4 ? (float?)F(a[4]) : null) == null)
                        return "nothing named " + a[1];
                    Frames(1);
                    return null;
                case "show":
                    return null;
            }
        }
        catch (IndexOutOfRangeException)
        {
            return "missing numbers: " + line;
        }
        catch (FormatException)
        {
            return "not a number: " + line;
        }
        catch (ArgumentException)
        {
            return "no such key: " + line;
        }
        return "unknown command: " + a[0];
    }

    static float F(string s)
    {
        return float.Parse(s, Inv);
    }

    static KeyCode Key(string name)
    {
        return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
    }

    void Drag(float x1, float y1, float x2, float y2)
    {
        const int steps = 10;
        Input.HostMouse(x1, y1, true);
        Frames(1);
        for (int i = 1; i <= steps; i++)
        {
            Input.HostMouse(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps, true);
            Frames(1);
        }
        Input.HostMouseRelease();
        Frames(2);
    }

    // Two fingers about a centre, their distance going from one length to another.
    void Pinch(float cx, float cy, float from, float to)
    {
        const int steps = 10;
        for (int i = 0; i <= steps; i++)
        {
            float half = (from + (to - from) * i / steps) / 2f;
            TouchPhase phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved;
            Input.HostTouches(new[]
            {
                new Touch { fingerId = 0, position = new Vector2(cx - half, cy), phase = phase },
                new Touch { fingerId = 1, position = new Vector2(cx + half, cy), phase = phase }
            });
            Frames(1);
        }
        Input.HostTouches(new Touch[0]);
        Frames(2);
    }

    /// <summary>What the screen shows: the scene and clock, the GUI controls, what each camera
    /// sees (with the particle effects playing), the rider's poses during the last command and the
    /// bike's motion, the ad banner and the music.</summary>
    public string Screen()
    {
        var sb = new StringBuilder();
        sb.AppendFormat(Inv, "== {0}  t={1:0.00}s\n", Application.loadedLevelName, Time.timeSinceLevelLoad);
        // Controls drawn twice a frame show once, those at one point on one line, and those
        // scrolled off the screen not at all.
        foreach (var at in GUI.Drawn.Where(r => OnScreen(r.Point)).GroupBy(r => string.Format(Inv, "@{0:0},{1:0}", r.Point.x, r.Point.y)))
        {
            sb.AppendFormat("  gui {0} {1}\n", string.Join(" + ", at.Select(r => string.Format("{0} \"{1}\"{2}",
                r.Kind, string.IsNullOrEmpty(r.Text) ? r.Style : r.Text, r.Selected ? " (selected)" : "")).Distinct()), at.Key);
        }
        foreach (Camera cam in Camera.allCameras)
        {
            var seen = new List<string>();
            foreach (Renderer rend in Engine.LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Renderer>()))
            {
                if (!rend.enabled)
                    continue;
                string what = Describe(rend);
                if (what == null)
                {
                    what = Mesh(cam, rend);
                    if (what != null)
                        seen.Add(what);
                    continue;
                }
                Vector3 p = cam.WorldToScreenPoint(rend.transform.position);
                if (!OnScreen(p))
                    continue;
                seen.Add(string.Format(Inv, "{0} @{1:0},{2:0}", what, p.x, p.y));
            }
            if (seen.Count == 0)
                continue;
            sb.AppendFormat("  camera {0}:\n", cam.name);
            foreach (var g in seen.GroupBy(s => s.Contains(" @") ? s.Substring(0, s.IndexOf(" @")) : s))
                sb.AppendFormat("    {0}{1}\n", g.Count() > 1 ? g.Count() + "x " + g.Key : g.First(), "");
        }
        GameObject frame = GameObject.FindGameObjectWithTag("frame");
        if (poses.Count > 0 && frame != null)
        {
            Rigidbody2D body = frame.GetComponent<Rigidbody2D>();
            sb.AppendFormat(Inv, "  rider pose {0}, bike velocity ({1:0.0}, {2:0.0}), angular velocity {3:0.0}\n",
                string.Join(" -> ", poses), body.velocity.x, body.velocity.y, body.angularVelocity);
        }
        if (Prime31.WinPhoneAdProxy.WinPhoneAd.CurrentAd != null)
            sb.AppendFormat("  ad banner {0}\n", Prime31.WinPhoneAdProxy.WinPhoneAd.CurrentAd.adUnitId);
        GameObject music = GameObject.Find("MusicManager");
        AudioSource src = music == null ? null : music.GetComponent<AudioSource>();
        if (src != null && src.isPlaying && src.clip != null)
            sb.AppendFormat(Inv, "  music {0} (volume {1:0.0})\n", src.clip.name, src.volume);
        return sb.ToString();
    }

    static bool OnScreen(Vector2 p)
    {
        return p.x >= 0 && p.x <= UnityEngine.Screen.width && p.y >= 0 && p.y <= UnityEngine.Screen.height;
    }

    // A mesh (the terrain) by its tag and material, from the low to the high end of its bounds on the
    // screen; null when it lies off the screen.
    static string Mesh(Camera cam, Renderer rend)
    {
        MeshFilter filter = rend.GetComponent<MeshFilter>();
        Vector3[] v = filter == null || filter.mesh == null || rend.material == null ? new Vector3[0] : filter.mesh.vertices;
        if (v.Length == 0)
            return null;
        v = v.Select(p => cam.WorldToScreenPoint(rend.transform.TransformPoint(p))).ToArray();
        var low = new Vector2(v.Min(p => p.x), v.Min(p => p.y));
        var high = new Vector2(v.Max(p => p.x), v.Max(p => p.y));
        if (high.x < 0 || high.y < 0 || low.x > UnityEngine.Screen.width || low.y > UnityEngine.Screen.height)
            return null;
        return string.Format(Inv, "{0} {1} <{2}> {3:0},{4:0} to {5:0},{6:0}", rend.name, rend.tag, rend.material.name, low.x, low.y, high.x, high.y);
    }

    static string Describe(Renderer rend)
    {
        GameObject go = rend.gameObject;
        if (rend is ParticleSystemRenderer)
            return go.GetComponent<ParticleSystem>().isPlaying ? go.name + " (particles)" : null;
        var text = go.GetComponent<tk2dTextMesh>();
        if (text != null)
            return string.Format("{0} \"{1}\"", go.name, (text.text ?? string.Empty).Replace("\n", " / "));
        var sprite = go.GetComponent<tk2dBaseSprite>();
        if (sprite != null)
            return string.Format("{0} [{1}]", go.name, sprite.CurrentSprite.name);
        return go.GetComponent<SpriteRenderer>() != null ? go.name : null;
    }

    static Dictionary<FieldInfo, object> launchStatics;

    /// <summary>Puts every static field of the game's types back as at launch, so that one
    /// process can start the game afresh (the tests do). The first call takes the launch values.</summary>
    public static void ResetStatics(Assembly game)
    {
        if (launchStatics == null)
        {
            launchStatics = new Dictionary<FieldInfo, object>();
            foreach (Type t in game.GetTypes().Where(t => !t.IsGenericTypeDefinition))
            {
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsLiteral && !f.IsInitOnly)
                        launchStatics[f] = Copy(f.GetValue(null));
                }
            }
        }
        foreach (var pair in launchStatics)
            pair.Key.SetValue(null, Copy(pair.Value));
    }

    // Collections are copied so that the launch values stay as they were.
    static object Copy(object value)
    {
        if (value is Array)
            return ((Array)value).Clone();
        if (value is System.Collections.ICollection && value.GetType().IsGenericType)
            return Activator.CreateInstance(value.GetType(), value);
        return value;
    }
}
