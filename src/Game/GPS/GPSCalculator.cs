/*
 * Turns a player position and a target position into an array of route points over the road graph.
 * Init buckets every non-null road point by its sector in a square grid, indexed x + z *
 * sectorLineCount, so the nearest-node searches read only nearby buckets. CalculatePath picks a
 * start and a goal node and asks the line's PathFinderAlgorithm for a node list. That list becomes
 * positions with a spare slot at each end, filled by the simple or advanced variant. All state is
 * static and shared by every line, and Init must run before any search.
 */
using System.Collections.Generic;
using Game.GlobalComponent;
using Game.Traffic;
using UnityEngine;


namespace Game.GPS
{
	public static class GPSCalculator
	{
		private static RoadPoint[] roadPoints;
		private static float maxRadiusForRoadsSearch = 50f;
		private static IDictionary<int, List<RoadPoint>> roadPointsMap = new Dictionary<int, List<RoadPoint>>();
		private static float sectorSize;
		private static int sectorLineCount;

		public static void Init(RoadPoint[] roadPointsArray)
		{
			roadPoints = roadPointsArray;
			maxRadiusForRoadsSearch = TrafficManager.NodesMaxDistance;
			sectorSize = SectorManager.Instance.SectorSize;
			sectorLineCount = SectorManager.Instance.SectorLineCount;

			// The map is not cleared here, so each call adds its points to those already bucketed;
			// the local list below shadows the static roadPoints array.
			for (var i = 0; i < roadPointsArray.Length; i++)
			{
				if (roadPointsArray[i] == null)
				{
					continue;
				}
				var roadPoint = roadPointsArray[i];
				var sector = SectorManager.Instance.GetSector(roadPoint.Point);
				List<RoadPoint> roadPoints;
				if (!roadPointsMap.TryGetValue(sector, out roadPoints))
				{
					roadPoints = new List<RoadPoint>();
					roadPointsMap.Add(sector, roadPoints);
				}
				roadPoints.Add(roadPoint);
			}
		}

		public static float DistanceBetweenPointAndLine(Vector3 point, Vector3 pointOnLineA, Vector3 pointOnLineB)
		{
			//A = pointOnLineA,  B = pointOnLineB,  C = point;
			// |AC x AB| / |AB| is the perpendicular distance to the infinite line through A and B,
			// so A and B must differ.
			var crossProduct = Vector3.Cross(pointOnLineA - point, pointOnLineB - pointOnLineA);
			return crossProduct.magnitude / (pointOnLineB - pointOnLineA).magnitude;
		}

		/// <summary>
		/// Perpendicular distance when the point lies alongside the segment, else distance to the
		/// nearer end: A (0,0,0), B (10,0,0), C (5,0,3) gives 3; C (13,0,4) lies past B and gives
		/// 5.
		/// </summary>
		public static float DistanceBetweenPointAndSegment(Vector3 point, Vector3 segmentEndA, Vector3 segmentEndB)
		{
			//A = segmentEndA,  B = segmentEndB,  C = point;
			var segmentEndForAngle = Vector3.Distance(point, segmentEndA) < Vector3.Distance(point, segmentEndB)
				? segmentEndA
				: segmentEndB;
			return IsThePointBetweenSegmentEnds(point, segmentEndA, segmentEndB)
				? DistanceBetweenPointAndLine(point, segmentEndA, segmentEndB)
				: Vector3.Distance(segmentEndForAngle, point);
		}

		/// <summary>
		/// Testing the angle at the nearer end suffices, as the angle at the farther end is then
		/// under 90 degrees; on equal distances B counts as nearer.
		/// </summary>
		public static bool IsThePointBetweenSegmentEnds(Vector3 point, Vector3 segmentEndA, Vector3 segmentEndB)
		{
			Vector3 nearerEnd, fartherEnd;
			if (Vector3.Distance(point, segmentEndA) < Vector3.Distance(point, segmentEndB))
			{
				nearerEnd = segmentEndA;
				fartherEnd = segmentEndB;
			}
			else
			{
				nearerEnd = segmentEndB;
				fartherEnd = segmentEndA;
			}
			return Vector3.Angle(fartherEnd - nearerEnd, point - nearerEnd) < 90f;
		}

