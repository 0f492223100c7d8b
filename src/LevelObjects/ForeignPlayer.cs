/*
 * Shows and animates another player's vehicle from the events of its network item. OnAttachItem
 * subscribes the handlers, joins the update queue and replays the replicated state, and
 * OnDetachItem undoes all of it. Item_SetProperty builds the label, the tank view, colors, weapons
 * and stats and sets m_bInited. Until it has run, Item_Moved, Item_LookingTo and UpdateHpView
 * return early and DoUpdate does nothing. Item_Moved stores the server velocity, target and
 * position error, and DoUpdate then moves, turns and scrolls the vehicle each frame.
 * Item_StateChanged switches colliders, UI, weapons and effects between ALIVE, DEAD and REMOVED.
 */
using UnityEngine;
using System.Collections;
using MMO.Common;
using MMO.Client.Unity.Items;
using Core.Weapon;

namespace LevelObjects
{
	public class ForeignPlayer : ItemView, Utils.IUpdatable
	{
		// global settings
		public Transform m_explosionEffect;
		/// <summary>
		/// DoUpdate keeps m_radarTeam1 on for vehicles on another team than the local player and
		/// m_radarTeam2 on for teammates.
		/// </summary>
		public Transform m_radarTeam1;
		public Transform m_radarTeam2;

		public UI.ObjectLable m_uiViewPrefab;
		public Transform m_uiLableAnchore;
		public CharacterController m_charController;

		/// <summary>
		/// Set to the view's local position at creation plus 0.1 upward, and restored onto the view
		/// by every Item_Moved.
		/// </summary>
		private Vector3 m_viewOffset = Vector3.zero;

		// data
		private Quaternion m_vTargetLook = Quaternion.identity;

		private bool m_bInited = false;

		/// <summary>
		/// XZ server velocity from Item_Moved. It starts at Vector3.one, whose magnitude of about
		/// 1.73 passes the 0.1 checks, so body turning and texture scrolling run even before the
		/// first move message.
		/// </summary>
		private Vector3 m_vSvVel = Vector3.one;
		/// <summary>
		/// StopMoveInterpolation steps toward this point while the server reports no movement.
		/// </summary>
		private Vector3 m_vTargetPos = Vector3.zero;
		private UI.ObjectLable m_uiView = null;
		private bool m_bHideFromRadar = false;
		private Vector3 m_vNewTargetRotation;

		/// <summary>
		/// Captured in Item_SetProperty; AnimateCannon recoils the cannon from this rest position
		/// and returns it there.
		/// </summary>
		private Vector3 m_vCannonStartLocalPos;

		/// <summary>
		/// Indexed by weapon slot, the same index used by item.Weapons and bullet.SlotId.
		/// </summary>
		private Core.Weapon.WeaponController[] m_weaponControllers = new Core.Weapon.WeaponController[8];

		private Scripts.Core.AnimController m_animController = new Scripts.Core.AnimController();

		private float m_fOldUpdateTime = 0;

		private bool m_bNetMoved;
		/// <summary>
		/// Server position minus local position at the last move message. It is added, scaled by
		/// fDt, on every frame until the next message replaces it.
		/// </summary>
		private Vector3 m_vPosMistake;

		/// <summary>
		/// Created in Item_SetProperty only for AI users and only ticked while ALIVE.
		/// </summary>
		private AiControll m_aiControll;

		private EItemStates m_eState = EItemStates.ALIVE;

		/// <summary>
		/// Created on attach and destroyed on detach. Item_ChangeWepon gives this one instance to
		/// every child MeshRenderer, so a color change reaches the whole vehicle at once.
		/// </summary>
		private Material m_colorizeMaterial = null;

		/// <summary>
		/// Auto-properties that implement the IUpdatable links; this class never reads or writes
		/// them itself.
		/// </summary>
		Utils.IUpdatable Utils.IUpdatable.next
		{
			get;
			set;
		}

		Utils.IUpdatable Utils.IUpdatable.prev
		{
			get;
			set;
		}

		public EItemStates State
		{
			get
			{
				return this.m_eState;
			}
		}

		public UI.ObjectLable Lable
		{
			get
			{
				return this.m_uiView;
			}
		}

		public override Core.Weapon.WeaponController[] WeaponControllers
		{
			get
			{
				return this.m_weaponControllers;
			}
		}

