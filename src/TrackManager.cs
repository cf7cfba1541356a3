/*
 * Keeps the track lists for all four worlds in a static dictionary that lives across scene loads,
 * and answers which worlds and tracks are open. The first TrackManager survives loads; Start fills
 * the city, park and night worlds from the inspector's text assets and the custom world from files
 * on disk. Other screens read the lists through GetTrackAssetsForWorld and move between tracks and
 * worlds through NextTrack and currentWorld. Lock checks compare
 * Settings.Instance.NumCompletedTracks against the track counts of the earlier worlds, so those
 * worlds must already be loaded.
 */
using System.Linq;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class TrackManager : MonoBehaviour
{
	private static int _currentWorld = 0;
	public const int NumWorlds = 4;
	public const int CustomWorld = 3;

	public TextAsset[] world1;
	public TextAsset[] world2;
	public TextAsset[] world3;
	public TextAsset[] ratePack;

	public static readonly string CustomTrackExt = "custom";

	// lazy initialized
	private static Dictionary<int, TrackAsset[]> _worlds = new Dictionary<int, TrackAsset[]>();

	void Start()
	{
		LoadTrackAssets(0);
		LoadTrackAssets(1);
		LoadTrackAssets(2);
		LoadTrackAssets(3);
		if (Settings.Instance.UserRated)
		{
			AddRatePack(false);
		}
	}

	void Update()
	{
	}

	public static int currentWorld
	{
		get
		{
			return _currentWorld;
		}

		set
		{
			if(_currentWorld != value)
			{
				// Settings are written and the ambience restarted only when the value differs from
				// the current world, so reassigning the same world costs nothing.
				_currentWorld = value;
				Settings.Instance.CurrentWorld = value;
				TrackSelectCam.toolbarInt = value;
				Settings.Instance.Write();
				MusicManager.Instance.PlayAmbience();
			}
		}
	}

	public static TrackManager Instance
	{
		get { return instance; }
	}

	private static TrackManager instance;
	/// <summary>
	/// Only the first instance is kept. Any later copy, such as one created when its scene is
	/// loaded again, destroys its own GameObject so that Instance keeps pointing at the surviving
	/// manager.
	/// </summary>
	void Awake()
	{
		if ( Instance != null && Instance != this ) 
		{
			Destroy( this.gameObject );
			return;
		}
		
		instance = this;
		DontDestroyOnLoad( this.gameObject );
	}
	private void LoadTrackAssets(int world)
	{
		// The dictionary is static and outlives scene loads, so a world that is already loaded is
		// never rebuilt here. ReloadCustomTracks removes the custom key to force the custom world
		// to be read again.
		if(_worlds.ContainsKey(world))
			return;

		if(world == CustomWorld)
		{
			TrackAsset[] customTrackAssets = null;
			if(Directory.Exists(Settings.Instance.CustomTracksSaveDir))
			{
				var di = new DirectoryInfo(Settings.Instance.CustomTracksSaveDir);
				var fileInfos = di.GetFileSystemInfos();
				// Takes the files whose extension contains "custom", newest name first. If the
				// folder is missing or holds no such file, the custom world is stored as null
				// rather than as an empty array.
				var desc = fileInfos.Where(f => f.Extension.Contains(CustomTrackExt)).OrderByDescending(f => f.Name);
				if(desc.Count() > 0)
				{
					customTrackAssets = new TrackAsset[desc.Count()];
					int i = 0;
					foreach(var f in desc)
					{
						customTrackAssets[i] = new TrackAsset(f.FullName);
						i++;
					}
				}
			}
			_worlds.Add(CustomWorld, customTrackAssets);
		}
		else
		{
			// World indices are matched against the World enum; any index that is neither city nor
			// park gets the world3 assets.
			var textAssets = world == (int)World.city ? world1 : (world == (int)World.park ? world2 : world3);
			var ta = new TrackAsset[textAssets.Length];
			for(int i = 0; i < textAssets.Length; i++)
			{
				ta[i] = new TrackAsset(textAssets[i]);
			}
			_worlds.Add(world, ta);
		}
	}

	public void AddRatePack(bool selectLevel)
	{
		var length = world1.Length + ratePack.Length;
		// World 0 becomes the world1 tracks followed by the rate pack. For example, 15 + 5 gives
		// 20 tracks, and once world 0 already holds 20, further calls return here without changing
		// anything.
		if(_worlds[0].Length >= length)
			return;

		var ta = new TrackAsset[length];
		for(int i = 0; i < world1.Length; i++)
		{
			ta[i] = new TrackAsset(world1[i]);
		}
		int rpCount = 0;
		for(int i = world1.Length; i < length; i++)
		{
			ta[i] = new TrackAsset(ratePack[rpCount++]);
		}
		_worlds[0] = ta;
		if(selectLevel)
		{
			currentWorld = 0;
			// The first rate pack track sits right after the world1 tracks, at index
			// world1.Length.
			Level.CurrentLevel = ta[world1.Length];
		}

	}

	public static TrackAsset[] GetTrackAssetsForWorld(int world)
	{
		if(! _worlds.ContainsKey(world))
		{
			// Loading goes through Instance, so this needs a live TrackManager whenever a world
			// has not been loaded yet.
			Instance.LoadTrackAssets(world);
		}
		return _worlds[world];
	}

	/// Removes CustomWorld key so that it will be re-loaded from disk next time its queried
	public static void ReloadCustomTracks()
	{
		_worlds.Remove(CustomWorld);
	}

	public static TrackAsset NextTrack(out int nextWorld)
	{
		nextWorld = 0;
		var tracks = GetTrackAssetsForWorld(currentWorld);
		// The loop stops one short of the end, so the last track of a world never matches here.
		// Control then falls through and moves to the first track of the next world, reporting the
		// move with nextWorld = 1.
		for(int i = 0; i < tracks.Length - 1; i++)
		{
			if(tracks[i].DisplayName == Level.CurrentLevel.DisplayName)
				return tracks[i+1];
		}
		
		if(currentWorld < CustomWorld)
		{
			nextWorld = 1;
			currentWorld++;
			tracks = GetTrackAssetsForWorld(currentWorld);
		}
		return tracks == null ? null : tracks[0];
	}

	public static int NumUnlockedTracksInWorld(int world)
	{
		if(world == CustomWorld)
		{
			// No custom files leave the world null: none unlocked.
			var custom = GetTrackAssetsForWorld(world);
			return custom == null ? 0 : custom.Length;
		}
		int completedInprevWorlds = 0;
		for(int i = 0; i < world; i++)
			completedInprevWorlds+= _worlds[i].Count();

		// For example, with 12 and 10 tracks in worlds 0 and 1 and 25 completed tracks, world 2
		// gets 3. The result can be negative or larger than the world.
		var inWorld = Settings.Instance.NumCompletedTracks - completedInprevWorlds;

		return inWorld;
	}

	public static bool TrackIsUnlocked(int world, string track, string prevTrack)
	{
		if(world == TrackManager.CustomWorld || prevTrack.Length == 0)
		{
			return true;
		}
		// A track counts as unlocked once it or the track before it has a stored score.
		var scoreIndex = Settings.Instance.GetScoreIndex(track);
		if(scoreIndex == -1)
		{
			scoreIndex = Settings.Instance.GetScoreIndex(prevTrack);
			if(scoreIndex == -1)
				return false;
		}
		return true;
	}

	public static bool WorldIsLocked(int world)
	{
		if(world == (int)World.city || world == TrackManager.CustomWorld)
			return false;

		int completedInprevWorlds = 0;
		for(int i = 0; i < world; i++)
			completedInprevWorlds+= _worlds[i].Count();
		
		var inWorld = Settings.Instance.NumCompletedTracks - completedInprevWorlds;
		// World 1 opens only after as many tracks are completed as world 0 holds. For example, 12
		// tracks in world 0 and 10 completed gives -2, so the world stays locked.
		return inWorld < 0;
	}

	public static bool WorldIsWithheld(int world)
	{
		if(world == (int)World.city || world == (int)World.park || world == TrackManager.CustomWorld)
			return false;
		return false;
	}
}