		/// <summary>
		/// Fills gpsLine.PathArray, which is null when the path finder finds no route.
		/// </summary>
		public static void CalculatePath(Vector3 playerPos, GPSManager.GPSLine gpsLine, bool advancedLogic = false)
		{
			if (advancedLogic)
			{
				CalculateAdvancedPath(playerPos, gpsLine.TargetPos, out gpsLine.PathArray, gpsLine.PathFinderForLine);
			}
			else
			{
				CalculateSimplePath(playerPos, gpsLine.TargetPos, out gpsLine.PathArray, gpsLine.PathFinderForLine);
			}
		}

		private static void CalculateSimplePath(Vector3 playerPos, Vector3 targetPos, out Vector3[] pathArray,
			PathFinderAlgorithm algorithm)
		{
			// Both end slots copy their neighbours, so nodes A, B, C become A, A, B, C, C.
			var playerNode = GetNearestNodeBySectors(playerPos);
			var targetNode = GetNearestNodeBySectors(targetPos);
			var path = ConvertPathToPositionsArray(algorithm.GetPath(playerNode, targetNode), algorithm);
			if (path == null)
			{
				pathArray = null;
				return;
			}
			path[0] = path[1];
			path[path.Length - 1] = path[path.Length - 2];
			pathArray = path;
		}

		private static void CalculateAdvancedPath(Vector3 playerPos, Vector3 targetPos, out Vector3[] pathArray,
			PathFinderAlgorithm algorithm)
		{
			// Nodes come from the nearest road segment rather than the nearest point, and each end
			// slot becomes the spot on the road nearest the player (last slot) or the target (slot
			// 0).
			var playerNode = GetNearestNodeGivenRoads(playerPos);
			var targetNode = GetNearestNodeGivenRoads(targetPos);
			var path = ConvertPathToPositionsArray(algorithm.GetPath(playerNode, targetNode), algorithm);
			if (path == null
			)
			{
				pathArray = null;
				return;
			}
			RoadPoint secondRoadNode;
			var firstPoint = CalculateNearestPointOfRoad(playerPos, playerNode, out secondRoadNode);
			// When the road the player is beside leads to the route node at Length - 3, the node
			// at Length - 2 is replaced by the projected point too, so the line goes straight onto
			// that road.
			if (secondRoadNode != null
					&& secondRoadNode.Point == path[path.Length - 3])
			{
				path[path.Length - 2] = firstPoint;
			}
			path[path.Length - 1] = firstPoint;
			RoadPoint secondTargetRoadNode;
			var secondPoint = CalculateNearestPointOfRoad(targetPos, targetNode, out secondTargetRoadNode);
			// The same check at the target end, against the route node at index 2.
			if (secondTargetRoadNode != null && secondTargetRoadNode.Point == path[2])
			{
				path[1] = secondPoint;
			}
			path[0] = secondPoint;
			// When player and target are beside the same stretch of road, both inner slots take
			// the projected points, whichever way round that stretch was found.
			if (PlayerAndTargetOnSameRoad(
					playerNode, secondRoadNode,
					targetNode, secondTargetRoadNode))
			{
				path[path.Length - 2] = firstPoint;
				path[1] = secondPoint;
			}
			pathArray = path;
		}

		/// <summary>
		/// Returns one end of the road segment nearest the point: each node from the surrounding
		/// sectors is paired with each of its links, the pair with the least point-to-segment
		/// distance wins, and the end nearer the point is returned.
		/// </summary>
		private static RoadPoint GetNearestNodeGivenRoads(Vector3 targetPos)
		{
			var nodesList = GetNodesInRadiusBySectors(targetPos, maxRadiusForRoadsSearch);
			if (nodesList.Count == 0)
			{
				// No node in the surrounding sectors: fall back to the sector-ring search.
				return GetNearestNodeBySectors(targetPos);
			}
			var nearestNode = nodesList[0];
			var nearestLinkNode = nearestNode.RoadLinks[0].Link;
			var minDistance = DistanceBetweenPointAndSegment(targetPos, nearestNode.Point, nearestLinkNode.Point);
			var passNodes = new List<RoadPoint>();
			for (var i = 0; i < nodesList.Count; i++)
			{
				var node = nodesList[i];
				for (var j = 0; j < node.RoadLinks.Length; j++)
				{
					var link = node.RoadLinks[j].Link;
					if (passNodes.Contains(link))
					{
						continue;
					}
					var distance = DistanceBetweenPointAndSegment(targetPos, node.Point, link.Point);
					if (distance < minDistance)
					{
						minDistance = distance;
						nearestNode = node;
						nearestLinkNode = link;
					}
				}
				passNodes.Add(node);
			}
			return Vector3.Distance(nearestNode.Point, targetPos) < Vector3.Distance(nearestLinkNode.Point, targetPos)
				? nearestNode
				: nearestLinkNode;
		}

