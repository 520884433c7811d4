namespace Alrerel.Graph
{
	/// <summary>
	/// Where a node's image is placed inside the node.
	/// </summary>
	public enum ImagePosition
	{
		LeftTop = 0,
		LeftMiddle = 1,
		LeftBottom = 2,
		RightTop = 3,
		RightMiddle = 4,
		RightBottom = 5,
		CenterTop = 6,
		CenterMiddle = 7,
		CenterBottom = 8,
		RelativeToText = 9,
		Custom = 10
	}
}
