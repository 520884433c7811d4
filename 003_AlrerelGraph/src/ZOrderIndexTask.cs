/*
 * Saves an item's z-order index from GetZOrder. Undo swaps it with the current index through
 * SetZOrder2, and Redo calls Undo. GetCode returns the positive group code, otherwise ZOrder.
 */
using System;

namespace Alrerel.Graph
{
	internal class ZOrderIndexTask : Task
	{
		Item	m_item;
		int		m_oldIdx;

		ZOrderIndexTask()
		{}

		internal ZOrderIndexTask(Item item)
		{
			m_item = item;
			m_oldIdx = m_item.GetZOrder();
		}

		internal override Action GetCode()
		{
			return m_groupCode > 0 ? m_groupCode : Action.ZOrder;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			int oldIdx = m_item.GetZOrder();
			m_item.SetZOrder2(m_oldIdx);
			m_oldIdx = oldIdx;
		}
	}
}
