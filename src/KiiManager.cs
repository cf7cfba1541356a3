using UnityEngine;
using System;
using System.Collections.Generic;
using KiiCorp.Cloud.Storage;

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
		// The first run registers a pseudo user (no name or password) and keeps its access token
		// as the PlayerId; later runs sign the same user in with it, or register anew when the
		// server does not know it.
		Kii.Initialize("bikegame", "bikegame", Kii.Site.US);
		if (Settings.Instance.PlayerId.Length > 0) {
			try {
				KiiUser.LoginWithToken(Settings.Instance.PlayerId);
			}
			catch (CloudException e) {
				Utils.Log(e.Message);
				Settings.Instance.PlayerId = string.Empty;
			}
		}
		if (Settings.Instance.PlayerId.Length == 0) {
			KiiUser.RegisterAsPseudoUser();
			Settings.Instance.PlayerId = KiiUser.AccessToken;
			Settings.Instance.Write();
		}
		loggedIn = true;
	}
	
	public static KiiManager Instance
    {
        get
        {
            return instance;
        }
    }
	
	/// <summary>
	/// Sets LevelComplete.rank to the number of results on the track that beat this one: more
	/// points, or equal points in less time, as Settings.RecordScore judges a high score.
	/// </summary>
	public void GetRank(string track, int points, float time)
	{
		KiiClause beats = KiiClause.Or(KiiClause.GreaterThan("points", points),
			KiiClause.And(KiiClause.Equals("points", points), KiiClause.LessThan("time", time)));
		LevelComplete.rank = Kii.Bucket("results").Count(new KiiQuery(KiiClause.And(KiiClause.Equals("track", track), beats)));
	}
	
	/// <summary>
	/// Adds a new result object for this player on every call; objUri is not read.
	/// </summary>
	public void SaveResult(string objUri, string track, int points, float time)
	{
		KiiObject result = Kii.Bucket("results").NewKiiObject();
		result["track"] = track;
		result["points"] = points;
		result["time"] = time;
		result["user"] = KiiUser.CurrentUser.ID;
		result.Save();
	}

	
	/// <summary>
	/// Shares the track with every player; false when the server did not save it.
	/// </summary>
	public bool UploadTrack(string track, string trackData)
	{
		bool filesUploaded = false;
		KiiObject obj = Kii.Bucket("tracks").NewKiiObject();
		obj["name"] = track;
		obj["data"] = trackData;
		obj["user"] = KiiUser.CurrentUser.ID;
		try {
			obj.Save();
			filesUploaded = true;
		}
		catch (Exception e) {
			Utils.Log(e.Message);
		}
		
		return filesUploaded;
	}
	
	/// <summary>
	/// Every track shared on the server, oldest first; an empty list, never null, when none are.
	/// </summary>
	public List<DownloadTrackAsset> FindTracksForDownload() {
		
		List<DownloadTrackAsset> tracksFound = new List<DownloadTrackAsset>();
		foreach (KiiObject obj in Kii.Bucket("tracks").Query(new KiiQuery())) {
			tracksFound.Add(new DownloadTrackAsset(obj.GetString("user"), obj.GetString("name"), obj.GetString("data"), obj.GetInt("votes", 0)));
		}
		
		return tracksFound;
	}
	
	void Start()
	{
	}
	
	void Update()
	{
	}
}
