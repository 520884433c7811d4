namespace Alrerel.Graph
{
	/// <summary>
	/// The length of an arrow head, measured on the screen.
	/// </summary>
	public enum ArrowSize
	{
		Small = 0,
		Large = 1
	}
}
