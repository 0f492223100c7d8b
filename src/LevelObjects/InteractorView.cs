using UnityEngine;

namespace LevelObjects
{
	/// <summary>
	/// An effect a module puts on the vehicle it is placed under.
	/// </summary>
	public class InteractorView : MonoBehaviour
	{
		protected virtual void OnStart()
		{
		}

		private void Start()
		{
			OnStart();
		}
	}
}
