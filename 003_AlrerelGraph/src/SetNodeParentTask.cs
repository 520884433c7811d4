using System;

namespace Alrerel.Graph
{
	/// <summary>
	/// Keeps the earlier parent, which may be null, and swaps it through SetParent, so the child
	/// lists of both parents are updated.
	/// </summary>
	internal class SetNodeParentTask : Task
	{
		Item	m_itParent; // 保存或要设置的节点

		SetNodeParentTask()
		{}

		internal SetNodeParentTask(Node node)
		{
			m_aCode = Action.Parent;
			this.Item = node;
			this.m_itParent = node.m_fiParent;
		}

		public override void Redo()
		{
			this.Undo();
		}

		public override void Undo()
		{
			Node	ndNode = this.Item as Node;	// 类型转换
			Item	itParentItem = ndNode.m_fiParent;
			ndNode.SetParent(this.m_itParent);
			this.m_itParent = itParentItem;
		}
	}
}
