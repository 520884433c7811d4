namespace Alrerel.Graph
{
	/// <summary>
	/// The size of the jumps drawn where links cross.
	/// </summary>
	public enum JumpSize
	{
		Small = 0,
		Medium = 1,
		Large = 2
	}
}
