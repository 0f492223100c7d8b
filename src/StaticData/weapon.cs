namespace StaticData
{
	/// <summary>
	/// A weapon record; can_move or can_rotate 0 blocks driving or aiming while it fires.
	/// </summary>
	public class weapon
	{
		public int? can_move;
		public int? can_rotate;
	}
}
