/*
 * Turns a swipe into spin of this object's Rigidbody and passes that spin on to the bike. Update
 * only latches the mouse button. FixedUpdate records where the touch starts and where it currently
 * is, and on release either applies torque from the swipe or stops the spin. Every step adds
 * torque to bike.frame from the Rigidbody's y angular velocity.
 */
using UnityEngine;

public class Trackball : MonoBehaviour
{
	public Camera uiCam;
	public Bike bike;
	Vector2 startTouch = Vector2.zero;
	Vector2 endTouch = Vector2.zero;
	private bool mouseDown;
	private Vector2 thumbstickOrigin;

	void Start()
	{
	}

	void Update()
	{
		mouseDown = mouseDown || (Input.mousePresent && Input.GetMouseButtonDown(0) && Input.touchCount == 0);
		if(mouseDown && Input.GetMouseButtonUp(0))
		{
			mouseDown = false;
		}
	}

	void FixedUpdate()
	{
		var touchCount = mouseDown ? 1 : Input.touchCount;
		var touches = new MouseAsTouch[touchCount];

		for(int i = 0; i < touchCount;i++)
		{
			if(mouseDown)
				touches[i] = new MouseAsTouch(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
			else touches[i] = new MouseAsTouch(Input.touches[i]);
		}

		if(touchCount == 0)
		{
			// calc torque
			if(startTouch != Vector2.zero && endTouch != Vector2.zero)
			{
				// Half the swipe gives the force, so a swipe shorter than 1 pixel stops both the
				// ball and the bike frame. A vertical swipe spins the ball around x, and a
				// horizontal one spins it around y.
				var force = (endTouch - startTouch) * 0.5f;
				if(force.magnitude < 0.5f)
				{
					gameObject.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
					bike.frame.angularVelocity = 0;
				}
				else 
					gameObject.GetComponent<Rigidbody>().AddTorque(new Vector3(force.y,-force.x,0));
			}
			// Vector2.zero serves as the marker for "no touch recorded".
			startTouch = endTouch = Vector2.zero;
		}
		else if (startTouch == Vector2.zero)
		{
			startTouch = touches[0].position;
		}
		else
		{
			endTouch = touches[0].position;
		}

		bike.frame.AddTorque(gameObject.GetComponent<Rigidbody>().angularVelocity.y*2);
	}

	public Vector2 TrackballVelocity
	{
		get {
			return gameObject.GetComponent<Rigidbody>().angularVelocity;
		}
	}
}
