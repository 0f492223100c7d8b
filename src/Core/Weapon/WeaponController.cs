using UnityEngine;
using MMO.Client.Unity.Items;
using MMO.DbProxy.StaticData;

namespace Core.Weapon
{
	/// <summary>
	/// A weapon mounted in a slot of a vehicle. Its attacks ask the server to fire its slot; the
	/// shot comes back through OnCastBullet.
	/// </summary>
	public class WeaponController : MonoBehaviour
	{
		public EWeaponSlotType m_slotType;

		private ItemWeapon m_weapon;

		public EWeaponSlotType SlotType
		{
			get { return m_slotType; }
		}

		public WeaponSlot Slot { get; private set; }

		public StaticData.weapon WeaponRecord { get; private set; }

		public WeaponView View
		{
			get { return GetComponent<WeaponView>(); }
		}

		public bool IsInFire { get; private set; }

		public void Init(ItemWeapon weapon, WeaponSlot slot)
		{
			m_weapon = weapon;
			Slot = slot;
			WeaponRecord = StaticDb.Instance.weapon[weapon.Id];
		}

		/// <summary>
		/// One shot a press: only the first call until EndFire fires.
		/// </summary>
		public void BeginFire()
		{
			if (IsInFire)
				return;
			IsInFire = true;
			Attack();
		}

		public void EndFire(bool bForce)
		{
			IsInFire = false;
		}

		public void Attack()
		{
			m_weapon.Owner.RequestAttack(m_weapon.SlotId);
		}

		public void AltAttack()
		{
			Attack();
		}

		public void ModuleAttack()
		{
			Attack();
		}

		public void OnCastBullet()
		{
			GetComponent<AudioSource>().Play();
		}

		public void OnDeath()
		{
			EndFire(true);
		}
	}
}
