namespace Alrerel.Graph
{
	/// <summary>
	/// How a link is drawn where it crosses an earlier link.
	/// </summary>
	public enum Jump
	{
		None = 0,
		Arc = 1,
		Break = 2
	}
}
