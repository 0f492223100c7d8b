namespace MMO.Common.NetData
{
	/// <summary>
	/// A move as the server sends it: the ground velocity's x and z, and whether it moves.
	/// </summary>
	public class ItemMoved
	{
		public float m_fSvVelX;
		public float m_fSvVelY;
		public bool m_bMove;
	}
}
