/*
 * Places the bike and rider at the level start and can play a portal-in animation. For the
 * animation, StartLevel parents both to a child object shrunk to 0.01 and disables their colliders
 * and rigidbodies. FixedUpdate then spins the child 15° and grows it 6% per physics step.
 * StartLevel requests spinning for one second; FixedUpdate keeps going until the angle is near
 * zero and full scale is back. It then restores physics, unparents both and starts the bike.
 * Without the animation the bike starts at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Origin : MonoBehaviour
{
	public static bool showOriginAnimation;
	/// <summary>
	/// Static, so it lasts across scene loads: the first animated start asks for a random track
	/// (-2), and later ones ask for the next track (-1).
	/// </summary>
	static bool firstTime = true;
	GameObject rotateRoot;
	public bool isEditing;
	Vector2 originalPos;
	public SimpleCam mainCameraScript;
	bool shouldRotate;
	bool done = true;
	Vector3 scale;

	void Start()
	{
		// PersistablePosition returns this start position, not the current transform position.
		originalPos = transform.position; // store the original position of the item
		rotateRoot = new GameObject();
		rotateRoot.transform.position = originalPos;
		rotateRoot.transform.parent = transform;
		if (!isEditing)
		{
			if (showOriginAnimation)
			{
				StartCoroutine(StartLevel());
			}
			else
			{
				Utils.Bike.Started();
			}
		}
		GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "Background";
	}

	public Vector2 PersistablePosition
	{
		get
		{
			return originalPos;
		}
	}
	void FixedUpdate()
	{
		if (shouldRotate || !done)
		{
			Vector3 r = rotateRoot.transform.eulerAngles;
			r.z += 15f;
			rotateRoot.transform.eulerAngles = r;
			Vector3 newScale = rotateRoot.transform.localScale * 1.06f;
			// Only x is compared to clamp growth at the saved scale. Going from 0.01 to 1 takes
			// about 80 steps at 6% each.
			rotateRoot.transform.localScale = scale.x < newScale.x ? scale : newScale;
			if (!shouldRotate)
			{
				// With 15° steps the angle lands on 0 or 345, which ends the spin close to
				// upright.
				if ((r.z >= 345f) || (r.z <= 15f))
				{
					if (rotateRoot.transform.localScale == scale)
					{
						done = true;
						showOriginAnimation = false;
						Utils.EnableCollidersRecursive(rotateRoot.transform, true);
						Utils.EnableRigidBodiesRecursive(rotateRoot.transform, true);
						Utils.Bike.transform.parent = null;
						Utils.Rider.transform.parent = null;
						Utils.Bike.Started();
						mainCameraScript.portalAnimating = false;
					}
				}
			}
		}
	}

	IEnumerator StartLevel()
	{
		Utils.Bike.transform.parent = rotateRoot.transform;
		Utils.Rider.transform.parent = rotateRoot.transform;

		// The child's scale is saved before the shrink and used as the target for regrowth.
		scale = rotateRoot.transform.localScale;
		rotateRoot.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
		Utils.EnableCollidersRecursive(rotateRoot.transform, false);
		Utils.EnableRigidBodiesRecursive(rotateRoot.transform, false);
		shouldRotate = true;
		done = false;
		GetComponent<AudioSource>().PlayEx();
		yield return new WaitForSeconds(1.0f);
		shouldRotate = false;
		// Music starts once the one-second spin phase ends, while FixedUpdate is still finishing
		// the animation.
		MusicManager.Instance.PlayTrack(firstTime ? -2 : -1);
		firstTime = false;
		yield return true;
	}
}
