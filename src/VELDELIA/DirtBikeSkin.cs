namespace VELDELIA 
{
	/// <summary>
	/// Classes implementing IBikeSkin apply to any bike skins that you want the game to be able to display.
	/// They hold the string references to sprites that will be used by the bike to update its look and feel.
	/// Additionally (and optionally), implement values containing parameters for in-game physics properties. Applying
	/// these will assist in creating a new "feel" for the more advanced player.
	/// </summary>
	public class DirtBikeSkin : IBikeSkin
	{
		public string Frame
		{
			get { 
				return "dirtbikeframe";
			}
		}

		public string Swingarm
		{
			get {
				return "dirtbikeswingarm";
			}
		}

		public string Frontfork  
		{
			get {
				return "dirtbikefrontfork";
			}
		}

		public string Frontwheel
		{
			get {
				return "dirtbikewheel";
			}
		}

		public string Backwheel
		{
			get {
				return "dirtbikewheel"; 
			}
		}
		
		public string idle
		{
			get {
				return "DirtBike/idle"; 
			}
		}
		
		/// <summary>
		/// The values below tune jumping, steering, spin, speed and suspension for this bike.
		/// </summary>
		public int JumpFactor { get { 
				return 250;
			}
		}
		
		// physics stuff
		public float GroundedThumbstick { get { 
				return 65f;
			}
		}
		
		public float GroundedSpintorque { get { 
				return 1.6f;
			}
		}
		
		public float AirThumbstickLeftRight { get  { 
				return 60f;
			}
		}
		
		public float AirSpinTorqueMultiplier { get {
				return 3.8f;
			}
		}
		
		public int Speed { get {
				return 5000;
			}
		}
		
		public int Acceleration { get {
				return 27;
			}
		}
		
		public int RearSuspension { get {
				return 100;
			}
		}
		
		public int FrontSuspension { get {
				return 100;
			}
		}
		public float Weight {
			get {
				return 1f;
			}
		}
		
		
		public bool HasReverse { get { return false; }}
	}
}
