using UnityEngine;

namespace Base.Storage
{
	/// <summary>
	/// The player's saved choices. The garage that picks the colours is not in the project, so
	/// they keep their defaults.
	/// </summary>
	public class LocalStorage
	{
		private static LocalStorage s_instance;

		public Color m_primaryColor = new Color(0.2f, 0.4f, 0.8f, 1.0f);
		public Color m_secondaryColor = new Color(0.9f, 0.9f, 0.9f, 1.0f);

		public static LocalStorage Instance
		{
			get
			{
				if (s_instance == null)
					s_instance = new LocalStorage();
				return s_instance;
			}
		}
	}
}
