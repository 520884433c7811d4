/*
 * Saves an item's URL string when built. Undo swaps it with the current one, and Redo calls Undo,
 * so the two values alternate; null is swapped like any other value.
 */
using System;

namespace Alrerel.Graph
{
	internal class ItemUrlTask : Task
	{
		string       m_sUrl;	// 先存储链接 url，再存储目标 url
		
		ItemUrlTask()
		{}

		internal ItemUrlTask(Item item)
		{
			// 先赋值再操作
			base.m_aCode = Action.Url;
			this.m_iItem = item;
			this.m_sUrl = this.Item.m_sUrl;
		}

		public override void Redo()
		{
			this.Undo();
		}

		public override void Undo()
		{
			string	 sTemp = this.Item.m_sUrl;
			this.Item.m_sUrl = this.m_sUrl;
			this.m_sUrl = sTemp;
		}
	}
}
