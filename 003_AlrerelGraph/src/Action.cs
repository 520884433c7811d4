namespace Alrerel.Graph
{
	/// <summary>
	/// The code of an undoable action, recorded with each task and each group of tasks. None is
	/// 0 and the built-in codes are 1 to 999; codes of user-defined groups lie outside that range.
	/// </summary>
	public enum Action
	{
		None = 0,

		// Link end adjustment
		AdjustOrg = 1,
		AdjustDst = 2,

		// Link properties
		ArrowDst = 3,
		ArrowMid = 4,
		ArrowOrg = 5,
		CustomStartCap = 6,
		EndCap = 7,
		StartCap = 8,
		Jump = 9,
		Font = 10,
		Line = 11,
		Points = 12,
		LinkMove = 13,
		Text = 14,
		Tooltip = 15,
		DashStyle = 16,
		DrawWidth = 17,
		OrientedText = 18,
		Rigid = 19,
		Stretchable = 20,

		// Node properties
		Alignment = 21,
		AutoSize = 22,
		FillColor = 23,
		GradientColor = 24,
		GradientMode = 25,
		ImageIndex = 26,
		ImageLocation = 27,
		ImagePosition = 28,
		Shadow = 29,

		// Node flags
		Gradient = 30,
		InLinkable = 31,
		OutLinkable = 32,
		LabelEdit = 33,
		Transparent = 34,
		XMoveable = 35,
		XSizeable = 36,
		YMoveable = 37,
		YSizeable = 38,

		// Node position
		NodeMove = 39,
		NodeMoveAndSize = 40,
		NodeResize = 41,

		// Item flags
		Hidden = 42,
		Logical = 43,
		OwnerDraw = 44,
		Selectable = 45,

		// Item attachment and colours
		Dock = 46,
		AttachmentStyle = 47,
		Trimming = 48,
		BackMode = 49,
		DrawColor = 50,
		TextColor = 51,
		RemoveChildren = 52,
		HighlightChildren = 53,
		Url = 54,
		Tag = 55,
		ZOrder = 56,

		// Structure
		LinkAdd = 57,
		NodeAdd = 58,
		LinkRemove = 59,
		NodeRemove = 60,
		ClearNodes = 61,
		Parent = 62,
		Reverse = 63,
		Dst = 64,
		Org = 65,
		LinkStretch = 66,
		Shape = 67,
		TextMargin = 68,
		ConnectionStyleOrg = 69,
		ConnectionStyleDst = 70,
		CustomEndCap = 71
	}
}
