/*
 * Item life states, stored as a byte; ALIVE is another name for ACTIVE.
 */
namespace MMO.Common
{
	public enum EItemStates : byte
	{
		ACTIVE,
		FROZEN,
		DEAD,
		REMOVED,
		ALIVE = ACTIVE
	}
}
