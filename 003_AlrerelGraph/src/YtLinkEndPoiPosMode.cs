namespace Alrerel.Graph
{
	/// <summary>
	/// The position mode of a link's end points.
	/// </summary>
	public enum YtLinkEndPoiPosMode
	{
		YtAnyPoint = 0
	}
}
