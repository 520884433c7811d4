namespace Alrerel.Graph
{
	/// <summary>
	/// The angle between an arrow head's side and its axis, in degrees.
	/// </summary>
	public enum ArrowAngle
	{
		deg15 = 0
	}
}
