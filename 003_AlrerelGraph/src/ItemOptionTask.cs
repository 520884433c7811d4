/*
 * Saves one boolean option of an item, chosen by the action, and swaps it with the live value on
 * each Undo. Redo calls Undo, so the flag alternates between its two values.
 */
using System;

namespace Alrerel.Graph
{
	internal class ItemOptionTask : Task
	{
		/// <summary>
		/// Holds the saved value of whichever option m_aCode names.
		/// </summary>
		bool		 bFlag;

		ItemOptionTask()
		{}

		internal ItemOptionTask(Item item, Action action)
		{
			// 先赋值再操作
			this.m_iItem = item;
			base.m_aCode = action;
			switch (this.m_aCode)
			{
			case Action.Logical: this.bFlag = this.Item.m_logical; break;
			case Action.OwnerDraw: this.bFlag = this.Item.m_ownerDraw; break;
			case Action.Selectable: this.bFlag = this.Item.m_selectable; break;
			case Action.Hidden: this.bFlag = this.Item.m_hidden; break;
			case Action.RemoveChildren: this.bFlag = this.Item.m_bRemoveChildren; break;
			case Action.HighlightChildren: this.bFlag = this.Item.m_bHighlightChildren; break;
			}
		}

		public override void Redo()
		{
			this.Undo();
		}

		public override void Undo()
		{
			bool	 bTemp;
			switch (this.m_aCode)
			{
			case Action.Logical:
				bTemp = this.Item.m_logical;
				this.Item.m_logical = this.bFlag;
				this.bFlag = bTemp;
				return;

			case Action.OwnerDraw:
				bTemp = this.Item.m_ownerDraw;
				this.Item.m_ownerDraw = this.bFlag;
				this.bFlag = bTemp;
				return;

			case Action.Selectable:
				bTemp = this.Item.m_selectable;
				// Selectable goes through SetSelectable2 instead of a direct field write.
				this.m_iItem.SetSelectable2(this.bFlag);
				this.bFlag = bTemp;
				return;

			case Action.Hidden:
				bTemp = this.Item.m_hidden;
				this.Item.m_hidden = this.bFlag;
				// Hidden repaints, because it changes what is drawn.
				this.m_iItem.InvalidateItem();
				this.bFlag = bTemp;
				return;

			case Action.RemoveChildren:
				bTemp = this.Item.m_bRemoveChildren;
				this.Item.m_bRemoveChildren = this.bFlag;
				this.bFlag = bTemp;
				return;

			case Action.HighlightChildren:
				bTemp = this.Item.m_bHighlightChildren;
				this.Item.m_bHighlightChildren = this.bFlag;
				// Like Hidden, this change repaints the item; the Logical, OwnerDraw and
				// RemoveChildren actions do not.
				this.m_iItem.InvalidateItem();
				this.bFlag = bTemp;
				return;

			// An unknown action leaves the item unchanged and only resets the stored flag to
			// false.
			default:
				this.bFlag = false;
				return;
			}
		}
	}
}
