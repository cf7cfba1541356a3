/*
 * Gives real touches and a held mouse button one common shape, so the same tap logic handles both.
 */
using UnityEngine;

public struct MouseAsTouch
{
	public Vector2 position;
	public int fingerId;
	public int tapCount;
	public TouchPhase phase;
	public MouseAsTouch(Touch touch)
	{
		position = touch.position;
		fingerId = touch.fingerId;
		phase = touch.phase;
		tapCount = touch.tapCount;
	}

	public MouseAsTouch(Vector2 pos)
	{
		position = pos;
		fingerId = 0;
		// A mouse-built touch always reports finger 0, the Moved phase and zero taps.
		phase = TouchPhase.Moved;
		tapCount = 0;
	}
}
