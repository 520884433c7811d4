/*
 * Remembers a link's text position mode when built. Undo swaps it with the current mode and
 * repaints the link, and Redo calls Undo, so the two modes alternate.
 */
using System.Drawing.Drawing2D;

namespace Alrerel.Graph
{
	internal class LinkTextPosTask : Task
	{
		Link                  m_link;
		YtLinkTextPosMode     m_tpmTextMode;

		LinkTextPosTask()
		{}

		internal LinkTextPosTask(Link link)
		{
			m_link = link;
			m_tpmTextMode = m_link.m_tpmTextPosMode; // 记住文本位置模式
		}

		public override void Redo()
		{
			this.Undo();
		}

		public override void Undo()
		{
			// 交换文本位置模式
			YtLinkTextPosMode oldTPM = m_link.m_tpmTextPosMode;
			m_link.m_tpmTextPosMode = m_tpmTextMode;
			m_link.InvalidateItem();
			m_tpmTextMode = oldTPM;
		}
	}
}
