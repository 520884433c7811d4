using System;
using System.Drawing;

namespace Alrerel.Graph
{
    /// <summary>
    /// Arguments of the owner-draw event of a node. The handler draws what it wants with Graphics,
    /// in world units, and leaves in Flags the parts the node still draws itself.
    /// </summary>
    public class DrawNodeEventArgs : EventArgs
    {
        private Graphics m_graphics;
        private Node m_node;
        private NodeDrawFlags m_flags;

        public DrawNodeEventArgs(Graphics graphics, Node node, NodeDrawFlags flags)
        {
            m_graphics = graphics;
            m_node = node;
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
        /// The node being drawn.
        /// </summary>
        public Node Node
        {
            get { return m_node; }
        }

        /// <summary>
        /// The parts the node still draws itself; every part at first, none when set to 0.
        /// </summary>
        public NodeDrawFlags Flags
        {
            get { return m_flags; }
            set { m_flags = value; }
        }
    }
}
