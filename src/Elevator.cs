/*
 * Drives a slider-jointed platform up and down between its joint limits, reversing the motor at
 * each end, after a start delay taken from its x position.
 */
using UnityEngine;

public class Elevator : MonoBehaviour {
	
	private SliderJoint2D joint;
	private float min;
	private float max;
	
	private float startMotorAt;
	
	void Start () {
		joint = GetComponent<SliderJoint2D>();
		joint.connectedAnchor = transform.position;
		min = transform.position.y + joint.limits.min;
		max = transform.position.y + joint.limits.max;
		
		// The tens digit of |x| gives a delay of 0 to 9 seconds, e.g. x = 137.5 gives 137 / 10 =
		// 13, then 13 % 10 = 3.
		int seed = (int) Mathf.Abs(transform.position.x) / 10;
		seed = seed % 10;
		startMotorAt = seed;
	}
	
	void FixedUpdate() {
		if(startMotorAt > 0) {
			startMotorAt -= Time.deltaTime;
			return;
		}
		
		transform.GetComponent<Rigidbody2D>().WakeUp();
		
		float currentY = transform.position.y;
		if (currentY >= max || currentY <= min) {
			JointMotor2D motor = joint.motor;
			motor.motorSpeed = -motor.motorSpeed;
			joint.motor = motor;
			
			Vector3 pos = transform.position;
			pos.y = (currentY >= max - 0.01f) ? max : min + 0.01f;
			transform.position = pos;
		}
	}
}
