namespace Alrerel.Graph
{
	/// <summary>
	/// The rotation of a shape's outline, counter-clockwise, in steps of 90 degrees.
	/// </summary>
	public enum ShapeOrientation
	{
		so_0 = 0,
		so_90 = 1,
		so_180 = 2,
		so_270 = 3
	}
}
