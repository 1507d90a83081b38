/*
 * Keeps two route lines, one for a quest point and one for a user mark. Every timeStep seconds it
 * recalculates each enabled line through GPSCalculator when its target was just set or the player
 * has moved rerenderThreshold or more, then hands the points to that line's renderer. Init must
 * receive the road points before Update does anything. The component's enabled flag is the GPS
 * switch: EnableGPS toggles it along with the line objects, and Awake starts with both lines
 * removed and the GPS off. The last player position is shared, so recalculating either line resets
 * the distance for both.
 */
using System;
using Game.Character;
using Game.Traffic;
using UnityEngine;



namespace Game.GPS
{
	public class GPSManager : MonoBehaviour
	{
		public bool UseAdvancedLogic;
		private static GPSManager instance;

		[SerializeField] private GPSLine qwestLine;
		[SerializeField] private GPSLine userMarkLine;
		[SerializeField] private float rerenderThreshold = 5f;
		[SerializeField] private float timeStep = 0.5f;

		private float recalculateTimer;
		private Vector3 lastRerenderPlayerPos;
		private bool inited;

		public static GPSManager Instance
		{
			get
			{
				if (instance == null)
				{
					// Logs, but still returns null.
					Debug.LogError("GPSManager is not initialized");
				}
				return instance;
			}
		}

		private GameObject PlayerGameObject
		{
			get { return Game.Character.CharacterController.PlayerManager.Instance.Player.gameObject; }
		}


		[Serializable]
		public class GPSLine
		{
			public bool Enabled;

			public GameObject RendererGameObject;
			public IGPSRenderer Renderer;
			public Vector3 TargetPos;
			public Vector3 LastRerenderTargetPos;
			[SerializeField]
			private bool isQwestLine;
			public PathFinderAlgorithm PathFinderForLine;

			[HideInInspector]
			public Vector3[] PathArray;
			[HideInInspector]
			public bool FirstRender;

			public void Init(PathFinderAlgorithm algorithm, RoadPoint[] allRoadPointsArray)
			{
				// Looked up by interface, so either renderer component can sit on
				// RendererGameObject.
				Renderer = RendererGameObject.GetComponent<IGPSRenderer>();
				PathFinderForLine = algorithm;
				algorithm.Init(allRoadPointsArray, isQwestLine);
			}
		}

		public void Init(RoadPoint[] roadPoints)
		{
			inited = true;
			GPSCalculator.Init(roadPoints);
			qwestLine.Init(new AlgorithmDijkstra(), roadPoints);
			userMarkLine.Init(new AlgorithmDijkstra(), roadPoints);
		}

		public void EnableGPS(bool enable)
		{
			enabled = enable;
			if (qwestLine.Enabled)
			{
				qwestLine.RendererGameObject.SetActive(enable);
			}
			if (userMarkLine.Enabled)
			{
				userMarkLine.RendererGameObject.SetActive(enable);
			}
		}

		public void SetUserMarkPointPosition(Vector3 newPos)
		{
			SetPointPosition(newPos, userMarkLine);
		}

		public void SetQwestPointPosition(Vector3 newPos)
		{
			SetPointPosition(newPos, qwestLine);
		}

		private void SetPointPosition(Vector3 newPos, GPSLine gpsLine)
		{
			gpsLine.TargetPos = newPos;
			gpsLine.Enabled = true;
			// While the GPS is off the line stays hidden; EnableGPS shows it again.
			gpsLine.RendererGameObject.SetActive(enabled);
			gpsLine.FirstRender = true;
		}

		public void DeleteUserMarkPoint()
		{
			DeletePoint(userMarkLine);
		}

		public void DeleteQwestPoint()
		{
			DeletePoint(qwestLine);
		}

		private void DeletePoint(GPSLine gpsLine)
		{
			gpsLine.Enabled = false;
			gpsLine.RendererGameObject.SetActive(false);
		}

		private void Awake()
		{
			// Only the first instance becomes Instance; later ones still run but are not reachable
			// through it.
			if (instance == null)
			{
				instance = this;
			}
			DeleteQwestPoint();
			DeleteUserMarkPoint();
			EnableGPS(false);
		}

		private void OnEnable()
		{
			recalculateTimer = 0;
		}

		private void Update()
		{
			// Time.deltaTime is zero while the time scale is zero, so such a frame counts as 1/60
			// s and routes still refresh; with timeStep 0.5 that is every 30 frames.
			recalculateTimer += (Time.deltaTime > 0) ? Time.deltaTime : 1f / 60f;

			if (!inited || recalculateTimer < timeStep)
			{
				return;
			}

			var playerMovedDistance = Vector3.Distance(PlayerGameObject.transform.position, lastRerenderPlayerPos);

			RecalculateGPSLineIfRequired(qwestLine, playerMovedDistance);
			RecalculateGPSLineIfRequired(userMarkLine, playerMovedDistance);

			recalculateTimer = 0f;
		}

		private void RecalculateGPSLineIfRequired(GPSLine gpsLine, float playerMovedDistance)
		{
			// Skips disabled lines, and lines already drawn while the player has moved less than
			// rerenderThreshold; a newly set target forces one recalculation.
			if (!gpsLine.Enabled || (!gpsLine.FirstRender && playerMovedDistance < rerenderThreshold))
			{
				return;
			}
			GPSCalculator.CalculatePath(PlayerGameObject.transform.position, gpsLine, UseAdvancedLogic);
			gpsLine.LastRerenderTargetPos = gpsLine.TargetPos;
			lastRerenderPlayerPos = PlayerGameObject.transform.position;
			gpsLine.Renderer.SetPositions(gpsLine.PathArray);
			gpsLine.FirstRender = false;
		}
	}
}
