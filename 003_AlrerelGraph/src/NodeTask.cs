/*
 * Undo records for changes to a Node, plus one for an item's shadow, all following the same swap
 * pattern. The constructor saves the current value, Undo exchanges the saved and live values, and
 * Redo calls Undo again. GetCode returns the group code when it is positive, and otherwise the
 * task's own action. Tasks whose change can resize the node also store its rectangle, and after
 * restoring it they call AdjustNodeLinks so attached links follow. NodePositionTask goes furthest,
 * also saving the endpoints of links whose ends adjust to the node and the view's scroll position.
 */
namespace Alrerel.Graph
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Collections;

	/// <summary>
	/// Swaps a node's text alignment; Redo repeats the swap.
	/// </summary>
	internal class NodeAlignmentTask : Task
	{
		Node	m_node;
		Alignment	m_oldAlignment;

		private NodeAlignmentTask()
		{
		}

		internal NodeAlignmentTask(Node node)
		{
			m_node = node;
			m_oldAlignment = m_node.m_alignment;
		}

		internal override Action GetCode()
		{
			if (m_groupCode > 0)
				return m_groupCode;

			return Action.Alignment;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			Alignment l = m_node.m_alignment;

			m_node.m_alignment = m_oldAlignment;
			// Repaints the node so the restored alignment is drawn.
			m_node.InvalidateItem();

			m_oldAlignment = l;
		}
	}

	internal class NodeAutoSizeTask : Task
	{
		Node	m_node;
		AutoSize m_oldValue;

		/// <summary>
		/// The node's bounds at construction time, restored together with the auto-size mode.
		/// </summary>
		RectangleF m_oldrc;

		private NodeAutoSizeTask()
		{
		}

		internal NodeAutoSizeTask(Node node)
		{
			m_node = node;
			m_oldValue = m_node.m_autoSize;
			m_oldrc = new RectangleF(m_node.RC.Location, m_node.RC.Size);
		}

		internal override Action GetCode()
		{
			if (m_groupCode > 0)
				return m_groupCode;

			return Action.AutoSize;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			AutoSize autosize = m_node.m_autoSize;
			// The mode is restored first, then the rectangle is restored from m_oldrc, so the
			// saved bounds win over whatever size SetAutoSize2 produced.
			m_node.SetAutoSize2(m_oldValue);
			m_oldValue = autosize;

			// InvalidateItem is called before and after the rectangle swap, so both the old and
			// the new area are repainted.
			m_node.InvalidateItem();
			RectangleF rc = m_node.m_rc;
			m_node.m_rc = m_oldrc;
			// Re-fits attached links to the restored rectangle.
			m_node.AdjustNodeLinks();
			m_oldrc = rc;
			m_node.InvalidateItem();
		}
	}

	internal class NodeDashStyleTask : Task
	{
		Node	m_node;
		DashStyle	m_oldDashStyle;

		private NodeDashStyleTask()
		{
		}

		internal NodeDashStyleTask(Node node)
		{
			m_node = node;
			m_oldDashStyle = m_node.m_dashStyle;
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
			DashStyle l = m_node.m_dashStyle;
			// The dash style is restored through SetDashStyle2 rather than by writing the field
			// directly.
			m_node.SetDashStyle2(m_oldDashStyle);
			m_oldDashStyle = l;
		}
	}

	internal class NodeDrawWidthTask : Task
	{
		Node	m_node;
		int		m_oldValue;

		private NodeDrawWidthTask()
		{
		}

		internal NodeDrawWidthTask(Node node)
		{
			m_node = node;
			m_oldValue = m_node.m_drawWidth;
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
			int width = m_node.m_drawWidth;
			m_node.SetDrawWidth2(m_oldValue);
			m_oldValue = width;
		}
	}

	internal class NodeFillColorTask : Task
	{
		Node	m_node;
		Color	m_oldValue;

		private NodeFillColorTask()
		{
		}

		internal NodeFillColorTask(Node node)
		{
			m_node = node;
			m_oldValue = m_node.m_fillColor;
		}

		internal override Action GetCode()
		{
			if (m_groupCode > 0)
				return m_groupCode;

			return Action.FillColor;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			Color c = m_node.m_fillColor;

			m_node.m_fillColor = m_oldValue;
			m_node.InvalidateItem();

			m_oldValue = c;
		}
	}

	internal class NodeFlagTask : Task
	{
		Action	m_code;
		Node	m_node;
		bool	m_oldValue;

		private NodeFlagTask()
		{
		}

		internal NodeFlagTask(Node node, Action code)
		{
			m_node = node;
			m_code = code;

			switch (m_code)
			{
			case Action.Gradient:
				m_oldValue = m_node.m_gradient;
				break;

			case Action.InLinkable:
				// InLinkable and OutLinkable are read through properties here, while Undo reads
				// and writes the m_inLinkable and m_outLinkable fields.
				m_oldValue = m_node.InLinkable;
				break;

			case Action.OutLinkable:
				m_oldValue = m_node.OutLinkable;
				break;

			case Action.LabelEdit:
				m_oldValue = m_node.m_labelEdit;
				break;

			case Action.Transparent:
				m_oldValue = m_node.m_transparent;
				break;

			case Action.XMoveable:
				m_oldValue = m_node.m_xMoveable;
				break;

			case Action.XSizeable:
				m_oldValue = m_node.m_xSizeable;
				break;

			case Action.YMoveable:
				m_oldValue = m_node.m_yMoveable;
				break;

			case Action.YSizeable:
				m_oldValue = m_node.m_ySizeable;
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
			// Repaints depend on the flag: Gradient and Transparent redraw the item, XSizeable and
			// YSizeable redraw its handles, and the rest only set the field. An unknown code
			// stores false.
			bool oldFlag;

			switch (m_code)
			{
			case Action.Gradient:
				oldFlag = m_node.m_gradient;
				m_node.m_gradient = m_oldValue;
				m_node.InvalidateItem();
				break;

			case Action.InLinkable:
				oldFlag = m_node.m_inLinkable;
				m_node.m_inLinkable = m_oldValue;
				break;

			case Action.OutLinkable:
				oldFlag = m_node.m_outLinkable;
				m_node.m_outLinkable = m_oldValue;
				break;

			case Action.LabelEdit:
				oldFlag = m_node.m_labelEdit;
				m_node.m_labelEdit = m_oldValue;
				break;

			case Action.Transparent:
				oldFlag = m_node.m_transparent;
				m_node.m_transparent = m_oldValue;
				m_node.InvalidateItem();
				break;

			case Action.XMoveable:
				oldFlag = m_node.m_xMoveable;
				m_node.m_xMoveable = m_oldValue;
				break;

			case Action.XSizeable:
				oldFlag = m_node.m_xSizeable;
				m_node.m_xSizeable = m_oldValue;
				m_node.InvalidateHandles();
				break;

			case Action.YMoveable:
				oldFlag = m_node.m_yMoveable;
				m_node.m_yMoveable = m_oldValue;
				break;

			case Action.YSizeable:
				oldFlag = m_node.m_ySizeable;
				m_node.m_ySizeable = m_oldValue;
				m_node.InvalidateHandles();
				break;

			default:
				oldFlag = false;
				break;
			}
			m_oldValue = oldFlag;
		}
	}

	internal class NodeFontTask : Task
	{
		Node	m_node;
		Font	m_oldFont;

		RectangleF m_oldrc;

		private NodeFontTask()
		{
		}

		internal NodeFontTask(Node node)
		{
			m_node = node;
			// The font is cloned so the saved value stays independent of the node's live font.
			m_oldFont = (Font)m_node.m_font.Clone();
			m_oldrc = new RectangleF(m_node.RC.Location, m_node.RC.Size);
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
			Font font = (Font)m_node.m_font.Clone();
			// The font is restored through SetFont2, and the live font cloned above becomes the
			// value for the next swap.
			m_node.SetFont2(m_oldFont);
			m_oldFont = font;
		}
	}

	internal class NodeGradientColorTask : Task
	{
		Node	m_node;
		Color	m_oldValue;

		private NodeGradientColorTask()
		{
		}

		internal NodeGradientColorTask(Node node)
		{
			m_node = node;
			m_oldValue = m_node.m_gradientColor;
		}

		internal override Action GetCode()
		{
			if (m_groupCode > 0)
				return m_groupCode;

			return Action.GradientColor;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			Color c = m_node.m_gradientColor;

			m_node.m_gradientColor = m_oldValue;
			m_node.InvalidateItem();

			m_oldValue = c;
		}
	}

	internal class NodeGradientModeTask : Task
	{
		Node	m_node;
		LinearGradientMode m_oldGradientMode;

		private NodeGradientModeTask()
		{
		}

		internal NodeGradientModeTask(Node node)
		{
			m_node = node;
			m_oldGradientMode = m_node.m_gradientMode;
		}

		internal override Action GetCode()
		{
			if (m_groupCode > 0)
				return m_groupCode;

			return Action.GradientMode;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			LinearGradientMode l = m_node.m_gradientMode;

			m_node.m_gradientMode = m_oldGradientMode;
			m_node.InvalidateItem();

			m_oldGradientMode = l;
		}
	}

	internal class NodeImageIndexTask : Task
	{
		int	m_oldImageIndex;
		Node	m_node;

		RectangleF m_oldrc;

		private NodeImageIndexTask()
		{
		}

		internal NodeImageIndexTask(Node node)
		{
			m_node = node;
			// Saves the image index, and also the bounds, for the case where the node sizes itself
			// to its image.
			m_oldImageIndex = m_node.m_imageIndex;
			m_oldrc = new RectangleF(m_node.RC.Location, m_node.RC.Size);
		}

		internal override Action GetCode()
		{
			if (m_groupCode > 0)
				return m_groupCode;

			return Action.ImageIndex;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			int i = m_node.m_imageIndex;
			m_node.m_imageIndex = m_oldImageIndex;
			m_node.InvalidateItem();
			// Both the item and its handles are repainted after the index changes.
			m_node.InvalidateHandles();
			m_oldImageIndex = i;

			// The rectangle is swapped only when the node's auto-size mode is NodeToImage.
			// Otherwise the node keeps its current bounds, and m_oldrc stays as it was.
			if (m_node.m_autoSize == AutoSize.NodeToImage)
			{
				m_node.InvalidateItem();
				RectangleF rc = m_node.m_rc;
				m_node.m_rc = m_oldrc;
				m_node.AdjustNodeLinks();
				m_oldrc = rc;
				m_node.InvalidateItem();
			}
		}
	}

	internal class NodeImageLocationTask : Task
	{
		Node	m_node;
		PointF	m_oldPt;

		private NodeImageLocationTask()
		{
		}

		internal NodeImageLocationTask(Node node)
		{
			m_node = node;
			m_oldPt = m_node.m_imageLocation;
		}

		internal override Action GetCode()
		{
			if (m_groupCode > 0)
				return m_groupCode;

			return Action.ImageLocation;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			PointF pt = m_node.m_imageLocation;

			m_node.m_imageLocation = m_oldPt;
			m_node.InvalidateItem();

			m_oldPt = pt;
		}
	}

	internal class NodeImagePositionTask : Task
	{
		Node	m_node;
		ImagePosition	m_oldImagePosition;

		private NodeImagePositionTask()
		{
		}

		internal NodeImagePositionTask(Node node)
		{
			m_node = node;
			m_oldImagePosition = m_node.m_imagePosition;
		}

		internal override Action GetCode()
		{
			if (m_groupCode > 0)
				return m_groupCode;

			return Action.ImagePosition;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			ImagePosition l = m_node.m_imagePosition;

			m_node.m_imagePosition = m_oldImagePosition;
			m_node.InvalidateItem();

			m_oldImagePosition = l;
		}
	}

	internal class NodePositionTask : Task
	{
		/// <summary>
		/// Saved endpoints of attached links, one entry per adjusted end, in m_aLinks order, with a
		/// link's destination end before its origin end.
		/// </summary>
		ArrayList m_apt;
		Action	m_code;
		Node	m_node;
		/// <summary>
		/// The view's scroll position, swapped together with the node's bounds.
		/// </summary>
		Point	m_oldPtScroll;

		/// <summary>
		/// The node's bounds before the change. This field is internal, so other code in the
		/// assembly can read or set it.
		/// </summary>
		internal RectangleF	m_oldrc;

		private NodePositionTask()
		{
			m_apt = new ArrayList();
		}

		internal NodePositionTask(Node node, Action code)
		{
			m_apt = new ArrayList();
			m_node = node;
			m_code = code;

			m_oldrc = new RectangleF(m_node.RC.Location, m_node.RC.Size);
			m_oldPtScroll = m_node.m_af.ScrollPosition;

			// Example: link A ending at this node with m_adjustDst set, followed by a self-loop B
			// with both ends adjusted, gives entries A's last point, B's last point and B's first
			// point, at indices 0, 1 and 2.
			foreach (Link link in m_node.m_aLinks)
			{
				if (link.m_dst == m_node && link.m_adjustDst)
					m_apt.Add(link.m_aptf[link.m_aptf.Length - 1]);
					
				if (link.m_org == m_node && link.m_adjustOrg)			
					m_apt.Add(link.m_aptf[0]);	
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
			// The current endpoints are collected first, in the same order as m_apt, so they can
			// replace the saved ones once those are restored.
			ArrayList apt = new ArrayList();
			foreach (Link link in m_node.m_aLinks)
			{
				if (link.m_dst == m_node && link.m_adjustDst)
					apt.Add(link.m_aptf[link.m_aptf.Length - 1]);

				if (link.m_org == m_node && link.m_adjustOrg)
					apt.Add(link.m_aptf[0]);	
			}
			m_node.InvalidateItem();

			RectangleF rc = m_node.m_rc;
			m_node.m_rc = m_oldrc;
			// AdjustNodeLinks moves link ends to the restored rectangle; the loop below then
			// overwrites the adjusted ends with the saved points.
			m_node.AdjustNodeLinks();
			m_oldrc = rc;

			m_node.InvalidateItem();
			// index walks m_apt and apt together. This relies on the node's links and their adjust
			// flags being the same as when the snapshot was taken; otherwise entries pair with the
			// wrong link or run past the list.
			int index = 0;
			foreach (Link link in m_node.m_aLinks)
			{
				if (link.m_dst == m_node && link.m_adjustDst)
				{
					if (link.m_line.HVStyle)
						link.ChangePoint(link.m_aptf.Length-1, (PointF)m_apt[index]);
					link.m_aptf[link.m_aptf.Length - 1] = (PointF)m_apt[index];
					// The point read before restoring becomes the saved value for the next swap.
					m_apt[index] = apt[index];
					index++;
					link.CalcRect();
					link.InvalidateItem();
				}
				if (link.m_org == m_node && link.m_adjustOrg)			
				{
					if (link.m_line.HVStyle)
						link.ChangePoint(0, (PointF)m_apt[index]);
					link.m_aptf[0] = (PointF)m_apt[index];
					m_apt[index] = apt[index];
					index++;
					link.CalcRect();
					link.InvalidateItem();
				}
			}

			Point p = m_node.m_af.ScrollPosition;
			// The scroll position is swapped too, so the view returns along with the node.
			m_node.m_af.ScrollPosition = m_oldPtScroll;
			m_oldPtScroll = p;
			
		}
	}

	internal class ItemShadowTask : Task
	{
		Shadow m_oldShadow;

		private ItemShadowTask()
		{
		}

		internal ItemShadowTask(Item itItem)
		{
			// Sets the base class's m_aCode and m_iItem instead of keeping its own item field and
			// GetCode override.
			this.m_aCode = Action.Shadow;
			this.m_iItem = itItem;

			// The shadow is cloned so the saved value is independent of the item's live shadow.
			this.m_oldShadow = (Shadow) this.Item.m_Shadow.Clone();
		}

		public override void Redo()
		{
			this.Undo();
		}

		public override void Undo()
		{
			Shadow shadow = (Shadow) this.Item.m_Shadow.Clone();

			// Invalidated before SetShadowInt, so the area under the current shadow is repainted.
			this.m_iItem.InvalidateItem();
			this.m_iItem.SetShadowInt(this.m_oldShadow);

			this.m_oldShadow = shadow;
		}
	}

}
