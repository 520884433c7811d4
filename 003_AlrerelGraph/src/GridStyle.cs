namespace Alrerel.Graph
{
	/// <summary>
	/// How the grid is drawn.
	/// </summary>
	public enum GridStyle
	{
		Pixels = 0,
		Lines = 1,
		DottedLines = 2
	}
}
