using System.Collections.Generic;
using UnityEngine;

namespace Utils.Joystick
{
	/// <summary>
	/// The on-screen sticks by name: x and y the stick, z the press.
	/// </summary>
	public static class Joystick
	{
		private static readonly Dictionary<string, Vector3> s_values = new Dictionary<string, Vector3>();

		public static Vector3 GetValue(string strName)
		{
			return s_values.GetValueOrDefault(strName);
		}

		public static void SetValue(string strName, Vector3 vValue)
		{
			s_values[strName] = vValue;
		}
	}
}
