/*
 * Base for path finders: GetPath runs the subclass's Algorithm and, on success, its
 * ReconstructPath, whose node list it returns from Path; on failure Path becomes null. The last
 * start and goal are remembered, so asking again for the same pair returns the cached Path,
 * including a cached null, without searching.
 */
using System.Collections.Generic;
using Game.Traffic;
using UnityEngine;

namespace Game.GPS
{
	public abstract class PathFinderAlgorithm
	{
		protected RoadPoint[] AllNodes;
		protected List<RoadPoint> Path;

		public virtual void Init(RoadPoint[] graph, bool qwest)
		{
			AllNodes = graph;
			Path = new List<RoadPoint>();
		}

		/// <summary>
		/// fist - player, second - point
		/// </summary>
		public List<RoadPoint> GetPath(RoadPoint start, RoadPoint goal)
		{
			// Null nodes are only logged; the search still runs with them.
			if (start == null || goal == null)
			{
				Debug.LogError(
					"null Node");
			}
			if (start == _oldStart && goal == _oldGoal)
			{
				return Path;
			}
			_oldStart = start;
			_oldGoal = goal;
			if (Algorithm(start, goal))
			{
				ReconstructPath(start, goal);
				return Path;
			}
			else
			{
				Path = null;
				return null;
			}
		}

		public void TestAlgorithm(RoadPoint start, RoadPoint goal)
		{
			Algorithm(start, goal);
		}

		private void ShowPathDistance()
		{
			var distance = 0f;
			for (var i = 1; i < Path.Count; i++)
			{
				distance += Vector3.Distance(Path[i - 1].Point, Path[i].Point);
			}
			Debug.Log(distance);
		}
		private Vector3[] pathVector3s;
		private RoadPoint[] pathNodes;
		private RoadPoint _oldStart, _oldGoal;
		protected abstract bool Algorithm(RoadPoint start, RoadPoint goal);
		protected abstract void ReconstructPath(RoadPoint start, RoadPoint goal);

		public abstract bool PathIsInverted();
	}
}
