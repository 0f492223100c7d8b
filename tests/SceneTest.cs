using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Host;
using LevelObjects;
using MMO.Client.Unity;
using MMO.Client.Unity.Items;
using UI;
using Utils.Joystick;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// Loads the host's scene with the server stand-in and runs the first frame, as the host does.
	/// </summary>
	public abstract class SceneTest : IDisposable
	{
		protected readonly GameServer m_server = new GameServer();

		protected SceneTest()
		{
			Scene.Load(m_server);
			Frames(1);
		}

		protected static Player LocalPlayer
		{
			get { return Core.Game.Instance.Rules.LocalPlayer; }
		}

		protected static MyItem Avatar
		{
			get { return NetGame.Instance.Avatar; }
		}

		protected static Camera MainCamera
		{
			get { return Core.Game.Instance.Rules.m_mainCamera; }
		}

		protected static ObjectLable LableOf(Transform anchore)
		{
			return Core.Game.Instance.Rules.m_canvas.GetComponentsInChildren<ObjectLable>().Single(l => l.Anchore == anchore);
		}

		protected static ForeignPlayer ViewOf(Item item)
		{
			return (ForeignPlayer)NetGame.Instance.GetView(item);
		}

		protected static void Frames(int iCount)
		{
			for (int i = 0; i < iCount; ++i)
				Engine.RunFrame();
		}

		public void Dispose()
		{
			Engine.Clear();
			Spawned.s_clones.Clear();
			Joystick.SetValue("move", Vector3.zero);
			Joystick.SetValue("attack", Vector3.zero);
		}
	}
}

	/// <summary>
	/// Put on a prefab, it records each clone of it as the clone wakes.
	/// </summary>
	public class Spawned : MonoBehaviour
	{
		public static readonly List<GameObject> s_clones = new List<GameObject>();

		private void Awake()
		{
			s_clones.Add(gameObject);
		}
	}