		/// <summary>
		/// Markers change here only when the local player is on another team. The flag also stops
		/// DoUpdate from turning them back on.
		/// </summary>
		public override void HideFromRadar(bool bHide)
		{
			this.m_bHideFromRadar = bHide;

			if (Core.Game.Instance.Rules.LocalPlayer != null && Core.Game.Instance.Rules.LocalPlayer.Item.Team != this.Item.Team)
			{
				m_radarTeam1.gameObject.SetActive(!bHide);
				m_radarTeam2.gameObject.SetActive(!bHide);
			}
		}

		public void AnimateShoot(Bullet bullet)
		{
			// Skips the recoil when a view exists but is off screen.
			if (this.m_view != null && !this.m_view.IsVisible)
				return;

			// Unity cannot start a coroutine on an inactive object.
			if (this.gameObject.activeInHierarchy)
				this.StartCoroutine(this.AnimateCannon());
		}

		/// <summary>
		/// Snaps the cannon to rest, pushes it 0.5 back along its forward axis, then lerps it home
		/// by elapsed/0.5 each frame. At 0.25 s the factor is 0.5. The loop ends on the first frame
		/// past 0.5 s, and then the cannon is snapped exactly to rest.
		/// </summary>
		private IEnumerator AnimateCannon()
		{
			if (this.m_view != null && this.m_view.m_cannon != null)
			{
				float fStartTime = Time.time;
				this.m_view.m_cannon.localPosition = this.m_vCannonStartLocalPos;
				this.m_view.m_cannon.position -= this.m_view.m_cannon.transform.forward * 0.5f;

				while (true)
				{
					yield return null;

					float fDt = (Time.time - fStartTime) / 0.5f;

					this.m_view.m_cannon.transform.localPosition = Vector3.Lerp(this.m_view.m_cannon.transform.localPosition, this.m_vCannonStartLocalPos, fDt);

					if (fDt > 1.0f)
						break;
				}
				this.m_view.m_cannon.transform.localPosition = this.m_vCannonStartLocalPos;
			}
		}

		protected override void OnStart()
		{
			// Starting the target at the current position keeps StopMoveInterpolation from pulling
			// the vehicle toward the origin.
			m_vTargetPos = this.transform.position;
			this.m_animController.Init(this);
		}

		protected override void OnEnd()
		{
			base.OnEnd();
		}

		/// <summary>
		/// Called once per frame by the update queue; fDt is measured from the attach or the previous
		/// call, hidden or not, and not from Time.deltaTime.
		/// </summary>
		public void DoUpdate()
		{
			if (gameObject.activeInHierarchy == false)
			{
				// Refreshing the timestamp while hidden keeps the first visible frame's fDt from
				// spanning the whole hidden period.
				m_fOldUpdateTime = Time.time;
				return;
			}

			// This return skips the timestamp update, so the first frame after the view is created
			// gets an fDt measured from attach.
			if (this.m_view == null)
				return;

			float fDt = Time.time - this.m_fOldUpdateTime;

			if (this.m_aiControll != null && this.m_eState == EItemStates.ALIVE)
				this.m_aiControll.OnUpdate(fDt);

			if (!m_bHideFromRadar)
			{
				// m_uiView is dereferenced without a check. Item_SetProperty creates the label
				// before the view, so a non-null m_view implies it exists.
				if (Core.Game.Instance.Rules.LocalPlayer != null && Core.Game.Instance.Rules.LocalPlayer.Item != null && Core.Game.Instance.Rules.LocalPlayer.Item.Team != this.Item.Team)
				{
					m_uiView.IsEnemy = true;
						if (!m_radarTeam1.gameObject.activeInHierarchy)
							m_radarTeam1.gameObject.SetActive(true);
					if (m_radarTeam1.gameObject.activeInHierarchy)
						m_radarTeam2.gameObject.SetActive(false);
				}
				else
				{
					m_uiView.IsEnemy = false;
						if (m_radarTeam1.gameObject.activeInHierarchy)
							m_radarTeam1.gameObject.SetActive(false);
						if (!m_radarTeam1.gameObject.activeInHierarchy)
							m_radarTeam2.gameObject.SetActive(true);
				}
			}

			// With server movement, or while airborne above 2 units as in a jump, the vehicle
			// dead-reckons. Otherwise it walks toward the last target.
			if (this.m_bNetMoved || this.FlyHeigth > 2)
				this.StartMoveInterpolation(fDt);
			else
				this.StopMoveInterpolation(fDt);

			if (this.m_view.IsVisible)
			{
				// Each frame closes 20% of the remaining angle, so the speed of the turn depends
				// on frame rate.
				this.m_view.m_cannon.transform.rotation = Quaternion.Lerp(this.m_view.m_cannon.transform.rotation, this.m_vTargetLook, 0.2f);

				if (this.m_vSvVel.magnitude > 0.1f)
				{
					// Turns the body a fifth of the way from its forward toward the velocity
					// direction.
					this.m_view.transform.rotation = Quaternion.LookRotation(Vector3.Lerp(this.m_view.transform.forward, m_vSvVel.normalized, 0.2f));
				}
			}

			if (m_vSvVel.magnitude > 0.1f)
			{
				if (this.m_view.IsVisible && m_view.m_bodyRenderer != null)
				{
					foreach (var mat in m_view.m_bodyRenderer.materials)
					{
						// Scrolls by speed times fDt, so speed 5 at fDt 0.02 adds 0.1.
						// Renderer.materials gives per-renderer instances, so only this vehicle
						// scrolls.
						var offset = mat.GetTextureOffset("_MainTex");
						offset.y += m_vSvVel.magnitude * fDt;
						mat.SetTextureOffset("_MainTex", offset);
					}
				}
			}
			m_fOldUpdateTime = Time.time;
		}

