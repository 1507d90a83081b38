using System.Linq;
using Game.Character;
using Game.Character.CharacterController;
using Game.GPS;
using Game.Traffic;
using UnityEngine;
using Xunit;

/// <summary>
/// What the GPS does, run through the example's scene, then the rules it rests on. One class, so the
/// tests run one at a time over the one scene: its managers are singletons and the GPS's sector
/// map is static.
/// </summary>
public class GPSTests
{
	private const float TimeStep = 0.5f;
	private static readonly Scene scene;

	// The scene's road points.
	private static readonly Vector3 A = Point(50, 50);
	private static readonly Vector3 B = Point(250, 50);
	private static readonly Vector3 C = Point(350, 50);
	private static readonly Vector3 D = Point(250, 250);
	private static readonly Vector3 E = Point(350, 200);
	private static readonly Vector3 F = Point(250, 350);

	// Built before the first test, whichever runs first.
	static GPSTests()
	{
		scene = Scene.Build();
	}

	private static GPSManager Gps
	{
		get { return GPSManager.Instance; }
	}

	[Fact]
	public void QwestRouteRunsFromThePlayersRoadPointToTheTargets()
	{
		Drive(60, 60, false);
		Gps.SetQwestPointPosition(Point(360, 180));
		Engine.RunFrame(TimeStep);
		// Of the two ways from B to E, the one through C is shorter.
		Assert.Equal(Route(E, E, C, B, A, A), QwestLine());
		Gps.DeleteQwestPoint();
		Assert.False(scene.QwestLineObject.activeSelf);
	}

	[Fact]
	public void MapMarkRouteRunsOnItsOwnLine()
	{
		Drive(148, 50, false);
		Gps.SetQwestPointPosition(Point(240, 340));
		Gps.SetUserMarkPointPosition(Point(360, 180));
		Engine.RunFrame(TimeStep);
		Assert.True(scene.UserMarkLineObject.activeSelf);
		Assert.Equal(Route(E, E, C, B, A, A), UserMarkLine());
		Assert.Equal(Route(F, F, D, B, A, A), QwestLine());
		Gps.DeleteUserMarkPoint();
		Assert.False(scene.UserMarkLineObject.activeSelf);
		Assert.True(scene.QwestLineObject.activeSelf);
	}

	[Fact]
	public void AdvancedLogicEndsTheLineOnTheNearestPointOfTheRoad()
	{
		Drive(290, 60, false);
		Gps.SetQwestPointPosition(Point(360, 180));
		Engine.RunFrame(TimeStep);
		Assert.Equal(Route(E, E, C, B, B), QwestLine());

		Gps.UseAdvancedLogic = true;
		Gps.SetQwestPointPosition(Point(360, 180));
		Engine.RunFrame(TimeStep);
		// The player's end leaves out B, which lies behind the player on the road from C.
		Assert.Equal(Route(Point(350, 180), Point(350, 180), C, Point(290, 50), Point(290, 50)), QwestLine());
	}

	[Fact]
	public void RouteIsRecalculatedOnceThePlayerHasMovedPastTheThreshold()
	{
		Drive(148, 50, false);
		Gps.SetQwestPointPosition(Point(360, 180));
		Engine.RunFrame(TimeStep);
		Assert.Equal(Route(E, E, C, B, A, A), QwestLine());
		PlayerManager.Instance.Player.position = Point(156, 50);
		Engine.RunFrame(TimeStep);
		Assert.Equal(Route(E, E, C, B, B), QwestLine());
	}

