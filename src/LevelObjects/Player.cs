/*
 * Runs the locally controlled tank: it builds the vehicle model, weapons and shared colored
 * material for the attached server item, reacts to that item's events, and turns joystick,
 * gamepad, keyboard and mouse input into movement, turret aim and fire. DoUpdate runs through the
 * update queue, reads input and sets the desired velocity and heading. FixedUpdate applies these
 * to the Rigidbody, then UpdateMoveView measures the resulting speed and moves the main camera.
 * DoUpdate sends that measured speed back with RequestMove only when it changes past set
 * thresholds. Item events for properties, state, teleport and weapons rebuild the view and reset
 * the movement and camera fields. OnAttachItem must create the material before any property event
 * reaches ChangeView, which writes to it.
 */
using UnityEngine;
using System.Collections;
using EntryPoint;
using MMO.Common;
using System;
using System.Collections.Generic;
using Core.Weapon;
using StaticData;
using Core;
using UI;
using Utils.Joystick;
using Base.Storage;
using Scripts.Core;
using MMO.Client.Unity.Items;
using MMO.DbProxy.StaticData;

namespace LevelObjects
{
    /// <summary>
    /// Joins the update queue as a linked-list node, so DoUpdate runs only between OnAttachItem and
    /// OnDetachItem. FixedUpdate is a Unity physics callback and runs whether or not an item is
    /// attached.
    /// </summary>
    public class Player : ItemView, Utils.IUpdatable
    {
        /// <summary>
        /// The team camera anchors are used once. OnChangeTeam copies the chosen anchor's pose to
        /// the main camera, keeps its offset from the tank, and then destroys both anchors.
        /// </summary>
        public Transform        m_cameraPivotTeam1,
                                m_cameraPivotTeam2,
                                m_laserPrefab;
        public LayerMask        m_playerLaserTraceMask;
        public ObjectLable      m_uiViewPrefab;
        
        /// <summary>
        /// The offset from the tank to the main camera. UpdateMoveView adds it every physics step,
        /// and OnChangeTeam replaces it with the chosen anchor's offset.
        /// </summary>
        public Vector3          m_vCameraPivotOffset;
        public Transform        m_uiLableAnchore;

        /// <summary>
        /// DoUpdate maps stick input to world directions through this camera's forward and right.
        /// It must be set before input passes the dead zone, or reading its transform throws.
        /// </summary>
        public static Camera    ActiveCamera
        {
            get;
            set;
        }
        /// <summary>
        /// Top colliders
        /// </summary>
        public LayerMask        m_targetsMask;

        /// <summary>
        /// The state starts as DEAD, so DoUpdate does nothing until the server reports ACTIVE.
        /// </summary>
        private MMO.Common.EItemStates m_eState = MMO.Common.EItemStates.DEAD;
        /// <summary>
        /// The previous and next links used by the update queue to chain updatables without a
        /// separate list.
        /// </summary>
        Utils.IUpdatable Utils.IUpdatable.next { get; set; }
        Utils.IUpdatable Utils.IUpdatable.prev { get; set; }

        /// <summary>
        /// Recomputed on teleport, team change and respawn as tank position + pivot offset + cannon
        /// offset, with the cannon offset reset to zero each time.
        /// </summary>
        private Vector3 m_vAnimCameraOffset = Vector3.zero;
        private Vector3 m_vAnimCameraCannonOffset = Vector3.zero;
        private Vector3 m_vOldCannonTargetPos = Vector3.zero;

        /// <summary>
        /// The health fraction hp / hp.max. For example, 30 of 120 gives 0.25. UpdateHpView sets
        /// it.
        /// </summary>
        public float HpProgress
        {
            get;
            private set;
        }
        /// <summary>
        /// The model's local position as the factory placed it under this transform, captured in
        /// ChangeView.
        /// </summary>
        private Vector3 m_viewOffset = new Vector3();

        private Vector3 m_vTargetPos = new Vector3();
        private bool m_bMove = false;

        /// <summary>
        /// Item_Moved fills this and the next field with the tank's own position and the item's
        /// reported position.
        /// </summary>
        private Vector3 m_vOldPos = new Vector3();
        private Vector3 m_vPosMistake = new Vector3();
        /// <summary>
        /// The desired velocity from DoUpdate. FixedUpdate reads only its magnitude and moves along
        /// the hull's current forward.
        /// </summary>
        private Vector3 m_vMoveSpeed = new Vector3();
        /// <summary>
        /// The last velocity sent with RequestMove. DoUpdate compares it by angle with the current
        /// measured velocity.
        /// </summary>
        private Vector3 m_vOldRequestTarget = new Vector3();
        private float m_fOldRequestVel = 0.0f;
        /// <summary>
        /// The last cannon forward reported by UpdateViewDir, used to skip sends when the turret
        /// barely moved.
        /// </summary>
        private Vector3 m_vOldRequestView = new Vector3();
        /// <summary>
        /// The cannon's rest local position. AnimateCannon snaps back to it after recoil.
        /// </summary>
        private Vector3 m_vCannonStartLocalPos = new Vector3();

        private static readonly Quaternion CANNON_ROTATION = Quaternion.Euler(0.0f, 90.0f, 0.0f);
        /// <summary>
        /// The world-space planar direction the hull turns toward in FixedUpdate. DoUpdate sets it
        /// from the move stick.
        /// </summary>
        private Vector3 m_vNewTargetRotation;
        private float m_fOldUpdateTime = 0.0f;
        /// <summary>
        /// The moving flag last sent to the server, compared with m_bMove to detect start and stop.
        /// </summary>
        private bool m_bNetMove = false;


