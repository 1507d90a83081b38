/*
 * Turns a route polyline into a flat ribbon mesh. Each point gives a left and a right vertex,
 * pushed sideways in the horizontal plane by half of Width and set to height Y. Each pair of
 * neighbouring points gives a quad of two triangles. SetPositions is the entry point and needs
 * Start to have run, since Start creates the mesh and the vertex and triangle buffers that
 * GetVertices and GetTriangles reuse and only grow. Buffer slots past the current route are
 * zeroed, so the mesh keeps the full buffer length and the extra triangles are degenerate.
 */
using UnityEngine;


namespace Game.GPS
{
	public class AdvancedGPSRenderer : MonoBehaviour, IGPSRenderer
	{
		private const int DefaultPathLenght = 60;
		private const float OffsetForPseudoPoint = 1.0f;
		public Material Material;
		[Range(0, 30)] public float Width = 10;
		public float Y = -1f;
		public Color Color = Color.red;
		private readonly Vector3 nullVector = Vector3.zero;

		private Mesh mesh;
		private MeshRenderer meshRenderer;
		private int oldVertexCount;
		private Vector3[] positions;
		private Vector3[] verticesArray;
		private int[] trianglesArray;

		public void SetPositions(Vector3[] positions)
		{
			// A null route hides the ribbon; a single point is logged and leaves the previous mesh
			// shown.
			if (positions == null)
			{
				meshRenderer.enabled = false;
				return;
			}
			if (positions.Length < 2)
			{
				Debug.LogError("Less than two positions");
				return;
			}
			meshRenderer.enabled = true;
			this.positions = positions;
			// Unity rejects triangles that index past the current vertex count, so when the
			// buffers may have grown the vertices go in first, and otherwise the triangles do.
			if (oldVertexCount < positions.Length)
			{
				mesh.vertices = GetVertices();
				mesh.triangles = GetTriangles();
			}
			else
			{
				mesh.triangles = GetTriangles();
				mesh.vertices = GetVertices();
			}
			mesh.RecalculateBounds();
			mesh.uv = new Vector2[mesh.vertices.Length];
			mesh.RecalculateNormals();
			oldVertexCount = positions.Length;
		}

		private void Start()
		{
			meshRenderer = GetComponent<MeshRenderer>();
			meshRenderer.material = Material;
			meshRenderer.material.color = Color;
			var meshFilter = GetComponent<MeshFilter>();
			mesh = new Mesh();
			meshFilter.mesh = mesh;
			// Placing the object at the world origin lets vertices built from world positions
			// serve as local coordinates without an offset.
			gameObject.transform.position = Vector3.zero;
			// Start-up capacity of 60 points: 120 vertices and 59 * 6 = 354 triangle indices.
			verticesArray = new Vector3[DefaultPathLenght * 2];
			trianglesArray = new int[(DefaultPathLenght - 1) * 6];
		}

		/// <summary>
		/// Unit horizontal bisector at second, e.g. (0,0,0), (10,0,0), (10,0,10) gives
		/// (0.707,0,-0.707); a repeated point or a straight run, whose bisector is zero, falls back
		/// to the two-point perpendicular.
		/// </summary>
		private Vector3 GetDirOfOffset(Vector3 first, Vector3 second, Vector3 third)
		{
			if (first == second)
			{
				return GetDirOfOffset(second, third);
			}
			if (second == third)
			{
				return GetDirOfOffset(first, second);
			}
			first = new Vector3(first.x, 0, first.z);
			second = new Vector3(second.x, 0, second.z);
			third = new Vector3(third.x, 0, third.z);
			var dirOfBisec = (((second - first).normalized) + ((second - third).normalized)).normalized;
			if (dirOfBisec == Vector3.zero)
			{
				return GetDirOfOffset(first, second);
			}
			return (((second - first).normalized) + ((second - third).normalized)).normalized;
		}

