using UnityEngine;

namespace Game.Traffic
{
	/// <summary>
	/// A point of the road network. Links are directed as stored: a two-way road is listed on both
	/// its points.
	/// </summary>
	public class RoadPoint
	{
		public Vector3 Point;
		public RoadLink[] RoadLinks;
	}
}