        private Rigidbody m_rb;

        /// <summary>
        /// The Rigidbody position at the previous speed measurement and the velocity derived from
        /// it. DoUpdate uses that velocity for network requests.
        /// </summary>
        private Vector3 m_vStartFrameRbPos;
        private Vector3 m_vSpeed;

        /// <summary>
        /// Indexed by the item's weapon slot. Item_ChangeWepon loops over item.Weapons.Length, so
        /// the item must have at most eight slots.
        /// </summary>
        private Core.Weapon.WeaponController[] m_weaponControllers = new Core.Weapon.WeaponController[8];

        private AnimController m_animController = new AnimController();

        private float m_fLastShootTime;

        private float m_fLastTargetingTime;

        /// <summary>
        /// FixedUpdate increments the first counter before calling UpdateMoveView. The second
        /// counter records the step in which speed was last measured, so each step measures once.
        /// </summary>
        private int m_iPhysFrameId;
        private int m_iCurrPhysFrameId;
        private ObjectLable m_uiView;

        /// <summary>
        /// Created per attach and assigned to every mesh renderer under the tank, including
        /// weapons. OnDetachItem destroys it.
        /// </summary>
        private Material m_colorizeMaterial;
        #region has net relation

        public override Core.Weapon.WeaponController[] WeaponControllers
        {
            get { return m_weaponControllers; }
        }

        public MMO.Common.EItemStates State
        {
            get { return m_eState; }
        }
        public Core.Weapon.WeaponController[] Weapons
        {
            get { return m_weaponControllers; }
        }
        #endregion
        /// <summary>
        /// Caches the Rigidbody that FixedUpdate drives and creates the floating label under the
        /// rules canvas. The false argument keeps the label's local layout instead of its world
        /// pose. The base call runs last, after these fields exist.
        /// </summary>
        protected override void OnStart()
        {
            m_rb = GetComponent<Rigidbody>();
            m_animController.Init(this);

            m_uiView = Instantiate<ObjectLable>(m_uiViewPrefab);
            m_uiView.Anchore = m_uiLableAnchore;
            m_uiView.LocalPlayer = true;

            m_uiView.transform.SetParent(Core.Game.Instance.Rules.m_canvas.transform, false);

            base.OnStart();
        }

        /// <summary>
        /// The material is built before the event subscriptions. Later SetProperty or
        /// PropertyChanged events reach ChangeView, which recolors through it. Registering with the
        /// update queue starts DoUpdate. The coroutine starts reporting turret direction every 0.1
        /// s.
        /// </summary>
        protected override void OnAttachItem()
        {
            m_colorizeMaterial = new Material(Shader.Find("VC_Standard_Spec"));
            m_colorizeMaterial.SetColor("_FirstColor", LocalStorage.Instance.m_primaryColor);
            m_colorizeMaterial.SetColor("_SecondColor", LocalStorage.Instance.m_secondaryColor);

            Item.Moved += Item_Moved;
            Item.StateChanged += Item_StateChanged;
            Item.Teleported += Item_Teleported;
            Item.PropertyChanged += Item_PropertyChanged;
            Item.SetProperty += Item_SetProperty;
            Item.OnShowEmoji += Item_OnShowEmoji;
            (Item as AvatarItem).onChangeWeapon += Item_ChangeWepon;
            StartCoroutine(UpdateViewDir());

            Core.Game.Instance.Rules.OnCreatePlayer(this);
            Utils.UpdateQueue.AddToUpdateQueue(this);
        }
        /// <summary>
        /// Unsubscribes exactly the handlers added on attach and leaves the update queue so
        /// DoUpdate stops before the material is destroyed.
        /// </summary>
        protected override void OnDetachItem()
        {
            Item.Moved -= Item_Moved;
            Item.StateChanged -= Item_StateChanged;
            Item.Teleported -= Item_Teleported;
            Item.PropertyChanged -= Item_PropertyChanged;
            Item.SetProperty -= Item_SetProperty;
            Item.OnShowEmoji -= Item_OnShowEmoji;
            (Item as AvatarItem).onChangeWeapon -= Item_ChangeWepon;
            Utils.UpdateQueue.RemoveFromUpdateQueue(this);
            Destroy(m_colorizeMaterial);
        }

        private void Item_OnShowEmoji(string emoji)
        {
            if (m_uiView != null)
            {
                m_uiView.OnShowEmoji(emoji);
            }
        }

