using UnityEngine;
using MMO.Common;

namespace MMO.Client.Unity.Items
{
	/// <summary>
	/// The local player's vehicle.
	/// </summary>
	public class MyItem : AvatarItem
	{
		public MyItem(int iId, Vector3 vPosition) : base(iId, vPosition, EItemStates.DEAD)
		{
		}
	}
}
