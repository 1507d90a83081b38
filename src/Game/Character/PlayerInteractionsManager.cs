/*
 * Holds whether the player is in a vehicle; Awake sets Instance, so the component woken last is
 * the one used.
 */
using UnityEngine;

namespace Game.Character
{
	public class PlayerInteractionsManager : MonoBehaviour
	{
		public bool inVehicle;

		public static PlayerInteractionsManager Instance { get; private set; }

		private void Awake()
		{
			Instance = this;
		}
	}
}
