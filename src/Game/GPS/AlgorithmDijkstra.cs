using System.Collections.Generic;
using Game.Traffic;
using UnityEngine;

namespace Game.GPS
{
	/// <summary>
	/// Dijkstra's shortest path along the road links, each weighted by the distance between its
	/// points.
	/// </summary>
	public class AlgorithmDijkstra : PathFinderAlgorithm
	{
		private readonly Dictionary<RoadPoint, RoadPoint> previousNodes = new Dictionary<RoadPoint, RoadPoint>();

		protected override bool Algorithm(RoadPoint start, RoadPoint goal)
		{
			var distances = new Dictionary<RoadPoint, float> { { start, 0f } };
			var queue = new PriorityQueue<RoadPoint, float>();
			previousNodes.Clear();
			queue.Enqueue(start, 0f);
			RoadPoint node;
			float distance;
			while (queue.TryDequeue(out node, out distance))
			{
				if (node == goal)
				{
					return true;
				}
				// A node queued again at a shorter distance leaves its older entries stale.
				if (distance > distances[node])
				{
					continue;
				}
				for (var i = 0; i < node.RoadLinks.Length; i++)
				{
					var link = node.RoadLinks[i].Link;
					var linkDistance = distance + Vector3.Distance(node.Point, link.Point);
					float oldDistance;
					if (distances.TryGetValue(link, out oldDistance) && oldDistance <= linkDistance)
					{
						continue;
					}
					distances[link] = linkDistance;
					previousNodes[link] = node;
					queue.Enqueue(link, linkDistance);
				}
			}
			return false;
		}

		/// <summary>
		/// Walks back from the goal, so Path runs goal first.
		/// </summary>
		protected override void ReconstructPath(RoadPoint start, RoadPoint goal)
		{
			if (Path == null)
			{
				Path = new List<RoadPoint>();
			}
			Path.Clear();
			for (var node = goal; node != start; node = previousNodes[node])
			{
				Path.Add(node);
			}
			Path.Add(start);
		}

		public override bool PathIsInverted()
		{
			return true;
		}
	}
}