		protected override void OnAttachItem()
		{
			m_colorizeMaterial = new Material(Shader.Find("VC_Standard_Spec"));

			this.Item.Moved += this.Item_Moved;
			this.Item.LookingTo += this.Item_LookingTo;
			this.Item.StateChanged += this.Item_StateChanged;
			this.Item.Teleported += this.Item_Teleported;
			this.Item.SetProperty += this.Item_SetProperty;
			this.Item.VisibilityChanged += this.Item_VisibilityChanged;
			this.Item.PropertyChanged += this.Item_PropertyChanged;
			this.Item.OnShowEmoji += this.Item_OnShowEmoji;

			// The timestamp is reset here so the first fDt is measured from attach.
			Utils.UpdateQueue.AddToUpdateQueue(this);
			m_fOldUpdateTime = Time.time;

			(this.Item as MMO.Client.Unity.Items.AvatarItem).onChangeWeapon += this.Item_ChangeWepon;

			//init State
			this.Item_StateChanged((EItemStates)(this.Item as MMO.Client.Unity.Items.ForeignItem).Replication.m_state, this.m_eState);
		}

		/// <summary>
		/// Must mirror OnAttachItem on the same Item, or handlers stay subscribed.
		/// </summary>
		protected override void OnDetachItem()
		{
			this.Item.Moved -= Item_Moved;
			this.Item.LookingTo -= Item_LookingTo;
			this.Item.StateChanged -= Item_StateChanged;
			this.Item.Teleported -= Item_Teleported;
			this.Item.SetProperty -= Item_SetProperty;
			this.Item.VisibilityChanged -= this.Item_VisibilityChanged;
			this.Item.PropertyChanged -= this.Item_PropertyChanged;
			this.Item.OnShowEmoji -= this.Item_OnShowEmoji;
			(this.Item as MMO.Client.Unity.Items.AvatarItem).onChangeWeapon -= this.Item_ChangeWepon;

			Utils.UpdateQueue.RemoveFromUpdateQueue(this);
			Destroy(m_colorizeMaterial);
		}

		private void Item_PropertyChanged(MMO.Client.Unity.Item item, string strName, object value)
		{
			// Only the hp bar, move speed and damage multiplier react by name. The colors below
			// are re-applied on every property change, and a missing color is skipped.
			if (strName == "hp")
			{
				this.UpdateHpView();
			}
			else if (strName == "move_speed")
			{
				// The property must hold an int, or .Value throws InvalidOperationException.
				var iSpeed = this.Item.Property["move_speed"] as int?;
				this.MoveSpeed = iSpeed.Value;
			}
			else if (strName == "damage_mult")
			{
				var iDamageMult = this.Item.Property["damage_mult"] as int?;
				// Stored as a percentage, so 150 becomes 1.5.
				this.DamageMult = iDamageMult.Value/100.0f;
			}

			var c0 = this.Item.Property["c0"] as MMO.Common.Mathv.Vec4;
			var c1 = this.Item.Property["c1"] as MMO.Common.Mathv.Vec4;
			if (c0 != null)
				m_colorizeMaterial.SetColor("_FirstColor", new Color(c0.x, c0.y, c0.z, c0.w));
			if (c1 != null)
				m_colorizeMaterial.SetColor("_SecondColor", new Color(c1.x, c1.y, c1.z, c1.w));
		}

