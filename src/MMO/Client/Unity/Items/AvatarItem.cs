/*
 * Adds a vehicle's weapons to Item. The array starts empty rather than null and is replaced whole
 * by ChangeWeapons, which then raises onChangeWeapon.
 */
using System;
using UnityEngine;
using MMO.Common;

namespace MMO.Client.Unity.Items
{
	/// <summary>
	/// A vehicle: its weapons by slot id.
	/// </summary>
	public class AvatarItem : Item
	{
		public AvatarItem(int iId, Vector3 vPosition, EItemStates eState) : base(iId, vPosition, eState)
		{
			Weapons = new ItemWeapon[0];
		}

		public event Action onChangeWeapon;

		public ItemWeapon[] Weapons { get; private set; }

		public void ChangeWeapons(ItemWeapon[] weapons)
		{
			// The event carries no argument, so handlers read the new array through Weapons.
			Weapons = weapons;
			if (onChangeWeapon != null)
				onChangeWeapon();
		}
	}
}
