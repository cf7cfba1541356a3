namespace VELDELIA
{
	/// <summary>
	/// Sprite names and death clip folder of a rider, read by Rider.ApplySkin.
	/// </summary>
	public interface IRiderSkin
	{
		string Forearm { get; }
		string Arm { get; }
		string Trunk { get; }
		string Head { get; }
		string Thigh { get; }
		string Leg { get; }
		string DeathclipsPath { get; }
	}
}
