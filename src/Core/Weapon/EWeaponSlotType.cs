namespace Core.Weapon
{
	/// <summary>
	/// Which input a weapon answers to.
	/// </summary>
	public enum EWeaponSlotType
	{
		PRIMARY_ATTACK,
		ALT_ATTACK,
		MODULE
	}
}
