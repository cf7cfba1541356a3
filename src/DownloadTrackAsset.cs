/*
 * Wraps track text received as a string, with its uploader and vote count, and maps it to a file
 * in the custom tracks folder named uploader_name plus the custom extension. IsInCollection
 * reports whether that file exists, and Save creates the folder if needed, caches the split lines
 * and writes them out.
 */
using UnityEngine;
using System.IO;

/// <summary>
/// Track fetched from a server and saved under the custom tracks folder as user_name.custom.
/// </summary>
public class DownloadTrackAsset : TrackAsset
{
    protected int numVotes;
    protected string user;

    public DownloadTrackAsset(string user, string displayName, string data, int numVotes)
    {
        IsCustom = true;
        this.data = data;
        DisplayName = displayName;
        this.numVotes = numVotes;
        this.user = user;

        customFilePath = string.Format("{0}/{1}_{2}.{3}", Settings.Instance.CustomTracksSaveDir, FileNamePart(user), FileNamePart(DisplayName), TrackManager.CustomTrackExt);
    }

    /// <summary>
    /// Null or empty input comes back unchanged, and string.Format renders a null part as empty.
    /// Slashes are replaced again because the invalid-character set differs by platform, so "a\b/c"
    /// becomes "a_b_c".
    /// </summary>
    private static string FileNamePart(string value)
    {
        if (string.IsNullOrEmpty(value))
            return value;

        foreach (char c in System.IO.Path.GetInvalidFileNameChars())
            value = value.Replace(c, '_');

        return value.Replace('/', '_').Replace('\\', '_');
    }

    public bool IsInCollection
    {
        get
        {
            return File.Exists(customFilePath);
        }
    }

    public bool MarkedForDownload
    {
        get;
        set;
    }

    public void Save()
    {
        if (!Directory.Exists(Settings.Instance.CustomTracksSaveDir))
        {
            Directory.CreateDirectory(Settings.Instance.CustomTracksSaveDir);
        }

        // Caching the lines lets Lines return them without reading the file back; StreamWriter
        // replaces any existing file.
        this._lines = data.Split('\n');

        using (StreamWriter outputFile = new StreamWriter(customFilePath))
        {
            foreach (string line in _lines)
                outputFile.WriteLine(line);
        }
    }
}
