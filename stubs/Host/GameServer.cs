// Stand-in for the game server: it holds the world's items, answers the client's requests at once
// and sends its messages through the items. Its world at Login: the local vehicle, an enemy AI user
// that this client hosts, and a team mate.
using System.Collections.Generic;
using UnityEngine;
using MMO.Client.Unity;
using MMO.Client.Unity.Items;
using MMO.Common;
using MMO.Common.Mathv;
using MMO.Common.NetData;

namespace Host
{
	public class GameServer : IGameServer
	{
		/// <summary>
		/// Module weapon id -> the interactor id it starts and for how many seconds.
		/// </summary>
		private static readonly Dictionary<int, KeyValuePair<int, float>> MODULES = new Dictionary<int, KeyValuePair<int, float>>
		{
			{ 2, new KeyValuePair<int, float>(0, 5.0f) },
			{ 3, new KeyValuePair<int, float>(1, 5.0f) },
			{ 4, new KeyValuePair<int, float>(2, 10.0f) },
		};

		private NetGame m_game;

		public ForeignItem Enemy { get; private set; }
		public ForeignItem Mate { get; private set; }

		public void Login(NetGame game)
		{
			m_game = game;

			var local = new MyItem(1, Vector3.zero);
			local.ChangeWeapons(Weapons(local, 0, 1, 2));
			game.AddItem(local, Properties(1, 100, "Player"));
			local.ChangeProperty("vehicleId", 0);
			local.ChangeState(EItemStates.ACTIVE);

			Enemy = new ForeignItem(2, new Vector3(0.0f, 0.0f, 30.0f), EItemStates.ACTIVE) { IsAiUser = true };
			Enemy.ChangeWeapons(Weapons(Enemy, 0, 1, 3));
			var enemyProperties = Properties(2, 80, "bot_hunter");
			enemyProperties["vehicleId"] = 1;
			enemyProperties["move_speed"] = 4;
			game.AddItem(Enemy, enemyProperties);

			Mate = new ForeignItem(3, new Vector3(10.0f, 0.0f, 0.0f), EItemStates.ACTIVE);
			Mate.ChangeWeapons(Weapons(Mate, 0, 1, 4));
			var mateProperties = Properties(1, 100, "Rex");
			mateProperties["vehicleId"] = 0;
			game.AddItem(Mate, mateProperties);
		}

		private static ItemWeapon[] Weapons(Item owner, params int[] weaponIds)
		{
			var weapons = new ItemWeapon[weaponIds.Length];
			for (int i = 0; i < weaponIds.Length; ++i)
				weapons[i] = new ItemWeapon(weaponIds[i], i, owner);
			return weapons;
		}

		private static Dictionary<string, object> Properties(int iTeam, int iHp, string strName)
		{
			return new Dictionary<string, object>
			{
				{ "team", iTeam },
				{ "hp", iHp },
				{ "hp.max", 100 },
				{ "c0", new Vec4 { x = 0.8f, y = 0.2f, z = 0.2f, w = 1.0f } },
				{ "c1", new Vec4 { x = 0.1f, y = 0.1f, z = 0.1f, w = 1.0f } },
				{ ItemPropertiesName.Name, strName },
			};
		}

		public void RequestMove(Item item, Vector3 vPosition, Vector3 vVelocity, bool bMove)
		{
			item.Move(vPosition, new ItemMoved { m_fSvVelX = vVelocity.x, m_fSvVelY = vVelocity.y, m_bMove = bMove });
		}

		public void RequestLookToPoint(Item item, Vector3 vPoint)
		{
			item.LookTo(vPoint);
		}

		/// <summary>
		/// A module starts its interactor on the vehicle for its time; another weapon casts a shot.
		/// </summary>
		public void RequestAttack(Item item, int iSlotId)
		{
			ItemWeapon weapon = ((AvatarItem)item).Weapons[iSlotId];
			KeyValuePair<int, float> module;
			if (MODULES.TryGetValue(weapon.Id, out module))
			{
				Debug.Log(string.Format("server: item {0} starts interactor {1} for {2} s", item.Id, module.Key, module.Value));
				m_game.StartInteractor(item, module.Key, module.Value);
			}
			else
			{
				Debug.Log(string.Format("server: item {0} casts a shot from slot {1}", item.Id, iSlotId));
				m_game.CastBullet(new Bullet(item, iSlotId));
			}
		}
	}
}
