/*
 * Runs the options screen with the same tap-on-release input as Menu. It cycles rider, bike and
 * trick previews with wrap-around, and toggles the sound and music mute flags, saving each toggle
 * at once. Leaving with the back button commits the browsed bike and rider only if they are
 * unlocked, then saves and returns to Intro. Lock icons are refreshed at the end of every frame,
 * after input has been handled.
 */
using UnityEngine;

public class Options : MonoBehaviour
{
	Vector2 lastTouch = Vector2.zero;
	/// <summary>
	/// Trick starts at 0 and is never loaded from or stored into Settings; it only drives the
	/// preview and its lock icon.
	/// </summary>
	int selectedTrick;
	int selectedBike;
	int selectedRider;
	bool mouseDown;

	public GameObject riderBackBtn;
	public GameObject riderNextBtn;
	public GameObject bikeBackBtn;
	public GameObject bikeNextBtn;
	public GameObject trickBackBtn;
	public GameObject trickNextBtn;
	public GameObject backBtn;
	public Camera uiCam;
	public tk2dSprite riderDisplay;
	public tk2dSprite bikeDisplay;
	public tk2dSprite trickDisplay;
	public tk2dSprite trickLock;
	public tk2dSprite riderLock;
	public tk2dSprite bikeLock;
	public GameObject soundBtn;
	public GameObject musicBtn;

	void Start()
	{
		selectedBike = Settings.Instance.SelectedBikeSkin;
		selectedRider = Settings.Instance.SelectedRiderSkin;

		ShowSelectedRider(selectedRider);
		ShowSelectedBike(selectedBike);
		soundBtn.GetComponent<tk2dSprite>().SetSprite(Settings.Instance.SoundMuted ? "soundOff" : "soundOn");
		musicBtn.GetComponent<tk2dSprite>().SetSprite(Settings.Instance.MusicMuted ? "musicOff" : "musicOn");
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape saves without copying the browsed bike or rider, so only what is already in
			// Settings, such as the mute flags, is kept.
			Settings.Instance.Write();
			Application.LoadLevel("Intro");
		}

		// A mouse press counts only when there are no real touches; the flag stays set until
		// release.
		mouseDown = mouseDown || (Input.mousePresent && Input.GetMouseButtonDown(0) && Input.touchCount == 0);
		if (mouseDown && Input.GetMouseButtonUp(0))
			mouseDown = false;

		int count = mouseDown ? 1 : Input.touchCount;

		MouseAsTouch[] touches = new MouseAsTouch[count];
		for (int t = 0; t < count; t++)
		{
			if (mouseDown)
				touches[t] = new MouseAsTouch(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
			else
				touches[t] = new MouseAsTouch(Input.touches[t]);
		}

		// Same gesture rule as in Menu: one touch records its position, and the release frame with
		// zero touches acts on it.
		if (count == 1)
		{
			lastTouch = touches[0].position;
		}
		else if ((count == 0) && (lastTouch != Vector2.zero))
		{
			if (Utils.PointIsOverObject(uiCam, lastTouch, backBtn))
			{
				// A locked choice is not stored, so the previously saved bike or rider stays
				// selected.
				if (!Settings.Instance.IsBikeSkinLocked(selectedBike))
				{
					Settings.Instance.SelectedBikeSkin = selectedBike;
				}
				if (!Settings.Instance.IsRiderSkinLocked(selectedRider))
				{
					Settings.Instance.SelectedRiderSkin = selectedRider;
				}
				Settings.Instance.Write();
				Application.LoadLevel("Intro");
			}
			else if (Utils.PointIsOverObject(uiCam, lastTouch, riderBackBtn))
			{
				ShowSelectedRider(selectedRider - 1);
			}
			else if (Utils.PointIsOverObject(uiCam, lastTouch, riderNextBtn))
			{
				ShowSelectedRider(selectedRider + 1);
			}
			else if (Utils.PointIsOverObject(uiCam, lastTouch, bikeBackBtn))
			{
				ShowSelectedBike(selectedBike - 1);
			}
			else if (Utils.PointIsOverObject(uiCam, lastTouch, bikeNextBtn))
			{
				ShowSelectedBike(selectedBike + 1);
			}
			else if (Utils.PointIsOverObject(uiCam, lastTouch, trickBackBtn))
			{
				ShowSelectedTrick(selectedTrick - 1);
			}
			else if (Utils.PointIsOverObject(uiCam, lastTouch, trickNextBtn))
			{
				ShowSelectedTrick(selectedTrick + 1);
			}
			else if (Utils.PointIsOverObject(uiCam, lastTouch, soundBtn))
			{
				Settings.Instance.SoundMuted = !Settings.Instance.SoundMuted;
				Settings.Instance.Write();
				soundBtn.GetComponent<tk2dSprite>().SetSprite(Settings.Instance.SoundMuted ? "soundOff" : "soundOn");
			}
			else if (Utils.PointIsOverObject(uiCam, lastTouch, musicBtn))
			{
				// MusicManager notices this change in its next Update and stops or restarts the
				// music.
				Settings.Instance.MusicMuted = !Settings.Instance.MusicMuted;
				Settings.Instance.Write();
				musicBtn.GetComponent<tk2dSprite>().SetSprite(Settings.Instance.MusicMuted ? "musicOff" : "musicOn");
			}

			// Zero marks that no tap is pending, so each release acts once.
			lastTouch = Vector2.zero;
		}
		
		trickLock.GetComponent<Renderer>().enabled = Settings.Instance.IsTrickLocked(selectedTrick);
		bikeLock.GetComponent<Renderer>().enabled = Settings.Instance.IsBikeSkinLocked(selectedBike);
		riderLock.GetComponent<Renderer>().enabled = Settings.Instance.IsRiderSkinLocked(selectedRider);
	}

	void ShowSelectedTrick(int trick)
	{
		// The index wraps by one step in either direction. With 5 tricks, -1 becomes 4 and 5
		// becomes 0; the sprite used is then "tricks/4" or "tricks/0".
		selectedTrick = trick < 0 ? Settings.numTricks - 1 : (trick >= Settings.numTricks ? 0 : trick);
		string showTrick = string.Format("tricks/{0}", selectedTrick);
		trickDisplay.SetSprite(showTrick);
	}

	void ShowSelectedRider(int rider)
	{
		selectedRider = rider < 0 ? Settings.numRiders - 1 : (rider >= Settings.numRiders ? 0 : rider);
		// Sprite names are 1-based, so index 0 shows "rider1".
		string showRider = "rider" + (1 + selectedRider);
		riderDisplay.SetSprite(showRider);
	}

	void ShowSelectedBike(int bike)
	{
		selectedBike = bike < 0 ? Settings.numBikes - 1 : (bike >= Settings.numBikes ? 0 : bike);
		string showBike = "bike" + (1 + selectedBike);
		bikeDisplay.SetSprite(showBike);
	}
}
