/*
 * Keeps a copy of a link's point array and swaps whole arrays on Undo. The link is invalidated
 * before and after the swap so that both positions are repainted. The copy stops later edits to
 * the live array from changing the snapshot.
 */
using System;
using System.Drawing;

namespace Alrerel.Graph
{
	internal class LinkMoveTask : Task
	{
		PointF[]	     m_aLkPTF;

		LinkMoveTask()
		{}

		internal LinkMoveTask(Link lkLink)
		{
			base.m_aCode = Action.LinkMove;
			this.m_iItem = lkLink;
			this.m_aLkPTF = new PointF[lkLink.m_aptf.Length];
			lkLink.m_aptf.CopyTo(this.m_aLkPTF, 0);
		}

		public override void Redo()
		{
			this.Undo();
		}

		public override void Undo()
		{
			Link lkLink = this.m_iItem as Link;
			lkLink.Invalidate(true);
			PointF[] aptf = lkLink.m_aptf;
			lkLink.m_aptf = this.m_aLkPTF;
			this.m_aLkPTF = aptf;
			lkLink.Invalidate(true);
		}
	}
}
