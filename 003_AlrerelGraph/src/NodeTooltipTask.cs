/*
 * Saves a node's tooltip string. Undo swaps it with the current one without repainting, and Redo
 * calls Undo. GetCode returns the positive group code, otherwise Tooltip.
 */
using System;

namespace Alrerel.Graph
{
	internal class NodeTooltipTask : Task
	{
		Node	m_node;
		String		m_oldValue;	// 提示信息字符串

		NodeTooltipTask()
		{}

		internal NodeTooltipTask(Node node)
		{
			m_node = node;
			m_oldValue = m_node.m_tooltip;
		}

		internal override Action GetCode()
		{
			return m_groupCode > 0 ? m_groupCode : Action.Tooltip;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			String oldValue = m_node.m_tooltip;
			m_node.m_tooltip = m_oldValue;
			m_oldValue = oldValue;
		}
	}
}
