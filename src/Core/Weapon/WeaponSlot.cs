/*
 * A mount point on a tank model; its slot kind is set per instance and read through Type.
 */
using UnityEngine;

namespace Core.Weapon
{
	public class WeaponSlot : MonoBehaviour
	{
		public ESlotType m_type;

		public ESlotType Type
		{
			get { return m_type; }
		}
	}
}
