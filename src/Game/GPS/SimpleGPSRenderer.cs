/*
 * Draws the route as a LineRenderer polyline through the given points; Awake caches the
 * LineRenderer, so SetPositions needs Awake to have run.
 */
using UnityEngine;

namespace Game.GPS
{
	[RequireComponent(typeof (LineRenderer))]
	public class SimpleGPSRenderer : MonoBehaviour, IGPSRenderer 
	{
		private LineRenderer lineRenderer;

		public void SetPositions(Vector3[] positions)
		{
			// No route: the line draws nothing.
			if (positions == null)
			{
				lineRenderer.SetVertexCount(0);
				return;
			}
			lineRenderer.SetVertexCount(positions.Length);
			lineRenderer.SetPositions(positions);
		}

		void Awake()
		{
			lineRenderer = GetComponent<LineRenderer>();
		}
	}
}
