using UnityEngine;

namespace Core.Weapon
{
	public class WeaponView : MonoBehaviour
	{
		public Transform m_animationElement;

		/// <summary>
		/// Lights a module by showing its animation element, or puts it out.
		/// </summary>
		public void SetModuleActive(bool bActive)
		{
			m_animationElement.gameObject.SetActive(bActive);
		}
	}
}
