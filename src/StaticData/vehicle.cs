namespace StaticData
{
	/// <summary>
	/// A vehicle record; speed is a percentage.
	/// </summary>
	public class vehicle
	{
		public int? speed;
	}
}
