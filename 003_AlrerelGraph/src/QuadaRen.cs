using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;


namespace Alrerel.Graph
{
    /// <summary>
    /// Lets the designer edit a Line as a string or as expandable sub-properties, and write it out
    /// as a call to the Line constructor that takes a style and two bools.
    /// </summary>
    internal class LineConverter : ExpandableObjectConverter
    {
        public LineConverter()
        {
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }


        public override object ConvertFrom(ITypeDescriptorContext context,
            System.Globalization.CultureInfo info, Object value)
        {
            // Any error Line raises while parsing the text is replaced by a QuadaRenException with
            // the invalid-arguments text.
            if (value is string)
            {
                string text = (string)value;
                try
                {
                    return new Line(text);
                }
                catch
                {
                    throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.ArgumentsNotValid));
                }
            }
            return base.ConvertFrom(context, info, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value, Type destinationType)
        {
            if (value is Line)
            {
                Line line = (Line)value;
                if (destinationType == typeof(string))
                {
                    return line.ToString();
                }
                if (destinationType == typeof(InstanceDescriptor))
                {
                    object[] args = new object[] { line.Style, line.OrthogonalDynamic, line.RoundedCorner };
                    Type[] argTypes = new Type[] { typeof(LineStyle), typeof(bool), typeof(bool) };
                    // Needs a public Line constructor with exactly these three parameter types. If
                    // none exists, GetConstructor returns null.
                    System.Reflection.ConstructorInfo constructor = typeof(Line).GetConstructor(argTypes);
                    return new InstanceDescriptor(constructor, args);
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Expects the dictionary to hold "Style", "OrthogonalDynamic" and "RoundedCorner" with
        /// those exact types. A missing key or a wrong type makes the cast fail.
        /// </summary>
        public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
        {
            return new Line((LineStyle)propertyValues["Style"], (bool)propertyValues["OrthogonalDynamic"], (bool)propertyValues["RoundedCorner"]);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }
    }

    internal class Undoman
    {
        internal QuadaRen m_af;
        private System.Collections.ArrayList m_aTask;
        private bool m_canUndoRedo;
        private Action m_groupCode;
        private int m_groupIndex;
        private bool m_inActionGroupExternal;
        private bool m_inActionGroupInternal;
        private int m_index;
        private int m_saveChanged;
        private bool m_skipUndo;
        private int m_undoSize;

        private Undoman()
        {
            this.m_aTask = new System.Collections.ArrayList();
        }

        internal Undoman(QuadaRen af)
        {
            this.m_aTask = new System.Collections.ArrayList();
            this.m_af = af;
            this.m_canUndoRedo = true;
            this.m_undoSize = 0;
            this.m_groupCode = Action.AdjustOrg;
            this.m_index = -1;
            this.m_groupIndex = 0;
            this.m_inActionGroupExternal = false;
            this.m_inActionGroupInternal = false;
            this.m_skipUndo = false;
        }

        /// <summary>
        /// Codes 1 to 999 are rejected, so codes passed in from outside must be zero, negative, or
        /// 1000 or higher.
        /// </summary>
        internal void BeginAction(int code)
        {
            if ((code > 0) && (code < 1000))
            {
                throw new IndexOutOfRangeException();
            }
            this.BeginActionExternal((Action)code);
        }

        /// <summary>
        /// Returns true only when this call opened the group. A nested call returns false and
        /// leaves the group number and code of the open group unchanged.
        /// </summary>
        internal bool BeginActionExternal(Action code)
        {
            bool flag = false;
            if (!this.m_inActionGroupExternal)
            {
                this.m_saveChanged = this.m_af.GetChangedFlag();
                this.m_inActionGroupExternal = true;
                this.m_groupIndex++;
                this.m_groupCode = code;
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Unlike the external form, this can start again while an internal group is already open.
        /// That saves the changed counter again and moves to a new group number.
        /// </summary>
        internal void BeginActionInternal(Action code)
        {
            if (!this.m_inActionGroupExternal)
            {
                this.m_saveChanged = this.m_af.GetChangedFlag();
                this.m_inActionGroupInternal = true;
                this.m_groupIndex++;
                this.m_groupCode = code;
            }
        }

        internal bool CanRedo()
        {
            return ((this.m_canUndoRedo) && (this.m_index < (this.m_aTask.Count - 1)));
        }

        internal bool CanUndo()
        {
            return ((this.m_canUndoRedo) && (this.m_index >= 0));
        }

        internal void Clear()
        {
            this.m_aTask.Clear();
            this.m_index = -1;
            this.m_groupIndex = 0;
            this.m_inActionGroupExternal = false;
            this.m_inActionGroupInternal = false;
        }

        internal void EndAction()
        {
            this.EndActionExternal();
        }

        /// <summary>
        /// While a group was open the changed counter may have gone up once for each change. This
        /// pulls it back so the whole group counts as one change. For example, if the saved value
        /// was 4 and the counter is now 9, it gets an increment of 5 - 9 = -4 and ends at 5.
        /// </summary>
        internal void EndActionExternal()
        {
            if (this.m_inActionGroupExternal)
            {
                if (this.m_af.GetChangedFlag() > (this.m_saveChanged + 1))
                {
                    this.m_af.IncrementChangedFlag((this.m_saveChanged + 1) - this.m_af.GetChangedFlag());
                }
                this.m_inActionGroupExternal = false;
                this.m_groupCode = Action.None;
            }
        }

        /// <summary>
        /// An internal group ends only when no external group is open, so internal Begin/End pairs
        /// nested inside an external group do nothing and the external group keeps control.
        /// </summary>
        internal void EndActionInternal()
        {
            if (!this.m_inActionGroupExternal)
            {
                if (this.m_af.GetChangedFlag() > (this.m_saveChanged + 1))
                {
                    this.m_af.IncrementChangedFlag((this.m_saveChanged + 1) - this.m_af.GetChangedFlag());
                }
                this.m_inActionGroupInternal = false;
                this.m_groupCode = Action.None;
            }
        }

        internal bool IsCurrentActionGroup()
        {
            return (this.m_inActionGroupInternal || this.m_inActionGroupExternal);
        }

        /// <summary>
        /// Replays the task just above m_index, then keeps going forward while the tasks carry the
        /// same group number. Reading past the group moves m_index back one, so it always points at
        /// the last task that was replayed.
        /// </summary>
        internal void Redo()
        {
            if (m_canUndoRedo && CanRedo())
            {
                m_index++;
                Task task = (Task)m_aTask[m_index];
                task.Redo();
                m_af.IncrementChangedFlag(1);
                int group = task.GetGroupIndex();
                while (CanRedo())
                {
                    m_index++;
                    Task task2 = (Task)m_aTask[m_index];
                    if (task2.GetGroupIndex() == group)
                    {
                        task2.Redo();
                    }
                    else
                    {
                        m_index--;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Drops the newest task and moves m_index back with it. This assumes the newest task is
        /// the one at m_index; if the history is empty, RemoveAt throws.
        /// </summary>
        internal void RemoveLastTask()
        {
            m_aTask.RemoveAt(m_aTask.Count - 1);
            m_index--;
        }

        /// <summary>
        /// Recording a new task first drops every task above the current position, so once anything
        /// new is submitted the undone steps can no longer be redone.
        /// </summary>
        internal void SubmitTask(Task task)
        {
            while ((m_index + 1) < m_aTask.Count)
            {
                m_aTask.RemoveAt(m_aTask.Count - 1);
            }
            // An UndoSize of zero or less means the history has no limit. With a limit, the oldest
            // entries are removed until the new task fits, so after the add the history holds at
            // most m_undoSize tasks. For example, with a limit of 3 and m_index at 2, one task is
            // removed, m_index drops to 1, and the add brings it back to 2.
            if (m_undoSize > 0)
            {
                while (m_index >= (m_undoSize - 1))
                {
                    m_aTask.RemoveAt(0);
                    m_index--;
                }
            }
            m_aTask.Add(task);
            m_index++;
            // Outside any group each task gets a new group number of its own. Inside a group every
            // task shares the number that BeginAction set, so Undo and Redo treat them as one
            // step.
            if (!m_inActionGroupExternal && !m_inActionGroupInternal)
            {
                m_groupIndex++;
            }
            task.SetGroupIndex(m_groupIndex);
            task.SetGroupCode(m_groupCode);
        }

        /// <summary>
        /// Steps back over the whole group that ends at m_index. m_index is lowered before each
        /// Undo call, so if an Undo throws, that task already counts as undone.
        /// </summary>
        internal void Undo()
        {
            if (m_canUndoRedo && CanUndo())
            {
                Task task = (Task)m_aTask[m_index];
                m_index--;
                task.Undo();
                // The changed counter is adjusted once per group, not once per task, which matches
                // the single step EndAction allows for a group.
                m_af.IncrementChangedFlag(-1);
                int group = task.GetGroupIndex();
                while (CanUndo())
                {
                    Task task2 = (Task)m_aTask[m_index];
                    if (task2.GetGroupIndex() != group)
                    {
                        break;
                    }
                    m_index--;
                    task2.Undo();
                }
            }
        }

        internal bool CanUndoRedo
        {
            get
            {
                return this.m_canUndoRedo;
            }
            // Turning undo off also throws away all recorded history, so turning it back on starts
            // with an empty history.
            set
            {
                this.m_canUndoRedo = value;
                if (!this.m_canUndoRedo)
                {
                    this.Clear();
                }
            }
        }

        /// <summary>
        /// The code of the task that Redo would replay first, or None when there is nothing to
        /// redo.
        /// </summary>
        internal Action RedoCode
        {
            get
            {
                if (this.CanRedo())
                {
                    Task task = (Task)this.m_aTask[this.m_index + 1];
                    return task.GetCode();
                }
                return Action.None;
            }
        }

        internal bool SkipUndo
        {
            get
            {
                return this.m_skipUndo;
            }
            set
            {
                this.m_skipUndo = value;
            }
        }

        /// <summary>
        /// The code of the task that Undo would reverse first, or None when there is nothing to
        /// undo.
        /// </summary>
        internal Action UndoCode
        {
            get
            {
                if (this.CanUndo())
                {
                    Task task = (Task)this.m_aTask[this.m_index];
                    return task.GetCode();
                }
                return Action.None;
            }
        }

        internal int UndoSize
        {
            get
            {
                return this.m_undoSize;
            }
            set
            {
                this.m_undoSize = value;
            }
        }

        internal void SetSkipUndo(bool value)
        {
            this.m_skipUndo = value;
        }
        internal bool GetSkipUndo() { return this.m_skipUndo;}
        /// <summary>
        /// Marks an external group as open without saving the changed counter or moving to a new
        /// group number, so tasks submitted next join the current group number.
        /// </summary>
        internal void SetActionGroupExternalTrue()
        {
            this.m_inActionGroupExternal = true;
        }

    }

    /// <summary>
    /// Base for one reversible change. Undoman sets the group number and group code when the task
    /// is submitted.
    /// </summary>
    public abstract class Task
    {
        internal Action m_aCode = Action.None;
        protected Action m_groupCode;
        protected int m_groupIndex;
        internal Item m_iItem;

        public Task()
        {
        }

        /// <summary>
        /// The base returns AdjustOrg whatever m_aCode holds. Tasks that set only m_aCode, without
        /// overriding this, therefore all report AdjustOrg.
        /// </summary>
        internal virtual Action GetCode()
        {
            return Action.AdjustOrg;
        }

        internal Action GetGroupCode()
        {
            return this.m_groupCode;
        }

        internal int GetGroupIndex()
        {
            return this.m_groupIndex;
        }

        public virtual void Redo() 
        {
        }

        internal void SetGroupCode(Action iGroupCode)
        {
            this.m_groupCode = iGroupCode;
        }

        internal void SetGroupIndex(int iGroupIndex)
        {
            this.m_groupIndex = iGroupIndex;
        }

        public virtual void Undo() 
        {
        }

        internal Item Item
        {
            get
            {
                return this.m_iItem;
            }
            set
            {
                this.m_iItem = value;
            }
        }

		internal Action GroupCode
		{
			get
			{
				return m_groupCode;
			}
			set
			{
				m_groupCode = value;
			}
		}

		public Action Code
		{
			get
			{
				return m_aCode;
			}
			set
			{
				m_aCode = value;
			}
		}
    }

    internal class AddLinkTask : Task
    {
        private QuadaRen m_af;
        private Point m_oldPtScroll;

        private AddLinkTask()
        {
        }

        /// <summary>
        /// Keeps the scroll position as it was when the link was added. Each Redo swaps it with the
        /// current position.
        /// </summary>
        internal AddLinkTask(Link lkLink)
        {
            this.m_aCode = Action.LinkAdd;
            this.m_iItem = lkLink;
            this.m_af = this.Item.m_af;
            this.m_oldPtScroll = this.m_af.ScrollPosition;
        }

        public override void Redo()
        {
            Link link = this.m_iItem as Link;
            // When only interactive events are raised, the cancel handler is skipped and the link
            // is always added back. The after-add event is fired only in the other mode.
            if (this.m_af.m_bInteractiveEventsOnly || !this.m_af.IfCancelAddLink(link.m_org, link.m_dst))
            {
                this.m_af.AddLinkToGraph(link);
                link.InvalidateItem();
                link.InvalidateHandles();
                this.m_af.UpdateRect2(link.m_rc);
                Point scrollPosition = this.m_af.ScrollPosition;
                this.m_af.ScrollPosition = this.m_oldPtScroll;
                this.m_oldPtScroll = scrollPosition;
                if (!this.m_af.m_bInteractiveEventsOnly)
                {
                    this.m_af.FireAfteAddLinkEvent(link);
                }
            }
        }

        public override void Undo()
        {
            Link link = this.m_iItem as Link;
            if (this.m_af.m_bInteractiveEventsOnly || !this.m_af.IfCancelRemoveLink(link))
            {
                if (link.m_selected)
                {
                    link.Selected = false;
                }
                link.InvalidateItem();
                this.m_af.RemoveLinkFromGraph(link);
                this.m_af.UpdateRect_ab();
                if (!this.m_af.m_bInteractiveEventsOnly)
                {
                    this.m_af.FireAfteRemoveLinkEvent(link);
                }
            }
        }
    }

    internal class AddNodeTask : Task
    {
        private QuadaRen m_af;
        private Point m_oldPtScroll;

        private AddNodeTask()
        {
        }

        internal AddNodeTask(Node ndNode)
        {
            this.m_iItem = ndNode;
            this.m_af = this.Item.m_af;
            this.m_oldPtScroll = this.m_af.ScrollPosition;
            this.m_aCode = Action.NodeAdd;
        }

        public override void Redo()
        {
            Node node = this.m_iItem as Node;
            // SkipUndo is turned on during the call so that AddNode does not record a new task
            // while history is being replayed. The previous setting is put back afterwards.
            bool skipUndo = this.m_af.m_undo.GetSkipUndo();
            this.m_af.m_undo.SetSkipUndo(true);
            this.m_af.AddNode(node);
            this.m_af.m_undo.SetSkipUndo(skipUndo);
        }

        public override void Undo()
        {
            Node node = this.m_iItem as Node;
            bool skipUndo = this.m_af.m_undo.GetSkipUndo();
            this.m_af.m_undo.SetSkipUndo(true);
            this.m_af.RemoveNode(node);
            this.m_af.m_undo.SetSkipUndo(skipUndo);
            this.m_af.UpdateRect_ab();
            Point scrollPosition = this.m_af.ScrollPosition;
            this.m_af.ScrollPosition = this.m_oldPtScroll;
            this.m_oldPtScroll = scrollPosition;
        }
    }

    internal class DeleteLinkTask : Task
    {
        private System.Collections.ArrayList m_anChildNodeList = new System.Collections.ArrayList();
        private QuadaRen m_af;
        private int m_oldZorder;
        private Point m_pScrolPoint;

        private DeleteLinkTask()
        {
        }

        /// <summary>
        /// The link's child nodes are copied now, because removing the link could change its child
        /// collection. Redo then sets their parent back to the link.
        /// </summary>
        internal DeleteLinkTask(Link lkLink, int nZOrder)
        {
            this.m_aCode = Action.LinkRemove;
            foreach (Node node in lkLink.m_ccChildren)
            {
                this.m_anChildNodeList.Add(node);
            }
            this.m_iItem = lkLink;
            this.m_oldZorder = nZOrder;
            this.m_af = this.Item.m_af;
            this.m_pScrolPoint = this.m_af.ScrollPosition;
        }

        public override void Redo()
        {
            Link link = this.m_iItem as Link;
            if (this.m_af.m_bInteractiveEventsOnly || !this.m_af.IfCancelRemoveLink(link))
            {
                if (link.m_selected)
                {
                    link.Selected = false;
                }
                link.InvalidateItem();
                this.m_af.RemoveLinkFromGraph(link);
                this.m_af.UpdateRect_ab();
                foreach (Node node in this.m_anChildNodeList)
                {
                    node.SetParent(link);
                }
                if (!this.m_af.m_bInteractiveEventsOnly)
                {
                    this.m_af.FireAfteRemoveLinkEvent(link);
                }
            }
        }

        public override void Undo()
        {
            Link link = this.m_iItem as Link;
            if (this.m_af.m_bInteractiveEventsOnly || !this.m_af.IfCancelAddLink(link.m_org, link.m_dst))
            {
                this.m_af.AddLinkToGraph(link);
                // The link is put back at the z-order it had when it was deleted, not at the top.
                link.SetZOrder2(this.m_oldZorder);
                this.m_af.UpdateRect2(link.m_rc);
                Point scrollPosition = this.m_af.ScrollPosition;
                this.m_af.ScrollPosition = this.m_pScrolPoint;
                this.m_pScrolPoint = scrollPosition;
                if (!this.m_af.m_bInteractiveEventsOnly)
                {
                    this.m_af.FireAfteAddLinkEvent(link);
                }
            }
        }
    }

    internal class DeleteNodeTask : Task
    {
        private QuadaRen m_af;
        private Node m_node;
        private int m_oldZorder;
        private Point m_pScrollPoint;

        private DeleteNodeTask()
        {
        }

        /// <summary>
        /// nZorder is the position the node held, which Undo restores after adding the node back.
        /// </summary>
        internal DeleteNodeTask(Node ndNode, int nZorder)
        {
            this.m_aCode = Action.NodeRemove;
            this.m_iItem = ndNode;
            this.m_oldZorder = nZorder;
            this.m_af = this.Item.m_af;
            this.m_pScrollPoint = this.m_af.ScrollPosition;
        }

        public override void Redo()
        {
            Node node = this.m_iItem as Node;
            bool skipUndo = this.m_af.m_undo.GetSkipUndo();
            this.m_af.m_undo.SetSkipUndo(true);
            this.m_af.RemoveNode(node);
            this.m_af.m_undo.SetSkipUndo(skipUndo);
            this.m_af.UpdateRect_ab();
            Point scrollPosition = this.m_af.ScrollPosition;
            this.m_af.ScrollPosition = this.m_pScrollPoint;
            this.m_pScrollPoint = scrollPosition;
        }

        public override void Undo()
        {
            Node node = this.m_iItem as Node;
            bool skipUndo = this.m_af.m_undo.GetSkipUndo();
            this.m_af.m_undo.SetSkipUndo(true);
            this.m_af.AddNode(node);
            this.m_af.m_undo.SetSkipUndo(skipUndo);
            node.SetZOrder2(this.m_oldZorder);
        }
    }

    internal class ItemBackModeTask : Task
    {
        private Item m_item;
        private BackMode m_oldBackMode;

        private ItemBackModeTask()
        {
        }

        internal ItemBackModeTask(Item item)
        {
            this.m_item = item;
            this.m_oldBackMode = this.m_item.m_backMode;
        }

        /// <summary>
        /// A positive group code means the task belongs to a group, so the group's code is reported
        /// instead of the task's own kind.
        /// </summary>
        internal override Action GetCode()
        {
            if (this.m_groupCode <= 0)
            {
                return Action.BackMode;
            }
            return this.m_groupCode;
        }

        /// <summary>
        /// The task swaps the current value with the stored one, so calling Undo again performs
        /// Redo. The calls must alternate for the stored value to stay correct.
        /// </summary>
        public override void Redo()
        {
            this.Undo();
        }

        public override void Undo()
        {
            BackMode backMode = this.m_item.m_backMode;
            this.m_item.m_backMode = this.m_oldBackMode;
            this.m_item.InvalidateItem();
            this.m_oldBackMode = backMode;
        }
    }

    internal class ItemDrawColorTask : Task
    {
        private Item m_item;
        private Color m_oldValue;

        private ItemDrawColorTask()
        {
        }

        internal ItemDrawColorTask(Item item)
        {
            this.m_item = item;
            this.m_oldValue = this.m_item.m_drawColor;
        }

        internal override Action GetCode()
        {
            if (this.m_groupCode <= 0)
            {
                return Action.DrawColor;
            }
            return this.m_groupCode;
        }

        public override void Redo()
        {
            this.Undo();
        }

        public override void Undo()
        {
            Color drawColor = this.m_item.m_drawColor;
            this.m_item.m_drawColor = this.m_oldValue;
            this.m_item.InvalidateItem();
            this.m_oldValue = drawColor;
        }
    }

    internal class ItemFlagTask : Task
    {
        private Action m_code;
        private Item m_item;
        private bool m_oldValue;

        private ItemFlagTask()
        {
        }

        /// <summary>
        /// Only the four flag codes below capture an old value. Any other code leaves m_oldValue
        /// false.
        /// </summary>
        internal ItemFlagTask(Item item, Action code)
        {
            this.m_item = item;
            this.m_code = code;
            switch (this.m_code)
            {
                case Action.Hidden:
                    this.m_oldValue = this.m_item.m_hidden;
                    return;

                case Action.Logical:
                    this.m_oldValue = this.m_item.m_logical;
                    return;

                case Action.OwnerDraw:
                    this.m_oldValue = this.m_item.m_ownerDraw;
                    return;

                case Action.Selectable:
                    this.m_oldValue = this.m_item.m_selectable;
                    return;
            }
        }

        /// <summary>
        /// Reports the flag kind given to the constructor unless a positive group code was set on
        /// the task.
        /// </summary>
        internal override Action GetCode()
        {
            if (this.m_groupCode <= 0)
            {
                return this.m_code;
            }
            return this.m_groupCode;
        }

        public override void Redo()
        {
            this.Undo();
        }

        public override void Undo()
        {
            bool flag;
            switch (this.m_code)
            {
                case Action.Hidden:
                    flag = this.m_item.m_hidden;
                    this.m_item.m_hidden = this.m_oldValue;
                    this.m_item.InvalidateItem();
                    this.m_oldValue = flag;
                    return;

                case Action.Logical:
                    flag = this.m_item.m_logical;
                    this.m_item.m_logical = this.m_oldValue;
                    this.m_oldValue = flag;
                    return;

                case Action.OwnerDraw:
                    flag = this.m_item.m_ownerDraw;
                    this.m_item.m_ownerDraw = this.m_oldValue;
                    this.m_oldValue = flag;
                    return;

                case Action.Selectable:
                    flag = this.m_item.m_selectable;
                    // Selectable goes through a setter, unlike the other flags, which are written
                    // directly to the field.
                    this.m_item.SetSelectable2(this.m_oldValue);
                    this.m_oldValue = flag;
                    return;
            }
            // For a code not covered by the cases above, nothing on the item changes and the
            // stored value is reset to false.
            flag = false;
            this.m_oldValue = flag;
        }
    }

    internal class ItemAtachmentTask : Task
    {
        private int m_oldValue;
        private RectangleF m_oldRect;

        private ItemAtachmentTask()
        {
        }

        /// <summary>
        /// item must be a Node, because the casts below assume it. The old rectangle is kept only
        /// for dock, auto-size and attachment changes, since those can move or resize the node.
        /// </summary>
        internal ItemAtachmentTask(Item item, Action code)
        {
            Node node = item as Node;
            this.m_iItem = item;
            this.m_aCode = code;
            switch (code)
            {
                case Action.Dock:
                    this.m_oldRect = node.RC;
                    this.m_oldValue = (int) node.m_dsDockStyle;
                    return;

                case Action.AutoSize:
                    this.m_oldRect = node.RC;
                    this.m_oldValue = (int) node.m_autoSize;
                    return;

                case Action.Alignment:
                    this.m_oldValue = (int) node.m_alignment;
                    return;

                case Action.AttachmentStyle:
                    this.m_oldRect = node.RC;
                    this.m_oldValue = (int) node.m_asAttachmentStyle;
                    return;

                case Action.ImagePosition:
                    this.m_oldValue = (int) node.m_imagePosition;
                    return;

                case Action.GradientMode:
                    this.m_oldValue = (int) node.m_gradientMode;
                    return;

                case Action.Trimming:
                    this.m_oldValue = (int) node.m_trimming;
                    return;
            }
        }

        /// <summary>
        /// Undo swaps the old and current values, so running it again performs Redo.
        /// </summary>
        public override void Redo()
        {
            this.Undo();
        }

        public override void Undo()
        {
            Node node = this.m_iItem as Node;
            RectangleF empty = RectangleF.Empty;
            switch (this.m_aCode)
            {
                // The style is restored first and then the saved rectangle is written back over
                // the one the setter produced. Links are adjusted after that, and both the old and
                // the new area are invalidated.
                case Action.Dock:
                    DockStyle dsDockStyle = node.m_dsDockStyle;
                    node.SetDockStyle((DockStyle) this.m_oldValue);
                    this.m_oldValue = (int) dsDockStyle;
                    node.InvalidateItem();
                    empty = node.m_rc;
                    node.m_rc = this.m_oldRect;
                    node.AdjustNodeLinks();
                    this.m_oldRect = empty;
                    node.InvalidateItem();
                    break;

                case Action.AutoSize:
                    AutoSize autoSize = node.m_autoSize;
                    node.SetAutoSize2((AutoSize) this.m_oldValue);
                    this.m_oldValue = (int) autoSize;
                    node.InvalidateItem();
                    empty = node.m_rc;
                    node.m_rc = this.m_oldRect;
                    node.AdjustNodeLinks();
                    this.m_oldRect = empty;
                    node.InvalidateItem();
                    break;

                case Action.Alignment:
                    Alignment alignment = node.m_alignment;
                    node.m_alignment = (Alignment) this.m_oldValue;
                    node.InvalidateItem();
                    this.m_oldValue = (int) alignment;
                    break;

                case Action.AttachmentStyle:
                    AttachmentStyle asAttachmentStyle = node.m_asAttachmentStyle;
                    node.SetAttachmentStyle((AttachmentStyle)this.m_oldValue);
                    this.m_oldValue = (int) asAttachmentStyle;
                    node.InvalidateItem();
                    empty = node.m_rc;
                    node.m_rc = this.m_oldRect;
                    node.AdjustNodeLinks();
                    this.m_oldRect = empty;
                    node.InvalidateItem();
                    break;

                case Action.ImagePosition:
                    ImagePosition imagePosition = node.m_imagePosition;
                    node.m_imagePosition = (ImagePosition)this.m_oldValue;
                    node.InvalidateItem();
                    this.m_oldValue = (int) imagePosition;
                    break;

                case Action.GradientMode:
                    System.Drawing.Drawing2D.LinearGradientMode gradientMode = node.m_gradientMode;
                    node.m_gradientMode = (System.Drawing.Drawing2D.LinearGradientMode)this.m_oldValue;
                    node.InvalidateItem();
                    this.m_oldValue = (int) gradientMode;
                    break;

                case Action.Trimming:
                    StringTrimming trimming = node.m_trimming;
                    node.m_trimming = (StringTrimming)this.m_oldValue;
                    node.InvalidateItem();
                    this.m_oldValue = (int) trimming;
                    break;
            }
        }
    }

    internal class ItemTextColorTask : Task
    {
        private Item m_item;
        private Color m_oldValue;

        private ItemTextColorTask()
        {
        }

        internal ItemTextColorTask(Item item)
        {
            this.m_item = item;
            this.m_oldValue = this.m_item.m_textColor;
        }

        internal override Action GetCode()
        {
            if (this.m_groupCode <= 0)
            {
                return Action.TextColor;
            }
            return this.m_groupCode;
        }

        public override void Redo()
        {
            this.Undo();
        }

        public override void Undo()
        {
            Color textColor = this.m_item.m_textColor;
            this.m_item.m_textColor = this.m_oldValue;
            this.m_item.InvalidateItem();
            this.m_oldValue = textColor;
        }
    }
}
