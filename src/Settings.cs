/*
 * Holds the player's saved progress and preferences as a lazily created singleton that reads from
 * and writes to an XML file in the persistent data folder. Scores are kept in memory as
 * track-to-value pairs and flattened into the public _scoresString for XmlSerializer, which writes
 * only public members. RecordScore updates a score, advances completion counts and unlock flags,
 * then saves. The unlock checks derive from NumCompletedTracks and the cycle constants.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public class Settings 
{
	public const int numRiders = 3;
	public const int numBikes = 8;
	public const int numTricks = 5;	
	public const int BikeUnlockCycle = 9;
	public const int RiderUnlockCycle = 15;
	public const int TrickUnlockCycle = 10;	
	public static readonly string SupportedTrackVersions = "1.0,2.0";
	public static readonly string CurrentVersion = "3.1";
	private static string AppSettingsFileName = "settings2.xml";
	private static string AppSettingsFilePath = string.Empty;
	private static Settings instance;

	public int SelectedBikeSkin;
	public int SelectedRiderSkin;
	public int CurrentWorld;
	public int TricksPerformed;
	public bool IsProUser;
	
	/// <summary>
	/// Each value is "points,stars,time" keyed by track name. The list is private, so it is rebuilt
	/// from _scoresString on Read and flattened into it on Write.
	/// </summary>
	private List<KeyValuePair<string, string>> _scores;
	
	public string _scoresString;

	public Settings()
	{
		PlayFirstTime = 0;
		CreateFirstTime = true;
		PlayerId = string.Empty;
		KiiUri = string.Empty;
		_scores = new List<KeyValuePair<string, string>>();
	}

	public static Settings Instance
	{
		get
		{
			if (instance == null)
			{
				// The first access also reads the file, which sets AppSettingsFilePath for later
				// Write calls.
				instance = new Settings();
				instance.Read();
			}

			return instance;
		}
	}
	
	public bool IsTrickLocked(int trick)
	{
		// A trick is unlocked once TricksPerformed exceeds its index: with 2, tricks 0 and 1 are
		// open.
		return (trick + 1 > TricksPerformed);
	}

	public int NumUnlockedBikes
	{
		// Example: 20 completed tracks give 20/9 + 1 = 3 bikes, capped at numBikes.
		get { return Math.Min((NumCompletedTracks/BikeUnlockCycle) + 1, numBikes); }
	}

	public int NumUnlockedRiders
	{
		get { return Math.Min((NumCompletedTracks/RiderUnlockCycle) + 1, numRiders); }
	}

	public bool IsBikeSkinLocked(int skin)
	{
		// Skin 0 is never locked. Skin n opens at n times the cycle, so bike skin 2 needs 18
		// completed tracks.
		return skin > 0 && skin*BikeUnlockCycle > NumCompletedTracks;
	}

	public bool IsRiderSkinLocked(int skin)
	{
		return skin > 0 && skin*RiderUnlockCycle > NumCompletedTracks;
	}

	public int NumCompletedTracks { get; set; }
	public bool SoundMuted { get; set; }
	public bool MusicMuted { get; set; }
	public bool UserRated { get; set; }
	public bool UserSearchedOrDownloaded { get; set; }
	public bool UseAccelerometer { get; set; }
	public bool UseArrowControls { get; set; }
	public bool ControlsHidden { get; set; }
	public bool AutoLevelAdvance { get; set; }
	public bool BikeJustUnlocked { get; set; }
    public bool RiderJustUnlocked { get; set; }
    public bool TrickJustUnlocked { get; set; }
	

	public bool RecordScore(string track, int points, int stars, float time)
	{
		// reset
		BikeJustUnlocked = false;
		RiderJustUnlocked = false;
		bool newHighScore = false;

		// The fixed culture keeps a decimal point in the time, so float.Parse with the same
		// culture reads it back.
		string value = String.Format(Utils.EN_US, "{0},{1},{2}", points, stars, time);

		Utils.Log(string.Format("Recording {0} : {1}", track, value));
		int trackIndex = GetScoreIndex(track);

		// track hasn't been scored yet
		if (trackIndex == -1)
		{ 
			_scores.Add(new KeyValuePair<string, string>(track, value));
			// Custom tracks store a score but add no completion or unlock.
			if (!Level.CurrentLevel.IsCustom)
			{
				NumCompletedTracks++;

				// A bike unlocks on each multiple of 9 while fewer than 8 cycles have passed:
				// track 9 unlocks and selects skin 1, and track 72 unlocks nothing.
				BikeJustUnlocked = (NumCompletedTracks%BikeUnlockCycle == 0 && ((NumCompletedTracks/BikeUnlockCycle) < numBikes));

				if (BikeJustUnlocked) {
					SelectedBikeSkin = (NumCompletedTracks/BikeUnlockCycle);
				}

				// Likewise, tracks 15 and 30 unlock riders 1 and 2, while track 45 gives 45/15 =
				// 3, which is not below numRiders.
				RiderJustUnlocked = (NumCompletedTracks%RiderUnlockCycle == 0 && ((NumCompletedTracks/RiderUnlockCycle) < numRiders));
				
				if (RiderJustUnlocked) {
					SelectedRiderSkin = (NumCompletedTracks/RiderUnlockCycle);
				}
				
				// Once set at the tenth track, TrickJustUnlocked stays true across later first
				// completions, so each of them adds a trick. Only re-scoring a known track clears
				// it.
				if (TrickJustUnlocked ||NumCompletedTracks == TrickUnlockCycle) {
					TrickJustUnlocked = true;
										                       	
					 TricksPerformed++;
				}
				
			}
		}
		else // existing score, check to see if it is a high score
		{
            TrickJustUnlocked = false;
			string currentValue = _scores[trackIndex].Value;
			string[] lastScore = currentValue.Split(',');
			int lastPoints = int.Parse(lastScore[0]);
			float lastTime = float.Parse(lastScore[2], Utils.EN_US);
			// More points win, and equal points win only with a shorter time: a stored 500 at 20.0
			// is replaced by 500 at 18.5.
			if (points > lastPoints || (points == lastPoints && time < lastTime))
			{ 
				newHighScore = true;
				_scores[trackIndex] = new KeyValuePair<string, string>(track, value);
			}
		}
		// Saves on every call, even without a new high score.
		Write();

		return newHighScore;
	}

	public int GetScoreIndex(string track)
	{
		int index = -1;
		for (int scoreIdx = 0; scoreIdx < _scores.Count; scoreIdx++)
		{
			if (_scores[scoreIdx].Key == track)
			{
				index = scoreIdx;
				break;
			}
		}
		return index;
	}

	public bool GetScore(string track, out int points, out int stars, out float time)
	{
		points = stars = 0;
		time = 0;
		int index = GetScoreIndex(track);
		if (index > -1)
		{
			string value = _scores[index].Value;
			string[] lastScore = value.Split(',');
			points = int.Parse(lastScore[0]);
			stars = int.Parse(lastScore[1]);
			time = float.Parse(lastScore[2], Utils.EN_US);
		}

		return (index > -1);
	}


	public void Read()
	{
		if (AppSettingsFilePath == string.Empty) {
			AppSettingsFilePath = String.Format("{0}/{1}", Application.persistentDataPath, AppSettingsFileName);
		}
		
		Settings settings;
		if (File.Exists(AppSettingsFilePath))
		{
			FileStream file = null;
			
			// A file that cannot be opened or parsed is logged and replaced by defaults, so Read
			// still copies a full set of values.
			try {
				file = new FileStream(AppSettingsFilePath, FileMode.Open);
				XmlSerializer s = new XmlSerializer(typeof(Settings));
				settings = s.Deserialize(file) as Settings;	
			}
			catch(Exception e)
			{
				Utils.Log(e.Message);
				settings = new Settings();
			}
			finally {
                if (file != null)
                {
                    file.Close();
                    file.Dispose();
                }
			}
		}
		else
		{
			settings = new Settings();
		}

		SoundMuted = settings.SoundMuted;
		MusicMuted = settings.MusicMuted;
		UserRated = settings.UserRated;
		UserSearchedOrDownloaded = settings.UserSearchedOrDownloaded;
		ShownYouWin = settings.ShownYouWin;
		ControlsHidden = settings.ControlsHidden;

		_scoresString = settings._scoresString ?? string.Empty;
		
		if(_scoresString.Length > 0)
		{
			_scores.Clear();
			string[] scoreEntries = _scoresString.Split(new []{'|'});
			foreach(string scoreEntryStr in scoreEntries) {
				string scoreKey = scoreEntryStr.Split(',')[0];
				// The key is the text before the first comma and the value is the rest:
				// "trackA,500,2,18.5" gives key "trackA" and value "500,2,18.5".
				_scores.Add(new KeyValuePair<string, string>(scoreKey,  scoreEntryStr.Substring(scoreKey.Length + 1)));
			}
			
		}
		SelectedBikeSkin = settings.SelectedBikeSkin;
		SelectedRiderSkin = settings.SelectedRiderSkin;
		CurrentWorld = settings.CurrentWorld;
		PlayFirstTime = settings.PlayFirstTime;
		CreateFirstTime = settings.CreateFirstTime;
		PlayerId = settings.PlayerId;
		NumCompletedTracks = settings.NumCompletedTracks;
		TricksPerformed = settings.TricksPerformed;
		IsProUser = settings.IsProUser;
		Utils.Log("Settings read");
	}

	public void Write()
	{
		FileStream file = null;
		try
		{
			_scoresString = string.Empty;
			int c = 0;
			// Entries are joined with "|" as key,value, which is the format Read splits apart.
			foreach (KeyValuePair<string, string> pair in _scores)
			{
				if (c != 0)
				{
					_scoresString += "|";
				}
				c++;
				_scoresString += (pair.Key + ",");
				_scoresString += (pair.Value);
			}

			// Create overwrites the whole file. Failures are logged and not thrown to the caller.
			file = new FileStream(AppSettingsFilePath, FileMode.Create);
			XmlSerializer s = new XmlSerializer(this.GetType());
			s.Serialize(file, this);
			Utils.Log("Settings saved");
		}
		catch (Exception e)
		{
			Utils.Log("Save failed");
			Utils.Log(e.Message);
			if (e.InnerException != null)
			{
				Utils.Log(e.InnerException.Message);
			}
		}
		finally {
            if (file != null)
            {
                file.Close();
                file.Dispose();
            }
		}
	}

	public bool ShownYouWin { get; set; }


	public int PlayFirstTime { get; set; }

	public bool CreateFirstTime { get; set; }

	public string PlayerId { get; set; }

	public string KiiUri { get; set; }

	public string CustomTracksSaveDir
	{
		get { return Application.persistentDataPath; }
	}

}
