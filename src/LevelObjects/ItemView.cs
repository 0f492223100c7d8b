using UnityEngine;
using MMO.Client.Unity.Items;

namespace LevelObjects
{
	/// <summary>
	/// The view of a vehicle: the item it shows, its tank model and its weapons.
	/// </summary>
	public abstract class ItemView : MonoBehaviour
	{
		protected TankView m_view;

		public MMO.Client.Unity.Item Item { get; private set; }

		public TankView View
		{
			get { return m_view; }
		}

		public float FlyHeigth { get; set; }
		public float MoveSpeed { get; set; }
		public float DamageMult { get; set; }

		public abstract Core.Weapon.WeaponController[] WeaponControllers { get; }

		/// <summary>
		/// The base view has no radar mark to hide.
		/// </summary>
		public virtual void HideFromRadar(bool bHide)
		{
		}

		public abstract void OnCastBullet(Bullet bullet);

		public void AttachItem(MMO.Client.Unity.Item item)
		{
			Item = item;
			OnAttachItem();
		}

		public void DetachItem()
		{
			OnDetachItem();
			Item = null;
		}

		protected abstract void OnAttachItem();
		protected abstract void OnDetachItem();

		protected virtual void OnStart()
		{
		}

		protected virtual void OnEnd()
		{
			if (Item != null)
				DetachItem();
		}

		private void Start()
		{
			OnStart();
		}

		private void OnDestroy()
		{
			OnEnd();
		}
	}
}
