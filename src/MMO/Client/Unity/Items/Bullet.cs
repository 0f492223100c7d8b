namespace MMO.Client.Unity.Items
{
	/// <summary>
	/// A shot the server casts from a weapon slot of its owner.
	/// </summary>
	public class Bullet
	{
		public Bullet(Item owner, int iSlotId)
		{
			Owner = owner;
			SlotId = iSlotId;
		}

		public Item Owner { get; private set; }
		public int SlotId { get; private set; }
	}
}
