/*
 * Reports this body part's collisions to whatever handler its zombie assigned. A contact counts if
 * it is a hard impact, which also breaks the part's hinge, or a softer touch with anything except
 * ground not tagged "pipe".
 */
using UnityEngine;

public class ZombiePart : MonoBehaviour 
{
	public delegate void OnPartCollidedDelegate(GameObject touchedObject);
	private OnPartCollidedDelegate partCollided;
	/// <summary>
	/// Write-only, so the owning zombie can set or clear the handler but nothing can read it.
	/// </summary>
	public OnPartCollidedDelegate PartCollided
	{
		set
		{
			this.partCollided = value;
		}
	}

	void Start()
	{
		if (GetComponent<ParticleSystem>() != null)
		{
			// Raises the sorting order so the part's particles draw above the sprites.
			GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 50;
		}
	}

	void FixedUpdate () 
	{
	
	}

	private void OnCollisionEnter2D(Collision2D col)
	{
		// A contact faster than 40 reports the hit and destroys the hinge so the part flies off
		// alone.
		if (col.relativeVelocity.magnitude > 40)
		{
			if (this.partCollided != null)
			{
				this.partCollided(this.gameObject);
			}
			var hj = this.gameObject.GetComponent<HingeJoint2D>();
			if (hj != null)
			{
				GameObject.Destroy(hj);			
			}
		}
		else
		{
			OnTriggerEnter2D(col.collider);
		}
	}

	private void OnTriggerEnter2D(Collider2D col)
	{

		// Plain ground contact is ignored, but ground tagged "pipe" still counts as a hit.
		if (col.gameObject.layer != Utils.GROUND || col.gameObject.tag == "pipe")
		{
			if (this.partCollided != null)
			{
				this.partCollided(this.gameObject);
			}
		}
	}
}
