using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	/// <summary>
	/// A vehicle's label: name, hp bar (red for an enemy) and emoji; it follows its anchor.
	/// </summary>
	public class ObjectLable : MonoBehaviour
	{
		public Text m_name;
		public Image m_hpBar;
		public Text m_emoji;

		private bool m_bEnemy;

		public Transform Anchore { get; set; }

		public bool LocalPlayer { get; set; }

		public bool IsEnemy
		{
			get { return m_bEnemy; }
			set
			{
				m_bEnemy = value;
				m_hpBar.color = value ? Color.red : Color.green;
			}
		}

		public void SetHpProgress(float fProgress)
		{
			m_hpBar.fillAmount = fProgress;
		}

		public void OnShowEmoji(string strEmoji)
		{
			m_emoji.text = strEmoji;
		}

		private void LateUpdate()
		{
			if (Anchore != null)
				transform.position = Anchore.position;
		}
	}
}
