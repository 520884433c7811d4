/*
 * Saves a link's destination node, which may be null. Undo swaps it in through SetDst2, and Redo
 * calls Undo. GetCode returns the positive group code, otherwise Dst.
 */
using System;

namespace Alrerel.Graph
{
	internal class SetLinkDstTask : Task
	{
		Node	m_dst;
		Link	m_link;

		SetLinkDstTask()
		{}

		internal SetLinkDstTask(Link link)
		{
			m_link = link;
			m_dst = m_link.m_dst;
		}

		internal override Action GetCode()
		{
			return m_groupCode > 0 ? m_groupCode : Action.Dst;
		}

		public override void Redo()
		{
			this.Undo();
		}

		public override void Undo()
		{
			Node	dst = m_link.m_dst;
			m_link.SetDst2(m_dst);
			m_dst = dst;
		}
	}
}
