using UnityEngine;
using System.Collections.Generic;

public class KiiManager : MonoBehaviour {
	
	static bool loggedIn = false;
	
	private static KiiManager instance;
	
	void Awake()
	{
		// The first instance wins; later copies destroy their whole GameObject. Instance is null
		// until some Awake runs.
		if (instance != null && instance != this) {
			Destroy(this.gameObject);
			return;
		}
		else {
			instance = this;
		}
		
		if (loggedIn) {
			return;
		}
	}
	
	public static KiiManager Instance
    {
        get
        {
            return instance;
        }
    }
	
	public void GetRank(string track, int points, float time)
	{
	}
	
	public void SaveResult(string objUri, string track, int points, float time)
	{
	}

	
	/// <summary>
	/// Returns false for every call.
	/// </summary>
	public bool UploadTrack(string track, string trackData)
	{
		bool filesUploaded = false;
		
		return filesUploaded;
	}
	
	/// <summary>
	/// Returns a new empty list, never null.
	/// </summary>
	public List<DownloadTrackAsset> FindTracksForDownload() {
		
		List<DownloadTrackAsset> tracksFound = new List<DownloadTrackAsset>();
		
		return tracksFound;
	}
	
	void Start()
	{
	}
	
	void Update()
	{
	}
}