		/// <summary>
		/// Linear scan with an exact distance test, unlike the sector version below.
		/// </summary>
		private static List<RoadPoint> GetNodesInRadiusByArrayTraversal(Vector3 centerPos, float radius)
		{
			var nodesList = new List<RoadPoint>();
			for (var i = 0; i < roadPoints.Length; i++)
			{
				if (Vector3.Distance(roadPoints[i].Point, centerPos) <= radius)
				{
					nodesList.Add(roadPoints[i]);
				}
			}
			return nodesList;
		}

		/// <summary>
		/// Covers the axis-aligned square of half-width radius around centerPos with whole sectors
		/// and returns every point in them, so points beyond radius are included.
		/// </summary>
		private static List<RoadPoint> GetNodesInRadiusBySectors(Vector3 centerPos, float radius)
		{
			var nodesList = new List<RoadPoint>();

			var nodeSector = SectorManager.Instance.GetSector(centerPos);
			var nodeSectorCenter = SectorManager.Instance.GetSectorCenter(nodeSector);
			var nodeSectorX = nodeSector % sectorLineCount;
			var nodeSectorZ = nodeSector / sectorLineCount;

			// How far the square spills past each edge of the home sector, up being the low-z
			// edge. With sectorSize 100, a home column spanning x 100 to 200, centerPos.x 120 and
			// radius 50, leftDistance is 30, so the range starts one column lower. rightDistance
			// is -30, so the range ends at the home column.
			var leftDistance = nodeSectorCenter.x - sectorSize / 2 - (centerPos.x - radius);
			var rightDistance = centerPos.x + radius - (nodeSectorCenter.x + sectorSize / 2);
			var upDistance = nodeSectorCenter.z - sectorSize / 2 - (centerPos.z - radius);
			var downDistance = centerPos.z + radius - (nodeSectorCenter.z + sectorSize / 2);

			var passSectorXStart = leftDistance >= 0 ? nodeSectorX - (int)(leftDistance / sectorSize) - 1 : nodeSectorX;
			var passSectorXEnd = rightDistance >= 0 ? nodeSectorX + (int)(rightDistance / sectorSize) + 1 : nodeSectorX;
			var passSectorZStart = upDistance >= 0 ? nodeSectorZ - (int)(upDistance / sectorSize) - 1 : nodeSectorZ;
			var passSectorZEnd = downDistance >= 0 ? nodeSectorZ + (int)(downDistance / sectorSize) + 1 : nodeSectorZ;

			passSectorXStart = Mathf.Clamp(passSectorXStart, 0, nodeSectorX);
			passSectorXEnd = Mathf.Clamp(passSectorXEnd, nodeSectorX, sectorLineCount - 1);
			passSectorZStart = Mathf.Clamp(passSectorZStart, 0, nodeSectorZ);
			passSectorZEnd = Mathf.Clamp(passSectorZEnd, nodeSectorZ, sectorLineCount - 1);

			for (var i = passSectorXStart; i <= passSectorXEnd; i++)
			{
				for (var j = passSectorZStart; j <= passSectorZEnd; j++)
				{
					var sectorIndex = i + j * sectorLineCount;
					if (!roadPointsMap.ContainsKey(sectorIndex)
					    || roadPointsMap[sectorIndex] == null
					    || roadPointsMap[sectorIndex].Count == 0)
					{
						continue;
					}
					foreach (RoadPoint roadPoint in roadPointsMap[sectorIndex])
					{
						nodesList.Add(roadPoint);
					}
				}
			}
			return nodesList;
		}

		/// <summary>
		/// Linear scan over roadPoints; on equal distances the earlier point is kept.
		/// </summary>
		private static RoadPoint GetNearestNodeByArrayTraversal(Vector3 targetPos)
		{
			var nearestNode = roadPoints[0];
			var minDistance = Vector3.Distance(nearestNode.Point, targetPos);
			for (var i = 1; i < roadPoints.Length; i++)
			{
				var distance = Vector3.Distance(roadPoints[i].Point, targetPos);
				if (minDistance > distance)
				{
					nearestNode = roadPoints[i];
					minDistance = distance;
				}
			}
			return nearestNode;
		}

