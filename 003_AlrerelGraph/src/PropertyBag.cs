namespace Alrerel.Graph
{
    /// <summary>
    /// The bag of properties associated to an item. Every item creates its own bag and keeps it
    /// for its whole life.
    /// </summary>
    public class PropertyBag
    {
        /// <summary>
        /// The item that owns this bag.
        /// </summary>
        private Item m_iOwner;

        /// <summary>
        /// Creates the bag of the given item.
        /// </summary>
        /// <param name="owner">The item the bag belongs to</param>
        public PropertyBag(Item owner)
        {
            m_iOwner = owner;
        }
    }
}
