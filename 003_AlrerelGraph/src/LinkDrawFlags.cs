using System;

namespace Alrerel.Graph
{
	/// <summary>
	/// The parts of a link to draw; an owner-draw handler combines them.
	/// </summary>
	[Flags]
	public enum LinkDrawFlags
	{
		Shape = 1,
		Arrows = 2,
		Text = 4
	}
}
