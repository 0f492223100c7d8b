using UnityEngine;
using LevelObjects;

namespace Scripts.Core
{
	/// <summary>
	/// Sets the parameters of the Animator on the owner's tank view, when there is one.
	/// </summary>
	public class AnimController
	{
		private ItemView m_owner;

		public void Init(ItemView owner)
		{
			m_owner = owner;
		}

		public void UpdateSpeed(float fSpeed)
		{
			Animator animator = GetAnimator();
			if (animator != null)
				animator.SetFloat("speed", fSpeed);
		}

		public void UpdateFly(float fHeight)
		{
			Animator animator = GetAnimator();
			if (animator != null)
				animator.SetFloat("fly", fHeight);
		}

		public void SetDead(bool bDead)
		{
			Animator animator = GetAnimator();
			if (animator != null)
				animator.SetBool("dead", bDead);
		}

		private Animator GetAnimator()
		{
			return m_owner != null && m_owner.View != null ? m_owner.View.GetComponent<Animator>() : null;
		}
	}
}