        /// <summary>
        /// Handles a single changed property by name. A vehicleId rebuilds the model and derives
        /// speed from the vehicle's static record, for example speed 50 → Lerp(1, 8, 0.5) = 4.5 → 4
        /// after truncation. move_speed overrides that value directly. damage_mult is a percentage,
        /// so 150 becomes 1.5. A missing or non-int value for those two throws when unboxed.
        /// </summary>
        private void Item_PropertyChanged(MMO.Client.Unity.Item item, string name, object value)
        {
            if (name == "vehicleId")
            {
                // A null value yields no id and is ignored. A boxed value of another type throws
                // here.
                int? iId = (int?)value;
                if (iId != null)
                {
                    ChangeView(iId.Value);

                    StaticData.vehicle record = StaticDb.Instance.vehicle[iId.Value];

                    MoveSpeed = (int)Lerp(1.0f, 8.0f, (record.speed.Value / 100.0f));
                    // Adds the 3D camera component only once per tank, unlike Item_SetProperty,
                    // which never adds it.
                    if (gameObject.GetComponent<Build3D.Camera3d>() == null)
                    {
                        var cam3d = gameObject.AddComponent<Build3D.Camera3d>();
                        cam3d.Player = this;
                    }
                }
            }
            else if (name == "team")
            {
                // Only a boxed int reaches OnChangeTeam. Any other type logs an error and leaves
                // the camera untouched.
                if (value is int)
                {
                    OnChangeTeam((int)value);
                }
                else
                {
                    Debug.LogError("Invalid type");
                }
            }
            else if (name == "hp")
            {
                UpdateHpView();
            }
            else if (name == "move_speed")
            {
                MoveSpeed = (int)(item.Property["move_speed"] as int?);
            }
            else if (name == "damage_mult")
            {
                DamageMult = (int)(item.Property["damage_mult"] as int?) / 100.0f;
            }
        }

        /// <summary>
        /// Unclamped linear interpolation. A progress of 1.2 gives a result past fMax, for example
        /// 1 + 7 × 1.2 = 9.4.
        /// </summary>
        private static float Lerp(float fMin, float fMax, float fProgress)
        {
            return fMin + (fMax - fMin) * fProgress;
        }

        /// <summary>
        /// Applies the full property set: the model, then team, move_speed and damage_mult.
        /// </summary>
        private void Item_SetProperty(MMO.Client.Unity.Item item)
        {
            // vehicleId is handled inline here, so unlike PropertyChanged, a null id throws on
            // .Value instead of being skipped.
            if (item.Property.ContainsKey("vehicleId"))
            {
                int? iId = item.Property["vehicleId"] as int?;
                ChangeView(iId.Value);


                StaticData.vehicle record = StaticDb.Instance.vehicle[iId.Value];               

                MoveSpeed = (int)Lerp(1.0f, 8.0f, record.speed.Value / 100.0f);
            }

            if (item.Property.ContainsKey("team"))
            {
                // Routes team through Item_PropertyChanged so it gets the same type check and
                // camera setup.
                Item_PropertyChanged(item, "team", item.Property["team"]);
            }
            if (item.Property.ContainsKey("move_speed"))
            {
                MoveSpeed = (int)(item.Property["move_speed"] as int?);
            }
            if (item.Property.ContainsKey("damage_mult"))
            {
                DamageMult = (int)(item.Property["damage_mult"] as int?) / 100.0f;
            }

            // Runs last and only has effect when both hp and hp.max are present.
            UpdateHpView();            
        }

        /// <summary>
        /// Replaces the tank model. The old weapon controllers live under the old model's slots, so
        /// every slot is destroyed and cleared before the factory spawns the new model under this
        /// transform. The model's box collider is copied onto the root and disabled, leaving a
        /// single collider on the Rigidbody. Weapons are rebuilt into the new slots, every mesh is
        /// recolored, and the current state is reapplied so a dead tank's new model stays hidden.
        /// </summary>
        private void ChangeView(int iId)
        {
            if (m_view != null)
            {
                Destroy(m_view.gameObject);
                for (int i = 0; i < m_weaponControllers.Length; ++i)
                {
                    if (m_weaponControllers[i] != null)
                        Destroy(m_weaponControllers[i].gameObject);
                    m_weaponControllers[i] = null;
                }
            }
            m_view = Factory.Instance.InstanceTankView(iId, transform);
            m_view.gameObject.layer = 15;

            // The model's spawn offset and the current position become the new baseline for
            // movement targets.
            m_viewOffset = m_view.transform.localPosition;
            m_vTargetPos = transform.position;

            // Captured from the freshly spawned cannon, so recoil returns to this model's rest
            // pose.
            m_vCannonStartLocalPos = m_view.m_cannon.localPosition;

            BoxCollider col = gameObject.GetComponent<BoxCollider>();

            if(col == null)
            {
                col = gameObject.AddComponent<BoxCollider>();
            }
            

            BoxCollider colView = m_view.GetComponent<BoxCollider>();

            col.center = colView.center;
            col.size = colView.size;
            colView.enabled = false;

            // Every slot is null at this point, so each weapon the item has is created fresh on
            // the new model.
            Item_ChangeWepon();

            m_colorizeMaterial.SetColor("_FirstColor", LocalStorage.Instance.m_primaryColor);
            m_colorizeMaterial.SetColor("_SecondColor", LocalStorage.Instance.m_secondaryColor);

            Renderer[] entityRenderers = GetComponentsInChildren<MeshRenderer>();

            foreach (Renderer r in entityRenderers)
            {
                r.material = m_colorizeMaterial;
            }

            // Passing the same state as old and new re-runs that state's branch, with its effects
            // and callbacks, against the new model.
            Item_StateChanged(m_eState, m_eState);
        }

