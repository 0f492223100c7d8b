/*
 * Key under which an item's display name sits in its properties.
 */
namespace MMO.Common
{
	public static class ItemPropertiesName
	{
		public const string Name = "name";
	}
}