		/// <summary>
		/// Checks the home sector, then square rings one sector wider on each side per pass, until
		/// a ring yields a node or every edge is off the grid, when null is returned. The answer is
		/// the nearest node in the first ring that has any. With sectorLineCount 10 and home sector
		/// 22, the first ring is 11, 12, 13, 31, 32, 33, 21 and 23.
		/// </summary>
		private static RoadPoint GetNearestNodeBySectors(Vector3 targetPos)
		{
			var nodeSector = SectorManager.Instance.GetSector(targetPos);
			var passSectorNode = GetNearestNodeInSector(targetPos, nodeSector);
			var sectorsList = new List<int>();
			int passSectorsX = nodeSector % sectorLineCount, passSectorsXmax = nodeSector % sectorLineCount;
			int passSectorsZ = nodeSector / sectorLineCount, passSectorsZmax = nodeSector / sectorLineCount;
			while (passSectorNode == null && (passSectorsX >= 0 || passSectorsXmax < sectorLineCount || passSectorsZ >= 0 || passSectorsZmax < sectorLineCount))
			{
				sectorsList.Clear();
				passSectorsX--;
				passSectorsXmax++;
				passSectorsZ--;
				passSectorsZmax++;
				// Top and bottom rows of the ring, cut to the grid so that no index wraps into
				// another row. The side loops below leave out the corners already covered.
				var rowStart = Mathf.Clamp(passSectorsX, 0, sectorLineCount - 1);
				var rowEnd = Mathf.Clamp(passSectorsXmax, 0, sectorLineCount - 1);
				for (var i = rowStart; i <= rowEnd; i++)
				{
					if (passSectorsZ < 0) break;
					sectorsList.Add(i + passSectorsZ * sectorLineCount);
				}
				for (var i = rowStart; i <= rowEnd; i++)
				{
					if (passSectorsZmax >= sectorLineCount) break;
					sectorsList.Add(i + passSectorsZmax * sectorLineCount);
				}
				// Side columns can run past the top or bottom of the grid; GetNearestNodeInSector
				// rejects those out-of-range indexes.
				for (var j = passSectorsZ + 1; j < passSectorsZmax; j++)
				{
					if (passSectorsX < 0) break;
					sectorsList.Add(passSectorsX + j * sectorLineCount);
				}
				for (var j = passSectorsZ + 1; j < passSectorsZmax; j++)
				{
					if (passSectorsXmax >= sectorLineCount) break;
					sectorsList.Add(passSectorsXmax + j * sectorLineCount);
				}
				passSectorNode = GetNearestNodeInSectorsList(targetPos, sectorsList);
			}
			return passSectorNode;
		}

		/// <summary>
		/// For several sectors, the nearest node of each is found, then the nearest of those.
		/// </summary>
		private static RoadPoint GetNearestNodeInSectorsList(Vector3 targetPos, List<int> sectorsList)
		{
			if (sectorsList == null || sectorsList.Count == 0)
			{
				return null;
			}
			if (sectorsList.Count == 1)
			{
				return GetNearestNodeInSector(targetPos, sectorsList[0]);
			}
			var nodesList = new List<RoadPoint>();
			for (var i = 0; i < sectorsList.Count; i++)
			{
				nodesList.Add(GetNearestNodeInSector(targetPos, sectorsList[i]));
			}
			return GetNearestNodeInList(targetPos, nodesList);
		}

		private static RoadPoint GetNearestNodeInSector(Vector3 targetPos, int sector)
		{
			// Indexes outside the grid return null, as do sectors without points.
			if (sector < 0 || sector >= sectorLineCount * sectorLineCount)
			{
				return null;
			}
			if (!roadPointsMap.ContainsKey(sector)
			    || roadPointsMap[sector] == null
			    || roadPointsMap[sector].Count == 0)
			{
				return null;
			}
			if (roadPointsMap[sector].Count == 1)
			{
				return roadPointsMap[sector][0];
			}
			var nearestNode = roadPointsMap[sector][0];
			var minDistance = Vector3.Distance(targetPos, nearestNode.Point);
			for (var i = 1; i < roadPointsMap[sector].Count; i++)
			{
				var testNode = roadPointsMap[sector][i];
				var distance = Vector3.Distance(targetPos, testNode.Point);
				if (minDistance > distance)
				{
					nearestNode = testNode;
					minDistance = distance;
				}
			}
			return nearestNode;
		}