	[Fact]
	public void GpsShowsAndRecalculatesOnlyInAVehicle()
	{
		Drive(60, 60, false);
		Gps.DeleteUserMarkPoint();
		Gps.SetQwestPointPosition(Point(360, 180));
		Engine.RunFrame(TimeStep);

		PlayerInteractionsManager.Instance.inVehicle = false;
		Engine.RunFrame(TimeStep);
		PlayerManager.Instance.Player.position = Point(240, 70);
		Engine.RunFrame(TimeStep);
		Assert.False(scene.QwestLineObject.activeSelf);
		Assert.Equal(Route(E, E, C, B, A, A), QwestLine());

		PlayerInteractionsManager.Instance.inVehicle = true;
		Engine.RunFrame(TimeStep);
		Engine.RunFrame(TimeStep);
		Assert.True(scene.QwestLineObject.activeSelf);
		Assert.Equal(Route(E, E, C, B, B), QwestLine());
		// A line with no target stays hidden.
		Assert.False(scene.UserMarkLineObject.activeSelf);
	}

	[Fact]
	public void DijkstraFindsTheShorterOfTwoRoutesAndNoneToAnUnlinkedGoal()
	{
		var algorithm = new AlgorithmDijkstra();
		algorithm.Init(scene.RoadPoints, true);
		var path = algorithm.GetPath(scene.RoadPoints[0], scene.RoadPoints[4]);
		Assert.Equal(Route(E, C, B, A), Route(path.Select(node => node.Point).ToArray()));
		var unlinked = Road(C, scene.RoadPoints[2]);
		Assert.Null(algorithm.GetPath(scene.RoadPoints[0], unlinked));
	}

	[Fact]
	public void RenderersDrawThePositionsTheyAreGiven()
	{
		var positions = new[] { Point(10, 10), Point(10, 110), Point(110, 110) };
		scene.QwestLineObject.GetComponent<SimpleGPSRenderer>().SetPositions(positions);
		Assert.Equal(Route(positions), QwestLine());

		var renderer = StartedUserMarkRenderer();
		renderer.SetPositions(positions);
		Assert.True(scene.UserMarkLineObject.GetComponent<MeshRenderer>().enabled);
		Assert.Equal(Route(positions), UserMarkLine());
		var vertices = scene.UserMarkLineVertices();
		for (var i = 0; i < positions.Length; i++)
		{
			Assert.Equal(renderer.Width, Vector3.Distance(vertices[2 * i], vertices[2 * i + 1]), 3);
			Assert.Equal(renderer.Y, vertices[2 * i].y);
		}

		// With no route, neither draws anything.
		renderer.SetPositions(null);
		Assert.False(scene.UserMarkLineObject.GetComponent<MeshRenderer>().enabled);
		scene.QwestLineObject.GetComponent<SimpleGPSRenderer>().SetPositions(null);
		Assert.Empty(scene.QwestLinePositions());
	}

	[Fact]
	public void GeometryMeasuresToTheLineAndToTheSegment()
	{
		var a = Point(0, 0);
		var b = Point(10, 0);
		Assert.Equal(3f, GPSCalculator.DistanceBetweenPointAndLine(Point(15, 3), a, b), 3);
		Assert.True(GPSCalculator.IsThePointBetweenSegmentEnds(Point(5, 3), a, b));
		Assert.Equal(3f, GPSCalculator.DistanceBetweenPointAndSegment(Point(5, 3), a, b), 3);
		// Beyond an end, the distance is to that end.
		Assert.False(GPSCalculator.IsThePointBetweenSegmentEnds(Point(15, 3), a, b));
		Assert.Equal(Vector3.Distance(Point(15, 3), b), GPSCalculator.DistanceBetweenPointAndSegment(Point(15, 3), a, b), 3);
	}

	[Fact]
	public void CalculatorSearchesOutwardFromAnEmptySectorAndKeepsASharedRoadShort()
	{
		// The player's sector and the ring around it hold no road point; D, in the next ring, is the
		// nearest.
		Drive(50, 260, false);
		Gps.SetQwestPointPosition(Point(240, 340));
		Engine.RunFrame(TimeStep);
		Assert.Equal(Route(F, F, D, D), QwestLine());

		// Player and target beside the same road: the line runs between their points on it.
		Drive(280, 55, true);
		Gps.SetQwestPointPosition(Point(320, 45));
		Engine.RunFrame(TimeStep);
		Assert.Equal(Route(Point(320, 50), Point(320, 50), Point(280, 50), Point(280, 50)), QwestLine());
	}

