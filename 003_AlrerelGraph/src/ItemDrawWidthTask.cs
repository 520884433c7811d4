/*
 * Saves an item's draw width when built. Undo swaps it with the current width through
 * SetDrawWidthInt, and Redo calls Undo, so the two widths alternate.
 */
using System;

namespace Alrerel.Graph
{
	internal class ItemDrawWidthTask : Task
	{
		int          m_nDrawWidth;

		ItemDrawWidthTask()
		{}

		internal ItemDrawWidthTask(Item itCurrItem)
		{
			m_aCode = Action.DrawWidth;
			m_iItem = itCurrItem;
			m_nDrawWidth = this.Item.m_drawWidth;
		}

		public override void Redo()
		{
			this.Undo();
		}

		public override void Undo()
		{
			int	 nTempWidth = this.Item.m_drawWidth;
			m_iItem.SetDrawWidthInt(this.m_nDrawWidth);
			m_nDrawWidth = nTempWidth;
		}
	}
}
