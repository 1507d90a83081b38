namespace Game.Traffic
{
	public static class TrafficManager
	{
		/// <summary>
		/// How far from a position the GPS looks for roads.
		/// </summary>
		public const float NodesMaxDistance = 50f;
	}
}
