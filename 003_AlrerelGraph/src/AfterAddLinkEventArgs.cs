using System;

namespace Alrerel.Graph
{
    /// <summary>
    /// Arguments of the event raised after a link was added to the graph.
    /// </summary>
    public class AfterAddLinkEventArgs : EventArgs
    {
        private Link m_link;

        public AfterAddLinkEventArgs(Link link)
        {
            m_link = link;
        }

        /// <summary>
        /// The link that was added.
        /// </summary>
        public Link Link
        {
            get { return m_link; }
        }
    }
}
