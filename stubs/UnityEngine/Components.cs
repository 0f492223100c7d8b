// Stand-in for the Unity engine's components, physics, time, input and log: only the members the
// game's code calls. Nothing is rendered or simulated: moves are applied at once.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 position { get { return transform.position; } }

		public void MovePosition(Vector3 vPosition)
		{
			transform.position = vPosition;
		}

		public void MoveRotation(Quaternion qRotation)
		{
			transform.rotation = qRotation;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;

		/// <summary>
		/// The Rigidbody on this object or the nearest parent that has one.
		/// </summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					var rb = t.GetComponent<Rigidbody>();
					if (rb != null)
						return rb;
				}
				return null;
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public class CharacterController : Collider
	{
	}

	public enum QueryTriggerInteraction
	{
		UseGlobal,
		Ignore,
		Collide
	}

	public struct LayerMask
	{
		private int m_iMask;

		public static implicit operator int(LayerMask mask) { return mask.m_iMask; }
		public static implicit operator LayerMask(int iMask) { return new LayerMask { m_iMask = iMask }; }
	}

	public static class Physics
	{
		/// <summary>
		/// The enabled colliders of scene objects on a layer of the mask whose object lies within
		/// the radius. There are no trigger colliders, so every trigger option gives the same.
		/// </summary>
		public static Collider[] OverlapSphere(Vector3 vPosition, float fRadius, int iLayerMask, QueryTriggerInteraction queryTriggerInteraction)
		{
			return Engine.s_objects.Where(go => !go.IsAsset && go.activeInHierarchy && (iLayerMask & (1 << go.layer)) != 0)
				.SelectMany(go => go.GetComponents<Collider>())
				.Where(c => c.enabled && Vector3.Distance(c.transform.position, vPosition) <= fRadius).ToArray();
		}
	}

	public class Camera : Behaviour
	{
		public float far = 1000.0f;

		/// <summary>
		/// The first enabled camera of the scene.
		/// </summary>
		public static Camera main
		{
			get
			{
				return Engine.s_objects.Where(go => !go.IsAsset && go.activeInHierarchy)
					.Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
			}
		}
	}

	public class Canvas : Behaviour
	{
	}

	public class Shader : Object
	{
		public static Shader Find(string strName)
		{
			return new Shader();
		}
	}

	public class Material : Object
	{
		private readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		private readonly Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();

		public Material(Shader shader)
		{
		}

		public void SetColor(string strName, Color color)
		{
			m_colors[strName] = color;
		}

		public Color GetColor(string strName)
		{
			return m_colors.GetValueOrDefault(strName);
		}

		public Vector2 GetTextureOffset(string strName)
		{
			return m_offsets.GetValueOrDefault(strName);
		}

		public void SetTextureOffset(string strName, Vector2 vOffset)
		{
			m_offsets[strName] = vOffset;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;

		public Material[] materials
		{
			get { return material == null ? new Material[0] : new[] { material }; }
		}

		/// <summary>
		/// Nothing is rendered: enabled on an active object.
		/// </summary>
		public bool isVisible
		{
			get { return enabled && gameObject.activeInHierarchy; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class AudioSource : Behaviour
	{
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}

	public class Animator : Behaviour
	{
		[NonSerialized] private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
		[NonSerialized] private readonly Dictionary<string, bool> m_bools = new Dictionary<string, bool>();

		public void SetFloat(string strName, float fValue)
		{
			m_floats[strName] = fValue;
		}

		public float GetFloat(string strName)
		{
			return m_floats.GetValueOrDefault(strName);
		}

		public void SetBool(string strName, bool bValue)
		{
			m_bools[strName] = bValue;
		}

		public bool GetBool(string strName)
		{
			return m_bools.GetValueOrDefault(strName);
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime { get { return 0.02f; } }
	}

	public enum KeyCode
	{
		Space = 32,
		JoystickButton3 = 353,
		JoystickButton4 = 354
	}

	/// <summary>
	/// Held axes, keys and mouse buttons; the host and the tests set them as a keyboard would.
	/// A key is down, or a button up, in the first frame that sees the change.
	/// </summary>
	public static class Input
	{
		private static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
		private static HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
		private static HashSet<KeyCode> s_oldKeys = new HashSet<KeyCode>();
		private static bool[] s_mouse = new bool[3];
		private static bool[] s_oldMouse = new bool[3];

		public static float GetAxis(string strName)
		{
			return s_axes.GetValueOrDefault(strName);
		}

		public static bool GetKey(KeyCode key) { return s_keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_keys.Contains(key) && !s_oldKeys.Contains(key); }
		public static bool GetMouseButton(int iButton) { return s_mouse[iButton]; }
		public static bool GetMouseButtonUp(int iButton) { return !s_mouse[iButton] && s_oldMouse[iButton]; }

		public static void SetAxis(string strName, float fValue)
		{
			s_axes[strName] = fValue;
		}

		public static void SetKey(KeyCode key, bool bDown)
		{
			if (bDown)
				s_keys.Add(key);
			else
				s_keys.Remove(key);
		}

		public static void SetMouseButton(int iButton, bool bDown)
		{
			s_mouse[iButton] = bDown;
		}

		internal static void EndFrame()
		{
			s_oldKeys = new HashSet<KeyCode>(s_keys);
			s_oldMouse = (bool[])s_mouse.Clone();
		}

		internal static void Reset()
		{
			s_axes.Clear();
			s_keys.Clear();
			s_mouse = new bool[3];
			EndFrame();
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine(message);
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = string.Empty;
		public Color color;
	}

	public class Image : Behaviour
	{
		public float fillAmount = 1.0f;
		public Color color;
	}
}
