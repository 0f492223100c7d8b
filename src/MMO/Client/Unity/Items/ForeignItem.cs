using UnityEngine;
using MMO.Common;

namespace MMO.Client.Unity.Items
{
	/// <summary>
	/// Another player's vehicle; Replication keeps the state it arrived with.
	/// </summary>
	public class ForeignItem : AvatarItem
	{
		public class ReplicationInfo
		{
			public byte m_state;
		}

		public ForeignItem(int iId, Vector3 vPosition, EItemStates eState) : base(iId, vPosition, eState)
		{
			Replication = new ReplicationInfo { m_state = (byte)eState };
		}

		public ReplicationInfo Replication { get; private set; }
	}
}
