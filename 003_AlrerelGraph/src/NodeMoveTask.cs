/*
 * Records a node's rectangle, the view's scroll position, and the end point of each link end that
 * is attached to the node and marked adjustable, so that a move can be reversed. Undo first
 * captures the current end points, then restores the rectangle, refits the links and docks the
 * children. After that it writes the saved end points back in the same link order and stores the
 * captured ones in their place. Redo calls Undo, so each call switches between the two positions.
 */
using System;
using System.Collections;
using System.Drawing;

namespace Alrerel.Graph
{
	internal class NodeMoveTask : Task
	{
		internal RectangleF	 m_rcOldrc;
		Point		 m_ptOldPtScroll;
		/// <summary>
		/// Holds end points in link order, with each link's destination point before its origin
		/// point; Undo reads them by position, so the node's links and their adjust flags must stay
		/// the same between calls.
		/// </summary>
		ArrayList	 m_alPoints;

		NodeMoveTask()
		{
			m_alPoints = new ArrayList();
		}

		internal NodeMoveTask(Node ndSelNode, Action action)
		{
			//
			// 构造对象过程只是记录信息，并未改动节点。在实际的参数赋值过程中，并不存在
			// 反操作。
			//
			m_alPoints = new ArrayList();
			this.m_aCode = action;	 // 记录动作
			this.m_iItem = ndSelNode; // 记录节点
			this.m_rcOldrc = ndSelNode.m_rc;
			this.m_ptOldPtScroll = ndSelNode.m_af.ScrollPosition;
			foreach (Link link in ndSelNode.m_aLinks) // 记录节点与之相关的 Link 信息
			{
				if (link.m_dst == ndSelNode && link.m_adjustDst) // 记录 Link 的终端信息
				{
					// 倒数第一个，的确是终端。
					this.m_alPoints.Add(link.m_aptf[link.m_aptf.Length - 1]);
				}
				if (link.m_org == ndSelNode && link.m_adjustOrg) // 记录 Link 的始端信息
				{
					this.m_alPoints.Add(link.m_aptf[0]); // 记录 Link 的始端信息
				}
			}
		}

		public override void Redo()
		{
			this.Undo();
		}

		public override void Undo()
		{
			Node ndDst = this.m_iItem as Node;
			// The current end points are taken before AdjustNodeLinks moves them, so they can
			// become the next snapshot.
			ArrayList	alPoints = new ArrayList();
			foreach (Link link in ndDst.m_aLinks) // 更换过程
			{
				if (link.m_dst == ndDst && link.m_adjustDst) // 记录 Link 的终端信息
				{
					alPoints.Add(link.m_aptf[link.m_aptf.Length - 1]);
				}
				if (link.m_org == ndDst && link.m_adjustOrg) // 记录 Link 的始端信息
				{
					alPoints.Add(link.m_aptf[0]);
				}
			}

			ndDst.InvalidateItem();

			RectangleF	oldrc = ndDst.m_rc;
			ndDst.m_rc = this.m_rcOldrc;
			ndDst.AdjustNodeLinks();
			ndDst.DockChildren();
			this.m_rcOldrc = oldrc;
			ndDst.InvalidateItem();

			// Example: a link that starts and ends on this node, with both ends adjustable, uses
			// two slots, slot 0 for its last point and slot 1 for its first point.
			int			nPosition = 0;	// 位置，从多边形的位置信息中得到当前位置
			foreach (Link link in ndDst.m_aLinks) // 更换过程
			{
				if (link.m_dst == ndDst && link.m_adjustDst) // 记录 Link 的终端信息
				{
					if (link.m_line.HVStyle) // 平直折线状态
					{
						// Lines with HVStyle set also go through ChangePoint before the point is
						// written directly.
						link.ChangePoint(link.m_aptf.Length - 1, (PointF)this.m_alPoints[nPosition]);
					}				
					link.m_aptf[link.m_aptf.Length - 1] = (PointF)this.m_alPoints[nPosition];
					this.m_alPoints[nPosition] = alPoints[nPosition];
					nPosition++;
					link.CalcRect();
					link.InvalidateItem();
				}
				if (link.m_org == ndDst && link.m_adjustOrg) // 记录 Link 的始端信息
				{
					if (link.m_line.HVStyle) // 平直折线状态
					{
						link.ChangePoint(0, (PointF)this.m_alPoints[nPosition]);
					}				
					link.m_aptf[0] = (PointF)this.m_alPoints[nPosition];
					this.m_alPoints[nPosition] = alPoints[nPosition];
					nPosition++;
					link.CalcRect();
					link.InvalidateItem();
				}
			}
			Point	ptScroll = ndDst.m_af.ScrollPosition;
			ndDst.m_af.ScrollPosition = this.m_ptOldPtScroll;
			this.m_ptOldPtScroll = ptScroll;
		}
	}
}
