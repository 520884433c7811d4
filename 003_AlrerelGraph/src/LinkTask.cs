/*
 * Undo records for property and geometry changes on a Link, with one class for each kind of
 * change. Each constructor saves the link's current value before the edit is applied. Undo then
 * swaps that saved value with the link's live value, so the task ends up holding the value it just
 * replaced, and Redo simply calls Undo again to swap back. GetCode reports the task's own action
 * kind, unless m_groupCode is positive, in which case it reports the group's code instead. After a
 * swap, most tasks repaint the link through InvalidateItem, Invalidate or one of the link's
 * Set...2 methods.
 */
namespace Alrerel.Graph
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;

	/// <summary>
	/// Records both the destination adjust flag and the last point of the link's point array,
	/// because the two are swapped together.
	/// </summary>
	internal class LinkAdjustDstTask : Task
	{
		Link	m_link;
		bool	m_oldValue;
		PointF	m_pt;

		private LinkAdjustDstTask()
		{
		}

		internal LinkAdjustDstTask(Link link)
		{
			m_link = link;

			m_oldValue = m_link.m_adjustDst;

			// Precondition: m_aptf holds at least one point, and idx-1 is the last one; with 4
			// points, for example, idx-1 is 3.
			int idx = m_link.m_aptf.Length;

			// The point is copied into a new PointF, so later moves of the endpoint leave the
			// saved value unchanged.
			m_pt = new PointF(m_link.m_aptf[idx-1].X, m_link.m_aptf[idx-1].Y);
		}

		internal override Action GetCode()
		{
			// A positive group code means this task is part of a grouped operation, and the
			// group's code replaces this task's own.
			if (m_groupCode > 0)
				return m_groupCode;

			return Action.AdjustDst;
		}

		/// <summary>
		/// Undo is its own inverse because it swaps rather than restores, so repeating it reapplies
		/// the change.
		/// </summary>
		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			// The current flag and point are read before being overwritten, so they can become the
			// saved values for the next swap.
			int idx = m_link.m_aptf.Length;
			bool adjust = m_link.m_adjustDst;
				
			PointF pt = m_link.m_aptf[idx-1];
			m_link.m_adjustDst = m_oldValue;
			m_link.m_aptf[idx-1] = m_pt;
			// Called only after both the flag and the endpoint are restored, so the link reacts to
			// the complete earlier state.
			m_link.OnAdjustChanged();
			
			m_oldValue = adjust;
			m_pt = pt;
		}
	}

	internal class LinkAdjustOrgTask : Task
	{
		Link m_link;
		bool m_oldValue;
		PointF m_pt;

		private LinkAdjustOrgTask()
		{
		}

		internal LinkAdjustOrgTask(Link link)
		{
			m_link = link;

			m_oldValue = m_link.m_adjustOrg;

			// Index 0 is the origin end of the link, so m_aptf must not be empty.
			m_pt = new PointF(m_link.m_aptf[0].X, m_link.m_aptf[0].Y);
		}

		internal override Action GetCode()
		{
			if (m_groupCode > 0)
				return m_groupCode;

			return Action.AdjustOrg;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			bool adjust = m_link.m_adjustOrg;
			PointF pt = m_link.m_aptf[0];
				
			m_link.m_adjustOrg = m_oldValue;
			m_link.m_aptf[0] = m_pt;
			m_link.OnAdjustChanged();
			
			m_oldValue = adjust;
			m_pt = pt;
		}
	}

	internal class LinkArrowDstTask : Task
	{
		Link	m_link;
		Arrow	m_oldArrow;

		private LinkArrowDstTask()
		{
			m_oldArrow = null;
		}

		internal LinkArrowDstTask(Link link)
		{
			m_oldArrow = null;
			m_link = link;

			// The arrow is cloned so that later edits to the link's live arrow object do not
			// change the saved copy.
			m_oldArrow = (Arrow)m_link.m_arrowDst.Clone(); 
		}

		internal override Action GetCode()
		{
			if (m_groupCode > 0)
				return m_groupCode;

			return Action.ArrowDst;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			// The live arrow is cloned before SetArrowDst2 replaces it, which keeps an independent
			// copy to swap back on Redo.
			Arrow arrow = (Arrow)m_link.m_arrowDst.Clone();
			m_link.SetArrowDst2(m_oldArrow);
			m_oldArrow = arrow;
		}
	}

	internal class LinkArrowMidTask : Task
	{
		Link	m_link;
		Arrow	m_oldArrow;

		private LinkArrowMidTask()
		{
			m_oldArrow = null;
		}

		internal LinkArrowMidTask(Link link)
		{
			m_oldArrow = null;
			m_link = link;

			m_oldArrow = (Arrow)m_link.m_arrowMid.Clone(); 
		}

		internal override Action GetCode()
		{
			if (m_groupCode > 0)
				return m_groupCode;

			return Action.ArrowMid;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			// Same clone-then-swap order as the destination arrow, applied to the middle arrow.
			Arrow arrow = (Arrow)m_link.m_arrowMid.Clone();
			m_link.SetArrowMid2(m_oldArrow);
			m_oldArrow = arrow;
		}
	}

	internal class LinkArrowOrgTask : Task
	{
		Link	m_link;
		Arrow	m_oldArrow;

		private LinkArrowOrgTask()
		{
			m_oldArrow = null;
		}

		internal LinkArrowOrgTask(Link link)
		{
			m_oldArrow = null;
			m_link = link;

			m_oldArrow = (Arrow)m_link.m_arrowOrg.Clone(); 
		}

		internal override Action GetCode()
		{
			if (m_groupCode > 0)
				return m_groupCode;

			return Action.ArrowOrg;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			// Same clone-then-swap order, applied to the origin arrow.
			Arrow arrow = (Arrow)m_link.m_arrowOrg.Clone();
			m_link.SetArrowOrg2(m_oldArrow);
			m_oldArrow = arrow;
		}
	}

	internal class LinkCustomEndCapTask : Task
	{
		Link	m_link;
		CustomLineCap m_oldCustomEndCap;

		private LinkCustomEndCapTask()
		{
		}

		internal LinkCustomEndCapTask(Link link)
		{
			m_link = link;
			// The cap object is kept by reference and is not cloned, unlike the arrows and fonts.
			m_oldCustomEndCap = m_link.m_customEndCap;
		}

		internal override Action GetCode()
		{
			if (m_groupCode > 0)
				return m_groupCode;

			return Action.CustomEndCap;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			CustomLineCap cap = m_link.m_customEndCap;

			m_link.m_customEndCap =  m_oldCustomEndCap;
			// Writing the field directly does not repaint anything, so InvalidateItem is called to
			// redraw the link with the restored cap.
			m_link.InvalidateItem();

			m_oldCustomEndCap = cap;
		}
	}

	internal class LinkCustomStartCapTask : Task
	{
		Link	m_link;
		CustomLineCap m_oldCustomStartCap;

		private LinkCustomStartCapTask()
		{
		}

		internal LinkCustomStartCapTask(Link link)
		{
			m_link = link;
			m_oldCustomStartCap = m_link.m_customStartCap;
		}

		internal override Action GetCode()
		{
			if (m_groupCode > 0)
				return m_groupCode;

			return Action.CustomStartCap;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			CustomLineCap cap = m_link.m_customStartCap;

			m_link.m_customStartCap =  m_oldCustomStartCap;
			m_link.InvalidateItem();

			m_oldCustomStartCap = cap;
		}
	}

	internal class LinkDashStyleTask : Task
	{
		Link	m_link;
		DashStyle	m_oldDashStyle;

		private LinkDashStyleTask()
		{
		}

		internal LinkDashStyleTask(Link link)
		{
			m_link = link;
			m_oldDashStyle = m_link.m_dashStyle;
		}

		internal override Action GetCode()
		{
			if (m_groupCode > 0)
				return m_groupCode;

			return Action.DashStyle;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			DashStyle l = m_link.m_dashStyle;

			m_link.m_dashStyle = m_oldDashStyle;
			m_link.InvalidateItem();

			m_oldDashStyle = l;
		}
	}

	internal class LinkDrawWidthTask : Task
	{
		Link	m_link;
		int		m_oldValue;

		private LinkDrawWidthTask()
		{
		}

		internal LinkDrawWidthTask(Link link)
		{
			m_link = link;
			// The width is restored through SetDrawWidth2 rather than by writing m_drawWidth
			// directly.
			m_oldValue = m_link.m_drawWidth;
		}

		internal override Action GetCode()
		{
			if (m_groupCode > 0)
				return m_groupCode;

			return Action.DrawWidth;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			int width = m_link.m_drawWidth;

			m_link.SetDrawWidth2(m_oldValue);

			m_oldValue = width;
		}
	}

	internal class LinkEndCapTask : Task
	{
		Link	m_link;
		LineCap	m_oldEndCap;

		private LinkEndCapTask()
		{
		}

		internal LinkEndCapTask(Link link)
		{
			m_link = link;
			m_oldEndCap = m_link.m_endCap;
		}

		internal override Action GetCode()
		{
			if (m_groupCode > 0)
				return m_groupCode;

			return Action.EndCap;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			LineCap l = m_link.m_endCap;

			m_link.m_endCap = m_oldEndCap;
			m_link.InvalidateItem();

			m_oldEndCap = l;
		}
	}

	internal class LinkFlagTask : Task
	{
		/// <summary>
		/// Selects which boolean this task covers. Only OrientedText, Rigid and Stretchable are
		/// read; any other code leaves m_oldValue false.
		/// </summary>
		Action	m_code;
		Link	m_link;
		bool	m_oldValue;

		private LinkFlagTask()
		{
		}

		internal LinkFlagTask(Link link, Action code)
		{
			m_link = link;
			m_code = code;

			switch (m_code)
			{
			case Action.OrientedText:
				m_oldValue = m_link.m_orientedText;
				break;

			case Action.Rigid:
				m_oldValue = m_link.m_rigid;
				break;

			case Action.Stretchable:
				m_oldValue = m_link.m_stretchable;
				break;
			}
		}

		internal override Action GetCode()
		{
			if (m_groupCode > 0)
				return m_groupCode;

			return m_code;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			// For a code outside the three cases, oldFlag stays false and the link is left
			// untouched.
			bool oldFlag = false;

			switch (m_code)
			{
			case Action.OrientedText:
				oldFlag = m_link.m_orientedText;
				// OrientedText goes through SetOrientedText2, while Rigid and Stretchable are
				// written straight to their fields with no repaint.
				m_link.SetOrientedText2(m_oldValue);
				break;

			case Action.Rigid:
				oldFlag = m_link.m_rigid;
				m_link.m_rigid = m_oldValue;
				break;

			case Action.Stretchable:
				oldFlag = m_link.m_stretchable;
				m_link.m_stretchable = m_oldValue;
				break;
			}

			m_oldValue = oldFlag;
		}
	}

	internal class LinkFontTask : Task
	{
		Link	m_link;
		Font	m_oldFont;

		private LinkFontTask()
		{
		}

		internal LinkFontTask(Link link)
		{
			m_link = link;
			// The font is cloned so the saved value stays independent of the link's live font.
			m_oldFont = (Font)m_link.m_font.Clone();
		}

		internal override Action GetCode()
		{
			if (m_groupCode > 0)
				return m_groupCode;

			return Action.Font;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			Font font = (Font)m_link.m_font.Clone();
			m_link.SetFont2(m_oldFont);
			m_oldFont = font;
		}
	}

	internal class LinkJumpTask : Task
	{
		Link	m_link;
		Jump	m_oldjump;

		private LinkJumpTask()
		{
		}

		internal LinkJumpTask(Link link)
		{
			m_link = link;
			m_oldjump = m_link.m_jump;
		}

		internal override Action GetCode()
		{
			if (m_groupCode > 0)
				return m_groupCode;

			return Action.Jump;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			Jump j = m_link.m_jump;

			m_link.m_jump = m_oldjump;
			m_link.InvalidateItem();

			m_oldjump = j;
		}
	}

	internal class LinkLineTask : Task
	{
		Link	m_link;
		/// <summary>
		/// Holds both the line settings and a copy of every point, and Undo restores them as a
		/// pair.
		/// </summary>
		PointF[] m_oldAptf;
		Line	m_oldLine;

		private LinkLineTask()
		{
		}

		internal LinkLineTask(Link link)
		{
			m_link = link;

			m_oldLine = (Line)m_link.m_line.Clone();
			m_oldAptf = new PointF[m_link.m_aptf.Length];
			// The points are copied into a new array, so later in-place edits to the link's points
			// leave the saved copy unchanged.
			m_link.m_aptf.CopyTo(m_oldAptf, 0);
		}

		internal override Action GetCode()
		{
			if (m_groupCode > 0)
				return m_groupCode;

			return Action.Line;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			Line l = (Line)m_link.m_line.Clone();
			PointF[] apt = new PointF[m_link.m_aptf.Length];
			m_link.m_aptf.CopyTo(apt, 0);

			// The saved array is assigned before SetLine2, and assigned again after it when the
			// restored line has HVStyle set. In that case the link always ends with exactly the
			// saved array, whatever SetLine2 did to m_aptf.
			m_link.m_aptf = m_oldAptf;
			m_link.SetLine2(m_oldLine);
			if (m_link.m_line.HVStyle)
				m_link.m_aptf = m_oldAptf;

			// After the swap the link keeps the saved array object, while the task keeps apt, the
			// copy made just above.
			m_link.Invalidate(true);

			m_oldAptf = apt;
			m_oldLine = l;
		}
	}

	internal class LinkPointTask : Task
	{
		/// <summary>
		/// Index of the single point this task tracks; it must be valid in m_aptf both at
		/// construction and at every Undo.
		/// </summary>
		int		m_idx;
		Link	m_link;
		PointF	m_oldPt;

		private LinkPointTask()
		{
		}

		internal LinkPointTask(Link link, int idx)
		{
			m_link = link;
			m_idx = idx;
			m_oldPt = new PointF(m_link.m_aptf[m_idx].X, m_link.m_aptf[m_idx].Y);
		}

		internal override Action GetCode()
		{
			if (m_groupCode > 0)
				return m_groupCode;

			return Action.Points;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			// Invalidated before the move to repaint the old position, and again after CalcRect to
			// repaint the recomputed bounds.
			m_link.Invalidate(true);

			PointF pt = m_link.m_aptf[m_idx];
			m_link.m_aptf[m_idx] = m_oldPt;
			m_oldPt = pt;

			m_link.CalcRect();
			m_link.Invalidate(true);
		}
	}

	internal class LinkPositionTask : Task
	{
		/// <summary>
		/// A full copy of the link's points, taken at construction.
		/// </summary>
		PointF[]	m_aptf;
		Link	m_link;

		private LinkPositionTask()
		{
		}

		internal LinkPositionTask(Link link)
		{
			m_link = link;

			m_aptf = new PointF[link.m_aptf.Length];
			link.m_aptf.CopyTo(m_aptf, 0);
		}

		internal override Action GetCode()
		{
			if (m_groupCode > 0)
				return m_groupCode;

			return Action.LinkMove;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			// Invalidating before and after the swap redraws both the old and the new course of
			// the link.
			m_link.Invalidate(true);

			// Array references are swapped, not copied: the link adopts the saved array, and the
			// task keeps the one the link was using, which the link no longer refers to.
			PointF[] aptf = m_link.m_aptf;
			m_link.m_aptf = m_aptf;
			m_aptf = aptf;

			m_link.Invalidate(true);
		}
	}

	internal class LinkStartCapTask : Task
	{
		Link	m_link;
		LineCap	m_oldStartCap;

		private LinkStartCapTask()
		{
		}

		internal LinkStartCapTask(Link link)
		{
			m_link = link;
			m_oldStartCap = m_link.m_startCap;
		}

		internal override Action GetCode()
		{
			if (m_groupCode > 0)
				return m_groupCode;

			return Action.StartCap;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			LineCap l = m_link.m_startCap;

			m_link.m_startCap = m_oldStartCap;
			m_link.InvalidateItem();

			m_oldStartCap = l;
		}
	}

	internal class LinkTextTask : Task
	{
		Link	m_link;
		string	m_oldValue;

		private LinkTextTask()
		{
		}

		internal LinkTextTask(Link link)
		{
			m_link = link;
			
			m_oldValue = m_link.m_text;
		}

		internal override Action GetCode()
		{
			if (m_groupCode > 0)
				return m_groupCode;

			return Action.Text;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			string oldtext = m_link.m_text;

			// The text is restored through SetText2 rather than by writing m_text directly.
			m_link.SetText2(m_oldValue);

			m_oldValue = oldtext;
		}
	}

	internal class LinkTooltipTask : Task
	{
		Link	m_link;
		string	m_oldValue;

		private LinkTooltipTask()
		{
		}

		internal LinkTooltipTask(Link link)
		{
			m_link = link;
			
			m_oldValue = m_link.m_tooltip;
		}

		internal override Action GetCode()
		{
			if (m_groupCode > 0)
				return m_groupCode;

			return Action.Tooltip;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			string tooltip = m_link.m_tooltip;

			// No repaint or setter call follows; only the field is swapped.
			m_link.m_tooltip = m_oldValue;

			m_oldValue = tooltip;
		}
	}
}
