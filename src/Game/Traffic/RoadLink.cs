namespace Game.Traffic
{
	public class RoadLink
	{
		/// <summary>
		/// The road point at the other end of this road.
		/// </summary>
		public RoadPoint Link;
	}
}
