namespace Core.Weapon
{
	/// <summary>
	/// Where a weapon slot sits on the vehicle.
	/// </summary>
	public enum ESlotType
	{
		TOP_LEFT,
		TOP_RIGHT,
		MODULE
	}
}
