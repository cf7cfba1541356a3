/*
 * Builds a ragdoll zombie from its type by choosing sprite size, removing the legs or adding a
 * jetpack, and wires every body part to report collisions back here. A reported hit or a head
 * explosion turns the parts loose as spinning pieces, scores the kill, plays a death sound and
 * starts a timed removal. The jetpack coroutine reads the IsDead flag set on death and the leg
 * part's height to decide when to hop.
 */
using UnityEngine;
using System.Collections;

public class Zombie : MonoBehaviour 
{
	public GameObject[] zombieParts;
	
	public AudioClip[] deathClips;

	public GameObject jetpack;
	public GameObject entrails;

	public const int NumZombieTypes = 8;
	/// <summary>
	/// Per-level lists of ZombieType values that the switch in Start understands.
	/// </summary>
	public static int[] CityZombies = new int[]{0,2,3,4,5,6};
	public static int[] ParkZombies = new int[]{0,2,3,4,5,6,7,8};
	public static int[] SpaceZombies = new int[]{0,1,2,3,4,5,6};

	public int ZombieType 	= 0;
	/// <summary>
	/// Random.Range with ints excludes the end, so the default range picks clips 0 to 6 and mummies
	/// pick 8 to 11.
	/// </summary>
	private int clipRangeStart = 0;
	private int clipRangeEnd 	= 7;

	private Vector2 colForce = new Vector2(0, 30);

	void Start()
	{
		// Wire up zombie body parts to call this zombie back
		foreach (var zPart in zombieParts)
		{
			ZombiePart zp = zPart.GetComponent<ZombiePart>();
			// Each part calls OnPartCollided when it is hit.
			zp.PartCollided = OnPartCollided;
		}
		this.HeadExploded = false;

		// size picks the sprite-name suffix; job 1 adds a jetpack and job 2 keeps only the torso.
		int size = 0;
		int job = 0;

		switch (ZombieType)
		{
			case 1:
				// Fatty Jetpack
				size = 1;
				job = 1;
				break;
			case 2:
				// Fatty
				size = 2;
				break;
			case 3:
				// Torso
				job = 2;
				break;
			case 4:
				// Fatty Torso
				size = 2;
				job = 2;
				break;
			case 5:
				// Onion
				size = 3;
				break;
			case 6:
				// Onion Torso
				size = 3;
				job = 2;
				break;
			case 7:
				// Zombie Mummy
				size = 4;
				this.clipRangeStart = 8;
				this.clipRangeEnd = 12;
				break;
			case 8:
				// Zombie Mummy Torso
				size = 4;
				job = 2;
				this.clipRangeStart = 8;
				this.clipRangeEnd = 12;
				break;
		}

		string strSize = size.ToString();
		// Slots are fixed by index: 0 arm, 1 forearm, 2 head, 3 leg, 4 thigh, 5 trunk.
		zombieParts[0].GetComponent<tk2dSprite>().SetSprite("zarm"+strSize);
		zombieParts[1].GetComponent<tk2dSprite>().SetSprite("zforearm"+strSize);
		zombieParts[2].GetComponent<tk2dSprite>().SetSprite("zhead"+strSize);
		zombieParts[3].GetComponent<tk2dSprite>().SetSprite("zleg"+strSize);
		zombieParts[4].GetComponent<tk2dSprite>().SetSprite("zthigh"+strSize);
		zombieParts[5].GetComponent<tk2dSprite>().SetSprite("ztrunk"+strSize);

		switch (job)
		{
			case 2:
				// Torso only
				GameObject.Destroy(zombieParts[3]);
				GameObject.Destroy(zombieParts[4]);
				// Clearing the slots makes the later loops skip the destroyed legs.
				zombieParts[3] = null;
				zombieParts[4] = null;
				entrails.GetComponent<Renderer>().enabled = true;
				break;
			case 1:
				// Has Jetpack
				transform.localScale = new Vector3(transform.localScale.x*1.2f,transform.localScale.y * 0.9f,transform.localScale.z);
				zombieParts[0].transform.localScale = new Vector3(0.7f,1,1);
				zombieParts[1].transform.localScale = new Vector3(0.7f,1,1);
				zombieParts[5].transform.eulerAngles = Vector3.zero;

				jetpack.GetComponent<Renderer>().enabled = true;
				StartCoroutine(this.DoJetpack());
				break;
		}
	}

