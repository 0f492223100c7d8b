// Stand-in for the scene and prefabs that the Unity editor would hold, built from blank
// placeholders: no meshes, textures or sounds, only the objects and components the scripts use.
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.Weapon;
using EntryPoint;
using LevelObjects;
using MMO.Client.Unity;
using UI;

namespace Host
{
	public static class Scene
	{
		/// <summary>
		/// Empties the engine's scene and builds this one; AppEntry starts it on the first frame.
		/// </summary>
		public static void Load(IGameServer server)
		{
			// Loading a Unity scene restores objects, components and field links saved in the
			// editor. Here each of them is created and linked in code below, so any script field
			// not set here keeps its default value.
			Engine.Clear();

			var rules = new GameObject("GameRules").AddComponent<GameRules>();
			rules.m_mainCamera = new GameObject("Main Camera").AddComponent<Camera>();
			rules.m_canvas = new GameObject("Canvas").AddComponent<Canvas>();
			rules.m_deathScreen = Child("DeathScreen", rules.m_canvas.gameObject, Vector3.zero);
			rules.m_deathScreen.SetActive(false);

			var factory = new GameObject("Factory").AddComponent<Factory>();
			factory.m_tankViews = new[] { TankView("LightTank"), TankView("HeavyTank") };
			factory.m_weapons = new[]
			{
				Weapon("Cannon", EWeaponSlotType.PRIMARY_ATTACK),
				Weapon("Rocket", EWeaponSlotType.ALT_ATTACK),
				Weapon("JumpModule", EWeaponSlotType.MODULE),
				Weapon("MoveSpeedModule", EWeaponSlotType.MODULE),
				Weapon("RepairModule", EWeaponSlotType.MODULE),
				Weapon("Mortar", EWeaponSlotType.PRIMARY_ATTACK),
			};
			factory.m_interactors = new InteractorView[]
			{
				Prefab("InteractorJump").AddComponent<InteractorJump>(),
				Prefab("InteractorModuleMoveSpeed").AddComponent<InteractorModuleMoveSpeed>(),
				Prefab("InteractorModuleRepair").AddComponent<InteractorModuleRepair>(),
			};
			factory.m_respShieldEffect = Prefab("RespShield").transform;

			ObjectLable lable = Prefab("Lable").AddComponent<ObjectLable>();
			lable.m_name = Child("Name", lable.gameObject, Vector3.zero).AddComponent<Text>();
			lable.m_hpBar = Child("HpBar", lable.gameObject, Vector3.zero).AddComponent<Image>();
			lable.m_emoji = Child("Emoji", lable.gameObject, Vector3.zero).AddComponent<Text>();

			GameObject go = Prefab("Player");
			go.AddComponent<Rigidbody>();
			factory.m_playerPrefab = go.AddComponent<Player>();
			factory.m_playerPrefab.m_cameraPivotTeam1 = Child("CameraPivotTeam1", go, new Vector3(0.0f, 12.0f, -10.0f)).transform;
			factory.m_playerPrefab.m_cameraPivotTeam1.rotation = Quaternion.Euler(45.0f, 0.0f, 0.0f);
			factory.m_playerPrefab.m_cameraPivotTeam2 = Child("CameraPivotTeam2", go, new Vector3(0.0f, 12.0f, 10.0f)).transform;
			factory.m_playerPrefab.m_cameraPivotTeam2.rotation = Quaternion.Euler(45.0f, 180.0f, 0.0f);
			factory.m_playerPrefab.m_uiLableAnchore = Child("LableAnchore", go, new Vector3(0.0f, 2.5f, 0.0f)).transform;
			factory.m_playerPrefab.m_uiViewPrefab = lable;

			go = Prefab("ForeignPlayer");
			go.AddComponent<Rigidbody>();
			factory.m_foreignPlayerPrefab = go.AddComponent<ForeignPlayer>();
			factory.m_foreignPlayerPrefab.m_charController = go.AddComponent<CharacterController>();
			factory.m_foreignPlayerPrefab.m_radarTeam1 = Child("RadarTeam1", go, Vector3.zero).transform;
			factory.m_foreignPlayerPrefab.m_radarTeam2 = Child("RadarTeam2", go, Vector3.zero).transform;
			factory.m_foreignPlayerPrefab.m_uiLableAnchore = Child("LableAnchore", go, new Vector3(0.0f, 2.5f, 0.0f)).transform;
			factory.m_foreignPlayerPrefab.m_uiViewPrefab = lable;

			var entry = new GameObject("AppEntry").AddComponent<AppEntry>();
			entry.m_rules = rules;
			entry.m_gameServer = server;
		}

		private static GameObject Prefab(string strName)
		{
			var go = new GameObject(strName);
			go.MakeAsset();
			return go;
		}

		private static GameObject Child(string strName, GameObject parent, Vector3 vLocalPosition)
		{
			var go = new GameObject(strName);
			go.transform.SetParent(parent.transform, false);
			go.transform.localPosition = vLocalPosition;
			return go;
		}

		private static TankView TankView(string strName)
		{
			GameObject go = Prefab(strName);
			var view = go.AddComponent<TankView>();
			go.AddComponent<BoxCollider>().size = new Vector3(2.0f, 1.0f, 3.0f);
			go.AddComponent<Animator>();
			view.m_bodyRenderer = Child("Body", go, Vector3.zero).AddComponent<MeshRenderer>();
			view.m_bodyRenderer.material = new Material(Shader.Find("Standard"));
			view.m_cannon = Child("Cannon", go, new Vector3(0.0f, 0.8f, 0.0f)).transform;
			view.m_weaponSlots = new[]
			{
				WeaponSlot(go, ESlotType.TOP_LEFT, new Vector3(-0.5f, 1.0f, 0.0f)),
				WeaponSlot(go, ESlotType.TOP_RIGHT, new Vector3(0.5f, 1.0f, 0.0f)),
				WeaponSlot(go, ESlotType.MODULE, new Vector3(0.0f, 1.0f, -1.0f)),
			};
			view.m_deathEffect = Prefab(strName + "Wreck").transform;
			view.m_deathBerningEffect = Prefab(strName + "Burning").transform;
			return view;
		}

		private static WeaponSlot WeaponSlot(GameObject tank, ESlotType type, Vector3 vLocalPosition)
		{
			var slot = Child(type.ToString(), tank, vLocalPosition).AddComponent<WeaponSlot>();
			slot.m_type = type;
			return slot;
		}

		private static WeaponController Weapon(string strName, EWeaponSlotType type)
		{
			GameObject go = Prefab(strName);
			var weapon = go.AddComponent<WeaponController>();
			weapon.m_slotType = type;
			go.AddComponent<MeshRenderer>();
			go.AddComponent<AudioSource>();
			var view = go.AddComponent<WeaponView>();
			if (type == EWeaponSlotType.MODULE)
			{
				view.m_animationElement = Child("Animation", go, Vector3.zero).transform;
				view.m_animationElement.gameObject.SetActive(false);
			}
			return weapon;
		}
	}
}
