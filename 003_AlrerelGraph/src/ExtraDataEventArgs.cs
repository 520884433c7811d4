using System;
using System.Xml;

namespace Alrerel.Graph
{
    /// <summary>
    /// Arguments of the events that let the host write and read its own XML elements for a node
    /// or a link. On writing, Writer is set; on reading, Reader is on the element the item does
    /// not know, and a handler that reads it sets Handled, else the element is skipped.
    /// </summary>
    public class ExtraDataEventArgs : EventArgs
    {
        private Item m_item;
        private XmlWriter m_writer;
        private XmlReader m_reader;
        private bool m_bHandled;

        public ExtraDataEventArgs(Item item, XmlWriter writer, XmlReader reader)
        {
            m_item = item;
            m_writer = writer;
            m_reader = reader;
        }

        /// <summary>
        /// The node or link being written or read.
        /// </summary>
        public Item Item
        {
            get { return m_item; }
        }

        /// <summary>
        /// The writer, when the item is written.
        /// </summary>
        public XmlWriter Writer
        {
            get { return m_writer; }
        }

        /// <summary>
        /// The reader, when the item is read.
        /// </summary>
        public XmlReader Reader
        {
            get { return m_reader; }
        }

        /// <summary>
        /// Set by a handler that has read the element and moved the reader past it.
        /// </summary>
        public bool Handled
        {
            get { return m_bHandled; }
            set { m_bHandled = value; }
        }
    }
}
