/*
 * Records one style value of a link, chosen by the action, so that it can be switched back: the
 * end connection style with the last point, the start connection style with the first point, the
 * end cap, the start cap, or the jump. The constructor copies the current value into m_nStyle.
 * Undo swaps that copy with the live value on the link, so the next call restores the newer state,
 * and Redo simply calls Undo. The item must be a Link, because both methods cast it with as and
 * then use it without a check.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Alrerel.Graph
{
	internal class ItemConnectionStyleTask : Task
	{
		/// <summary>
		/// The enum named by m_aCode is stored here cast to int, so the meaning of this value
		/// depends on the action, and Undo casts it back to the matching type.
		/// </summary>
		int m_nStyle;    // 用于存储线端点样式或者连线链接样式。
		PointF m_ptfOld;	// 用于存储保存前连线节点坐标。

		ItemConnectionStyleTask()
		{}

		internal ItemConnectionStyleTask(Item item, Action action)
		{
			// 先赋值再操作
			Link	lkLink = item as Link;
			base.m_aCode = action;
			this.m_iItem = item;
			switch (action)
			{
			case Action.ConnectionStyleDst:
				this.m_nStyle = (int)lkLink.m_csConnectionStyleDst;
				// Connection style changes also keep an end point, because Undo puts that point
				// back together with the style.
				this.m_ptfOld = lkLink.m_aptf[lkLink.m_aptf.Length - 1];
				return;

			case Action.ConnectionStyleOrg:
				this.m_nStyle = (int)lkLink.m_csConnectionStyleOrg;
				this.m_ptfOld = lkLink.m_aptf[0];
				return;

			// Cap and jump actions store only the style and leave m_ptfOld at its default.
			case Action.EndCap:
				this.m_nStyle = (int)lkLink.m_endCap;
				break;

			case Action.StartCap:
				this.m_nStyle = (int)lkLink.m_startCap;
				break;

			case Action.Jump:
				this.m_nStyle = (int)lkLink.m_jump;
				break;
			}
		}

		public override void Redo()
		{
			this.Undo();
		}

		public override void Undo()
		{
			Link         lkLink = this.m_iItem as Link;
			LineCap      lcOldCap;
			Jump		 jumpOld;
			PointF		 ptfOld;
			int          nOldPos;
			ConnectionStyle	  csOldConnStyle;
			switch (this.m_aCode)
			{
			case Action.ConnectionStyleDst:
				// nOldPos is the point count, so nOldPos - 1 indexes the last point; for example,
				// with 4 points it is index 3.
				nOldPos = lkLink.m_aptf.Length; // 记住原位置以后即可赋值
				csOldConnStyle = lkLink.m_csConnectionStyleDst;
				ptfOld = lkLink.m_aptf[nOldPos - 1];
				lkLink.m_csConnectionStyleDst = (ConnectionStyle)this.m_nStyle;
				lkLink.m_aptf[nOldPos - 1] = this.m_ptfOld;
				lkLink.InvalidateItem();
				// Storing the replaced values here lets the next Undo or Redo swap them back.
				this.m_nStyle = (int)csOldConnStyle;
				this.m_ptfOld = ptfOld;
				return;

			case Action.ConnectionStyleOrg:
				csOldConnStyle = lkLink.m_csConnectionStyleOrg;
				ptfOld = lkLink.m_aptf[0];
				lkLink.m_csConnectionStyleOrg = (ConnectionStyle)this.m_nStyle;
				lkLink.m_aptf[0] = this.m_ptfOld;
				lkLink.InvalidateItem();
				this.m_nStyle = (int)csOldConnStyle;
				this.m_ptfOld = ptfOld;
				return;

			case Action.EndCap:
				lcOldCap = lkLink.m_endCap;
				lkLink.m_endCap = (LineCap)this.m_nStyle;
				lkLink.InvalidateItem();
				this.m_nStyle = (int)lcOldCap;
				return;

			case Action.StartCap:
				lcOldCap = lkLink.m_startCap;
				lkLink.m_startCap = (LineCap)this.m_nStyle;
				lkLink.InvalidateItem();
				this.m_nStyle = (int)lcOldCap;
				return;

			case Action.Jump:
				jumpOld = lkLink.m_jump;
				lkLink.m_jump = (Jump)this.m_nStyle;
				lkLink.InvalidateItem();
				this.m_nStyle = (int)jumpOld;
				return;
			}
			return;
		}
	}
}
