using UnityEngine;
using MMO.Common;

namespace LevelObjects
{
	/// <summary>
	/// Steers the vehicle of an AI user that this client hosts toward the local vehicle when it is
	/// an enemy.
	/// </summary>
	public class AiControll
	{
		private readonly ForeignPlayer m_player;
		private float m_fTime;

		public AiControll(ForeignPlayer player)
		{
			m_player = player;
		}

		/// <summary>
		/// Every 0.5 s: drives toward the local vehicle at MoveSpeed while farther than 10 units,
		/// else stops, and looks at it. The velocity goes as Player sends it: ground z in y.
		/// </summary>
		public void OnUpdate(float fDt)
		{
			m_fTime += fDt;
			if (m_fTime < 0.5f)
				return;
			m_fTime = 0.0f;

			Player target = Core.Game.Instance.Rules.LocalPlayer;
			if (target == null || target.State != EItemStates.ACTIVE || target.Item.Team == m_player.Item.Team)
				return;

			Vector3 vToTarget = target.transform.position - m_player.transform.position;
			vToTarget.y = 0.0f;
			Vector3 vVel = vToTarget.magnitude > 10.0f ? vToTarget.normalized * m_player.MoveSpeed : Vector3.zero;

			m_player.Item.RequestMove(m_player.transform.position, new Vector3(vVel.x, vVel.z, vVel.z), vVel != Vector3.zero);
			m_player.Item.RequestLookToPoint(target.transform.position);
		}
	}
}
