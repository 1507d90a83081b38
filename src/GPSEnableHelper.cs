/*
 * Each frame, switches this object's GPSManager on or off to match whether the player is in a
 * vehicle, once a player interactions manager exists.
 */
using Game.Character;
using Game.GPS;
using UnityEngine;

public class GPSEnableHelper : MonoBehaviour
{
	private GPSManager manager;

	private void Start()
	{
		manager = GetComponent<GPSManager>();
	}

	private void Update()
	{
		var interactionsManager = PlayerInteractionsManager.Instance;
		if (!interactionsManager)
		{
			return;
		}
		manager.EnableGPS(interactionsManager.inVehicle);
	}
}
