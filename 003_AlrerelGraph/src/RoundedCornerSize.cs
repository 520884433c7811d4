namespace Alrerel.Graph
{
	/// <summary>
	/// The size of the rounded corners of links.
	/// </summary>
	public enum RoundedCornerSize
	{
		Small = 0,
		Medium = 1,
		Large = 2
	}
}
