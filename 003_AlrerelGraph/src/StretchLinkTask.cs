/*
 * Records a link's copied points, its origin and destination nodes, and the view's scroll position
 * before a stretch. Undo swaps all of these with the live values and invalidates the link before
 * and after, so both shapes repaint. Redo calls Undo, so each call switches between the two
 * states. GetCode returns the positive group code, otherwise LinkStretch.
 */
using System;
using System.Drawing;

namespace Alrerel.Graph
{
	internal class StretchLinkTask : Task
	{
		PointF[]	        m_aptf;
		Node                m_dst;
		Link                m_link;
		Point               m_oldPtScroll;
		Node                m_org;

		StretchLinkTask()
		{}

		internal StretchLinkTask(Link link)
		{
			this.m_link = link;
			this.m_aptf = new PointF[link.m_aptf.Length];
			link.m_aptf.CopyTo(this.m_aptf, 0);
			this.m_org = this.m_link.m_org;
			this.m_dst = this.m_link.m_dst;
			this.m_oldPtScroll = this.m_link.m_af.ScrollPosition;
		}

		internal override Action GetCode()
		{
			return m_groupCode > 0 ? m_groupCode : Action.LinkStretch;
		}

		public override void Redo()
		{
			this.Undo();
		}

		public override void Undo()
		{
			this.m_link.Invalidate(true);
			PointF[] aptf = this.m_link.m_aptf;
			Node org = this.m_link.m_org;
			Node dst = this.m_link.m_dst;
			this.m_link.m_aptf = this.m_aptf;
			// An end is reattached and swapped only when its node differs; an unchanged end keeps
			// its stored node, which already equals the live one.
			if (this.m_link.m_org != this.m_org)
			{
				this.m_link.SetOrg2(this.m_org);
				this.m_org = org;
			}
			if (this.m_link.m_dst != this.m_dst)
			{
				this.m_link.SetDst2(this.m_dst);
				this.m_dst = dst;
			}
			this.m_aptf = aptf;
			this.m_link.Invalidate(true);
			Point ptScroll = this.m_link.m_af.ScrollPosition;
			this.m_link.m_af.ScrollPosition = this.m_oldPtScroll;
			this.m_oldPtScroll = ptScroll;
		}
	}
}
