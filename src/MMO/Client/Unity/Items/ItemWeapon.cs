namespace MMO.Client.Unity.Items
{
	/// <summary>
	/// A weapon mounted on a vehicle: Id is its weapon record.
	/// </summary>
	public class ItemWeapon
	{
		public ItemWeapon(int iId, int iSlotId, Item owner)
		{
			Id = iId;
			SlotId = iSlotId;
			Owner = owner;
		}

		public int Id { get; private set; }
		public int SlotId { get; private set; }
		public Item Owner { get; private set; }
	}
}
