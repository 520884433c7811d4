namespace Alrerel.Graph
{
	/// <summary>
	/// How a link's points are joined: straight segments, curves, horizontal/vertical runs or database style.
	/// </summary>
	public enum LineStyle
	{
		Polyline = 0,
		Bezier = 1,
		Spline = 2,
		VH = 3,
		HV = 4,
		VHV = 5,
		HVH = 6,
		VHVH = 7,
		HVHV = 8,
		VHVHV = 9,
		HVHVH = 10,
		VHVHVH = 11,
		HVHVHV = 12,
		VHVHVHV = 13,
		HVHVHVH = 14,
		Database = 15
	}
}
