// Stand-in for the Unity engine's object model: objects, game objects, components, transforms and
// behaviours, with only the members the game's code calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool m_bDestroyed;

		/// <summary>
		/// A destroyed object equals null, as in Unity.
		/// </summary>
		public static bool operator ==(Object a, Object b)
		{
			bool bANull = ReferenceEquals(a, null) || a.m_bDestroyed;
			bool bBNull = ReferenceEquals(b, null) || b.m_bDestroyed;
			if (bANull || bBNull)
				return bANull && bBNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return this == other as Object;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Engine.Clone(original);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object clone = Engine.Clone(original);
			Transform transform = clone is GameObject ? ((GameObject)clone).transform : ((Component)clone).transform;
			transform.position = position;
			transform.rotation = rotation;
			return clone;
		}

		/// <summary>
		/// Deferred to the end of the frame that is t seconds on.
		/// </summary>
		public static void Destroy(Object obj, float t = 0.0f)
		{
			Engine.DestroyLater(obj, t);
		}
	}

	public sealed class GameObject : Object
	{
		public string name;
		public int layer;
		internal readonly List<Component> m_components = new List<Component>();
		private bool m_bActive = true;
		private bool m_bAsset;

		public GameObject(string strName)
		{
			name = strName;
			transform = new Transform();
			transform.m_gameObject = this;
			m_components.Add(transform);
			Engine.s_objects.Add(this);
		}

		public Transform transform { get; private set; }

		public bool activeSelf { get { return m_bActive; } }

		public bool activeInHierarchy
		{
			get { return m_bActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>
		/// An asset (a prefab and what lies under it) gets no messages and is not seen by physics or
		/// Camera.main; its clones are ordinary scene objects.
		/// </summary>
		internal bool IsAsset
		{
			get { return m_bAsset || (transform.parent != null && transform.parent.gameObject.IsAsset); }
		}

		public void MakeAsset()
		{
			m_bAsset = true;
		}

		public void SetActive(bool bValue)
		{
			m_bActive = bValue;
		}

		public T GetComponent<T>()
		{
			return m_components.OfType<T>().FirstOrDefault();
		}

		public T[] GetComponents<T>()
		{
			return m_components.OfType<T>().ToArray();
		}

		/// <summary>
		/// This object and its active children, as Unity does without includeInactive.
		/// </summary>
		public T[] GetComponentsInChildren<T>()
		{
			var list = new List<T>();
			Collect(list);
			return list.ToArray();
		}

		private void Collect<T>(List<T> list)
		{
			list.AddRange(m_components.OfType<T>());
			foreach (Transform child in transform.m_children)
			{
				if (child.gameObject.activeSelf)
					child.gameObject.Collect(list);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)Engine.AddComponent(this, typeof(T));
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }

		public Transform transform { get { return m_gameObject.transform; } }

		public T GetComponent<T>()
		{
			return m_gameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return m_gameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return m_gameObject.GetComponentsInChildren<T>().FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_gameObject.GetComponentsInChildren<T>();
		}
	}

	/// <summary>
	/// World position and rotation come from the parent chain; there is no scale.
	/// </summary>
	public class Transform : Component
	{
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		[NonSerialized] private Transform m_parent;
		[NonSerialized] internal readonly List<Transform> m_children = new List<Transform>();

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			Vector3 vPos = position;
			Quaternion qRot = rotation;
			if (m_parent != null)
				m_parent.m_children.Remove(this);
			m_parent = newParent;
			if (newParent != null)
				newParent.m_children.Add(this);
			if (worldPositionStays)
			{
				position = vPos;
				rotation = qRot;
			}
		}

		public Vector3 position
		{
			get { return m_parent == null ? localPosition : m_parent.rotation * localPosition + m_parent.position; }
			set { localPosition = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * (value - m_parent.position); }
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
			set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 right { get { return rotation * Vector3.right; } }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
		[NonSerialized] internal bool m_bAwoken;
		[NonSerialized] internal bool m_bStarted;
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>
		/// Runs to the first yield now, then steps once a frame after Update until it ends, its
		/// object is destroyed or made inactive.
		/// </summary>
		public void StartCoroutine(IEnumerator routine)
		{
			Engine.StartCoroutine(this, routine);
		}
	}

	public class WaitForSeconds
	{
		internal readonly float m_fSeconds;

		public WaitForSeconds(float fSeconds)
		{
			m_fSeconds = fSeconds;
		}
	}
}
