/*
 * Saves a node's text and a copy of its rectangle. Undo swaps the text through SetText2 and, for
 * nodes sized to their text, also swaps the rectangle and refits the links. GetCode returns the
 * positive group code, otherwise Text.
 */
using System;
using System.Drawing;

namespace Alrerel.Graph
{
	internal class NodeTextTask : Task
	{
		Node	m_node;
		RectangleF	m_oldrc;	// 节点矩形
		String		m_oldValue;	// 节点文本字符串

		NodeTextTask()
		{}

		internal NodeTextTask(Node node)
		{
			m_node = node;
			m_oldValue = m_node.m_text;
			m_oldrc = new RectangleF(m_node.RC.Location, m_node.RC.Size);
		}

		internal override Action GetCode()
		{
			return m_groupCode > 0 ? m_groupCode : Action.Text;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			String oldValue = m_node.m_text;
			m_node.SetText2(m_oldValue);
			m_oldValue = oldValue;
			// For other auto size modes the rectangle is left alone, and m_oldrc keeps its earlier
			// value.
			if (m_node.m_autoSize != AutoSize.NodeToText) return;	// 是否需要自动调整
			m_node.InvalidateItem();
			RectangleF rcTemp = m_node.m_rc;
			m_node.m_rc = m_oldrc;
			m_node.AdjustNodeLinks();
			m_oldrc = rcTemp;
			m_node.InvalidateItem();
		}
	}
}
