/*
 * Holds a track's text as lines, taken either from a bundled TextAsset or from a custom file path.
 * Lines are split on first access and cached in _lines: custom tracks read the file, others split
 * the stored text. The display name is the part of the first line before '|'.
 */
using UnityEngine;
using System.IO;

public class TrackAsset
{
    protected TextAsset ta;
    protected string[] _lines = null;
    /**
     * Set for custom levels
     */
    protected string customFilePath = string.Empty;

    protected string data = string.Empty;

    public TrackAsset()
    {
    }

    public TrackAsset(TextAsset ta)
    {
        IsCustom = false;
        this.ta = ta;
        data = ta.text;
        DisplayName = DisplayNameForTrack(ta);
    }

    /// <summary>
    /// Reads the file's first line at once, so a missing file throws here and an empty one makes
    /// ReadLine return null.
    /// </summary>
    public TrackAsset(string customFilePath)
    {
        IsCustom = true;
        this.customFilePath = customFilePath;
        DisplayName = DisplayNameForCustomTrack(customFilePath);
    }

    public TrackAsset(string customFilePath, string displayName)
    {
        IsCustom = true;
        this.customFilePath = customFilePath;
        DisplayName = displayName;
    }

    public string DisplayName
    {
        get;
        protected set;
    }

    public string[] Lines
    {
        get
        {
            if (_lines == null)
            {
                if (IsCustom)
                {
                    using (StreamReader sr = new StreamReader(customFilePath))
                    {
                        // Splitting on '\n' alone keeps any '\r', and a trailing newline yields an
                        // empty last line.
                        _lines = sr.ReadToEnd().Split('\n');
                    }
                }
                else
                {
                    _lines = data.Split('\n');
                }
            }
            return _lines;
        }

        set
        {
            _lines = value;
        }
    }

    public string Path
    {
        get
        {
            return customFilePath;
        }
    }

    public string DataAsString()
    {
        string temp = string.Empty;

        foreach (string line in Lines)
        {
            // Omit empty lines. (happens when the track is congested with blocks.)
            // Server doesn't like them.
            if (line.Length > 0)
            {
                // Trim also removes '\r': lines "a|1\r", "" and "b" become "a|1\nb\n".
                temp += line.Trim();
                temp += "\n";
            }
        }

        return temp;
    }

    public bool IsCustom
    {
        get;
        protected set;
    }

    protected string DisplayNameForTrack(TextAsset ta)
    {
        string[] lines = ta.text.Split('\n');
        // "Name|3|x" gives "Name"; a first line without '|' is returned whole.
        return lines[0].Split('|')[0];
    }

    protected string DisplayNameForCustomTrack(string track)
    {
        string result = "ERROR";

        using (StreamReader sr = new StreamReader(track))
        {
            result = sr.ReadLine().Split('|')[0];
        }

        return result;
    }
}
