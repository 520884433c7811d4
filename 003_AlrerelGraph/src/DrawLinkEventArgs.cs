using System;
using System.Drawing;

namespace Alrerel.Graph
{
    /// <summary>
    /// Arguments of the owner-draw event of a link. The handler draws what it wants with Graphics,
    /// in world units, and leaves in Flags the parts the link still draws itself.
    /// </summary>
    public class DrawLinkEventArgs : EventArgs
    {
        private Graphics m_graphics;
        private Link m_link;
        private LinkDrawFlags m_flags;

        public DrawLinkEventArgs(Graphics graphics, Link link, LinkDrawFlags flags)
        {
            m_graphics = graphics;
            m_link = link;
            m_flags = flags;
        }

        /// <summary>
        /// The Graphics the diagram is drawn with, set to world units.
        /// </summary>
        public Graphics Graphics
        {
            get { return m_graphics; }
        }

        /// <summary>
        /// The link being drawn.
        /// </summary>
        public Link Link
        {
            get { return m_link; }
        }

        /// <summary>
        /// The parts the link still draws itself; every part at first, none when set to 0.
        /// </summary>
        public LinkDrawFlags Flags
        {
            get { return m_flags; }
            set { m_flags = value; }
        }
    }
}