		public override void OnCastBullet(MMO.Client.Unity.Items.Bullet bullet)
		{
			// Negative slot ids and empty slots are ignored.
			if (bullet.SlotId < 0)
				return;

			if (this.m_weaponControllers[bullet.SlotId] != null)
				this.m_weaponControllers[bullet.SlotId].OnCastBullet();
		}

		private void Item_ChangeWepon()
		{
			// View is null until Item_SetProperty, so weapon changes before then are dropped.
			// Item_SetProperty and revival call this method again.
			if (this.View == null)
				return;

			var item = this.Item as ForeignItem;

			for (int i = 0; i < item.Weapons.Length; i++)
			{
				if(this.m_weaponControllers[i] == null && item.Weapons[i] != null)
				{
					// An empty slot that gains a weapon gets the factory prefab for that weapon's
					// Id, parented to the view slot with a zeroed local transform.
					this.m_weaponControllers[i] = Instantiate(Factory.Instance.m_weapons[item.Weapons[i].Id]);
					this.m_weaponControllers[i].Init(item.Weapons[i], this.View.GetWeaponSlot(i));
					this.m_weaponControllers[i].transform.parent = this.View.GetWeaponSlot(i).transform;
					this.m_weaponControllers[i].transform.localPosition = Vector3.zero;
					this.m_weaponControllers[i].transform.localRotation = Quaternion.identity;
				}
				else if (this.m_weaponControllers[i] != null)
				{
					if(item.Weapons[i] == null)
					{
						Destroy(this.m_weaponControllers[i].gameObject);
						this.m_weaponControllers[i] = null;
					}
					else
					{
						// An occupied slot is always destroyed and rebuilt, even when it holds the
						// same weapon.
						Destroy(this.m_weaponControllers[i].gameObject);
						this.m_weaponControllers[i] = null;
						this.m_weaponControllers[i] = Instantiate(Factory.Instance.m_weapons[item.Weapons[i].Id]);
						this.m_weaponControllers[i].Init(item.Weapons[i], this.View.GetWeaponSlot(i));
						this.m_weaponControllers[i].transform.parent = this.View.GetWeaponSlot(i).transform;
						this.m_weaponControllers[i].transform.localPosition = Vector3.zero;
						this.m_weaponControllers[i].transform.localRotation = Quaternion.identity;
					}
				}
			}
			// Runs after the weapons are rebuilt so that new weapon meshes are recolored too;
			// inactive children are not returned.
			var renderers = GetComponentsInChildren<MeshRenderer>();

			foreach (var r in renderers)
				r.material = m_colorizeMaterial;


		}

		private void Item_OnShowEmoji(string emoji)
		{
			if (MMO.Client.Unity.NetGame.Instance.Avatar == null || this.Item == null)
				return;

			// Emojis are shown only to teammates of the local avatar.
			if (MMO.Client.Unity.NetGame.Instance.Avatar.Team == this.Item.Team)
			{
				if (this.m_uiView != null)
					this.m_uiView.OnShowEmoji(emoji);
			}
		}

		private void Item_VisibilityChanged(MMO.Client.Unity.Item item, bool bIsVisible)
		{
			// Deactivating the object makes DoUpdate just refresh its timestamp.
			this.gameObject.SetActive(bIsVisible);
		}

