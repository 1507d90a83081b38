using System.Linq;
using Game.Character;
using Game.Character.CharacterController;
using Game.GlobalComponent;
using Game.GPS;
using Game.Traffic;
using UnityEngine;

/// <summary>
/// The scene: the GameObjects with their components and fields, and the road network.
/// </summary>
public class Scene
{
	public RoadPoint[] RoadPoints;
	public GameObject QwestLineObject;
	public GameObject UserMarkLineObject;

	/// <summary>
	/// Builds the scene and hands the roads to the GPS. Call it once: the managers are singletons
	/// and the GPS's sector map is never cleared.
	/// </summary>
	public static Scene Build()
	{
		var scene = new Scene();
		var sectorManager = new GameObject("SectorManager").AddComponent<SectorManager>();
		sectorManager.SectorSize = 100f;
		sectorManager.SectorLineCount = 4;
		new GameObject("PlayerManager").AddComponent<PlayerManager>().Player = new GameObject("Player").transform;
		new GameObject("PlayerInteractionsManager").AddComponent<PlayerInteractionsManager>();

		scene.QwestLineObject = new GameObject("QwestLine");
		scene.QwestLineObject.AddComponent<LineRenderer>();
		scene.QwestLineObject.AddComponent<SimpleGPSRenderer>();
		scene.UserMarkLineObject = new GameObject("UserMarkLine");
		scene.UserMarkLineObject.AddComponent<MeshRenderer>();
		scene.UserMarkLineObject.AddComponent<MeshFilter>();
		scene.UserMarkLineObject.AddComponent<AdvancedGPSRenderer>().Material = new Material();

		// The GPS object wakes only once its serialized lines are filled in.
		var gpsObject = new GameObject("GPS");
		gpsObject.SetActive(false);
		var gpsManager = gpsObject.AddComponent<GPSManager>();
		gpsObject.AddComponent<GPSEnableHelper>();
		var qwestLine = new GPSManager.GPSLine { RendererGameObject = scene.QwestLineObject };
		Engine.SetField(qwestLine, "isQwestLine", true);
		Engine.SetField(gpsManager, "qwestLine", qwestLine);
		Engine.SetField(gpsManager, "userMarkLine", new GPSManager.GPSLine { RendererGameObject = scene.UserMarkLineObject });
		gpsObject.SetActive(true);

		// A on the left, B, C and E to the right, D and F above: two ways from B to E, via C or D.
		var a = Road(50, 50);
		var b = Road(250, 50);
		var c = Road(350, 50);
		var d = Road(250, 250);
		var e = Road(350, 200);
		var f = Road(250, 350);
		Join(a, b);
		Join(b, d);
		Join(b, c);
		Join(c, e);
		Join(d, e);
		Join(d, f);
		scene.RoadPoints = new[] { a, b, c, d, e, f };
		GPSManager.Instance.Init(scene.RoadPoints);
		return scene;
	}

	public Vector3[] QwestLinePositions()
	{
		var lineRenderer = QwestLineObject.GetComponent<LineRenderer>();
		var positions = new Vector3[lineRenderer.positionCount];
		lineRenderer.GetPositions(positions);
		return positions;
	}

	/// <summary>
	/// The map mark's strip, two vertices a point. Its buffers have room to spare: only the
	/// vertices that its triangles use are given.
	/// </summary>
	public Vector3[] UserMarkLineVertices()
	{
		var mesh = UserMarkLineObject.GetComponent<MeshFilter>().mesh;
		return mesh == null ? new Vector3[0] : mesh.vertices.Take(mesh.triangles.Max() + 1).ToArray();
	}

	private static RoadPoint Road(float x, float z)
	{
		return new RoadPoint { Point = new Vector3(x, 0, z), RoadLinks = new RoadLink[0] };
	}

	/// <summary>
	/// A two-way road: a link on each of its points.
	/// </summary>
	private static void Join(RoadPoint first, RoadPoint second)
	{
		first.RoadLinks = first.RoadLinks.Append(new RoadLink { Link = second }).ToArray();
		second.RoadLinks = second.RoadLinks.Append(new RoadLink { Link = first }).ToArray();
	}
}