		private static RoadPoint GetNearestNodeInList(Vector3 targetPos, List<RoadPoint> nodeList)
		{
			if (nodeList == null || nodeList.Count == 0)
			{
				return null;
			}
			if (nodeList.Count == 1)
			{
				return nodeList[0];
			}
			// Null entries, from sectors without points, are skipped; if all are null the result
			// is null.
			RoadPoint nearestNode = null;
			float minDistance = float.PositiveInfinity;
			for (var i = 0; i < nodeList.Count; i++)
			{
				var testNode = nodeList[i];
				if (testNode == null)
				{
					continue;
				}
				var distance = Vector3.Distance(targetPos, testNode.Point);
				if (minDistance > distance)
				{
					nearestNode = testNode;
					minDistance = distance;
				}
			}
			return nearestNode;
		}

		private static Vector3[] ConvertPathToPositionsArray(List<RoadPoint> path, PathFinderAlgorithm algorithm)
		{
			if (path == null)
			{
				return null;
			}
			// Index 0 and the last index stay zero for the callers to fill; nodes go in from index
			// 1, reversed unless PathIsInverted returns true.
			var positionsArray = new Vector3[path.Count + 2];
			var invertPath = algorithm.PathIsInverted();
			for (var i = 0; i < path.Count; i++)
			{
				var index = invertPath ? i : path.Count - i - 1;
				positionsArray[i + 1] = path[index].Point;
			}
			return positionsArray;
		}

		/// <summary>
		/// Finds the neighbour of closestNode on the same side as point: a link counts when the
		/// direction from it to closestNode has a positive dot product with the direction from
		/// point to closestNode, and the best-aligned one is returned in otherEndOfRoad.
		/// </summary>
		private static bool IsPointOppositeRoad(Vector3 point, RoadPoint closestNode, out RoadPoint otherEndOfRoad)
		{
			otherEndOfRoad = null;
			var dotMax = 0f;
			Vector3 playerToNode = (closestNode.Point - point).normalized;
			for (var i = 0; i < closestNode.RoadLinks.Length; i++)
			{
				RoadPoint node = closestNode.RoadLinks[i].Link;
				var nodeToLink = (closestNode.Point - node.Point).normalized;
				var dot = Vector3.Dot(playerToNode, nodeToLink);
				if (dot <= 0)
				{
					continue;
				}
				if (otherEndOfRoad == null || dot > dotMax)
				{
					otherEndOfRoad = node;
					dotMax = dot;
				}
			}
			return !(otherEndOfRoad == null);
		}

		/// <summary>
		/// True when all four nodes are known and both pairs name the same two nodes in either
		/// order.
		/// </summary>
		private static bool PlayerAndTargetOnSameRoad(
			RoadPoint closestNodeToPlayer, RoadPoint secondClosestNodeToPlayer,
			RoadPoint closestNodeTarget, RoadPoint secondClosestNodeTarget)
		{
			if (closestNodeTarget == null || closestNodeToPlayer == null
			    || secondClosestNodeTarget == null || secondClosestNodeToPlayer == null)
			{
				return false;
			}
			if (closestNodeTarget == closestNodeToPlayer && secondClosestNodeTarget == secondClosestNodeToPlayer)
			{
				return true;
			}
			if (closestNodeTarget == secondClosestNodeToPlayer && secondClosestNodeTarget == closestNodeToPlayer)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Projects target onto the road from closestRoadNode toward the neighbour
		/// IsPointOppositeRoad picks, by Pythagoras: A (0,0,0), B (10,0,0), target (4,0,3) gives
		/// height 3, hypotenuse 5, length 4 and point (4,0,0). The positive dot product behind that
		/// pick puts the projection on B's side of A, which the unsigned square root relies on.
		/// With no such neighbour, the node itself is used.
		/// </summary>
		private static Vector3 CalculateNearestPointOfRoad(Vector3 target, RoadPoint closestRoadNode,
			out RoadPoint secondRoadNode)
		{
			Vector3 resultPoint;
			if (IsPointOppositeRoad(target, closestRoadNode, out secondRoadNode))
			{
				var pointA = closestRoadNode.Point;
				var pointB = secondRoadNode.Point;
				var height = DistanceBetweenPointAndLine(target, pointA, pointB);
				var c = Vector3.Distance(target, pointA);
				var lenght = Mathf.Sqrt(c * c - height * height);
				resultPoint = pointA + (pointB - pointA).normalized * lenght;
			}
			else
			{
				resultPoint = closestRoadNode.Point;
			}
			return resultPoint;
		}
	}
}
