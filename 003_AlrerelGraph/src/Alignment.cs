namespace Alrerel.Graph
{
	/// <summary>
	/// Position of a node's text inside the node: horizontal justification, then vertical position.
	/// </summary>
	public enum Alignment
	{
		LeftJustifyTOP = 0,
		LeftJustifyMIDDLE = 1,
		LeftJustifyBOTTOM = 2,
		RightJustifyTOP = 3,
		RightJustifyMIDDLE = 4,
		RightJustifyBOTTOM = 5,
		CenterTOP = 6,
		CenterMIDDLE = 7,
		CenterBOTTOM = 8
	}
}
