/*
 * Records one layout or appearance value of a node, chosen by the action, and switches it back on
 * Undo. For Dock, AttachmentStyle and AutoSize it also keeps the node rectangle, because Undo
 * restores those settings together with the bounds and then refits the attached links. Alignment,
 * ImagePosition, GradientMode and Trimming are plain field swaps followed by a repaint. Redo calls
 * Undo, so repeated calls alternate between the two states. The item must be a Node.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Alrerel.Graph
{
	internal class ItemDockStyleTask : Task
	{
		/// <summary>
		/// The enum named by m_aCode is stored here cast to int, and Undo casts it back to that
		/// type.
		/// </summary>
		int          m_nValue;  // 用于存储各种类型的编码值。
		/// <summary>
		/// Only the Dock, AttachmentStyle and AutoSize actions fill this; the other actions leave
		/// it empty and never read it.
		/// </summary>
		RectangleF 	 m_rcOld;	      // 用于存储保存前节点位置。

		ItemDockStyleTask()
		{}

		internal ItemDockStyleTask(Item item, Action action)
		{
			// 先赋值再操作
			Node	ndNode = item as Node;
			base.m_aCode = action;
			this.m_iItem = item;
			switch (action)
			{
			case Action.Dock:
				this.m_rcOld = ndNode.RC;
				this.m_nValue = (int)ndNode.m_dsDockStyle;
				return;

			case Action.AttachmentStyle:
				this.m_rcOld = ndNode.RC;
				this.m_nValue = (int)ndNode.m_asAttachmentStyle;
				return;

			case Action.Alignment:
				this.m_nValue = (int)ndNode.m_alignment;
				return;

			case Action.AutoSize:
				this.m_rcOld = ndNode.RC;
				this.m_nValue = (int)ndNode.m_autoSize;
				return;

			case Action.ImagePosition:
				this.m_nValue = (int)ndNode.m_imagePosition;
				return;

			case Action.GradientMode:
				this.m_nValue = (int)ndNode.m_gradientMode;
				return;

			case Action.Trimming:
				this.m_nValue = (int)ndNode.m_trimming;
				return;
			}
		}

		public override void Redo()
		{
			this.Undo();
		}

		public override void Undo()
		{
			Node         ndNode = this.m_iItem as Node;
			RectangleF   rcTemp = RectangleF.Empty;

			ImagePosition     ipOld;
			AutoSize          asOld;
			Alignment         alOld;
			DockStyle         dsOld;
			AttachmentStyle   asaOld;
			LinearGradientMode lgmOld;
			StringTrimming    stOld;
			switch (this.m_aCode)
			{
			case Action.AutoSize:
				asOld = ndNode.m_autoSize;
				// The setter runs first, and then the saved rectangle overwrites m_rc, so any
				// bounds the setter computed are replaced by the recorded ones.
				ndNode.SetAutoSize2((AutoSize)this.m_nValue);
				this.m_nValue = (int)asOld;
				// InvalidateItem is called both before and after the rectangle swap, covering the
				// area the node leaves and the area it takes.
				ndNode.InvalidateItem();
				rcTemp = ndNode.m_rc;
				ndNode.m_rc = this.m_rcOld;
				// Links are refitted only after m_rc is restored, so their ends follow the
				// restored bounds.
				ndNode.AdjustNodeLinks();
				this.m_rcOld = rcTemp;
				ndNode.InvalidateItem();
				return;

			case Action.Dock:
				dsOld = ndNode.m_dsDockStyle;
				ndNode.SetDockStyle((DockStyle)this.m_nValue);
				this.m_nValue = (int)dsOld;
				ndNode.InvalidateItem();
				rcTemp = ndNode.m_rc;
				ndNode.m_rc = this.m_rcOld;
				ndNode.AdjustNodeLinks();
				this.m_rcOld = rcTemp;
				ndNode.InvalidateItem();
				return;

			case Action.AttachmentStyle:
				asaOld = ndNode.m_asAttachmentStyle;
				ndNode.SetAttachmentStyle((AttachmentStyle)this.m_nValue);
				this.m_nValue = (int)asaOld;
				ndNode.InvalidateItem();
				rcTemp = ndNode.m_rc;
				ndNode.m_rc = this.m_rcOld;
				ndNode.AdjustNodeLinks();
				this.m_rcOld = rcTemp;
				ndNode.InvalidateItem();
				return;

			case Action.Alignment:
				alOld = ndNode.m_alignment;
				ndNode.m_alignment = (Alignment)this.m_nValue;
				this.m_nValue = (int)alOld;
				ndNode.InvalidateItem();
				return;

			case Action.ImagePosition:
				ipOld = ndNode.m_imagePosition;
				ndNode.m_imagePosition = (ImagePosition)this.m_nValue;
				this.m_nValue = (int)ipOld;
				ndNode.InvalidateItem();
				return;

			case Action.GradientMode:
				lgmOld = ndNode.m_gradientMode;
				ndNode.m_gradientMode = (LinearGradientMode)this.m_nValue;
				this.m_nValue = (int)lgmOld;
				ndNode.InvalidateItem();
				return;

			case Action.Trimming:
				stOld = ndNode.m_trimming;
				ndNode.m_trimming = (StringTrimming)this.m_nValue;
				this.m_nValue = (int)stOld;
				ndNode.InvalidateItem();
				return;
			}
			return;
		}
	}
}
