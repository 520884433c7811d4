/*
 * Keeps a clone of a node's shape and puts it back with SetShape2 on Undo. The current shape is
 * cloned before the swap, so the stored copy is never the object now on the node. GetCode returns
 * the group code when it is positive, otherwise Shape.
 */
using System;

namespace Alrerel.Graph
{
	internal class NodeShapeTask : Task
	{
		Node	m_node;
		Shape   m_oldShape;

		NodeShapeTask()
		{}

		internal NodeShapeTask(Node node)
		{
			this.m_node = node;
			this.m_oldShape = (Shape)this.m_node.m_shape.Clone();
		}

		internal override Action GetCode()
		{
			return base.m_groupCode > 0 ? base.m_groupCode : Action.Shape;
		}

		public override void Redo()
		{
			this.Undo();
		}

		public override void Undo()
		{
			Shape shape = (Shape)this.m_node.m_shape.Clone();
			this.m_node.SetShape2(this.m_oldShape);
			this.m_oldShape = shape;
		}
	}
}