        /// <summary>
        /// Snaps to the server position and yaw, then puts the camera at its pivot offset
        /// immediately instead of waiting for the next physics step.
        /// </summary>
        private void Item_Teleported(MMO.Client.Unity.Item item)
        {
            transform.position = item.Position;

            transform.rotation = Quaternion.Euler(0.0f, item.Rotation, 0.0f);
            m_vAnimCameraCannonOffset = Vector3.zero;

            m_vAnimCameraOffset = transform.position + m_vCameraPivotOffset + m_vAnimCameraCannonOffset;

            Core.Game.Instance.Rules.m_mainCamera.transform.position = transform.position + m_vCameraPivotOffset;
        }

        /// <summary>
        /// Syncs controllers with the item's weapon slots. An empty slot with a weapon gets a new
        /// controller from the factory prefab at index weapon Id. A slot whose weapon was removed
        /// is destroyed. An occupied slot that still has a weapon is always destroyed and
        /// recreated, even for the same weapon. Each controller is parented to the model's slot
        /// with a zero local pose, and View must already exist.
        /// </summary>
        private void Item_ChangeWepon()
        {
            MyItem item = Item as MyItem;

            for (int i = 0; i < item.Weapons.Length; ++i)
            {
                if (m_weaponControllers[i] == null && item.Weapons[i] != null)
                {
                    m_weaponControllers[i] = Instantiate<WeaponController>(Factory.Instance.m_weapons[item.Weapons[i].Id]);
                    m_weaponControllers[i].Init(item.Weapons[i], View.GetWeaponSlot(i));
                    m_weaponControllers[i].transform.parent = View.GetWeaponSlot(i).transform;
                    m_weaponControllers[i].transform.localPosition = Vector3.zero;
                    m_weaponControllers[i].transform.localRotation = Quaternion.identity;

                }
                else if (m_weaponControllers[i] != null)
                {
                    if (item.Weapons[i] == null)
                    {
                        Destroy(m_weaponControllers[i].gameObject);
                        m_weaponControllers[i] = null;
                        continue;
                    }

                   
                    Destroy(m_weaponControllers[i].gameObject);
                    m_weaponControllers[i] = null;

                    m_weaponControllers[i] = Instantiate<WeaponController>(Factory.Instance.m_weapons[item.Weapons[i].Id]);
                    m_weaponControllers[i].Init(item.Weapons[i], View.GetWeaponSlot(i));
                    m_weaponControllers[i].transform.parent = View.GetWeaponSlot(i).transform;
                    m_weaponControllers[i].transform.localPosition = Vector3.zero;
                    m_weaponControllers[i].transform.localRotation = Quaternion.identity;
                }

            }

            // New weapon meshes arrive with their own materials, so all mesh renderers are
            // switched to the shared colored one again.
            Renderer[] entityRenderers = GetComponentsInChildren<MeshRenderer>();

            foreach (Renderer r in entityRenderers)
            {
                r.material = m_colorizeMaterial;
            }
        }
        /// <summary>
        /// Forwards a server-spawned bullet to the controller in its slot for local firing effects.
        /// A negative slot or an empty slot is ignored. A slot of eight or more is past the array.
        /// </summary>
        public override void OnCastBullet(MMO.Client.Unity.Items.Bullet bullet)
        {
            if (bullet.SlotId < 0)
            {
                // impossible to shoot without puppet weapon
                return;
            }

            if (m_weaponControllers[bullet.SlotId] != null)
            {
                m_weaponControllers[bullet.SlotId].OnCastBullet();
            }
        }

        /// <summary>
        /// Only records the tank's current position and the position the item now reports.
        /// </summary>
        void Item_Moved(MMO.Client.Unity.Item item, MMO.Common.NetData.ItemMoved moved)
        {
            m_vOldPos = transform.position;
            m_vPosMistake = item.Position;

            if (m_vPosMistake.magnitude > 5.0f)
            {
            }
        }

        /// <summary>
        /// Team 1 uses the first camera anchor, and any other team number uses the second.
        /// Destroyed anchors compare equal to null in Unity, so only the first call that finds its
        /// anchor moves the camera. Later calls still reset the camera offset and notify the rules.
        /// </summary>
        private void OnChangeTeam(int iTeam)
        {
            if(iTeam == 1)
            {
                if (m_cameraPivotTeam1 != null)
                {
                    Core.Game.Instance.Rules.m_mainCamera.transform.position = m_cameraPivotTeam1.position;
                    Core.Game.Instance.Rules.m_mainCamera.transform.rotation = m_cameraPivotTeam1.rotation;

                    m_vCameraPivotOffset = m_cameraPivotTeam1.position - transform.position;
                    GameObject.Destroy(m_cameraPivotTeam1.gameObject);
                    GameObject.Destroy(m_cameraPivotTeam2.gameObject);
                }
            }
            else
            {
                if (m_cameraPivotTeam2 != null)
                {
                    Core.Game.Instance.Rules.m_mainCamera.transform.position = m_cameraPivotTeam2.position;
                    Core.Game.Instance.Rules.m_mainCamera.transform.rotation = m_cameraPivotTeam2.rotation;

                    m_vCameraPivotOffset = m_cameraPivotTeam2.position - transform.position;
                    GameObject.Destroy(m_cameraPivotTeam1.gameObject);
                    GameObject.Destroy(m_cameraPivotTeam2.gameObject);                    
                }
            }

            // The camera fields are recomputed even when no anchor was found, using whatever pivot
            // offset is current.
            m_vAnimCameraCannonOffset = Vector3.zero;
            m_vAnimCameraOffset = transform.position + m_vCameraPivotOffset + m_vAnimCameraCannonOffset;

            Core.Game.Instance.Rules.OnCangePlayerTeam(this, iTeam);
        }

