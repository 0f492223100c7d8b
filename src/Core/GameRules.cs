using UnityEngine;
using LevelObjects;
using MMO.Common;

namespace Core
{
	/// <summary>
	/// The scene's camera, canvas and death screen, and the local player.
	/// </summary>
	public class GameRules : MonoBehaviour
	{
		public Canvas m_canvas;
		public Camera m_mainCamera;
		public GameObject m_deathScreen;

		public Player LocalPlayer { get; private set; }

		public int LocalTeam { get; private set; }

		public void OnCreatePlayer(Player player)
		{
			LocalPlayer = player;
		}

		public void OnCangePlayerTeam(Player player, int iTeam)
		{
			if (player == LocalPlayer)
				LocalTeam = iTeam;
		}

		/// <summary>
		/// The death screen goes once the local vehicle is ACTIVE again.
		/// </summary>
		private void Update()
		{
			if (LocalPlayer != null && LocalPlayer.State == EItemStates.ACTIVE && m_deathScreen.activeSelf)
				m_deathScreen.SetActive(false);
		}
	}
}
