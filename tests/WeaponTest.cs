/*
 * Fires weapons through mouse, gamepad, touch stick and direct calls, and judges each outcome by
 * the weapon's AudioSource, which plays when it fires. Shots and modules started on the server
 * side are checked the same way, along with the cannon kick, the jump module's lift and module
 * animations. Tests stop sources by hand to see whether a later frame fires again.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Core.Weapon;
using LevelObjects;
using MMO.Client.Unity;
using MMO.Client.Unity.Items;
using Utils.Joystick;

namespace Game.Tests
{
	public class WeaponTest : SceneTest
	{
		/// <summary>
		/// A playing source is the sign that a weapon has fired.
		/// </summary>
		private static AudioSource AudioOf(WeaponController weapon)
		{
			return weapon.GetComponent<AudioSource>();
		}

		[Fact]
		public void TheLeftMouseFiresThePrimaryWeaponOnceAPress()
		{
			WeaponController cannon = LocalPlayer.Weapons[0];
			Input.SetMouseButton(0, true);
			Frames(1);
			Assert.True(cannon.IsInFire);
			Assert.True(AudioOf(cannon).isPlaying);
			Assert.False(AudioOf(LocalPlayer.Weapons[1]).isPlaying);

			// After the sound is stopped, holding the button for five frames must not fire again;
			// only a fresh press does.
			AudioOf(cannon).Stop();
			Frames(5);
			Assert.False(AudioOf(cannon).isPlaying);

			Input.SetMouseButton(0, false);
			Frames(1);
			Assert.False(cannon.IsInFire);
			Input.SetMouseButton(0, true);
			Frames(1);
			Assert.True(AudioOf(cannon).isPlaying);
		}

		[Fact]
		public void GamepadAndTouchStickFireButTheMouseNotWhileATouchStickIsUsed()
		{
			AudioSource cannon = AudioOf(LocalPlayer.Weapons[0]);
			Input.SetKey(KeyCode.JoystickButton4, true);
			Frames(1);
			Assert.True(cannon.isPlaying);
			Input.SetKey(KeyCode.JoystickButton4, false);
			Frames(1);

			cannon.Stop();
			// An attack stick pushed to 0.95 fires; at 0.5 it does not, and while it rests there
			// the mouse cannot fire either.
			Joystick.SetValue("attack", new Vector3(0.0f, 0.0f, 0.95f));
			Frames(1);
			Assert.True(cannon.isPlaying);

			cannon.Stop();
			Joystick.SetValue("attack", new Vector3(0.0f, 0.0f, 0.5f));
			Frames(1);
			Input.SetMouseButton(0, true);
			Frames(2);
			Assert.False(cannon.isPlaying);
		}

		[Fact]
		public void EachInputFiresOnlyItsKindOfWeaponInItsSlots()
		{
			AudioSource cannon = AudioOf(LocalPlayer.Weapons[0]);
			AudioSource rocket = AudioOf(LocalPlayer.Weapons[1]);
			// The right button fires only the rocket in slot 1.
			Input.SetMouseButton(1, true);
			Frames(1);
			Assert.True(rocket.isPlaying);
			Assert.False(cannon.isPlaying);

			// Naming TOP_RIGHT does not fire the cannon, TOP_LEFT does, and using a module on the
			// cannon slot creates no interactor.
			LocalPlayer.TryAttack(ESlotType.TOP_RIGHT);
			Assert.False(cannon.isPlaying);
			LocalPlayer.TryAttack(ESlotType.TOP_LEFT);
			Assert.True(cannon.isPlaying);

			LocalPlayer.TryUseModule(ESlotType.TOP_LEFT);
			Assert.Empty(LocalPlayer.GetComponentsInChildren<InteractorView>());
		}

		[Fact]
		public void ShotsPlayOnTheirSlotAndKickAForeignCannon()
		{
			ForeignPlayer enemy = ViewOf(m_server.Enemy);
			Frames(1);
			Vector3 vCannon = enemy.View.m_cannon.localPosition;

			// The enemy's bullet from slot 1 plays that slot only and kicks its cannon back by
			// 0.5; the avatar's bullet with slot -1 plays none of the local weapons. The kick is
			// undone within 30 frames.
			NetGame.Instance.CastBullet(new Bullet(m_server.Enemy, 1));
			NetGame.Instance.CastBullet(new Bullet(Avatar, -1));
			Assert.True(AudioOf(enemy.WeaponControllers[1]).isPlaying);
			Assert.False(AudioOf(enemy.WeaponControllers[0]).isPlaying);
			Assert.Equal(0.5f, Vector3.Distance(vCannon, enemy.View.m_cannon.localPosition), 3);
			Assert.All(LocalPlayer.Weapons.Where(w => w != null), w => Assert.False(AudioOf(w).isPlaying));

			Frames(30);
			Assert.Equal(vCannon, enemy.View.m_cannon.localPosition);
		}

		[Fact]
		public void TheJumpModuleLiftsTheVehicleForFiveSeconds()
		{
			WeaponView module = LocalPlayer.Weapons[2].View;
			// Space starts the jump module: an InteractorJump child, the animation, the sound and
			// a camera far plane of 140.
			Input.SetKey(KeyCode.Space, true);
			Frames(2);
			Assert.Single(LocalPlayer.GetComponentsInChildren<InteractorJump>());
			Assert.True(module.m_animationElement.gameObject.activeSelf);
			Assert.True(module.GetComponent<AudioSource>().isPlaying);
			Assert.Equal(140.0f, Camera.main.far);

			// The lift reaches 10 after 27 frames and 20 after 77, with the vehicle 0.25 above
			// that height; after 227 it is near 10 again, and after 252 the interactor is gone,
			// height is 0 and the far plane is back at 1000.
			Frames(25);
			Assert.Equal(10.0f, LocalPlayer.FlyHeigth, 1);
			Frames(50);
			Assert.Equal(20.0f, LocalPlayer.FlyHeigth);
			Assert.Equal(20.25f, LocalPlayer.transform.position.y, 1);
			Assert.Equal(20.0f, LocalPlayer.View.GetComponent<Animator>().GetFloat("fly"));
			Frames(150);
			Assert.Equal(10.0f, LocalPlayer.FlyHeigth, 1);

			Frames(25);
			Assert.Empty(LocalPlayer.GetComponentsInChildren<InteractorJump>());
			Assert.Equal(0.0f, LocalPlayer.FlyHeigth);
			Assert.Equal(1000.0f, Camera.main.far);
			Assert.False(module.m_animationElement.gameObject.activeSelf);
		}

		[Fact]
		public void TheMoveSpeedModuleShowsItsAnimationWhileItLasts()
		{
			Transform animation = ViewOf(m_server.Enemy).WeaponControllers[2].View.m_animationElement;
			// The enemy's speed module, started by the server, shows its animation after two
			// frames and hides it within 252.
			m_server.RequestAttack(m_server.Enemy, 2);
			Frames(2);
			Assert.True(animation.gameObject.activeSelf);
			Frames(250);
			Assert.False(animation.gameObject.activeSelf);
		}

		[Fact]
		public void TheRepairModuleIsLitFromFiveSecondsWhileHpIsBelowMax()
		{
			Transform animation = ViewOf(m_server.Mate).WeaponControllers[2].View.m_animationElement;
			// With hp at 50 the repair animation is still off after 300 frames and on by 360;
			// raising hp to 100 turns it off within 50.
			m_server.Mate.ChangeProperty("hp", 50);
			m_server.RequestAttack(m_server.Mate, 2);
			Frames(300);
			Assert.False(animation.gameObject.activeSelf);
			Frames(60);
			Assert.True(animation.gameObject.activeSelf);

			m_server.Mate.ChangeProperty("hp", 100);
			Frames(50);
			Assert.False(animation.gameObject.activeSelf);
		}
	}
}
