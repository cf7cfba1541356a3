/*
 * Turns the mine into a one-shot explosion when anything enters its trigger: it plays the effect
 * and sound, pushes every rigidbody within the radius, and swaps to the blown sprite.
 */
using UnityEngine;

public class Mine : MonoBehaviour
{
	public tk2dSpriteAnimator explosion;
	bool exploded;
	float blastRadius = 8.0f;
	float blast = 1800f;

	void Start()
	{
	}

	void Update()
	{
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		// The flag keeps later trigger entries from exploding the mine again.
		if (exploded) return;

		exploded = true;
		explosion.GetComponent<Renderer>().enabled = true;
		explosion.Play();
		GetComponent<AudioSource>().PlayEx();
		Collider2D[] inRange = Physics2D.OverlapCircleAll(transform.position, blastRadius);
		foreach (Collider2D c in inRange)
		{
			if (c.GetComponent<Rigidbody2D>() != null)
			{
				// Every collider with a Rigidbody2D inside blastRadius 8 gets a push of strength
				// 1800 from the mine's position.
				c.GetComponent<Rigidbody2D>().AddExplosionForce(blast, transform.position, blastRadius);
			}
		}
		tk2dSprite sp = GetComponent<tk2dSprite>();
		sp.SetSprite("mineBlown");
	}
}