        /// <summary>
        /// Polls every 0.1 s while the object is active. Comparing unit vectors by the length of
        /// their difference, 0.05 is about 2.9 degrees of turret turn. When the turret has moved
        /// more, it sends a look point 10 units along the cannon's forward.
        /// </summary>
        private IEnumerator UpdateViewDir()
        {
            while (true)
            {
                yield return new WaitForSeconds(0.1f);                                
                                
                // No model exists before the first vehicleId, so polling continues without
                // sending.
                if(m_view == null)
                {
                    continue;
                }

                if ( (m_vOldRequestView - m_view.m_cannon.forward).magnitude > 0.05f)
                {
                    m_vOldRequestView = m_view.m_cannon.forward;
                    Item.RequestLookToPoint(transform.position + m_view.m_cannon.forward * 10.0f);
                }
            }
        }

        /// <summary>
        /// Applies a server state to the view; m_view must exist when this runs. DEAD hides the
        /// label, model and colliders, and when coming from FROZEN also drops all weapons and
        /// spawns the death effect at ground height for 10 s. FROZEN plays the death animation and
        /// burning effect, reports the local death, disables colliders and tells each weapon.
        /// ACTIVE is a respawn: it resets position, movement targets and camera, re-enables
        /// colliders, adds a 5 s shield and rebuilds weapons.
        /// </summary>
        void Item_StateChanged(MMO.Common.EItemStates newState, MMO.Common.EItemStates oldState)
        {
            m_eState = newState;
            if (newState == MMO.Common.EItemStates.DEAD)
            {
                m_animController.SetDead(false);
                if (m_uiView != null)
                {
                    m_uiView.gameObject.SetActive(false);
                }

                m_view.gameObject.SetActive(false);
                Collider[] cols = GetComponents<Collider>();
                foreach (Collider col in cols)
                {
                    col.enabled = false;
                }

                if (oldState == EItemStates.FROZEN)
                {
                    for (int i = 0; i < m_weaponControllers.Length; ++i)
                    {
                        if (m_weaponControllers[i] != null)
                            Destroy(m_weaponControllers[i].gameObject);
                        m_weaponControllers[i] = null;
                    }

                    if (m_view.m_deathEffect != null)
                    {
                        // The effect spawns at y = 0.1 under the tank, facing the model, and is
                        // destroyed after 10 s.
                        Transform effect = (Transform)Instantiate(m_view.m_deathEffect, new Vector3(transform.position.x, 0.1f, transform.position.z), m_view.transform.rotation);

                        AppEntry.DestroyGameObject(effect.gameObject, 10.0f);
                    }
                }

            }
            if (newState == MMO.Common.EItemStates.FROZEN)
            {
                if(m_uiView != null)
                {
                    m_uiView.gameObject.SetActive(false);
                }
                
                m_animController.SetDead(true);
                

                if (m_view.m_deathBerningEffect != null)
                {
                    Transform effectBerning = (Transform)Instantiate(m_view.m_deathBerningEffect, new Vector3(transform.position.x, 0.1f, transform.position.z), m_view.transform.rotation);
                    AppEntry.DestroyGameObject(effectBerning.gameObject, 10.0f);
                }
                // Colliders are disabled while frozen, so the tank cannot be hit again during the
                // burning phase.
                Core.Game.Instance.OnDeathLocalPlayer();

                // disable colliders 
                Collider[] cols = GetComponents<Collider>();
                foreach (Collider col in cols)
                {
                    col.enabled = false;
                }

                for (int i = 0; i < m_weaponControllers.Length; ++i)
                {
                    if (m_weaponControllers[i] != null)
                    {
                        m_weaponControllers[i].OnDeath();
                    }
                }
            }
            if (newState == MMO.Common.EItemStates.ACTIVE)
            {
                m_animController.SetDead(false);
                if (m_uiView != null)
                {
                    m_uiView.gameObject.SetActive(true);
                }
                m_view.gameObject.SetActive(true);
                // The server position replaces the local one. Clearing the target, last sent
                // velocity, position error and move flag keeps the first DoUpdate from sending a
                // stale move.
                transform.position = Item.Position;
                m_vTargetPos = transform.position;
                m_vOldRequestTarget = m_vTargetPos;
                m_vPosMistake = Vector3.zero;
                m_bMove = false;
                m_vAnimCameraCannonOffset = Vector3.zero;
                m_vAnimCameraOffset = transform.position + m_vCameraPivotOffset + m_vAnimCameraCannonOffset;

                Collider[] cols = GetComponents<Collider>();
                foreach(Collider col in cols)
                {
                    col.enabled = true;
                }

                // The shield effect is parented to the tank so it follows movement during its 5 s
                // lifetime.
                Transform effectShield = (Transform)Instantiate(Factory.Instance.m_respShieldEffect,
                    transform.position,
                    transform.rotation);
                effectShield.parent = transform;

                AppEntry.DestroyGameObject(effectShield.gameObject, 5.0f);
                // Recreates every weapon, since a death from FROZEN cleared them and occupied
                // slots are rebuilt anyway.
                Item_ChangeWepon();
            }
        }

