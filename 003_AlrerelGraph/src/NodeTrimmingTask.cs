/*
 * Saves a node's string trimming mode. Undo swaps it with the current mode and repaints the node,
 * and Redo calls Undo, so the two modes alternate. GetCode returns the positive group code,
 * otherwise Trimming.
 */
using System;
using System.Drawing;

namespace Alrerel.Graph
{
	internal class NodeTrimmingTask : Task
	{
		Node			  m_node;
		StringTrimming	m_oldTrimming;

		NodeTrimmingTask()
		{}

		internal NodeTrimmingTask(Node node)
		{
			m_node = node;
			m_oldTrimming = m_node.m_trimming;
		}

		internal override Action GetCode()
		{
			return m_groupCode > 0 ? m_groupCode : Action.Trimming;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			StringTrimming	oldTrimming = m_node.m_trimming;
			m_node.m_trimming = m_oldTrimming;
			m_node.InvalidateItem();
			m_oldTrimming = oldTrimming;
		}
	}
}
