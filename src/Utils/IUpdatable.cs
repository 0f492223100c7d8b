namespace Utils
{
	/// <summary>
	/// A link of the update queue.
	/// </summary>
	public interface IUpdatable
	{
		IUpdatable next { get; set; }
		IUpdatable prev { get; set; }

		void DoUpdate();
	}
}
