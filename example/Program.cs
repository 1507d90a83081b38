/*
 * Builds the scene once, then changes one GPS input at a time: entering the vehicle, the quest
 * point, the player's position, a map mark with the advanced logic, deleting the quest point and
 * leaving the vehicle. After each change it runs frames and prints whether each line is shown and
 * which points it holds.
 */
using System;
using Game.Character;
using Game.Character.CharacterController;
using Game.GPS;
using UnityEngine;

/// <summary>
/// Plays the engine and the scene, then drives the GPS as a player would.
/// </summary>
public static class Program
{
	private static Scene scene;

	public static void Main()
	{
		// Comes first because adding the managers' components wakes them, and their Awake sets the
		// Instance properties that the lines below read.
		scene = Scene.Build();
		var player = PlayerManager.Instance.Player;
		player.position = new Vector3(60, 0, 60);

		PlayerInteractionsManager.Instance.inVehicle = true;
		RunFrames();
		Print("Got into the vehicle near A");

		GPSManager.Instance.SetQwestPointPosition(new Vector3(360, 0, 180));
		RunFrames();
		Print("Set the quest point near E");

		player.position = new Vector3(240, 0, 70);
		RunFrames();
		Print("Drove past the re-render threshold, near B");

		GPSManager.Instance.UseAdvancedLogic = true;
		GPSManager.Instance.SetUserMarkPointPosition(new Vector3(340, 0, 120));
		RunFrames();
		Print("Set a map mark beside the road from C to E, with the advanced logic");

		GPSManager.Instance.DeleteQwestPoint();
		RunFrames();
		Print("Deleted the quest point");

		PlayerInteractionsManager.Instance.inVehicle = false;
		RunFrames();
		Print("Got out of the vehicle");
	}

	/// <summary>
	/// Runs a second of frames, long enough for the GPS to recalculate.
	/// </summary>
	private static void RunFrames()
	{
		for (var i = 0; i < 10; i++)
		{
			// Each call runs Start on behaviours that have not started yet, then Update, with
			// Time.deltaTime at 0.1.
			Engine.RunFrame(0.1f);
		}
	}

	private static void Print(string step)
	{
		Console.WriteLine("== " + step);
		Console.WriteLine("quest line: active {0}, positions {1}", scene.QwestLineObject.activeSelf, string.Join(" ", scene.QwestLinePositions()));
		// Gives an empty array while the map mark's MeshFilter has no mesh.
		var vertices = scene.UserMarkLineVertices();
		Console.WriteLine("map mark line: active {0}, {1} vertices {2}", scene.UserMarkLineObject.activeSelf, vertices.Length, string.Join(" ", vertices));
	}
}
