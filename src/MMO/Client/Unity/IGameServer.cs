using UnityEngine;

namespace MMO.Client.Unity
{
	/// <summary>
	/// The connection to the game server.
	/// </summary>
	public interface IGameServer
	{
		void Login(NetGame game);
		void RequestMove(Item item, Vector3 vPosition, Vector3 vVelocity, bool bMove);
		void RequestLookToPoint(Item item, Vector3 vPoint);
		void RequestAttack(Item item, int iSlotId);
	}
}