	void FixedUpdate ()
	{

	}

	private void OnPartCollided(GameObject touchedObject)
	{
		foreach(GameObject zPart in zombieParts)
		{
			if (zPart == null)
				continue;
			zPart.GetComponent<Rigidbody2D>().fixedAngle = false;// start spinning:)
			zPart.GetComponent<Rigidbody2D>().AddForce(this.colForce);
			var hinge = zPart.GetComponent<HingeJoint2D>();
			if (hinge != null)
			{
				hinge.enabled = true;
			}
			// Moves each part to the layer named by Utils.GROUNDLESS.
			zPart.layer = Utils.GROUNDLESS;

			// No longer any need to worry about collisions
			var zp = zPart.GetComponent<ZombiePart>();
			// Clearing the callback stops further part hits from re-running this death handling.
			zp.PartCollided = null;
		}
		Utils.Scorer.AddScore("Zombie Kill", 1000, ScoreType.zombie);
		zombieParts[5].GetComponent<ParticleSystem>().Play();

		if (this.ZombieType == 1)
		{
			jetpack.GetComponent<ParticleSystem>().Stop();
		}

		this.IsDead = true;
		// With the default range of 0 to 7, the clip index is 0 to 6.
		int randomDeathClipIndex = Random.Range(this.clipRangeStart, this.clipRangeEnd);

		GetComponent<AudioSource>().clip = deathClips[randomDeathClipIndex];
		Utils.PlayEx(GetComponent<AudioSource>());
		
		StartCoroutine(this.RemoveZombie());
	}

	/// <summary>
	/// Removes colliders after 1.5 seconds and destroys the zombie 3 seconds later, 4.5 seconds
	/// after death in total.
	/// </summary>
	private IEnumerator RemoveZombie()
	{
		yield return new WaitForSeconds(1.5f);
		foreach (GameObject z in zombieParts)
		{
			if (z == null)
				continue;
			GameObject.Destroy(z.GetComponent<Collider2D>());
		}

		yield return new WaitForSeconds(3);
		
		GameObject.Destroy(this.gameObject);
	
		yield return true;
	}

	public bool HeadExploded { get; private set; }
	public void ExplodeHead()
	{
		if (HeadExploded)
			return;
		// Setting the flag first means a repeated call returns at the guard.
		HeadExploded = true;

		this.zombieParts[2].GetComponent<ParticleSystem>().Play();
		this.zombieParts[2].GetComponent<tk2dSprite>().GetComponent<Renderer>().enabled = false;
		// Reuses the normal death path; no touched object is passed.
		OnPartCollided(null);
	}

	private bool IsDead { get; set; }
	private IEnumerator DoJetpack()
	{
		// Runs until the death handler sets IsDead; the flag is only checked before each hop.
		while (!this.IsDead)
		{
			// Polls once a second until the leg is near the ground.
			while (!this.IsGrounded)
			{
				yield return new WaitForSeconds(1);
			}

			float wait = 1 + 3 * Random.value;
			yield return new WaitForSeconds(wait);

			// Do the flying...
			Vector2 force = new Vector2(Random.Range(-200, 200), Random.Range(100 , 500));
			this.jetpack.GetComponent<ParticleSystem>().Play();
			Utils.PlayEx(this.jetpack.GetComponent<AudioSource>());

			yield return new WaitForSeconds(0.4f);

			// The push is applied to the trunk 0.4 seconds after the flame and sound start.
			this.zombieParts[5].GetComponent<Rigidbody2D>().AddForce(force);
		}

		yield return true;
	}

	private bool IsGrounded
	{
		get
		{
			// Reads leg slot 3; only the jetpack type, which keeps its legs, uses this.
			float dist = Utils.CalculateDistanceFromGround(this.zombieParts[3].transform.position);
			return (dist < 0.5f);
		}
	}

	public void MakeKinematicForEditor()
	{
		foreach (var zPart in zombieParts)
		{
			zPart.GetComponent<Rigidbody2D>().isKinematic = true;
		}
	}
}
