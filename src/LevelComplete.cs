/*
 * Runs the level-complete screen. Start picks a rotating background, fills the score texts from
 * Scorer, records the result locally and through KiiManager, asks for a global rank, and sets up a
 * banner ad for non-pro users. The FadeIn coroutine fades the background in, then starts the
 * animator and sets the unlock flags that PlayScoreSound's piece 6 reads. Update polls the static
 * rank field and shows any non-negative value once as an ordinal. OnDestroy removes the ad
 * handlers from the static ad events.
 */
using System;
using Prime31.WinPhoneAdProxy;
using UnityEngine;

public class LevelComplete : MonoBehaviour
{
	/// <summary>
	/// Static, so the value survives from one results screen to the next and the backgrounds cycle
	/// 1, 2, 3, 1.
	/// </summary>
	private static int backgroundIdx = 1;

	public tk2dTextMesh totalScore;

	public tk2dTextMesh timeScore;

	public tk2dTextMesh trickScore;

	public tk2dTextMesh zombieScore;

	public tk2dTextMesh finalTime;

	public tk2dTextMesh globalRank;

	public tk2dSprite stars;

	public tk2dSprite improvedResultStamp;

	public Animator anim;

	public tk2dSprite newBike;

	public tk2dSprite newRider;

	public tk2dSprite newTrick;

	/// <summary>
	/// Set in Start from RecordScore and passed to the animator by FadeIn.
	/// </summary>
	public static bool improvedResult = false;

	/// <summary>
	/// Zero-based rank, where -1 means no rank is waiting; Update shows 0 as "1st".
	/// </summary>
	public static int rank = -1;

	private bool newBikeFlag = false;

	private bool newRiderFlag = false;

	private bool newTrickFlag = false;

	private tk2dSprite background;

	// The ad handlers added, so that OnDestroy takes them off the static ad events again.
	private Action<string, bool> adEngaged;

	private Action<string, Exception, string> adError;

	private Action<string> adRefreshed;

	private Action<string> adLoaded;

	public static string BackgroundName
	{
		get
		{
			// Only the park and space worlds add a word. For example, the park world with
			// backgroundIdx 2 gives "levelCompletePark2", and any other world gives
			// "levelComplete2".
			string worldName = TrackManager.currentWorld == (int)World.park ? "Park" : (TrackManager.currentWorld == (int)World.space ? "Space" : string.Empty);
			return "levelComplete" + worldName + backgroundIdx;
		}
	}

	private void Start()
	{
		background = GameObject.FindGameObjectWithTag("Background").GetComponent<tk2dSprite>();
		background.SetSprite(BackgroundName);
		// Advanced only after the sprite is set, so the current screen uses the old index and the
		// next screen gets the following one.
		backgroundIdx++;
		if (backgroundIdx > 3)
		{
			backgroundIdx = 1;
		}
		StartCoroutine(FadeIn());
		trickScore.text = Scorer.TrickScore.ToString();
		zombieScore.text = Scorer.ZombieScore.ToString();
		timeScore.text = Scorer.TimeScore.ToString();
		totalScore.text = Scorer.TotalScore.ToString();
		finalTime.text = $"{Scorer.elapsedTime:0.00}";
		stars.SetSprite($"{Scorer.NumStars}star");
		improvedResult = Settings.Instance.RecordScore(Level.CurrentLevel.DisplayName, Scorer.TotalScore, Scorer.NumStars, Scorer.TrackTime);
		KiiManager.Instance.SaveResult(string.Empty, Level.CurrentLevel.DisplayName, Scorer.TotalScore, Scorer.TrackTime);
		KiiManager.Instance.GetRank(Level.CurrentLevel.DisplayName, Scorer.TotalScore, Scorer.TrackTime);
		// Stays hidden until Update gets a rank.
		globalRank.GetComponent<Renderer>().enabled = false;
		if (!WPIntegration.Instance.IsProUser)
		{
			AdSetup();
		}
	}

