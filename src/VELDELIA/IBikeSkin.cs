namespace VELDELIA
{
	/// <summary>
	/// Sprite names, idle sound and handling values of a bike, read by Bike.ApplySkin.
	/// </summary>
	public interface IBikeSkin
	{
		string Frame { get; }
		string Swingarm { get; }
		string Frontfork { get; }
		string Frontwheel { get; }
		string Backwheel { get; }
		string idle { get; }
		int JumpFactor { get; }
		float GroundedThumbstick { get; }
		float GroundedSpintorque { get; }
		float AirThumbstickLeftRight { get; }
		float AirSpinTorqueMultiplier { get; }
		int Speed { get; }
		int Acceleration { get; }
		int RearSuspension { get; }
		int FrontSuspension { get; }
		float Weight { get; }
		bool HasReverse { get; }
	}
}
