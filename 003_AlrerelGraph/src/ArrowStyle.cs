namespace Alrerel.Graph
{
	/// <summary>
	/// The kind of head drawn at an end or in the middle of a link's segments.
	/// </summary>
	public enum ArrowStyle
	{
		None = 0,
		Arrow = 1
	}
}
