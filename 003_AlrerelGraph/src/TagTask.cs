/*
 * Saves an item's tag object. Undo swaps it with the current tag, and Redo calls Undo. GetCode
 * returns the positive group code, otherwise Tag.
 */
using System;

namespace Alrerel.Graph
{
	internal class TagTask : Task
	{
		Item         m_item;
		object		 m_oldValue;

		TagTask()
		{}

		internal TagTask(Item item)
		{
			m_item = item;
			m_oldValue = m_item.m_tag;
		}

		internal override Action GetCode()
		{
			return m_groupCode > 0 ? m_groupCode : Action.Tag;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			object oldValue = m_item.m_tag;
			m_item.m_tag = m_oldValue;
			m_oldValue = oldValue;
		}
	}
}
