/*
 * After a 5 s delay, polls once per second. The first tick that finds a module-slot weapon stores
 * its view. Later ticks keep the module active while hp is below max and inactive once hp reaches
 * max. Destroying the interactor deactivates it.
 */
using UnityEngine;
using System.Collections;
using Core.Weapon;

namespace LevelObjects
{
	public class InteractorModuleRepair : InteractorView
	{
		private WeaponView m_module;
		private ItemView m_owner;

		protected override void OnStart()
		{
			base.OnStart();

			m_owner = this.transform.parent.GetComponent<ItemView>();
			StartCoroutine(UpdateView());
		}

		private IEnumerator UpdateView()
		{
			yield return new WaitForSeconds(5);
			while (true)
			{
				yield return new WaitForSeconds(1.0f);

				if (m_module == null)
				{
					var owner = this.transform.parent.GetComponent<ItemView>();

					foreach (var weapon in owner.WeaponControllers)
					{
						if (weapon == null)
							continue;
						if (weapon.Slot.m_type == ESlotType.MODULE)
						{
							m_module = weapon.View;
							break;
						}
					}
				}
				else
				{
					// hp and hp.max must both be int properties, or .Value throws.
					var iMaxHp = m_owner.Item.Property["hp.max"] as int?;
					var iHp = m_owner.Item.Property["hp"] as int?;
					if (iHp.Value < iMaxHp.Value)
					{
						m_module.SetModuleActive(true);
					}
					else
					{
						m_module.SetModuleActive(false);
					}
				}
			}
		}

		private void OnDestroy()
		{
			if (m_module != null)
				m_module.SetModuleActive(false);
		}
	}
}
