namespace Alrerel.Graph
{
	/// <summary>
	/// How a node's size follows its image or its text, or how the image follows the node.
	/// </summary>
	public enum AutoSize
	{
		None = 0,
		NodeToImage = 1,
		NodeToText = 2,
		NodeToTextHorz = 3,
		NodeToTextVert = 4,
		ImageToNode = 5
	}
}