        /// <summary>
        /// Does nothing until both hp and hp.max exist, and both must be ints. An hp.max of 0 gives
        /// infinity, or NaN when hp is also 0, through float division.
        /// </summary>
        private void UpdateHpView()
        {
            if (!Item.Property.ContainsKey("hp.max") || !Item.Property.ContainsKey("hp"))
            {
                return;
            }

            int? iHpMax = Item.Property["hp.max"] as int?;
            int? iHp = Item.Property["hp"] as int?;
            HpProgress = (float)iHp.Value / (float)iHpMax.Value;

            if(m_uiView != null)
            {
                m_uiView.SetHpProgress(HpProgress);
            }           
        }

        /// <summary>
        /// Recoil animation. It snaps the cannon to its rest pose, pushes it 0.5 units back along
        /// its forward, then each frame lerps from the current position toward rest with t =
        /// elapsed / 0.5 s. At 0.25 s, t is 0.5 and half the remaining gap closes, so the return
        /// eases faster than linear. After 0.5 s it ends exactly at rest.
        /// </summary>
        private IEnumerator AnimateCannon()
        {
            float fStartTime = Time.time;

            m_view.m_cannon.localPosition = m_vCannonStartLocalPos;
            m_view.m_cannon.position = m_view.m_cannon.position - m_view.m_cannon.transform.forward * 0.5f;

            while (true)
            {
                yield return null;

                float fDt = (Time.time - fStartTime) / 0.5f;

                m_view.m_cannon.transform.localPosition = Vector3.Lerp(
                    m_view.m_cannon.transform.localPosition, m_vCannonStartLocalPos, fDt);

                if (fDt > 1.0f)
                {
                    break;
                }
            }
            m_view.m_cannon.transform.localPosition = m_vCannonStartLocalPos;
        }

        #region Weapons

        /// <summary>
        /// Fires every controller that is an alternate attack in a slot of the given type, so
        /// several weapons can trigger at once.
        /// </summary>
        public void TryAltAttack(ESlotType type)
        {
            foreach(WeaponController weaponController in m_weaponControllers)
            {
                if(weaponController != null &&
                    weaponController.SlotType == EWeaponSlotType.ALT_ATTACK &&
                    weaponController.Slot.Type == type)
                {
                    weaponController.AltAttack();
                }                
            }
        }
        

        /// <summary>
        /// Same selection as TryAltAttack but for primary attacks.
        /// </summary>
        public void TryAttack(ESlotType type)
        {
            foreach (WeaponController weaponController in m_weaponControllers)
            {
                if (weaponController != null &&
                    weaponController.SlotType == EWeaponSlotType.PRIMARY_ATTACK &&
                    weaponController.Slot.Type == type)
                {
                    weaponController.Attack();
                }
            }
        }

        /// <summary>
        /// Same selection for module weapons, using ModuleAttack.
        /// </summary>
        public void TryUseModule(ESlotType type)
        {
            foreach (WeaponController weaponController in m_weaponControllers)
            {
                if (weaponController != null &&
                    weaponController.SlotType == EWeaponSlotType.MODULE &&
                    weaponController.Slot.Type == type)
                {
                    weaponController.ModuleAttack();
                }
            }
        }
        

        #endregion

        /// <summary>
        /// The tank moves while its desired speed exceeds 1 and it is ACTIVE, or while flying above
        /// 2 in any state. It advances along its current forward, not the desired direction, by
        /// speed × step. For example, speed 4 with a 0.02 s step moves 0.08 units. Height is pinned
        /// to 0.25 + FlyHeigth. Turning is capped at 2000 degrees per second, 40 per 0.02 s step.
        /// When idle, it turns 20% of the way toward the target each step.
        /// </summary>
        public void FixedUpdate()
        {
            m_iPhysFrameId++;
            if((m_vMoveSpeed.magnitude > 1.0f && m_eState == MMO.Common.EItemStates.ACTIVE) || FlyHeigth > 2.0f)
            {
                Vector3 vPos = transform.forward * m_vMoveSpeed.magnitude * Time.fixedDeltaTime;
                Vector3 vTargetPos = transform.position + vPos;
                vTargetPos.y = 0.25f + FlyHeigth;

                m_rb.MoveRotation(Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(m_vNewTargetRotation), 2000.0f * Time.deltaTime));

                m_rb.MovePosition(vTargetPos);

                m_animController.UpdateSpeed(vPos.magnitude);
                m_animController.UpdateFly(FlyHeigth);
            }
            else
            {
                m_rb.MoveRotation(Quaternion.LookRotation(Vector3.Lerp(transform.forward, m_vNewTargetRotation, 0.2f)));
                m_animController.UpdateSpeed(0.0f);
            }

            // Runs after the Rigidbody moves are queued, so the measured speed reflects this
            // step's requests.
            UpdateMoveView();
        }

        #region View Updates

        /// <summary>
        /// Derives velocity as the displacement since the previous measurement divided by the step
        /// time. DoUpdate sends this speed to the server, not the input-derived speed. The camera
        /// is then placed at the tank position plus the pivot offset.
        /// </summary>
        private void UpdateMoveView()
        {
            Vector3 rbPos = m_rb.position;
            Vector3 vDeltaPos = rbPos - m_vStartFrameRbPos;

            if(m_iPhysFrameId != m_iCurrPhysFrameId)
            {
                m_vStartFrameRbPos = rbPos;
                m_vSpeed = vDeltaPos * (1.0f / Time.deltaTime);
                m_iCurrPhysFrameId = m_iPhysFrameId;
            }

            Core.Game.Instance.Rules.m_mainCamera.transform.position = transform.position + m_vCameraPivotOffset;
        }

