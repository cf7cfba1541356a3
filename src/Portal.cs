/*
 * Handles the level exit. When the living rider enters the trigger, music fades and the timer,
 * rope and hook states are cleared. The bike and rider are frozen and parented to a child that
 * spins 15° and shrinks 5% per physics step. After one second they are hidden by zero scale, and
 * the camera glides to the portal while zooming in. Once the zoom passes 20, the level-complete
 * sprite fades in, and at alpha 0.95 the LevelComplete scene loads. The flags shouldRotate,
 * shouldZoom and shouldFadeIn pass control across FixedUpdate, LateUpdate and Update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Portal : MonoBehaviour
{
	public SimpleCam mainCameraScript;
	GameObject rotateRoot;
	tk2dSprite lvlCompleteSprite;
	tk2dCamera mainCam;
	Vector3 velocity;
	bool shouldRotate;
	bool shouldZoom;
	bool shouldFadeIn;
	float fadespeed = 6f;
	float zoomspeed = 3f; 

	void Start()
	{
		if (mainCameraScript != null)
		{
			mainCam = mainCameraScript.gameObject.GetComponent<tk2dCamera>();
		}
		rotateRoot = new GameObject();
		rotateRoot.transform.position = transform.position;
		rotateRoot.transform.parent = transform;
		GameObject lvl = GameObject.FindGameObjectWithTag("levelCompleteSprite");
		if (lvl != null)
		{
			lvlCompleteSprite = lvl.GetComponent<tk2dSprite>();
		}
		GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "Background";
	}

	void FixedUpdate()
	{
		if (shouldRotate)
		{
			Vector3 r = rotateRoot.transform.eulerAngles;
			r.z += 15f;
			rotateRoot.transform.eulerAngles = r;
			rotateRoot.transform.localScale *= 0.95f;
		}
	}

	void Update()
	{
		if (shouldFadeIn)
		{
			Color c = lvlCompleteSprite.color;
			// Each frame closes a deltaTime × 6 share of the gap to full alpha. At 60 fps that is
			// 10%, so going from 0 to 0.95 takes about 29 frames.
			c.a = Mathf.Lerp(c.a, 1f, Time.deltaTime * fadespeed);
			lvlCompleteSprite.color = c;
			if (c.a >= 0.95f)
			{
				Application.LoadLevel("LevelComplete");
			}
		}
	}

	void LateUpdate()
	{
		if (shouldZoom)
		{
			Vector3 v = transform.position;
			v.z = mainCam.transform.position.z;
			mainCam.transform.position = Vector3.SmoothDamp(mainCam.transform.position, v, ref velocity, 0.5f);
			// At 60 fps the zoom grows about 5% per frame. From a ZoomFactor of 1 it passes 20
			// after about 62 frames, roughly one second.
			mainCam.ZoomFactor *= (1 + zoomspeed * Time.deltaTime);
			if (mainCam.ZoomFactor > 20f)
				shouldFadeIn = true;
		}
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		// The shouldRotate check stops a second entry during the one-second spin from starting
		// EndLevel again.
		if ((col.gameObject.layer == Utils.RIDER) && (!Utils.Rider.IsDead) && (!shouldRotate))
		{
			MusicManager.Instance.FadeOut();
			StartCoroutine(EndLevel());
		}
	}

	IEnumerator EndLevel()
	{
		Utils.Bike.Stopped = true;
		Scorer.startTimer = false;
		RopeSegment.ConnectedToRope = false;
		ShaftSwing.ConnectedToHook = false;
		shouldRotate = true;
		mainCameraScript.portalAnimating = true;

		// Bike and rider move under the spinning child, so they turn and shrink with it while
		// their physics is off.
		Utils.Bike.transform.parent = rotateRoot.transform;
		Utils.Rider.transform.parent = rotateRoot.transform;
		Utils.EnableCollidersRecursive(rotateRoot.transform, false);
		Utils.EnableRigidBodiesRecursive(rotateRoot.transform, false);
		GetComponent<AudioSource>().PlayEx();
		Utils.Bike.GetComponent<AudioSource>().Stop();

		yield return new WaitForSeconds(1.0f);

		shouldZoom = true;
		shouldRotate = false;
		// Zero scale hides bike and rider once the spin ends and the camera zoom takes over.
		rotateRoot.transform.localScale = Vector3.zero;
		yield return true; 
	}
}