	[Fact]
	public void ManagerWaitsForTheTimeStepAndTheThreshold()
	{
		Drive(148, 50, false);
		Gps.SetQwestPointPosition(Point(240, 340));
		Engine.RunFrame(TimeStep);
		Gps.SetQwestPointPosition(Point(360, 180));
		Engine.RunFrame(TimeStep / 5);
		Assert.Equal(Route(F, F, D, B, A, A), QwestLine());
		Engine.RunFrame(TimeStep);
		Assert.Equal(Route(E, E, C, B, A, A), QwestLine());

		// B is nearer now, but the player has moved less than the threshold.
		PlayerManager.Instance.Player.position = Point(152, 50);
		Engine.RunFrame(TimeStep);
		Assert.Equal(Route(E, E, C, B, A, A), QwestLine());
	}

	[Fact]
	public void GetPathCachesARepeatedPairAndSearchesAgainAfterAFailure()
	{
		var goal = Road(Point(10, 10));
		var middle = Road(Point(0, 10), goal);
		var start = Road(Point(0, 0), middle);
		var unlinked = Road(Point(20, 20), goal);
		var algorithm = new AlgorithmDijkstra();
		algorithm.Init(new[] { start, middle, goal, unlinked }, false);
		Assert.Equal(3, algorithm.GetPath(start, goal).Count);

		// A shorter road now, but the same pair returns the cached path.
		start.RoadLinks = new[] { new RoadLink { Link = middle }, new RoadLink { Link = goal } };
		Assert.Equal(3, algorithm.GetPath(start, goal).Count);

		Assert.Null(algorithm.GetPath(start, unlinked));
		Assert.Equal(new[] { goal, start }, algorithm.GetPath(start, goal));
	}

	[Fact]
	public void AdvancedRendererKeepsItsMeshForFewerThanTwoPositions()
	{
		var renderer = StartedUserMarkRenderer();
		renderer.SetPositions(new[] { Point(10, 10), Point(10, 110) });
		var mesh = scene.UserMarkLineObject.GetComponent<MeshFilter>().mesh;
		var vertices = mesh.vertices;
		renderer.SetPositions(new[] { Point(110, 110) });
		Assert.Equal(vertices, mesh.vertices);
	}

	/// <summary>
	/// Puts the player in a vehicle at x, z and runs a frame, which leaves the GPS's timer at zero.
	/// </summary>
	private static void Drive(float x, float z, bool advancedLogic)
	{
		PlayerManager.Instance.Player.position = Point(x, z);
		PlayerInteractionsManager.Instance.inVehicle = true;
		Gps.UseAdvancedLogic = advancedLogic;
		Engine.RunFrame(TimeStep);
	}

	private static AdvancedGPSRenderer StartedUserMarkRenderer()
	{
		scene.UserMarkLineObject.SetActive(true);
		Engine.RunFrame(0f);
		return scene.UserMarkLineObject.GetComponent<AdvancedGPSRenderer>();
	}

	private static string QwestLine()
	{
		return Route(scene.QwestLinePositions());
	}

	/// <summary>
	/// The points of the map mark's strip: the middle of each vertex pair, on the ground.
	/// </summary>
	private static string UserMarkLine()
	{
		var vertices = scene.UserMarkLineVertices();
		var points = Enumerable.Range(0, vertices.Length / 2)
			.Select(i => Point((vertices[2 * i].x + vertices[2 * i + 1].x) / 2, (vertices[2 * i].z + vertices[2 * i + 1].z) / 2));
		return Route(points.ToArray());
	}

	private static string Route(params Vector3[] points)
	{
		return string.Join(" ", points);
	}

	private static Vector3 Point(float x, float z)
	{
		return new Vector3(x, 0, z);
	}

	private static RoadPoint Road(Vector3 point, params RoadPoint[] links)
	{
		return new RoadPoint { Point = point, RoadLinks = links.Select(link => new RoadLink { Link = link }).ToArray() };
	}
}
