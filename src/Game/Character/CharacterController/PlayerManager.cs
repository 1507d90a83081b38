/*
 * Holds the player's Transform; Awake sets Instance, so the component woken last is the one used.
 */
using UnityEngine;

namespace Game.Character.CharacterController
{
	public class PlayerManager : MonoBehaviour
	{
		public Transform Player;

		public static PlayerManager Instance { get; private set; }

		private void Awake()
		{
			Instance = this;
		}
	}
}
