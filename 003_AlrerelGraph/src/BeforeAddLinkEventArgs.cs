using System;
using System.ComponentModel;

namespace Alrerel.Graph
{
    /// <summary>
    /// Arguments of the event raised before a link is added between two nodes; setting
    /// Cancel.Cancel keeps the link out of the graph.
    /// </summary>
    public class BeforeAddLinkEventArgs : EventArgs
    {
        private Node m_org;
        private Node m_dst;
        private CancelEventArgs m_canceldate = new CancelEventArgs(false);

        /// <summary>
        /// Arguments for a link about to be added from org to dst.
        /// </summary>
        public BeforeAddLinkEventArgs(Node org, Node dst)
        {
            m_org = org;
            m_dst = dst;
        }

        /// <summary>
        /// The origin node of the link.
        /// </summary>
        public Node Org
        {
            get { return m_org; }
        }

        /// <summary>
        /// The destination node of the link.
        /// </summary>
        public Node Dst
        {
            get { return m_dst; }
        }

        /// <summary>
        /// Whether the link is kept out of the graph.
        /// </summary>
        public CancelEventArgs Cancel
        {
            get { return m_canceldate; }
            set { m_canceldate = value; }
        }
    }
}
