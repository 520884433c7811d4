/*
 * Names the outlines a node's Shape can take, paired with a ShapeOrientation.
 */
namespace Alrerel.Graph
{
	/// <summary>
	/// The outline of a node's shape.
	/// </summary>
	public enum ShapeStyle
	{
		/// <summary>
		/// No member has an explicit value, so each takes its position from zero: AlternateProcess
		/// is 0 and Rectangle is 31.
		/// </summary>
		AlternateProcess,
		Card,
		Collate,
		Connector,
		Custom,
		Data,
		Decision,
		Delay,
		DirectAccessStorage,
		Display,
		Document,
		Ellipse,
		Extract,
		Hexagon,
		InternalStorage,
		Losange,
		MagneticDisk,
		ManualInput,
		ManualOperation,
		Merge,
		MultiDocument,
		Octogon,
		OffPageConnection,
		Or,
		OrGate,
		Pentagon,
		PredefinedProcess,
		Preparation,
		Process,
		ProcessIso9000,
		PunchedTape,
		Rectangle,
		RectEdgeBump,
		RectEdgeEtched,
		RectEdgeRaised,
		RectEdgeSunken,
		RoundRect,
		SequentialAccessStorage,
		Sort,
		StoredData,
		SummingJunction,
		Termination,
		Transport,
		Triangle,
		TriangleRectangle
	}
}
