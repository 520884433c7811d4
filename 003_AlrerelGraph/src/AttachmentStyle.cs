namespace Alrerel.Graph
{
	/// <summary>
	/// How a child node is attached to its parent item when it is used as a label.
	/// </summary>
	public enum AttachmentStyle
	{
		Item = 0
	}
}
