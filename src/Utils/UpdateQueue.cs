namespace Utils
{
	/// <summary>
	/// The objects ticked once a frame, linked through their next and prev.
	/// </summary>
	public static class UpdateQueue
	{
		private static IUpdatable s_first;
		private static IUpdatable s_next;

		public static void AddToUpdateQueue(IUpdatable item)
		{
			item.prev = null;
			item.next = s_first;
			if (s_first != null)
				s_first.prev = item;
			s_first = item;
		}

		public static void RemoveFromUpdateQueue(IUpdatable item)
		{
			if (s_next == item)
				s_next = item.next;
			if (s_first == item)
				s_first = item.next;
			if (item.prev != null)
				item.prev.next = item.next;
			if (item.next != null)
				item.next.prev = item.prev;
			item.next = null;
			item.prev = null;
		}

		/// <summary>
		/// Ticks every item; one that leaves the queue meanwhile is not ticked after.
		/// </summary>
		public static void Update()
		{
			for (IUpdatable item = s_first; item != null; item = s_next)
			{
				s_next = item.next;
				item.DoUpdate();
			}
			s_next = null;
		}
	}
}
