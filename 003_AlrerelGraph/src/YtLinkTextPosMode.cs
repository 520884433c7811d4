namespace Alrerel.Graph
{
	/// <summary>
	/// Which segment of a link carries the link's text, at its middle point.
	/// </summary>
	public enum YtLinkTextPosMode
	{
		YtMiddelSectPoint = 0,
		YtFirstSectMiddlePoint = 1,
		YtLastSectMiddlePoint = 2
	}
}
