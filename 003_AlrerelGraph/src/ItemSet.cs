namespace Alrerel.Graph
{
	/// <summary>
	/// The kind of items searched when hit-testing a point.
	/// </summary>
	public enum ItemSet
	{
		Nodes = 0
	}
}
