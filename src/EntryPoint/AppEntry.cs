using UnityEngine;

namespace EntryPoint
{
	/// <summary>
	/// The start: creates the game with the scene's rules and connects to the server the host
	/// hands it; ticks the update queue every frame.
	/// </summary>
	public class AppEntry : MonoBehaviour
	{
		public Core.GameRules m_rules;
		public MMO.Client.Unity.IGameServer m_gameServer;

		private void Start()
		{
			new Core.Game(m_rules);
			new MMO.Client.Unity.NetGame().Connect(m_gameServer);
		}

		private void Update()
		{
			Utils.UpdateQueue.Update();
		}

		public static void DestroyGameObject(GameObject go, float fTime)
		{
			Destroy(go, fTime);
		}
	}
}
