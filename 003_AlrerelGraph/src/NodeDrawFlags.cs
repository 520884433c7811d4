using System;

namespace Alrerel.Graph
{
	/// <summary>
	/// The parts of a node to draw; an owner-draw handler combines them.
	/// </summary>
	[Flags]
	public enum NodeDrawFlags
	{
		Shadow = 1,
		Fill = 2,
		Shape = 4,
		Image = 8,
		Text = 16
	}
}
