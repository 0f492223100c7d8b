using UnityEngine;

namespace Build3D
{
	/// <summary>
	/// The 3D camera of the local player: input is read relative to it.
	/// </summary>
	public class Camera3d : MonoBehaviour
	{
		public LevelObjects.Player Player { get; set; }

		private void Start()
		{
			LevelObjects.Player.ActiveCamera = Camera.main;
		}
	}
}
