/*
 * Shows the animation element of each module-slot weapon on the parent vehicle and hides it again
 * on destroy. Only the last one found is remembered.
 */
using UnityEngine;
using Core.Weapon;

namespace LevelObjects
{
	public class InteractorModuleMoveSpeed : InteractorView
	{
		private Transform m_moduleEffect;
		protected override void OnStart()
		{
			base.OnStart();

			var owner = this.transform.parent.GetComponent<ItemView>();

			foreach (var weapon in owner.WeaponControllers)
			{
				if (weapon == null)
					continue;
				if (weapon.Slot.m_type == ESlotType.MODULE)
				{
					weapon.View.m_animationElement.gameObject.SetActive(true);
					m_moduleEffect = weapon.View.m_animationElement;
				}
			}
		}

		void OnDestroy()
		{
			if(m_moduleEffect != null)
			{
				m_moduleEffect.gameObject.SetActive(false);
			}
		}
	}
}