		private void Item_SetProperty(MMO.Client.Unity.Item item)
		{
			m_uiView = GameObject.Instantiate(m_uiViewPrefab);
			m_uiView.Anchore = m_uiLableAnchore;
			// The false argument keeps the label's local layout under the game canvas.
			m_uiView.transform.SetParent(Core.Game.Instance.Rules.m_canvas.transform, false);
			if (null != m_uiView)
			{
				// Server AI users get an empty name; others show the localized name property.
				if (!item.IsServerAiUser)
					m_uiView.m_name.text = Core.Game.Instance.LocalizeString(item.Property[MMO.Common.ItemPropertiesName.Name] as string);
				else
					m_uiView.m_name.text = string.Empty;
			}
		
			// IsAiUser here, not IsServerAiUser, decides whether a local AI controller drives the
			// vehicle.
			if (this.Item.IsAiUser)
				m_aiControll = new AiControll(this);

			// try to create view
			var iViewTankId = this.Item.Property["vehicleId"] as int?;
			// vehicleId must be present as an int.
			m_view = Factory.Instance.InstanceTankView(iViewTankId.Value, this.transform);
			this.m_viewOffset = this.m_view.transform.localPosition + new Vector3(0, 0.1f, 0);

			// From here on Item_Moved, Item_LookingTo and UpdateHpView take effect.
			if (this.m_bInited == false)
				this.m_bInited = true;

			this.m_vCannonStartLocalPos = this.m_view.m_cannon.localPosition;

			var col0 = this.Item.Property["c0"] as MMO.Common.Mathv.Vec4;
			var col1 = this.Item.Property["c1"] as MMO.Common.Mathv.Vec4;
			// Unlike Item_PropertyChanged, both colors are dereferenced directly, so c0 and c1
			// must be present.
			m_colorizeMaterial.SetColor("_FirstColor", new Color(col0.x, col0.y, col0.z, col0.w));
			m_colorizeMaterial.SetColor("_SecondColor", new Color(col1.x, col1.y, col1.z, col1.w));
			// The current state is replayed now that m_view exists, since the DEAD and ALIVE
			// branches need it.
			this.Item_StateChanged(this.m_eState, this.m_eState);
			this.Item_ChangeWepon();

			if (item.Property.ContainsKey("move_speed") == true)
			{
				var iSpeed = this.Item.Property["move_speed"] as int?;
				this.MoveSpeed = iSpeed.Value;
			}
			if (item.Property.ContainsKey("damage_mult"))
			{
				var iDamageMult = this.Item.Property["damage_mult"] as int?;
				this.DamageMult = iDamageMult.Value/100.0f;
			}

			// Vehicles with a fixed position lose their Rigidbody.
			if (Item.IsStaticPos)
			{
				var tankrb = gameObject.GetComponent<Rigidbody>();
				Destroy(tankrb);
			}

			this.UpdateHpView();
		}

		private void Item_Teleported(MMO.Client.Unity.Item item)
		{
			// The Y offset of 0.25 plus FlyHeigth matches the height the interpolation methods
			// pin.
			this.transform.position = item.Position + new Vector3(0.0f, 0.25f + FlyHeigth, 0.0f);
			this.transform.rotation = Quaternion.Euler(0.0f, item.Rotation, 0.0f);
		}

		private void Item_Moved(MMO.Client.Unity.Item item, MMO.Common.NetData.ItemMoved moved)
		{
			// Moves are ignored before setup and while not ALIVE.
			if (this.m_bInited == false)
				return;

			if (this.State != EItemStates.ALIVE)
				return;

			if (this.m_bNetMoved != moved.m_bMove)
			{
				this.m_bNetMoved = moved.m_bMove;
			}

			this.m_vPosMistake = item.Position - this.transform.position;
			this.m_vSvVel = new Vector3(moved.m_fSvVelX, 0.0f, moved.m_fSvVelY);
			this.m_vTargetPos = this.Item.Position;
			var vDir = this.Item.Position - this.transform.position;
			vDir.y = 0;
			vDir.Normalize();
			this.m_vNewTargetRotation = vDir;

			// An error above 10 units, for example 12, snaps the vehicle instead of correcting it
			// gradually.
			if (this.m_vPosMistake.magnitude > 10)
				this.transform.position = this.Item.Position + new Vector3(0.0f, 0.25f + FlyHeigth, 0.0f);

			if (this.m_view != null)
				this.m_view.transform.localPosition = this.m_viewOffset;
		}

