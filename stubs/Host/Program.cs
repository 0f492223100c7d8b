// The host's part of the Unity player: loads the scene, then reads lines
// `<frames> [Axis=value|Key|Mouse0|Mouse1]...` from standard input, holds those inputs for that many
// frames and prints one line per vehicle: id, position, state, hp.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using LevelObjects;
using MMO.Client.Unity;
using MMO.Client.Unity.Items;

namespace Host
{
	public static class Program
	{
		public static void Main()
		{
			var server = new GameServer();
			Scene.Load(server);

			string strLine;
			while ((strLine = Console.ReadLine()) != null)
			{
				string[] parts = strLine.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length == 0)
					continue;

				var axes = new List<string>();
				var keys = new List<KeyCode>();
				for (int i = 1; i < parts.Length; ++i)
				{
					string[] pair = parts[i].Split('=');
					if (pair.Length == 2)
					{
						Input.SetAxis(pair[0], float.Parse(pair[1], CultureInfo.InvariantCulture));
						axes.Add(pair[0]);
					}
					else if (parts[i].StartsWith("Mouse"))
						Input.SetMouseButton(int.Parse(parts[i].Substring(5)), true);
					else
						keys.Add(Enum.Parse<KeyCode>(parts[i]));
				}
				foreach (KeyCode key in keys)
					Input.SetKey(key, true);

				// Unlike the Unity player, which runs frames continuously on its own clock, this
				// host runs only the number of frames each input line asks for, so the world
				// stands still between lines.
				for (int iFrame = int.Parse(parts[0]); iFrame > 0; --iFrame)
					Engine.RunFrame();

				foreach (string strAxis in axes)
					Input.SetAxis(strAxis, 0.0f);
				foreach (KeyCode key in keys)
					Input.SetKey(key, false);
				Input.SetMouseButton(0, false);
				Input.SetMouseButton(1, false);

				Print(NetGame.Instance.Avatar);
				Print(server.Enemy);
				Print(server.Mate);
			}
		}

		private static void Print(AvatarItem item)
		{
			ItemView view = NetGame.Instance.GetView(item);
			object state = view is Player ? (object)((Player)view).State : ((ForeignPlayer)view).State;
			Console.WriteLine("{0} {1} {2} hp {3}", item.Id, view.transform.position, state, item.Property["hp"]);
		}
	}
}
