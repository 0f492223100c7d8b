using UnityEngine;
using Core.Weapon;

namespace LevelObjects
{
	/// <summary>
	/// A vehicle model: its cannon, body, death effects and weapon slots by slot id.
	/// </summary>
	public class TankView : MonoBehaviour
	{
		public Transform m_cannon;
		public Renderer m_bodyRenderer;
		public Transform m_deathEffect;
		public Transform m_deathBerningEffect;
		public WeaponSlot[] m_weaponSlots;

		public bool IsVisible
		{
			get { return m_bodyRenderer.isVisible; }
		}

		public WeaponSlot GetWeaponSlot(int iSlotId)
		{
			return m_weaponSlots[iSlotId];
		}
	}
}
