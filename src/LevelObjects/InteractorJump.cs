/*
 * Lifts the parent vehicle through a jump. On start it activates the first module-slot weapon view
 * and restarts its sound. Update raises the owner's FlyHeigth and lowers it again, and OnDestroy
 * restores the module, height and camera.
 */
using UnityEngine;
using Core.Weapon;

namespace LevelObjects
{
	public class InteractorJump : InteractorView
	{
		private WeaponView m_module;
		private float m_startTime;
		private ItemView m_owner;
		/// <summary>
		/// Restored into the camera on destroy; it is only overwritten for the local player's
		/// vehicle.
		/// </summary>
		float m_startFar = 100.0f;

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
					m_module = weapon.View;
					m_module.SetModuleActive(true);
					var source = m_module.GetComponentInChildren<AudioSource>();
					if(source != null)
					{
						source.Stop();
						source.Play();
					}
					break;
				}
			}
			m_owner = owner;

			m_owner.FlyHeigth = 0;
			m_startTime = Time.time;

			if (m_owner.Item.IsMine)
			{
				m_startFar = Camera.main.far;
				// Widens the far plane so the view from up high is not clipped.
				Camera.main.far = 140;
			}
		}

		/// <summary>
		/// Height rises at 20 per second and is held at 20. After 4 s it falls at 20 per second, so
		/// 4.5 s gives 10 and 5 s gives 0.
		/// </summary>
		private void Update()
		{
			float dt = Time.time - m_startTime;
			if (m_owner.FlyHeigth < 20)
			{
				m_owner.FlyHeigth = dt * 20;
			}
			else
			{
				m_owner.FlyHeigth = 20;
			}
			if (dt > 4)
			{
				m_owner.FlyHeigth = 20 - (dt - 4.0f) * 20;
			}
		}

		void OnDestroy()
		{
			if (m_module != null)
				m_module.SetModuleActive(false);
			m_owner.FlyHeigth = 0;
			if (m_owner.Item.IsMine)
			{
				Camera.main.far = m_startFar;
			}
		}
	}
}
