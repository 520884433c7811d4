using System;

namespace Alrerel.Graph
{
    /// <summary>
    /// The arguments of the RemoveAtIndex event of an items collection: the index of the item to
    /// remove, which the handler removes.
    /// </summary>
    public class RemoveAtIndexEventArgs : EventArgs
    {
        private int m_nIndex;

        /// <summary>
        /// Creates the event arguments.
        /// </summary>
        /// <param name="index">The index of the item to remove</param>
        public RemoveAtIndexEventArgs(int index)
        {
            m_nIndex = index;
        }

        /// <summary>
        /// Gets the index of the item to remove.
        /// </summary>
        public int Index
        {
            get { return m_nIndex; }
        }
    }
}