        #endregion

        #region Auto Aim

        /// <summary>
        /// The unsigned angle, from 0 to 180 degrees, between the aim direction and the line to the
        /// target. It includes any height difference.
        /// </summary>
        private float CalcAngleToTarget(Vector3 dir, Transform target)
        {
            Vector3 dirToTarget = target.position - transform.position;
            return Vector3.Angle(dir, dirToTarget);
        }

        /// <summary>
        /// Picks the enemy closest in angle to dir among colliders within 65 units on the targets
        /// mask, ignoring triggers. Colliders without a Rigidbody or ForeignPlayer are skipped, as
        /// are players who are not ACTIVE, have no label or share this team. Candidates more than
        /// 45 degrees off are rejected. An equal angle later in the list replaces the earlier pick.
        /// With no match it returns null.
        /// </summary>
        private ForeignPlayer FindTarget(Vector3 dir)
        {
            ForeignPlayer fpTarget = null;
            float fTargetAngle = 9999.0f;

            Collider[] cols = Physics.OverlapSphere(transform.position, 65.0f, 
                m_targetsMask, QueryTriggerInteraction.Ignore);

            foreach (Collider col in cols)
            {
                if(col.attachedRigidbody == null)
                {
                    // Static geometry
                    continue;
                }

                ForeignPlayer fp = col.attachedRigidbody.GetComponent<ForeignPlayer>();
                if(fp != null)
                {
                    if(fp.State != MMO.Common.EItemStates.ACTIVE)
                    {
                        continue;
                    }

                    if(fp.Lable == null)
                    {
                        continue;
                    }

                    if(fp.Item.Team == Item.Team)
                    {
                        continue;
                    }
                    
                    float fAngle = CalcAngleToTarget(dir, fp.transform);
                    if(fAngle > 45.0f)
                    {
                        continue;
                    }

                    if(fAngle > fTargetAngle)
                    {
                        continue;
                    }

                    fTargetAngle = fAngle;
                    fpTarget = fp;
                }                
            }

            return fpTarget;
        }

        #endregion

