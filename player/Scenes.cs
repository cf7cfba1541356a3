using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds each scene in code, with just the objects, components, tags, layers and inspector
/// fields that its scripts look up or bind. Art and sound are blank placeholders: a name, no
/// pixels. Each group of scenes is in a file of its own.
/// </summary>
public static partial class Scenes
{
    public static void Register()
    {
        RegisterMenus();
        RegisterPlay();
        RegisterResults();
        RegisterEditor();
        RegisterDownload();
    }

    static partial void RegisterMenus();

    static partial void RegisterPlay();

    static partial void RegisterResults();

    static partial void RegisterEditor();

    static partial void RegisterDownload();

    /// <summary>A new object at a world position, under a parent if one is given.</summary>
    public static GameObject Obj(string name, Transform parent, float x, float y, string tag = null, int layer = 0)
    {
        var go = new GameObject(name);
        if (tag != null)
            go.tag = tag;
        go.layer = layer;
        go.transform.parent = parent;
        go.transform.position = new Vector3(x, y, 0f);
        return go;
    }

    /// <summary>A sprite of a given size in world units (its bounds for hit tests).</summary>
    public static tk2dSprite Sprite(string name, Transform parent, float x, float y, string sprite, float w = 1f, float h = 1f)
    {
        GameObject go = Obj(name, parent, x, y);
        go.transform.localScale = new Vector3(w, h, 1f);
        var s = go.AddComponent<tk2dSprite>();
        s.SetSprite(sprite);
        return s;
    }

    public static tk2dTextMesh Text(string name, Transform parent, float x, float y, string text)
    {
        var t = Obj(name, parent, x, y).AddComponent<tk2dTextMesh>();
        t.text = text;
        return t;
    }

    /// <summary>An orthographic camera; UI cameras stand apart from the track, far off at
    /// their own spot, so each sees only its own objects.</summary>
    public static Camera Cam(string name, float x, float y, float size = 5f, string tag = null)
    {
        GameObject go = Obj(name, null, x, y, tag);
        go.transform.position = new Vector3(x, y, -10f);
        var cam = go.AddComponent<Camera>();
        cam.orthographicSize = size;
        return cam;
    }

    /// <summary>The "loading" object that ScreenLoader shows, hidden until then.</summary>
    static void Loading(float x, float y)
    {
        tk2dSprite loading = Sprite("loading", null, x, y, "loading");
        loading.gameObject.tag = "loading";
        loading.GetComponent<Renderer>().enabled = false;
        loading.gameObject.AddComponent<LoadingGraphic>();
    }

    public static AudioClip Clip(string name)
    {
        return new AudioClip(name);
    }

    public static Texture Tex(string name)
    {
        return new Texture { name = name };
    }

    /// <summary>The built-in track files that ship with the game, by folder.</summary>
    public static TextAsset[] Tracks(string folder)
    {
        Assembly game = typeof(Level).Assembly;
        string prefix = "Tracks/" + folder + "/";
        return game.GetManifestResourceNames().Where(n => n.StartsWith(prefix)).OrderBy(n => n)
            .Select(n => Track(n)).ToArray();
    }

    public static TextAsset Track(string resource)
    {
        using (var reader = new StreamReader(typeof(Level).Assembly.GetManifestResourceStream(resource)))
            return new TextAsset(Path.GetFileNameWithoutExtension(resource), reader.ReadToEnd());
    }
}
