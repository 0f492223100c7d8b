// Stand-in for the Unity engine's player loop: the scene's objects, cloning, messages by name,
// coroutines and deferred destroys. RunFrame runs one frame; Clear empties the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public static class Engine
	{
		private class Routine
		{
			public MonoBehaviour m_owner;
			public IEnumerator m_routine;
			public int m_iFrame;
			public float m_fTime;
		}

		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		private static readonly List<Routine> s_routines = new List<Routine>();
		private static readonly List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
		private static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
		private static int s_iFrame;

		public static void RunFrame()
		{
			// Every frame lasts exactly fixedDeltaTime (0.02 s) here, and Time.time is the frame
			// count times that; in Unity deltaTime follows real frame time.
			Time.deltaTime = Time.fixedDeltaTime;
			List<Behaviour> fresh;
			while ((fresh = Live().Where(b => !b.m_bStarted).ToList()).Count > 0)
			{
				foreach (Behaviour b in fresh)
				{
					b.m_bStarted = true;
					Send(b, "Start");
				}
			}
			// FixedUpdate runs exactly once before each Update here; Unity may run it zero or
			// several times in a frame.
			SendAll("FixedUpdate");
			SendAll("Update");
			foreach (Routine r in s_routines.ToList())
			{
				if (r.m_owner == null || !r.m_owner.gameObject.activeInHierarchy)
					s_routines.Remove(r);
				else if (s_iFrame >= r.m_iFrame && Time.time + 1e-4f >= r.m_fTime && !Step(r))
					s_routines.Remove(r);
			}
			SendAll("LateUpdate");
			var due = s_destroys.Where(d => d.Value <= Time.time + 1e-4f).ToList();
			foreach (var d in due)
				s_destroys.Remove(d);
			DestroyNow(due.Select(d => d.Key).ToList());
			Input.EndFrame();
			s_iFrame++;
			Time.time = s_iFrame * Time.fixedDeltaTime;
		}

		/// <summary>
		/// Destroys every object, then starts the clock and the input again.
		/// </summary>
		public static void Clear()
		{
			DestroyNow(s_objects.Where(go => go.transform.parent == null).Cast<Object>().ToList());
			s_objects.Clear();
			s_routines.Clear();
			s_destroys.Clear();
			s_iFrame = 0;
			Time.time = 0.0f;
			Input.Reset();
		}

		private static IEnumerable<Behaviour> Live()
		{
			return s_objects.ToList().Where(go => !go.m_bDestroyed && !go.IsAsset && go.activeInHierarchy)
				.SelectMany(go => go.GetComponents<Behaviour>()).Where(b => b.enabled);
		}

		private static void SendAll(string strMessage)
		{
			foreach (Behaviour b in Live().ToList())
			{
				if (b != null && b.m_bStarted && b.enabled && b.gameObject.activeInHierarchy)
					Send(b, strMessage);
			}
		}

		internal static void Send(Behaviour b, string strMessage)
		{
			string strKey = b.GetType().FullName + "." + strMessage;
			MethodInfo method;
			if (!s_methods.TryGetValue(strKey, out method))
			{
				for (Type t = b.GetType(); method == null && t != typeof(Behaviour); t = t.BaseType)
					method = t.GetMethod(strMessage, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				s_methods[strKey] = method;
			}
			if (method == null)
				return;
			try
			{
				method.Invoke(b, null);
			}
			catch (TargetInvocationException e)
			{
				// An exception thrown in a message leaves RunFrame with its own stack trace; Unity
				// logs such exceptions and goes on with the frame.
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			var component = (Component)Activator.CreateInstance(type, true);
			component.m_gameObject = go;
			go.m_components.Add(component);
			Awake(component);
			return component;
		}

		private static void Awake(Component component)
		{
			var b = component as Behaviour;
			if (b != null && !b.m_bAwoken && !b.gameObject.IsAsset && b.gameObject.activeInHierarchy)
			{
				b.m_bAwoken = true;
				Send(b, "Awake");
			}
		}

		/// <summary>
		/// Clones the object's tree, copies each component's serialized fields (public ones, and all
		/// of the engine's own) and points references into the original tree at their clones.
		/// </summary>
		internal static Object Clone(Object original)
		{
			GameObject go = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CloneTree(go, null, map);
			foreach (var pair in map.Where(p => p.Key is Component).ToList())
			{
				for (Type t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						// Private fields of game types are never copied here, even with
						// SerializeField, which Unity copies; other references, such as lists, are
						// shared with the original rather than copied as in Unity.
						if ((f.IsPublic || t.Assembly == typeof(Object).Assembly) && !f.IsDefined(typeof(NonSerializedAttribute), false))
							f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
					}
				}
			}
			clone.transform.position = go.transform.position;
			clone.transform.rotation = go.transform.rotation;
			foreach (Component c in clone.GetComponentsInChildren<Component>())
				Awake(c);
			return map[original];
		}

		private static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var dst = new GameObject(src.name);
			dst.layer = src.layer;
			dst.SetActive(src.activeSelf);
			dst.transform.SetParent(parent, false);
			map[src] = dst;
			map[src.transform] = dst.transform;
			foreach (Component c in src.m_components.Where(c => !(c is Transform)))
			{
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_gameObject = dst;
				dst.m_components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform.m_children.ToList())
				CloneTree(child.gameObject, dst.transform, map);
			return dst;
		}

		private static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object mapped;
			if (value is Object && map.TryGetValue((Object)value, out mapped))
				return mapped;
			var array = value as Array;
			if (array != null && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
			{
				var copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; ++i)
					copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			return value;
		}

		internal static void DestroyLater(Object obj, float fDelay)
		{
			if (!ReferenceEquals(obj, null))
				s_destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + fDelay));
		}

		/// <summary>
		/// OnDestroy goes to every awoken behaviour of the objects and their children first, then
		/// all of them become null.
		/// </summary>
		private static void DestroyNow(List<Object> objects)
		{
			var components = new List<Component>();
			var gameObjects = new List<GameObject>();
			foreach (Object obj in objects.Where(o => o != null))
			{
				var go = obj as GameObject;
				if (go != null)
				{
					var tree = Tree(go.transform);
					gameObjects.AddRange(tree.Select(t => t.gameObject));
					components.AddRange(tree.SelectMany(t => t.gameObject.m_components));
				}
				else if (obj is Component)
					components.Add((Component)obj);
				else
					obj.m_bDestroyed = true;
			}
			foreach (Behaviour b in components.OfType<Behaviour>().Where(b => b.m_bAwoken).ToList())
				Send(b, "OnDestroy");
			foreach (Component c in components)
			{
				c.m_bDestroyed = true;
				c.gameObject.m_components.Remove(c);
			}
			foreach (GameObject go in gameObjects)
			{
				go.m_bDestroyed = true;
				go.transform.SetParent(null, false);
				s_objects.Remove(go);
			}
		}

		private static List<Transform> Tree(Transform root)
		{
			var list = new List<Transform> { root };
			for (int i = 0; i < list.Count; ++i)
				list.AddRange(list[i].m_children);
			return list;
		}

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var r = new Routine { m_owner = owner, m_routine = routine };
			if (Step(r))
				s_routines.Add(r);
		}

		private static bool Step(Routine r)
		{
			if (!r.m_routine.MoveNext())
				return false;
			var wait = r.m_routine.Current as WaitForSeconds;
			r.m_iFrame = s_iFrame + 1;
			r.m_fTime = wait != null ? Time.time + wait.m_fSeconds : 0.0f;
			return true;
		}
	}
}
