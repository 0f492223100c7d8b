/*
 * Checks the scene right after start: the local vehicle with its three weapon slots, speed 4,
 * camera offset of 12 up and 10 back and the active camera, plus lables for it and the server's
 * enemy and mate.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Core.Weapon;
using LevelObjects;
using UI;

namespace Game.Tests
{
	public class StartTest : SceneTest
	{
		[Fact]
		public void TheSceneStartsWithTheVehiclesOfTheServer()
		{
			Frames(3);
			Player player = LocalPlayer;

			Assert.NotNull(player.View);
			Assert.Equal(new[] { ESlotType.TOP_LEFT, ESlotType.TOP_RIGHT, ESlotType.MODULE }, player.Weapons.Take(3).Select(w => w.Slot.Type));
			Assert.Same(player.View.GetWeaponSlot(2).transform, player.Weapons[2].transform.parent);
			Assert.Equal(4.0f, player.MoveSpeed);
			Assert.Equal(player.transform.position + new Vector3(0.0f, 12.0f, -10.0f), Core.Game.Instance.Rules.m_mainCamera.transform.position);
			Assert.Same(Core.Game.Instance.Rules.m_mainCamera, Player.ActiveCamera);

			ObjectLable[] lables = Core.Game.Instance.Rules.m_canvas.GetComponentsInChildren<ObjectLable>();
			Assert.Contains(lables, l => l.Anchore == player.m_uiLableAnchore);

			ForeignPlayer enemy = ViewOf(m_server.Enemy);
			Assert.NotNull(enemy.View);
			Assert.Equal("Hunter", enemy.Lable.m_name.text);
			Assert.Equal("Rex", ViewOf(m_server.Mate).Lable.m_name.text);
			// Three lables in all: the local player, the enemy and the mate.
			Assert.Equal(3, lables.Length);
		}
	}
}
