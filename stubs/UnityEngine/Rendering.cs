// A stand-in for the Unity engine: meshes, materials and renderers hold what they are given and
// draw nothing.
using System;

namespace UnityEngine
{
	public class Mesh : Object
	{
		private Vector3[] meshVertices = new Vector3[0];
		private int[] meshTriangles = new int[0];

		// The engine copies arrays in and out, as the real mesh does.
		public Vector3[] vertices
		{
			get { return (Vector3[])meshVertices.Clone(); }
			set { meshVertices = (Vector3[])value.Clone(); }
		}

		public int[] triangles
		{
			get { return (int[])meshTriangles.Clone(); }
			set { meshTriangles = (int[])value.Clone(); }
		}

		public Vector2[] uv { get; set; }

		public void RecalculateBounds()
		{
		}

		public void RecalculateNormals()
		{
		}
	}

	public class Material : Object
	{
		public Color color;
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class MeshRenderer : Behaviour
	{
		public Material material;
	}

	public class LineRenderer : Component
	{
		private Vector3[] linePositions = new Vector3[0];

		public int positionCount
		{
			get { return linePositions.Length; }
		}

		public void SetVertexCount(int count)
		{
			Array.Resize(ref linePositions, count);
		}

		/// <summary>
		/// Takes as many positions as the vertex count holds.
		/// </summary>
		public void SetPositions(Vector3[] positions)
		{
			Array.Copy(positions, linePositions, Math.Min(positions.Length, linePositions.Length));
		}

		public int GetPositions(Vector3[] positions)
		{
			linePositions.CopyTo(positions, 0);
			return linePositions.Length;
		}
	}
}