        /// <summary>
        /// The per-frame input step. It reads sticks and keys, gates movement and turret rotation
        /// on weapons that are firing, aims the cannon, sets the desired velocity, decides whether
        /// to send a move request, and starts or stops fire.
        /// </summary>
        public void DoUpdate()
        {
            // m_view stays null until a vehicleId has produced a model.
            if(m_view == null)
            {
                // Not generated yet
                return;
            }

            if (m_eState != MMO.Common.EItemStates.ACTIVE) 
            {
                return;
            }

            m_fOldUpdateTime = Time.time;


            // A tank that has fallen below y = -2 is lifted back to y = 3.
            if(transform.position.y < -2)
            {
                transform.position = new Vector3(transform.position.x, 3, transform.position.z);
            }


            // The on-screen sticks are read first. Any non-zero stick marks a touch device, which
            // later disables mouse fire and right-click attacks. Hardware axes are added on top,
            // so the sources sum. For example, 0.6 from a stick plus 1 from a key gives 1.6 before
            // normalization.
            bool isTouchDevice = false;
            float fKeyH = Joystick.GetValue("move").x;
            float fKeyV = Joystick.GetValue("move").y;
            float fKeyH2 = Joystick.GetValue("attack").x;
            float fKeyV2 = Joystick.GetValue("attack").y;
            // The attack stick's z is fire pressure, and fire starts above 0.9.
            float fShootJoy = Joystick.GetValue("attack").z;
            if (Joystick.GetValue("move") != Vector3.zero || Joystick.GetValue("attack") != Vector3.zero)
                isTouchDevice = true;

            fKeyH += Input.GetAxis("Horizontal");
            fKeyV += Input.GetAxis("Vertical");
            fKeyH2 += Input.GetAxis("TowerHorizontalGP");
            fKeyV2 += Input.GetAxis("TowerVerticalGP");
            
            // Either gamepad button forces full fire pressure.
            if( Input.GetKey(KeyCode.JoystickButton3) || Input.GetKey(KeyCode.JoystickButton4))
                fShootJoy = 1f;
            

            Vector3 vDir = Vector3.zero;
            Vector3 vAimDir = Vector3.zero;
            /// проверяем, есть ли не закончившие стрелять пушки
            /// чтобы нельзя было двигаться
            bool canMove = true;
            foreach (var w in m_weaponControllers)
            {
                if(w != null)
                    if (w.IsInFire)                
                        if (w.WeaponRecord.can_move.Value == 0)
                        {
                            canMove = false;
                            break;
                        }
            }

            // Zeroing the turret axes keeps them inside the dead zone below, so the cannon holds
            // its heading while such a weapon fires.
            bool canRotate = true;
            foreach(var w in m_weaponControllers){
                if(w != null)
                    if (w.IsInFire){
                        if (w.WeaponRecord.can_rotate.Value == 0){
                            canRotate = false;
                            break;
                        }
                    }
            }
            if (canRotate == false){
                fKeyH2 = 0;
                fKeyV2 = 0;
            }

            // Past the same dead zone, the cannon faces the turret stick's direction, mapped to the
            // camera as driving is.
            if (Mathf.Abs(fKeyV2) > 0.02f || Mathf.Abs(fKeyH2) > 0.02f)
            {
                // The camera forward is flattened and normalized so camera pitch does not shorten
                // the vertical stick's effect.
                Vector3 vAimForward = ActiveCamera.transform.forward;
                vAimForward.y = 0.0f;
                Vector3 vCannonDir = vAimForward.normalized * fKeyV2 + ActiveCamera.transform.right * fKeyH2;
                vCannonDir.y = 0.0f;
                m_view.m_cannon.rotation = Quaternion.LookRotation(vCannonDir);
            }

            if (canMove)
            {
                
                // The 0.02 dead zone stops small stick noise from moving the tank.
                if (Mathf.Abs(fKeyV) > 0.02f || Mathf.Abs(fKeyH) > 0.02f)
                {
                    Vector3 vCameraForward = ActiveCamera.transform.forward;
                    vCameraForward.y = 0.0f;
                    vCameraForward.Normalize();

                    // The vertical input goes into x and the horizontal input into z, normalized
                    // so a diagonal is not faster. For example, (1, 1) becomes (0.707, 0.707). x
                    // then scales the camera forward and z the camera right. The equal factor of 3
                    // cancels when the result is normalized.
                    vDir = new Vector3(fKeyV, 0.0f, fKeyH);
                    vDir.Normalize();

                    vAimDir = (vCameraForward * vDir.x * 3.0f) + (ActiveCamera.transform.right * vDir.z * 3.0f);
                    vAimDir.y = 0.0f;
                    vAimDir.Normalize();

                    // The target point is one unit ahead, and the hull heading FixedUpdate turns
                    // toward is the same planar direction.
                    m_vTargetPos = transform.position + vAimDir;
                    m_vNewTargetRotation = vAimDir;
                    m_bMove = true;

                }
                else
                {
                    m_bMove = false;
                }
            }
            else
            {
                m_bMove = false;
            }

            if (m_bMove)
            {
                // The desired velocity has magnitude MoveSpeed along the aim direction.
                // FixedUpdate uses only its length.
                m_vMoveSpeed = vAimDir * MoveSpeed;
            }
            else
            {
                m_vMoveSpeed = Vector3.zero;
            }

            #region Request Move

            // A measured speed under 1 clears the move flag after the desired velocity is already
            // set, so it only tells the server that the tank is stopped.
            if (m_vSpeed.magnitude < 1.0f)
            {
                m_bMove = false;
            }

            // A request is sent when the move flag differs from the last one sent, the velocity
            // turns more than 1 degree, or speed changes by more than 0.5. For example, after
            // sending 4.0, a speed of 4.3 sends nothing and 4.6 sends.
            if (m_bNetMove != m_bMove ||
                Vector3.Angle(m_vOldRequestTarget, m_vSpeed) > 1.0f ||
                Mathf.Abs(m_fOldRequestVel - m_vSpeed.magnitude) > 0.5f)
            {
                bool bSend = true;

                // Nothing is sent while the tank was idle, the last velocity sent was near zero
                // and it is still near zero.
                if ((!m_bNetMove) && (m_vOldRequestTarget.magnitude < 0.1f) && (m_vSpeed.magnitude < 0.1f))
                {
                    bSend = false;
                }

                if (bSend)
                {
                    m_bNetMove = m_bMove;
                    m_fOldRequestVel = m_vSpeed.magnitude;
                    m_vOldRequestTarget = m_vSpeed;

                    // Copies z into y so the request's x and y carry the planar velocity.
                    Vector3 vFixSpeed = m_vSpeed;
                    vFixSpeed.y = vFixSpeed.z;
                    Item.RequestMove(transform.position, vFixSpeed, m_bNetMove);
                }
            }
            #endregion

            // shoot


            if(fShootJoy > 0.9f || (Input.GetMouseButton(0) && !isTouchDevice))
            {                
                // Fire is held when the attack stick is pushed past 0.9, a gamepad button is down,
                // or the left mouse is held on a non-touch device. Every primary weapon begins
                // fire together.
                m_fLastShootTime = Time.time;
                foreach (WeaponController weaponController in m_weaponControllers)
                {
                    if(weaponController != null && weaponController.SlotType == EWeaponSlotType.PRIMARY_ATTACK)
                    {
                        weaponController.BeginFire();
                    }
                }
            }
            else
            {
                // In any frame without fire input, every primary weapon gets EndFire.
                foreach (WeaponController weaponController in m_weaponControllers)
                {
                    if (weaponController != null && weaponController.SlotType == EWeaponSlotType.PRIMARY_ATTACK)
                    {
                        weaponController.EndFire(false);
                    }
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                foreach (WeaponController weaponController in m_weaponControllers)
                {
                    if (weaponController != null && weaponController.SlotType == EWeaponSlotType.PRIMARY_ATTACK)
                    {
                        weaponController.EndFire(false);
                    }
                }
            }
            // The right mouse button triggers alternate attacks on both top slots. It is ignored
            // once a touch stick is active.
            if (Input.GetMouseButton(1) && !isTouchDevice)
            {
                TryAltAttack(ESlotType.TOP_LEFT);
                TryAltAttack(ESlotType.TOP_RIGHT);
            }
            // Space triggers every module weapon in the module slot.
            if (Input.GetKeyDown(KeyCode.Space))
            {
                TryUseModule(ESlotType.MODULE);
            }
        }
    }
}
