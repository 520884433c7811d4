/*
 * Saves a node's text margin. Undo swaps it with the current margin through SetTextMargin2, and
 * Redo calls Undo. GetCode returns the positive group code, otherwise TextMargin.
 */
using System;
using System.Drawing;

namespace Alrerel.Graph
{
	internal class NodeTextMarginTask : Task
	{
		Node	m_node;
		Size	m_oldValue;

		NodeTextMarginTask()
		{}

		internal NodeTextMarginTask(Node node)
		{
			m_node = node;
			m_oldValue = m_node.m_textMargin;
		}

		internal override Action GetCode()
		{ 
			return m_groupCode > 0 ? m_groupCode : Action.TextMargin;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			Size oldValue = m_node.m_textMargin;
			m_node.SetTextMargin2(m_oldValue);
			m_oldValue = oldValue;
		}
	}
}
