/*
 * Saves a link's origin node, which may be null. Undo swaps it in through SetOrg2, and Redo calls
 * Undo. GetCode returns the positive group code, otherwise Org.
 */
using System;

namespace Alrerel.Graph
{
	internal class SetLinkOrgTask : Task
	{
		Link	m_link;
		Node	m_org;

		SetLinkOrgTask()
		{}

		internal SetLinkOrgTask(Link link)
		{
			m_link = link;
			m_org = m_link.m_org;
		}
		
		internal override Action GetCode()
		{
			return m_groupCode > 0 ? m_groupCode : Action.Org;
		}

		public override void Redo()
		{
			this.Undo();
		}

		public override void Undo()
		{
			Node	org = m_link.m_org;
			m_link.SetOrg2(m_org);
			m_org = org;
		}
	}
}
