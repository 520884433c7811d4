namespace Alrerel.Graph
{
	/// <summary>
	/// The direction in which a node's shadow is offset.
	/// </summary>
	public enum ShadowStyle
	{
		None = 0,
		RightBottom = 1,
		RightTop = 2,
		LeftTop = 3,
		LeftBottom = 4
	}
}
