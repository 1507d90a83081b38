using UnityEngine;

namespace Game.GlobalComponent
{
	/// <summary>
	/// A square grid of SectorLineCount by SectorLineCount sectors of SectorSize over x and z, from
	/// the world origin. Sector index = x + z * SectorLineCount.
	/// </summary>
	public class SectorManager : MonoBehaviour
	{
		public float SectorSize = 100f;
		public int SectorLineCount = 10;

		public static SectorManager Instance { get; private set; }

		/// <summary>
		/// A position outside the grid falls in the nearest edge sector.
		/// </summary>
		public int GetSector(Vector3 position)
		{
			var x = Mathf.Clamp((int)(position.x / SectorSize), 0, SectorLineCount - 1);
			var z = Mathf.Clamp((int)(position.z / SectorSize), 0, SectorLineCount - 1);
			return x + z * SectorLineCount;
		}

		public Vector3 GetSectorCenter(int sector)
		{
			return new Vector3((sector % SectorLineCount + 0.5f) * SectorSize, 0f, (sector / SectorLineCount + 0.5f) * SectorSize);
		}

		private void Awake()
		{
			Instance = this;
		}
	}
}