	private void AdSetup()
	{
		// Each handler is kept in a field because OnDestroy must remove the same delegate
		// instance, and the static events would otherwise keep this object's handlers.
		WinPhoneAd.adIsEngagedChangedEvent += adEngaged = delegate(string adUnitId, bool isEngaged)
		{
			Debug.Log(adUnitId + " isEngaged: " + isEngaged);
		};
		WinPhoneAd.adErrorOccurredEvent += adError = delegate(string adUnitId, Exception exc, string code)
		{
			Debug.Log(adUnitId + " adErrorOccurredEvent: " + exc.Message + ", code: " + code);
		};
		WinPhoneAd.adRefreshedEvent += adRefreshed = delegate(string adUnitId)
		{
			Debug.Log(adUnitId + " adRefreshed");
		};
		WinPhoneAd.adLoadedEvent += adLoaded = delegate(string adUnitId)
		{
			Debug.Log(adUnitId + " adLoadedEvent");
		};
		WinPhoneAdConfig winPhoneAdConfig = new WinPhoneAdConfig
		{
			adUnitId = "YOUR_AD_UNIT_ID",
			applicationId = "YOUR_APPLICATION_ID",
			horizontalAlignment = WinPhoneAdHorizontalAlignment.Center,
			verticalAlignment = WinPhoneAdVerticalAlignment.Bottom,
			width = 480.0,
			height = 80.0,
			margins = new RectOffset(0, 0, 0, 0)
		};
		WinPhoneAd.createAdControl(winPhoneAdConfig);
	}

	private void OnDestroy()
	{
		WinPhoneAd.adIsEngagedChangedEvent -= adEngaged;
		WinPhoneAd.adErrorOccurredEvent -= adError;
		WinPhoneAd.adRefreshedEvent -= adRefreshed;
		WinPhoneAd.adLoadedEvent -= adLoaded;
	}

	private System.Collections.IEnumerator FadeIn()
	{
		// Alpha rises by 0.033 every 0.033 seconds, so fading from 0 takes about 31 steps, or
		// roughly one second.
		while (background.color.a < 1f)
		{
			Color color = background.color;
			color.a += 0.033f;
			background.color = color;
			yield return new WaitForSeconds(0.033f);
		}
		anim.SetBool("start", true);
		anim.SetBool("ImprovedResult", improvedResult);
		if (Settings.Instance.BikeJustUnlocked)
		{
			newBike.GetComponent<Animator>().SetBool("NewBike", true);
			newBikeFlag = true;
		}
		if (Settings.Instance.RiderJustUnlocked)
		{
			newRider.GetComponent<Animator>().SetBool("NewRider", true);
			newRiderFlag = true;
		}
		if (Settings.Instance.TrickJustUnlocked)
		{
			// The newest trick's sprite index is one less than the count, so 4 tricks performed
			// shows "tricks/3".
			int idx = Settings.Instance.TricksPerformed - 1;
			newTrick.SetSprite($"tricks/{idx}");
			newTrick.GetComponent<Animator>().SetBool("NewTrick", true);
			// Cleared here so this unlock is shown only once.
			Settings.Instance.TrickJustUnlocked = false;
			newTrickFlag = true;
		}
		yield return true;
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			MusicManager.Instance.PlayAmbience();
			ScreenLoader.LoadLevel("TrackSelect");
		}
		if (rank >= 0)
		{
			globalRank.GetComponent<Renderer>().enabled = true;
			string text = (rank + 1).ToString();
			string suffix = "th";
			// Numbers whose tens digit is 1 always take "th". For example, rank 10 becomes "11",
			// whose second-to-last digit is '1', giving "11th", while rank 21 becomes "22nd".
			bool isTeen = text.Length >= 2 && text[text.Length - 2] == '1';
			if (!isTeen)
			{
				switch (text[text.Length - 1])
				{
				case '1':
					suffix = "st";
					break;
				case '2':
					suffix = "nd";
					break;
				case '3':
					suffix = "rd";
					break;
				}
			}
			text += suffix;
			globalRank.text = text;
			// Resetting to -1 means each new rank is formatted only once.
			rank = -1;
		}
	}

	/// <summary>
	/// Pieces 1 to 5 each reveal one element. Piece 6 shows the unlock sprites according to the
	/// flags from FadeIn. Any other value only plays the sound.
	/// </summary>
	public void PlayScoreSound(int scorePiece)
	{
		Utils.PlayEx(GetComponent<AudioSource>());
		switch (scorePiece)
		{
		case 1:
			trickScore.GetComponent<Renderer>().enabled = true;
			break;
		case 2:
			timeScore.GetComponent<Renderer>().enabled = true;
			break;
		case 3:
			totalScore.GetComponent<Renderer>().enabled = true;
			break;
		case 4:
			stars.GetComponent<Renderer>().enabled = true;
			break;
		case 5:
			improvedResultStamp.GetComponent<Renderer>().enabled = true;
			break;
		case 6:
			newBike.GetComponent<Renderer>().enabled = newBikeFlag;
			newRider.GetComponent<Renderer>().enabled = newRiderFlag;
			newTrick.GetComponent<Renderer>().enabled = newTrickFlag;
			break;
		}
	}
}
