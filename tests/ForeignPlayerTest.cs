/*
 * Runs a scene frame by frame and checks the ForeignPlayer views of server items. It covers their
 * looks and labels taken from item properties, how they follow server moves, turns and teleports,
 * and death, removal, respawn and visibility. It also covers radar marks, emoji, recoil while
 * hidden and the moves sent by a hosted AI. Each test changes items through m_server or
 * NetGame.Instance, advances time with Frames and asserts on the views.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using LevelObjects;
using MMO.Client.Unity;
using MMO.Client.Unity.Items;
using MMO.Common;
using MMO.Common.NetData;
using UI;

namespace Game.Tests
{
	public class ForeignPlayerTest : SceneTest
	{
		/// <summary>
		/// The second velocity goes into m_fSvVelY, so Moving(2, 0) means 2 units per second along
		/// x and none along z, as the position checks in the later tests bear out.
		/// </summary>
		private static ItemMoved Moving(float fVelX, float fVelZ)
		{
			return new ItemMoved { m_fSvVelX = fVelX, m_fSvVelY = fVelZ, m_bMove = true };
		}

		[Fact]
		public void AForeignVehicleTakesItsLooksFromItsProperties()
		{
			ForeignPlayer enemy = ViewOf(m_server.Enemy);
			Material material = enemy.View.m_bodyRenderer.material;
			Assert.Equal(new Color(0.8f, 0.2f, 0.2f, 1.0f), material.GetColor("_FirstColor"));
			Assert.All(enemy.GetComponentsInChildren<MeshRenderer>(), r => Assert.Same(material, r.material));
			Assert.NotSame(material, ViewOf(m_server.Mate).View.m_bodyRenderer.material);
			Assert.Equal("HeavyTank", enemy.View.gameObject.name);
			Assert.Equal(3, enemy.WeaponControllers.Count(w => w != null));
			Assert.Equal(0.8f, enemy.Lable.m_hpBar.fillAmount);
			Assert.Equal(4.0f, enemy.MoveSpeed);

			var item = new ForeignItem(9, new Vector3(-20.0f, 0.0f, 0.0f), EItemStates.ACTIVE) { IsServerAiUser = true, IsStaticPos = true };
			var properties = new Dictionary<string, object>(m_server.Mate.Property);
			properties["c0"] = new MMO.Common.Mathv.Vec4 { x = 0.0f, y = 1.0f, z = 0.0f, w = 1.0f };
			properties["move_speed"] = 3;
			properties["damage_mult"] = 150;
			NetGame.Instance.AddItem(item, properties);
			Frames(1);
			ForeignPlayer tower = ViewOf(item);
			Assert.Equal(string.Empty, tower.Lable.m_name.text);
			Assert.Null(tower.GetComponent<Rigidbody>());
			Assert.Equal(Color.green, tower.View.m_bodyRenderer.material.GetColor("_FirstColor"));
			// damage_mult is read as a percentage: 150 gives 1.5, and the later 200 gives 2.0.
			Assert.Equal(1.5f, tower.DamageMult);

			item.ChangeProperty("c0", new MMO.Common.Mathv.Vec4 { x = 1.0f, y = 0.0f, z = 0.0f, w = 1.0f });
			item.ChangeProperty("hp", 50);
			item.ChangeProperty("damage_mult", 200);
			Assert.Equal(Color.red, tower.View.m_bodyRenderer.material.GetColor("_FirstColor"));
			// Property changes reach the view at once, without a frame: hp 50 gives a bar fill of
			// 0.5.
			Assert.Equal(0.5f, tower.Lable.m_hpBar.fillAmount);
			Assert.Equal(2.0f, tower.DamageMult);
		}

		[Fact]
		public void AMovingVehicleFollowsTheServerVelocity()
		{
			ForeignPlayer mate = ViewOf(m_server.Mate);
			m_server.Mate.Move(new Vector3(10.0f, 0.0f, 0.0f), Moving(2.0f, 0.0f));
			Frames(50);
			// The move starts at x 10 at 2 units per second; 50 frames of 0.02 s make 1 s, so x
			// reaches 12 within one decimal. The view sits 0.25 above the server's y of 0.
			Assert.Equal(12.0f, mate.transform.position.x, 1);
			Assert.Equal(0.25f, mate.transform.position.y);
			Assert.True(Vector3.Angle(Vector3.right, mate.View.transform.forward) < 0.1f);
			Assert.True(mate.View.m_bodyRenderer.material.GetTextureOffset("_MainTex").y > 1.5f);

			m_server.Mate.LookTo(new Vector3(10.0f, 0.0f, -10.0f));
			Frames(30);
			// Looking from x 10 toward (10, 0, -10) points along -z; after 30 frames (0.6 s) the
			// cannon is within 1 degree of that.
			Assert.True(Vector3.Angle(new Vector3(0.0f, 0.0f, -1.0f), mate.View.m_cannon.forward) < 1.0f);
		}

		[Fact]
		public void AVehicleGoesOnFromWhereItWasAfterTimeOutOfSight()
		{
			Frames(50);
			var item = new ForeignItem(9, new Vector3(-20.0f, 0.0f, 0.0f), EItemStates.ACTIVE);
			NetGame.Instance.AddItem(item, new Dictionary<string, object>(m_server.Mate.Property));
			item.Move(new Vector3(-20.0f, 0.0f, 0.0f), Moving(2.0f, 0.0f));
			Frames(1);
			ForeignPlayer view = ViewOf(item);
			// One frame of 0.02 s at 2 units per second moves at most 0.04, so x stays between -20
			// and -19.95.
			Assert.InRange(view.transform.position.x, -20.0f, -19.95f);

			item.ChangeVisibility(false);
			Frames(50);
			item.ChangeVisibility(true);
			Frames(1);
			// If the 50 hidden frames (1 s) counted, x would be near -18; the narrow range shows
			// the view goes on from where it was left.
			Assert.InRange(view.transform.position.x, -20.0f, -19.9f);
		}

		[Fact]
		public void AStandingVehicleClosesOnItsServerPositionOrSnapsToIt()
		{
			ForeignPlayer mate = ViewOf(m_server.Mate);
			m_server.Mate.ChangeProperty("move_speed", 5);
			m_server.Mate.Move(new Vector3(10.0f, 0.0f, 5.0f), new ItemMoved());
			Frames(50);
			// The server position is at z 5, yet the view settles near z 3.1 and stays there for
			// another 50 frames, so it closes in but does not reach it.
			Assert.InRange(mate.transform.position.z, 3.0f, 3.2f);
			Frames(50);
			Assert.InRange(mate.transform.position.z, 3.0f, 3.2f);

			m_server.Mate.Move(new Vector3(30.0f, 0.0f, 5.0f), new ItemMoved());
			// A jump of 20 along x snaps at once, without a frame; the equality uses the stub's
			// approximate vector Equals.
			Assert.Equal(new Vector3(30.0f, 0.25f, 5.0f), mate.transform.position);

			m_server.Mate.Teleport(new Vector3(0.0f, 0.0f, -5.0f), 90.0f);
			mate.FlyHeigth = 10.0f;
			Frames(1);
			// FlyHeigth adds to the 0.25 lift, giving 10.25, and a teleport heading of 90 turns
			// forward to +x.
			Assert.Equal(10.25f, mate.transform.position.y);
			Assert.Equal(Vector3.right, mate.transform.forward);
		}

		[Fact]
		public void DeathRemovalAndRespawnShowAndHideTheVehicle()
		{
			ForeignPlayer enemy = ViewOf(m_server.Enemy);
			ObjectLable lable = enemy.Lable;
			enemy.View.m_deathBerningEffect.gameObject.AddComponent<Spawned>();
			enemy.View.m_deathEffect.gameObject.AddComponent<Spawned>();

			m_server.Enemy.ChangeState(EItemStates.DEAD);
			Frames(1);
			Assert.False(lable.gameObject.activeSelf);
			Assert.True(enemy.View.GetComponent<Animator>().GetBool("dead"));
			// Death clones only the burning effect; the wreck is cloned later, on removal.
			Assert.Equal(new[] { "HeavyTankBurning" }, Spawned.s_clones.Select(go => go.name));

			m_server.Enemy.ChangeState(EItemStates.REMOVED);
			Frames(1);
			Assert.False(enemy.gameObject.activeSelf);
			Assert.False(enemy.m_charController.enabled);
			Assert.All(enemy.WeaponControllers, w => Assert.Null(w));
			Assert.Equal("HeavyTankWreck", Spawned.s_clones.Last().name);

			m_server.Enemy.Teleport(new Vector3(5.0f, 0.0f, 25.0f), 0.0f);
			m_server.Enemy.ChangeState(EItemStates.ALIVE);
			Frames(1);
			Assert.True(enemy.gameObject.activeSelf && lable.gameObject.activeSelf && enemy.m_charController.enabled);
			Assert.Equal(3, enemy.WeaponControllers.Count(w => w != null));

			m_server.Enemy.ChangeVisibility(false);
			// Visibility changes act at once, without a frame.
			Assert.False(enemy.gameObject.activeSelf);
			m_server.Enemy.ChangeVisibility(true);
			Assert.True(enemy.gameObject.activeSelf);
		}

		[Fact]
		public void RadarMarksAndLableColourFollowTheSide()
		{
			ForeignPlayer enemy = ViewOf(m_server.Enemy);
			ForeignPlayer mate = ViewOf(m_server.Mate);
			Frames(1);
			// The enemy shows the team-one mark and the mate the team-two mark; after the team
			// property becomes 1, the enemy shows the team-two mark and is no longer an enemy.
			Assert.True(enemy.m_radarTeam1.gameObject.activeSelf && !enemy.m_radarTeam2.gameObject.activeSelf);
			Assert.True(!mate.m_radarTeam1.gameObject.activeSelf && mate.m_radarTeam2.gameObject.activeSelf);
			Assert.True(enemy.Lable.IsEnemy);
			Assert.False(mate.Lable.IsEnemy);

			enemy.HideFromRadar(true);
			Frames(1);
			Assert.False(enemy.m_radarTeam1.gameObject.activeSelf || enemy.m_radarTeam2.gameObject.activeSelf);

			m_server.Enemy.ChangeProperty("team", 1);
			enemy.HideFromRadar(false);
			Frames(1);
			Assert.True(!enemy.m_radarTeam1.gameObject.activeSelf && enemy.m_radarTeam2.gameObject.activeSelf);
			Assert.False(enemy.Lable.IsEnemy);
		}

		[Fact]
		public void ARemovedItemNoLongerReachesItsView()
		{
			ForeignPlayer mate = ViewOf(m_server.Mate);
			ObjectLable lable = mate.Lable;
			NetGame.Instance.RemoveItem(m_server.Mate);
			Frames(1);
			// The == here is the engine's Object operator, which is true once the view has been
			// destroyed.
			Assert.True(mate == null);
			m_server.Mate.ShowEmoji(":)");
			// After removal, an emoji on the item no longer reaches the label it had.
			Assert.Equal(string.Empty, lable.m_emoji.text);
		}

		[Fact]
		public void OnlyTeamMatesShowTheirEmoji()
		{
			m_server.Mate.ShowEmoji(":)");
			m_server.Enemy.ShowEmoji(":(");
			Assert.Equal(":)", ViewOf(m_server.Mate).Lable.m_emoji.text);
			Assert.Equal(string.Empty, ViewOf(m_server.Enemy).Lable.m_emoji.text);
		}

		[Fact]
		public void AHiddenVehicleDoesNotRecoil()
		{
			ForeignPlayer enemy = ViewOf(m_server.Enemy);
			Vector3 vCannon = enemy.View.m_cannon.localPosition;
			enemy.View.m_bodyRenderer.enabled = false;
			NetGame.Instance.CastBullet(new Bullet(m_server.Enemy, 0));
			// A disabled body renderer makes the vehicle not visible, and neither that nor an
			// inactive object lets a shot move the cannon.
			Assert.Equal(vCannon, enemy.View.m_cannon.localPosition);

			enemy.View.m_bodyRenderer.enabled = true;
			enemy.gameObject.SetActive(false);
			NetGame.Instance.CastBullet(new Bullet(m_server.Enemy, 0));
			Assert.Equal(vCannon, enemy.View.m_cannon.localPosition);
		}

		[Fact]
		public void TheHostedAiDrivesTowardAnEnemyLocalVehicleAndStopsNearIt()
		{
			ForeignPlayer enemy = ViewOf(m_server.Enemy);
			var moves = new List<ItemMoved>();
			m_server.Enemy.Moved += (item, moved) => moves.Add(moved);
			Frames(100);
			Assert.InRange(enemy.transform.position.z, 23.0f, 25.0f);
			// 100 frames are 2 s; every move sent is -4 along z, matching the move speed of 4, and
			// z falls into 23 to 25.
			Assert.All(moves, m => Assert.Equal(-4.0f, m.m_fSvVelY, 2));
			Assert.True(Vector3.Angle(new Vector3(0.0f, 0.0f, -1.0f), enemy.View.m_cannon.forward) < 1.0f);

			Frames(300);
			Assert.InRange(enemy.transform.position.z, 9.0f, 11.0f);
			// After 300 more frames, z rests between 9 and 11 and the last move sent has m_bMove
			// false.
			Assert.False(moves.Last().m_bMove);

			Avatar.ChangeState(EItemStates.FROZEN);
			int iMoves = moves.Count;
			Frames(50);
			// While the avatar is frozen, no further moves are sent.
			Assert.Equal(iMoves, moves.Count);
		}
	}
}
