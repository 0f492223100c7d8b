using MMO.DbProxy.StaticData;

namespace Core
{
	public class Game
	{
		public Game(GameRules rules)
		{
			Rules = rules;
			Instance = this;
		}

		public static Game Instance { get; private set; }

		public GameRules Rules { get; private set; }

		/// <summary>
		/// The key's text from the strings table, else the key itself.
		/// </summary>
		public string LocalizeString(string strKey)
		{
			string strText;
			return StaticDb.Instance.strings.TryGetValue(strKey, out strText) ? strText : strKey;
		}

		public void OnDeathLocalPlayer()
		{
			Rules.m_deathScreen.SetActive(true);
		}
	}
}
