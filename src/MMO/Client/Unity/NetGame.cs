using System.Collections.Generic;
using LevelObjects;
using MMO.Client.Unity.Items;

namespace MMO.Client.Unity
{
	/// <summary>
	/// The client's side of the game server: its items, each with the view the Factory made for it.
	/// </summary>
	public class NetGame
	{
		private readonly Dictionary<Item, ItemView> m_views = new Dictionary<Item, ItemView>();

		public NetGame()
		{
			Instance = this;
		}

		public static NetGame Instance { get; private set; }

		public IGameServer Server { get; private set; }

		public MyItem Avatar { get; private set; }

		public void Connect(IGameServer server)
		{
			Server = server;
			server.Login(this);
		}

		public void AddItem(Item item, Dictionary<string, object> properties)
		{
			if (item is MyItem)
				Avatar = (MyItem)item;

			ItemView view = Factory.Instance.InstanceItemView(item);
			m_views[item] = view;
			view.AttachItem(item);
			item.SetProperties(properties);
		}

		public ItemView GetView(Item item)
		{
			return m_views[item];
		}

		public void RemoveItem(Item item)
		{
			ItemView view;
			if (m_views.Remove(item, out view))
				UnityEngine.Object.Destroy(view.gameObject);
		}

		public void CastBullet(Bullet bullet)
		{
			ItemView view = m_views[bullet.Owner];
			view.OnCastBullet(bullet);

			var foreignPlayer = view as ForeignPlayer;
			if (foreignPlayer != null)
				foreignPlayer.AnimateShoot(bullet);
		}

		/// <summary>
		/// Puts the interactor under the item's vehicle for fTime seconds.
		/// </summary>
		public void StartInteractor(Item item, int iInteractorId, float fTime)
		{
			InteractorView interactor = Factory.Instance.InstanceInteractor(iInteractorId, m_views[item]);
			EntryPoint.AppEntry.DestroyGameObject(interactor.gameObject, fTime);
		}
	}
}
