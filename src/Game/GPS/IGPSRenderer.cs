/*
 * A route drawer is handed the route's positions to show.
 */
using UnityEngine;

namespace Game.GPS
{
	public interface IGPSRenderer
	{
		void SetPositions(Vector3[] positions);
	}
}
