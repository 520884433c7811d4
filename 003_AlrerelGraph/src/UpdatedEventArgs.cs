using System;

namespace Alrerel.Graph
{
    /// <summary>
    /// The arguments of the event raised after a property of the graph has changed: the name of
    /// the property, its old value and its new value.
    /// </summary>
    public class UpdatedEventArgs : EventArgs
    {
        private string m_sName;
        private object m_oOldValue;
        private object m_oNewValue;

        /// <summary>
        /// Creates the event arguments.
        /// </summary>
        /// <param name="name">The name of the changed property</param>
        /// <param name="oldValue">The old value</param>
        /// <param name="newValue">The new value</param>
        public UpdatedEventArgs(string name, object oldValue, object newValue)
        {
            m_sName = name;
            m_oOldValue = oldValue;
            m_oNewValue = newValue;
        }

        /// <summary>
        /// Gets the name of the changed property.
        /// </summary>
        public string Name
        {
            get { return m_sName; }
        }

        /// <summary>
        /// Gets the value before the change.
        /// </summary>
        public object OldValue
        {
            get { return m_oOldValue; }
        }

        /// <summary>
        /// Gets the value after the change.
        /// </summary>
        public object NewValue
        {
            get { return m_oNewValue; }
        }
    }
}
