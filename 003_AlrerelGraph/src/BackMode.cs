namespace Alrerel.Graph
{
	/// <summary>
	/// Whether a text background is left transparent or filled with the control's back colour.
	/// </summary>
	public enum BackMode
	{
		Transparent = 0,
		Opaque = 1
	}
}