		/// <summary>
		/// Moves by (velocity + error) × fDt. With velocity (4,0,0), error (1,0,0) and fDt 0.02, it
		/// moves 0.1 on X. Y is pinned and the animation speed is fixed at 0.2.
		/// </summary>
		private void StartMoveInterpolation(float fDt)
		{
			if (this.State != EItemStates.ALIVE)
				return;

			// correct mistake position by x,z
			this.transform.position = this.transform.position + m_vSvVel * fDt + m_vPosMistake * fDt;
			this.transform.position = new Vector3(this.transform.position.x, 0.25f + FlyHeigth, this.transform.position.z);

			// update anim speed
			this.m_animController.UpdateSpeed(0.2f);
			this.m_animController.UpdateFly(this.FlyHeigth);
		}
		/// <summary>
		/// Animation speed is zero even while catching up. Within 2 units of the target nothing
		/// moves. Beyond that it steps MoveSpeed × fDt, so 5 × 0.02 gives 0.1 per frame.
		/// </summary>
		private void StopMoveInterpolation(float fDt)
		{
			this.m_animController.UpdateSpeed(0.0f);

			var fDist = Vector3.Distance(m_vTargetPos, this.transform.position);
			if (fDist < 2.0f)
				return;

			this.transform.position = this.transform.position + (m_vTargetPos - this.transform.position).normalized * MoveSpeed * fDt;
			this.transform.position = new Vector3(this.transform.position.x, 0.25f + FlyHeigth, this.transform.position.z);
		}

		private void Item_LookingTo(MMO.Client.Unity.Item item, Vector3 point)
		{
			if (this.m_bInited == false)
				return;

			// DoUpdate blends the cannon toward this rotation.
			this.m_vTargetLook = Quaternion.LookRotation((point - item.Position).normalized);
		}

		private void Item_StateChanged(EItemStates newState, EItemStates oldState)
		{
			this.m_eState = newState;
			// REMOVED hides the label and the object and disables colliders. Weapons are destroyed
			// and the death effect spawned only when the previous state was DEAD.
			if (newState == MMO.Common.EItemStates.REMOVED)
			{
				// hide uiview if need
				if (this.m_uiView != null)
					this.m_uiView.gameObject.SetActive(false);
				this.gameObject.SetActive(false);

				var cols = this.GetComponents<Collider>();
				foreach (var col in cols)
					col.enabled = false;

				if(oldState == EItemStates.DEAD)
				{
					for (int i = 0; i < m_weaponControllers.Length; i++)
					{
						if (this.m_weaponControllers[i] != null)
							Destroy(this.m_weaponControllers[i].gameObject);

						this.m_weaponControllers[i] = null;
					}
					if (this.m_view.m_deathEffect != null)
					{
						// Effects spawn at ground height 0.1 and are destroyed after 10 seconds.
						Transform pTransform = Instantiate(this.m_view.m_deathEffect, new Vector3(transform.position.x, 0.1f, transform.position.z), this.m_view.transform.rotation) as Transform;
						EntryPoint.AppEntry.DestroyGameObject(pTransform.gameObject, 10);
					}
				}
			}
			// DEAD keeps colliders and weapons, plays the burning effect and notifies each weapon
			// with OnDeath.
			if (newState == MMO.Common.EItemStates.DEAD && this.m_view != null)
			{
				// hide ui view if need
				if (this.m_uiView != null)
					this.m_uiView.gameObject.SetActive(false);
				this.m_animController.SetDead(true);
				if(this.m_view.m_deathBerningEffect != null)
				{
					Transform pTransform = Instantiate(this.m_view.m_deathBerningEffect, new Vector3(transform.position.x, 0.1f, transform.position.z), this.m_view.transform.rotation) as Transform;
					EntryPoint.AppEntry.DestroyGameObject(pTransform.gameObject, 10);
				}
				for (int i = 0; i < m_weaponControllers.Length; i++)
				{
					if (m_weaponControllers[i] != null)
						m_weaponControllers[i].OnDeath();
				}
			}
			if (newState == MMO.Common.EItemStates.ALIVE && this.m_view != null)
			{
				this.m_animController.SetDead(false);
				// Revival snaps to the raw item position, without the 0.25 + FlyHeigth offset; the
				// next interpolation frame pins Y again.
				transform.position = Item.Position;
				if (this.m_uiView != null)
					this.m_uiView.gameObject.SetActive(true);

				this.gameObject.SetActive(true);

				this.UpdateHpView();

				// Weapons are rebuilt because a DEAD-to-REMOVED transition destroyed them.
				this.Item_ChangeWepon();

				var cols = this.GetComponents<Collider>();
				foreach (var col in cols)
					col.enabled = true;

			}
		}

		private void UpdateHpView()
		{
			if (this.m_bInited == false)
				return;

			var iMaxHp = this.Item.Property["hp.max"] as int?;
			var iHp = this.Item.Property["hp"] as int?;

			// Shows hp over max, so 300 of 1200 gives 0.25. Both properties must be ints.
			this.m_uiView.SetHpProgress((float) iHp.Value / (float) iMaxHp.Value);
		}
	}
}
