/*
 * Keeps no state: Undo and Redo both call Reverse2, so each call reverses the link again. GetCode
 * returns the positive group code, otherwise Reverse.
 */
using System;

namespace Alrerel.Graph
{
	internal class ReverseLinkTask : Task
	{
		Link m_link;

		ReverseLinkTask()
		{}

		internal ReverseLinkTask(Link link)
		{
			this.m_link = link;
		}

		internal override Action GetCode()
		{
			return m_groupCode > 0 ? m_groupCode : Action.Reverse;
		}

		public override void Redo()
		{
			this.Undo();
		}

		public override void Undo()
		{
			this.m_link.Reverse2();
		}
	}
}