		/// <summary>
		/// Crossing the segment with a copy of it raised 2 units gives a horizontal perpendicular:
		/// (0,0,0) to (10,0,0) yields (0,0,1); equal points yield zero.
		/// </summary>
		private Vector3 GetDirOfOffset(Vector3 first, Vector3 second)
		{
			var tempSecond = new Vector3(second.x, second.y + 2f, second.z);
			var diviationVector = second - first;
			var sourceVector = tempSecond - first;
			return (Vector3.Cross(diviationVector, sourceVector).normalized);
		}

		private Vector3[] GetVertices()
		{
			var needSize = positions.Length * 2;
			if (verticesArray.Length < needSize)
			{
				verticesArray = new Vector3[needSize + 20];
			}
			for (var i = 0; i < positions.Length; i++)
			{
				Vector3 left;
				var indLeft = i * 2;
				Vector3 right;
				var indRight = i * 2 + 1;
				if (i == 0)
				{
					var dirOfOffset = GetDirOfOffset(positions[0], positions[1]) * (Width / 2);
					left = positions[0] + dirOfOffset;
					right = positions[0] - dirOfOffset;
				}
				else if (i == positions.Length - 1)
				{
					// Measured along the reversed last segment the perpendicular is negated, so
					// the signs swap to keep left on the same side as at the start.
					var dirOfOffset = GetDirOfOffset(positions[i], positions[i - 1])*(Width / 2);
					left = positions[i] - dirOfOffset;
					right = positions[i] + dirOfOffset;
				}
				else
				{
					var dirOfBisec = GetDirOfOffset(positions[i - 1], positions[i], positions[i + 1]);
					var dirOfOffset = dirOfBisec * (Width / 2);
					// The bisector's sign does not follow travel direction; the dot test against
					// the incoming segment's perpendicular flips it so left stays on that side.
					var multiplier = IsRightTurn(dirOfBisec, positions[i - 1], positions[i]) ? -1 : 1;
					// Covers a point duplicated from the one before it, as the simple path does in
					// slot 0: the turn test then measures a zero-length segment.
					if (positions[i - 1] == positions[i])
					{
						multiplier = -1;
					}
					left = positions[i] - dirOfOffset * multiplier;
					right = positions[i] + dirOfOffset * multiplier;
				}

				verticesArray[indLeft] = new Vector3(left.x, Y, left.z);
				verticesArray[indRight] = new Vector3(right.x, Y, right.z);
			}
			for (var i = needSize; i < verticesArray.Length; i++)
			{
				verticesArray[i] = nullVector;
			}
			return verticesArray;
		}

		private int[] GetTriangles()
		{
			var needSize = (positions.Length - 1) * 6;
			if (trianglesArray.Length < needSize)
			{
				trianglesArray = new int[needSize + 54];
			}
			// Segment i joins vertices 2i to 2i+3; i = 0 gives triangles (3,1,0) and (3,0,2).
			for (var i = 0; i < positions.Length - 1; i++)
			{
				var tempInd = 2 * i;
				trianglesArray[i * 6] = 3 + tempInd;
				trianglesArray[i * 6 + 1] = 1 + tempInd;
				trianglesArray[i * 6 + 2] = tempInd;
				trianglesArray[i * 6 + 3] = 3 + tempInd;
				trianglesArray[i * 6 + 4] = tempInd;
				trianglesArray[i * 6 + 5] = 2 + tempInd;
			}
			for (var i = needSize; i < trianglesArray.Length; i++)
			{
				trianglesArray[i] = 0;
			}
			return trianglesArray;
		}

		private bool IsRightTurn(Vector3 dirOfBisec, Vector3 first, Vector3 second)
		{
			var dirOfOffsetForSecond = GetDirOfOffset(first, second);
			var dot = Vector3.Dot(dirOfOffsetForSecond, dirOfBisec);
			if (dot > 0)
			{
				return true;
			}
			return false;
		}
	}
}
