using System;
using UnityEngine;
using Xunit;
using Host;
using LevelObjects;
using MMO.Client.Unity;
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
			Joystick.SetValue("move", Vector3.zero);
			Joystick.SetValue("attack", Vector3.zero);
		}
	}
}
