/*
 * Drives the local vehicle and checks movement, turret aim, death and respawn, teleport, property
 * changes, vehicle and weapon swaps and emoji display. Input is set through Input and Joystick,
 * Frames advances the engine, and the avatar's Moved and LookingTo events are collected into two
 * lists so tests can count what the client reports. xUnit builds a new instance for each test, so
 * the lists start empty. They subscribe only after the base constructor has loaded the scene and
 * run its first frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using LevelObjects;
using MMO.Client.Unity.Items;
using MMO.Common;
using MMO.Common.NetData;
using UI;
using Utils.Joystick;

namespace Game.Tests
{
	public class PlayerTest : SceneTest
	{
		/// <summary>
		/// Moves in the order raised; the last entry is the newest state reported, and the count
		/// shows whether idle frames report anything.
		/// </summary>
		private readonly List<ItemMoved> m_moves = new List<ItemMoved>();
		private readonly List<Vector3> m_looks = new List<Vector3>();

		public PlayerTest()
		{
			Avatar.Moved += (item, moved) => m_moves.Add(moved);
			Avatar.LookingTo += (item, vPoint) => m_looks.Add(vPoint);
		}

		[Fact]
		public void DrivingFollowsTheCameraAndTellsTheServerOnlyOfChanges()
		{
			Input.SetAxis("Vertical", 1.0f);
			Frames(50);
			Vector3 vPos = LocalPlayer.transform.position;
			// Full forward stick carries the vehicle about 4 along z, matching the reported
			// velocity of 4, while x stays near 0.
			Assert.InRange(vPos.z, 3.5f, 4.1f);
			Assert.InRange(vPos.x, -0.01f, 0.01f);
			// The camera keeps an offset of 12 up and 10 back from the vehicle.
			Assert.Equal(vPos + new Vector3(0.0f, 12.0f, -10.0f), MainCamera.transform.position);
			// Starting to move reports once or twice, not every frame.
			Assert.InRange(m_moves.Count, 1, 2);
			Assert.True(m_moves[0].m_bMove);
			// Travel along z is reported in m_fSvVelY, compared to two decimals.
			Assert.Equal(4.0f, m_moves.Last().m_fSvVelY, 2);

			Input.SetAxis("Vertical", 0.0f);
			Input.SetAxis("Horizontal", 1.0f);
			Frames(50);
			Assert.InRange(LocalPlayer.transform.position.x, 3.0f, 4.1f);
			Assert.Equal(4.0f, m_moves.Last().m_fSvVelX, 2);

			Input.SetAxis("Horizontal", 0.0f);
			Frames(5);
			// Releasing the stick reports a stop within five frames, and the next 20 idle frames
			// must add nothing.
			Assert.False(m_moves.Last().m_bMove);
			int iRequests = m_moves.Count;
			Frames(20);
			Assert.Equal(iRequests, m_moves.Count);
		}

		[Fact]
		public void DrivingNeedsInputPastTheDeadZoneAndNoWeaponThatHoldsItInFire()
		{
			// 0.02 lies inside the dead zone, so z must stay 0.
			Input.SetAxis("Vertical", 0.02f);
			Frames(10);
			Assert.Equal(0.0f, LocalPlayer.transform.position.z, 3);

			Joystick.SetValue("move", new Vector3(0.0f, 1.0f, 0.0f));
			Frames(10);
			float fZ = LocalPlayer.transform.position.z;
			Assert.True(fZ > 0.5f);

			// A held JoystickButton3 keeps the weapon firing and the vehicle still; fZ is sampled
			// after two frames so the stop has taken hold.
			Avatar.ChangeWeapons(new[] { new ItemWeapon(5, 0, Avatar) });
			Input.SetKey(KeyCode.JoystickButton3, true);
			Frames(2);
			fZ = LocalPlayer.transform.position.z;
			Frames(10);
			Assert.Equal(fZ, LocalPlayer.transform.position.z, 3);

			Input.SetKey(KeyCode.JoystickButton3, false);
			Frames(10);
			Assert.True(LocalPlayer.transform.position.z > fZ + 0.5f);
		}

		[Fact]
		public void AVehicleBelowTheGroundIsPutBackAbove()
		{
			LocalPlayer.transform.position = new Vector3(1.0f, -2.5f, 1.0f);
			Frames(1);
			// A vehicle at y -2.5 is lifted to 3 in one frame, with x and z kept.
			Assert.Equal(new Vector3(1.0f, 3.0f, 1.0f), LocalPlayer.transform.position);
		}

		[Fact]
		public void TheTurretStickAimsTheCannonAndTheServerHearsOfIt()
		{
			Input.SetAxis("TowerHorizontalGP", 1.0f);
			Frames(12);
			Assert.Equal(Vector3.right, LocalPlayer.View.m_cannon.forward);
			// The reported look point is 10 units ahead along the cannon, and a cannon that has
			// stopped turning reports no more.
			Assert.Equal(LocalPlayer.transform.position + Vector3.right * 10.0f, m_looks.Last());
			int iLooks = m_looks.Count;
			Frames(12);
			Assert.Equal(iLooks, m_looks.Count);

			Avatar.ChangeWeapons(new[] { new ItemWeapon(5, 0, Avatar) });
			Input.SetMouseButton(0, true);
			Frames(1);
			Input.SetAxis("TowerHorizontalGP", 0.0f);
			Input.SetAxis("TowerVerticalGP", -1.0f);
			Frames(2);
			// While the weapon fires, the tower stick no longer turns the cannon.
			Assert.Equal(Vector3.right, LocalPlayer.View.m_cannon.forward);
		}

		[Fact]
		public void DeathAndRespawnGoThroughFrozenDeadAndActive()
		{
			Player player = LocalPlayer;
			ObjectLable lable = LableOf(player.m_uiLableAnchore);
			// Spawned on both effect prefabs records each clone, showing which effects appear and
			// in what order.
			player.View.m_deathBerningEffect.gameObject.AddComponent<Spawned>();
			player.View.m_deathEffect.gameObject.AddComponent<Spawned>();

			Avatar.ChangeState(EItemStates.FROZEN);
			Frames(1);
			Assert.Equal(new[] { "LightTankBurning" }, Spawned.s_clones.Select(go => go.name));
			Assert.All(player.GetComponents<Collider>(), c => Assert.False(c.enabled));
			Assert.True(Core.Game.Instance.Rules.m_deathScreen.activeSelf);
			Assert.True(player.View.GetComponent<Animator>().GetBool("dead"));
			Assert.False(lable.gameObject.activeSelf);

			Avatar.ChangeState(EItemStates.DEAD);
			Frames(1);
			Assert.False(player.View.gameObject.activeSelf);
			Assert.All(player.Weapons, w => Assert.Null(w));
			Assert.Equal("LightTankWreck", Spawned.s_clones.Last().name);

			// The position is set before ACTIVE, so the respawn appears there with three weapons
			// and a RespShield that is gone after 250 frames.
			Avatar.Move(new Vector3(5.0f, 0.0f, 5.0f), new ItemMoved());
			Avatar.ChangeState(EItemStates.ACTIVE);
			Frames(1);
			Assert.Equal(new Vector3(5.0f, 0.0f, 5.0f), player.transform.position);
			Assert.True(player.View.gameObject.activeSelf);
			Assert.Equal(3, player.Weapons.Count(w => w != null));
			Assert.True(lable.gameObject.activeSelf);
			Assert.False(Core.Game.Instance.Rules.m_deathScreen.activeSelf);
			Assert.Contains(player.GetComponentsInChildren<Transform>(), t => t.gameObject.name == "RespShield");
			Frames(250);
			Assert.DoesNotContain(player.GetComponentsInChildren<Transform>(), t => t.gameObject.name == "RespShield");
		}

		[Fact]
		public void ATeleportMovesTheVehicleAndTheCamera()
		{
			Avatar.Teleport(new Vector3(20.0f, 0.0f, 20.0f), 90.0f);
			// A yaw of 90 turns forward from z to x, but the camera offset is not rotated: (20, 0,
			// 20) puts the camera at (20, 12, 10), with no frame run.
			Assert.Equal(new Vector3(20.0f, 12.0f, 10.0f), MainCamera.transform.position);
			Assert.Equal(Vector3.right, LocalPlayer.transform.forward);
		}

		[Fact]
		public void PropertyChangesUpdateTheVehicle()
		{
			Avatar.ChangeProperty("hp", 25);
			// Hp 25 gives 0.25 on the vehicle and on its lable bar.
			Assert.Equal(0.25f, LocalPlayer.HpProgress);
			Assert.Equal(0.25f, LableOf(LocalPlayer.m_uiLableAnchore).m_hpBar.fillAmount);

			Avatar.ChangeProperty("move_speed", 7);
			Avatar.ChangeProperty("damage_mult", 150);
			// damage_mult is given in hundredths: 150 gives 1.5, and 200 gives 2.0.
			Assert.Equal(7.0f, LocalPlayer.MoveSpeed);
			Assert.Equal(1.5f, LocalPlayer.DamageMult);
			Avatar.SetProperties(new Dictionary<string, object> { { "move_speed", 6 }, { "damage_mult", 200 } });
			Assert.Equal(6.0f, LocalPlayer.MoveSpeed);
			Assert.Equal(2.0f, LocalPlayer.DamageMult);

			Vector3 vCamera = MainCamera.transform.position;
			Avatar.ChangeProperty("team", 2);
			Assert.Equal(2, Core.Game.Instance.Rules.LocalTeam);
			Assert.Equal(vCamera, MainCamera.transform.position);
		}

		[Fact]
		public void ANewVehicleOrNewWeaponsRebuildTheModelAndControllers()
		{
			TankView oldView = LocalPlayer.View;
			// A new vehicleId destroys the old model, seen through Unity's null comparison, and
			// builds HeavyTank at speed 2 with still only one Camera3d.
			Avatar.ChangeProperty("vehicleId", 1);
			Frames(1);
			Assert.True(oldView == null);
			Assert.Equal("HeavyTank", LocalPlayer.View.gameObject.name);
			Assert.Equal(2.0f, LocalPlayer.MoveSpeed);
			Assert.Single(LocalPlayer.GetComponents<Build3D.Camera3d>());

			// A null entry leaves slot 0 empty; the new weapon sits under slot 1 and is tinted
			// with the stored primary colour.
			Avatar.ChangeWeapons(new[] { null, new ItemWeapon(0, 1, Avatar) });
			Frames(1);
			Assert.Null(LocalPlayer.Weapons[0]);
			Assert.Same(LocalPlayer.View.GetWeaponSlot(1).transform, LocalPlayer.Weapons[1].transform.parent);
			Assert.Equal(Base.Storage.LocalStorage.Instance.m_primaryColor, LocalPlayer.Weapons[1].GetComponent<MeshRenderer>().material.GetColor("_FirstColor"));
		}

		[Fact]
		public void AnEmojiShowsOnTheOwnLable()
		{
			Avatar.ShowEmoji(":)");
			Assert.Equal(":)", LableOf(LocalPlayer.m_uiLableAnchore).m_emoji.text);
		}
	}
}
