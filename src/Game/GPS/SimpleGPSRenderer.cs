using UnityEngine;

namespace Game.GPS
{
	[RequireComponent(typeof (LineRenderer))]
	public class SimpleGPSRenderer : MonoBehaviour, IGPSRenderer 
	{
		private LineRenderer lineRenderer;

		public void SetPositions(Vector3[] positions)
		{
			// The count is set before the positions so the whole array is drawn.
			lineRenderer.SetVertexCount(positions.Length);
			lineRenderer.SetPositions(positions);
		}

		void Awake()
		{
			lineRenderer = GetComponent<LineRenderer>();
		}
	}
}
