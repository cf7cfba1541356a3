/*
 * Runs a single music player that survives scene loads and follows the main camera. It plays
 * either a per-world ambience clip or a gameplay track from audioTracks. selectedTrack and
 * currentAmbience record what is playing, so repeated requests do not restart the same clip.
 * Update watches the music-mute setting: muting stops playback, and unmuting restarts the track in
 * PlayTrack or the ambience anywhere else.
 */
using UnityEngine;
using System.Collections;

public class MusicManager : MonoBehaviour
{
	public AudioClip[] audioTracks;

	/// <summary>
	/// int.MinValue means no track is selected, so it never matches a real index or the special
	/// values -1 and -2.
	/// </summary>
	int selectedTrack = int.MinValue;
	int currentAmbience = -1;
	bool _musicMuted = false;
	private static MusicManager instance;

	void Start()
	{
	}

	void Update()
	{
		transform.position = GameObject.FindGameObjectWithTag("MainCamera").transform.position;
		
		if (Settings.Instance.MusicMuted != _musicMuted)
		{
			_musicMuted = !_musicMuted;
			if (_musicMuted)
			{
				GetComponent<AudioSource>().Stop();
				currentAmbience = -1;
			}
			else
			{
				if (Application.loadedLevelName == "PlayTrack")
				{
					int st = selectedTrack;
					// The selection is cleared first; otherwise PlayTrack would see the same index
					// and skip playback.
					selectedTrack = int.MinValue;
					PlayTrack(st);
				}
				else
				{
					PlayAmbience();
				}
			}
		}
	}

	public static MusicManager Instance
	{
		get
		{
			return instance;
		}
	}

	void Awake()
	{
		// A later copy destroys itself, so the first instance stays as Instance across scenes.
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
		}
		else
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	public void FadeOut()
	{
		StartCoroutine(_FadeOut());
	}

	IEnumerator _FadeOut()
	{
		float origVol = GetComponent<AudioSource>().volume;
		// Volume drops by a tenth of the original every 0.1 s, over about a second. It is then
		// stopped and restored, so the next clip plays at full volume.
		for (float i = 0.9f; i > 0.0f; i -= 0.1f)
		{
			GetComponent<AudioSource>().volume = origVol * i;
			yield return new WaitForSeconds(0.1f);
		}
		GetComponent<AudioSource>().Stop();
		GetComponent<AudioSource>().volume = origVol;
	}

	public void PlayTrack(int idx)
	{
		if (Settings.Instance.MusicMuted)
			return;

		if (idx < audioTracks.Length && (idx != selectedTrack))
		{
			GetComponent<AudioSource>().Stop();
			selectedTrack = idx >= 0 ? idx : (idx == -1 ? (selectedTrack >= 4 ? selectedTrack + 1 : 4) : Random.Range(4, audioTracks.Length - 1));
			selectedTrack = selectedTrack < audioTracks.Length ? selectedTrack : 4;
			GetComponent<AudioSource>().clip = audioTracks[selectedTrack];
			GetComponent<AudioSource>().Play();
			currentAmbience = -1;
		}
		else if (idx != selectedTrack)
		{
			// Reached only when idx is at or past the end of audioTracks.
			Debug.LogError("PlayTrack index out of bounds");
		}
	}

	public void PlayAmbience()
	{
		if (Settings.Instance.MusicMuted)
			return;

		if (TrackManager.currentWorld != currentAmbience)
		{
			GetComponent<AudioSource>().Stop();
			// The world number is used directly as the clip index.
			GetComponent<AudioSource>().clip = audioTracks[TrackManager.currentWorld];
			GetComponent<AudioSource>().Play();
			currentAmbience = TrackManager.currentWorld;
		}
	}
}
