using UnityEngine;
using Core.Weapon;
using MMO.Client.Unity.Items;

namespace LevelObjects
{
	/// <summary>
	/// The scene's prefabs, by id where the server names them by id.
	/// </summary>
	public class Factory : MonoBehaviour
	{
		public TankView[] m_tankViews;
		public WeaponController[] m_weapons;
		public InteractorView[] m_interactors;
		public Player m_playerPrefab;
		public ForeignPlayer m_foreignPlayerPrefab;
		public Transform m_respShieldEffect;

		public static Factory Instance { get; private set; }

		private void Awake()
		{
			Instance = this;
		}

		public TankView InstanceTankView(int iId, Transform parent)
		{
			TankView view = Instantiate(m_tankViews[iId]);
			view.transform.SetParent(parent, false);
			return view;
		}

		/// <summary>
		/// A Player for the local item, else a ForeignPlayer, at the item's position and rotation.
		/// </summary>
		public ItemView InstanceItemView(MMO.Client.Unity.Item item)
		{
			ItemView prefab = item is MyItem ? (ItemView)m_playerPrefab : m_foreignPlayerPrefab;
			return (ItemView)Instantiate(prefab, item.Position, Quaternion.Euler(0.0f, item.Rotation, 0.0f));
		}

		public InteractorView InstanceInteractor(int iId, ItemView owner)
		{
			InteractorView interactor = Instantiate(m_interactors[iId]);
			interactor.transform.SetParent(owner.transform, false);
			return interactor;
		}
	}
}
