namespace Alrerel.Graph
{
	/// <summary>
	/// Where an adjustable link end may lie relative to its node.
	/// </summary>
	public enum ConnectionStyle
	{
		Any = 0,
		Inside = 1
	}
}
