/*
 * Saves an item's dash style when built. Undo swaps the saved style with the current one through
 * SetDashStyleInt, and Redo calls Undo, so repeated calls alternate the two styles.
 */
using System;
using System.Drawing.Drawing2D;

namespace Alrerel.Graph
{
	internal class ItemDashStyleTask : Task
	{
		DashStyle    m_dsDashStyle;

		ItemDashStyleTask()
		{}

		internal ItemDashStyleTask(Item item)
		{
			// 先赋值再操作
			base.m_aCode = Action.DashStyle;
			this.m_iItem = item;
			this.m_dsDashStyle = this.Item.m_dashStyle;
		}

		public override void Redo()
		{
			this.Undo();
		}

		public override void Undo()
		{
			DashStyle	 dsTemp = this.Item.m_dashStyle;
			this.m_iItem.SetDashStyleInt(this.m_dsDashStyle);
			this.m_dsDashStyle = dsTemp;
		}
	}
}
