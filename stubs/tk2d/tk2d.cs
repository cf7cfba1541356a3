// Stand-in for the 2D Toolkit (tk2d) sprite library, written for this project from the game's
// calls. It is not the library's code. Sprites keep their sprite name, colour and scale, text
// meshes their text; nothing is drawn. The player's printout reads them. Global namespace, as
// the library's classes are.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A sprite's definition within its collection; here just its name.</summary>
public class tk2dSpriteDefinition
{
    public string name;

    public tk2dSpriteDefinition(string name)
    {
        this.name = name;
    }
}

/// <summary>A named sprite collection. The host puts one on a (prefab) object.</summary>
public class tk2dSpriteCollectionData : MonoBehaviour
{
}

/// <summary>A font the game loads as a GameObject resource and takes this component from.</summary>
public class tk2dFontData : MonoBehaviour
{
}

[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour
{
    /// <summary>The sprite shown. The scene builder sets the initial one.</summary>
    public string spriteName = string.Empty;

    public Color color { get; set; } = Color.white;
    public Vector3 scale { get; set; } = Vector3.one;

    public tk2dSpriteDefinition CurrentSprite
    {
        get { return new tk2dSpriteDefinition(spriteName); }
    }

    public tk2dSpriteDefinition GetCurrentSpriteDef()
    {
        return CurrentSprite;
    }

    public void SetSprite(string name)
    {
        spriteName = name ?? string.Empty;
    }

    public void SetSprite(tk2dSpriteCollectionData newCollection, string name)
    {
        SetSprite(name);
    }
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
    public Vector2 dimensions = new Vector2(50f, 50f);
}

public class tk2dTiledSprite : tk2dBaseSprite
{
    public Vector2 dimensions = new Vector2(50f, 50f);
}

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour
{
    /// <summary>Estimated width of one character, in the mesh's units (wordWrapWidth too).</summary>
    public const float CharWidth = 0.6f;

    /// <summary>Estimated height of one line, in the mesh's units.</summary>
    public const float LineHeight = 1f;

    private string _text = string.Empty;

    public string text
    {
        get { return _text; }
        set { _text = value ?? string.Empty; }
    }

    public Color color { get; set; } = Color.white;
    public Vector3 scale { get; set; } = Vector3.one;
    public tk2dFontData font { get; set; }

    /// <summary>Lines wrap past this width (mesh units); 0 for no wrapping.</summary>
    public int wordWrapWidth { get; set; }

    /// <summary>An estimate of the text's size: CharWidth per character, lines broken at
    /// newlines and, word by word, at wordWrapWidth; LineHeight per line; times scale. Centred on
    /// the object.</summary>
    public Bounds GetEstimatedMeshBoundsForString(string str)
    {
        List<int> lines = LineLengths(str ?? string.Empty);
        int widest = 0;
        foreach (int n in lines)
            widest = Math.Max(widest, n);
        float w = widest * CharWidth * Mathf.Abs(scale.x);
        float h = lines.Count * LineHeight * Mathf.Abs(scale.y);
        return new Bounds(Vector3.zero, new Vector3(w, h, 0f));
    }

    // Characters on each line after wrapping.
    List<int> LineLengths(string str)
    {
        int maxChars = wordWrapWidth > 0 ? Math.Max(1, (int)(wordWrapWidth / CharWidth)) : int.MaxValue;
        var result = new List<int>();
        foreach (string line in str.Split('\n'))
        {
            int current = 0;
            foreach (string word in line.Split(' '))
            {
                int needed = current == 0 ? word.Length : current + 1 + word.Length;
                if (current > 0 && needed > maxChars)
                {
                    result.Add(current);
                    current = word.Length;
                }
                else
                {
                    current = needed;
                }
                while (current > maxChars)
                {
                    result.Add(maxChars);
                    current -= maxChars;
                }
            }
            result.Add(current);
        }
        return result;
    }
}

/// <summary>The tk2d camera: it zooms the Camera it sits on (orthographic size / ZoomFactor).</summary>
[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
    public float ZoomFactor { get; set; } = 1f;
}

/// <summary>The sprite animation: with no pixels drawn, Play has nothing to show.</summary>
[RequireComponent(typeof(MeshRenderer))]
public class tk2dSpriteAnimator : MonoBehaviour
{
    public void Play()
    {
    }
}
