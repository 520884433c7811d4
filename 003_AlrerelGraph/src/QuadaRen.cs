using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Resources;
using System.Windows.Forms;
using System.Xml;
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
            this.m_groupCode = Action.None;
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
            bool opened = false;
            if (!this.m_inActionGroupExternal)
            {
                this.m_saveChanged = this.m_af.GetChangedFlag();
                this.m_inActionGroupExternal = true;
                this.m_groupIndex++;
                this.m_groupCode = code;
                opened = true;
            }
            return opened;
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
                    Task nextTask = (Task)m_aTask[m_index];
                    if (nextTask.GetGroupIndex() == group)
                    {
                        nextTask.Redo();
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
                    Task prevTask = (Task)m_aTask[m_index];
                    if (prevTask.GetGroupIndex() != group)
                    {
                        break;
                    }
                    m_index--;
                    prevTask.Undo();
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
        /// The code of the group when it has one, else the task's own m_aCode, as the overrides
        /// do with their fixed codes.
        /// </summary>
        internal virtual Action GetCode()
        {
            if (this.m_groupCode > 0)
            {
                return this.m_groupCode;
            }
            return this.m_aCode;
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
                this.m_af.UpdateRectByRect(link.m_rc);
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
                this.m_af.UpdateRect();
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
            this.m_af.UpdateRect();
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
                this.m_af.UpdateRect();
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
                this.m_af.UpdateRectByRect(link.m_rc);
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
            this.m_af.UpdateRect();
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
            bool current;
            switch (this.m_code)
            {
                case Action.Hidden:
                    current = this.m_item.m_hidden;
                    this.m_item.m_hidden = this.m_oldValue;
                    this.m_item.InvalidateItem();
                    this.m_oldValue = current;
                    return;

                case Action.Logical:
                    current = this.m_item.m_logical;
                    this.m_item.m_logical = this.m_oldValue;
                    this.m_oldValue = current;
                    return;

                case Action.OwnerDraw:
                    current = this.m_item.m_ownerDraw;
                    this.m_item.m_ownerDraw = this.m_oldValue;
                    this.m_oldValue = current;
                    return;

                case Action.Selectable:
                    current = this.m_item.m_selectable;
                    // Selectable goes through a setter, unlike the other flags, which are written
                    // directly to the field.
                    this.m_item.SetSelectable2(this.m_oldValue);
                    this.m_oldValue = current;
                    return;
            }
            // For a code not covered by the cases above, nothing on the item changes and the
            // stored value is reset to false.
            this.m_oldValue = false;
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
            RectangleF rcCurrent = RectangleF.Empty;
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
                    rcCurrent = node.m_rc;
                    node.m_rc = this.m_oldRect;
                    node.AdjustNodeLinks();
                    this.m_oldRect = rcCurrent;
                    node.InvalidateItem();
                    break;

                case Action.AutoSize:
                    AutoSize autoSize = node.m_autoSize;
                    node.SetAutoSize2((AutoSize) this.m_oldValue);
                    this.m_oldValue = (int) autoSize;
                    node.InvalidateItem();
                    rcCurrent = node.m_rc;
                    node.m_rc = this.m_oldRect;
                    node.AdjustNodeLinks();
                    this.m_oldRect = rcCurrent;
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
                    rcCurrent = node.m_rc;
                    node.m_rc = this.m_oldRect;
                    node.AdjustNodeLinks();
                    this.m_oldRect = rcCurrent;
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

    /// <summary>
    /// The diagram control. It owns the nodes and links, draws them in z-order, keeps the extent
    /// of the diagram for scrolling and records every change in its Undoman.
    /// </summary>
    [Designer(typeof(QuadaRenDesigner))]
    [LicenseProvider(typeof(QuadaRenLicenseProvider))]
    public class QuadaRen : ScrollableControl
    {
        #region Nested types

        /// <summary>
        /// Keys of the exception texts; each name is also the resource key of its text in af.resx.
        /// </summary>
        internal enum ExceptionType
        {
            AdjustDst,
            AdjustOrg,
            ArgumentsNotValid,
            ChangePoints,
            DrawWidthCannotBeNegative,
            GridSizeCannotBeNegative,
            ItemAlreadyOwned,
            ItemMustBeInGraph,
            OutOfAreaError,
            ShadowSizeCannotBeNegative,
            TextMarginLimits,
            ZoomMustBePositive
        }

        public delegate void DesignModeChangeEventHandler(object sender, EventArgs e);
        public delegate void BeforeAddLinkEventHandler(object sender, BeforeAddLinkEventArgs e);
        public delegate void AfterAddLinkEventHandler(object sender, AfterAddLinkEventArgs e);
        public delegate void BeforeRemoveLinkEventHandler(object sender, BeforeRemoveLinkEventArgs e);
        public delegate void AfterRemoveLinkEventHandler(object sender, AfterRemoveLinkEventArgs e);
        public delegate void BeforeRemoveNodeEventHandler(object sender, BeforeRemoveNodeEventArgs e);
        public delegate void AfterRemoveNodeEventHandler(object sender, AfterRemoveNodeEventArgs e);
        public delegate void DrawNodeEventHandler(object sender, DrawNodeEventArgs e);
        public delegate void DrawLinkEventHandler(object sender, DrawLinkEventArgs e);
        public delegate void ExtraDataEventHandler(object sender, ExtraDataEventArgs e);

        /// <summary>
        /// The nodes of the graph in the order they were added. Removing a node through this
        /// collection removes it from the graph with its links.
        /// </summary>
        public class NodesCollection : ICollection
        {
            private QuadaRen m_af;
            private ArrayList m_alNodes = new ArrayList();

            private NodesCollection()
            {
            }

            internal NodesCollection(QuadaRen af)
            {
                m_af = af;
            }

            internal int Add(Node node)
            {
                return m_alNodes.Add(node);
            }

            /// <summary>
            /// Takes the node out of the list only; RemoveNode does the rest.
            /// </summary>
            internal void RemoveFromList(Node node)
            {
                m_alNodes.Remove(node);
            }

            /// <summary>
            /// Removes every node, and with them every link, from the graph as one undo step.
            /// </summary>
            public void Clear()
            {
                bool bGroup = m_af.m_undo.CanUndoRedo && !m_af.m_undo.IsCurrentActionGroup();
                if (bGroup)
                {
                    m_af.m_undo.BeginActionInternal(Action.ClearNodes);
                }
                for (int i = m_alNodes.Count - 1; i >= 0; i--)
                {
                    // A node removed as the child of another one is already gone from the list.
                    if (i < m_alNodes.Count)
                    {
                        m_af.RemoveNode((Node)m_alNodes[i]);
                    }
                }
                if (bGroup)
                {
                    m_af.m_undo.EndActionInternal();
                }
            }

            public bool Contains(Node node)
            {
                return m_alNodes.Contains(node);
            }

            public int IndexOf(Node node)
            {
                return m_alNodes.IndexOf(node);
            }

            /// <summary>
            /// Removes the node from the graph, with its links.
            /// </summary>
            public void Remove(Node node)
            {
                m_af.RemoveNode(node);
            }

            public Node this[int index]
            {
                get
                {
                    return (Node)m_alNodes[index];
                }
            }

            public int Count
            {
                get { return m_alNodes.Count; }
            }

            public bool IsSynchronized
            {
                get { return false; }
            }

            public object SyncRoot
            {
                get { return this; }
            }

            public void CopyTo(Array array, int index)
            {
                m_alNodes.CopyTo(array, index);
            }

            public IEnumerator GetEnumerator()
            {
                return m_alNodes.GetEnumerator();
            }
        }

        #endregion

        #region Fields

        private static ResourceManager m_rmResources = new ResourceManager("Alrerel.Graph.af", typeof(QuadaRen).Assembly);

        internal Undoman m_undo;
        internal Connect m_connect;
        internal DefNode m_defnode;
        internal DefLink m_deflink;
        internal ItemsCollection m_items;
        internal ItemsCollection m_selItems;
        internal NodesCollection m_nodes;
        internal ImagesCollection m_icImages;
        /// <summary>
        /// Size of the selection handles, in device pixels.
        /// </summary>
        internal int m_selGrabSize;
        /// <summary>
        /// Repaints of single items are suspended while this is not zero (BeginUpdate/EndUpdate).
        /// </summary>
        internal int m_repaint;
        /// <summary>
        /// Distance within which a link is hit, in world units; follows the zoom.
        /// </summary>
        internal float m_linkWidthWorld;
        internal JumpSize m_jsJumpSize;
        internal RoundedCornerSize m_rcRoundedCornerSize;
        internal bool m_inPlaceEdition;
        /// <summary>
        /// When true, the add and remove events of links fire only for changes made with the mouse.
        /// </summary>
        internal bool m_bInteractiveEventsOnly;
        internal bool m_licensed;
        internal License license;

        /// <summary>
        /// Distance within which a link is hit, in device pixels.
        /// </summary>
        private const float LinkHitWidth = 4f;
        private Zoom m_zoom;
        private Grid m_grid;
        private RectangleF m_rcGraph;
        private int m_nChangedFlag;
        private bool m_bSelChanged;
        private InPlaceTextBox m_tbInPlace;

        #endregion

        #region Construction and destruction

        public QuadaRen()
        {
            m_licensed = LicenseManager.IsValid(typeof(QuadaRen), this, out license);

            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
                ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.Selectable, true);
            BackColor = SystemColors.Window;
            AutoScroll = true;

            m_undo = new Undoman(this);
            m_connect = new Connect(this);
            m_items = new ItemsCollection();
            m_items.ClearColl += new ItemsCollection.ClearCollEventHandler(items_ClearColl);
            m_items.RemoveAtIndex += new ItemsCollection.RemoveAtIndexEventHandler(items_RemoveAtIndex);
            m_selItems = new ItemsCollection();
            m_selItems.ClearColl += new ItemsCollection.ClearCollEventHandler(selItems_ClearColl);
            m_selItems.RemoveAtIndex += new ItemsCollection.RemoveAtIndexEventHandler(selItems_RemoveAtIndex);
            m_nodes = new NodesCollection(this);
            m_icImages = new ImagesCollection();
            m_defnode = new DefNode();
            m_defnode.Change += new DefNode.ChangeEventHandler(def_Change);
            m_deflink = new DefLink();
            m_deflink.Change += new DefLink.ChangeEventHandler(def_Change);
            m_grid = new Grid();
            m_grid.Change += new Grid.ChangeEventHandler(grid_Change);
            m_zoom = new Zoom();
            m_zoom.Change += new Zoom.ChangeEventHandler(zoom_Change);

            m_selGrabSize = 6;
            m_linkWidthWorld = LinkHitWidth;
            m_jsJumpSize = JumpSize.Medium;
            m_rcRoundedCornerSize = RoundedCornerSize.Medium;
            m_repaint = 0;
            m_rcGraph = new RectangleF(0f, 0f, 0f, 0f);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && license != null)
            {
                license.Dispose();
                license = null;
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised in design mode when the defaults that the designer's sample diagram uses change.
        /// </summary>
        public event DesignModeChangeEventHandler DesignModeChange;
        /// <summary>
        /// Raised before a link is added; setting Cancel.Cancel keeps it out of the graph.
        /// </summary>
        public event BeforeAddLinkEventHandler BeforeAddLink;
        public event AfterAddLinkEventHandler AfterAddLink;
        /// <summary>
        /// Raised before a link is removed; setting Cancel.Cancel keeps it in the graph.
        /// </summary>
        public event BeforeRemoveLinkEventHandler BeforeRemoveLink;
        public event AfterRemoveLinkEventHandler AfterRemoveLink;
        /// <summary>
        /// Raised before a node is removed; setting Cancel.Cancel keeps it in the graph.
        /// </summary>
        public event BeforeRemoveNodeEventHandler BeforeRemoveNode;
        public event AfterRemoveNodeEventHandler AfterRemoveNode;
        /// <summary>
        /// Raised when the selection has changed.
        /// </summary>
        public event EventHandler SelectionChanged;
        /// <summary>
        /// Raised for a node with OwnerDraw set; the handler draws and sets the parts left to the control.
        /// </summary>
        public event DrawNodeEventHandler DrawNode;
        /// <summary>
        /// Raised for a link with OwnerDraw set; the handler draws and sets the parts left to the control.
        /// </summary>
        public event DrawLinkEventHandler DrawLink;
        /// <summary>
        /// Raised at the end of each node written to XML, to add the host's own elements.
        /// </summary>
        public event ExtraDataEventHandler NodeExtraDataWriting;
        /// <summary>
        /// Raised for each element of a node that the node itself does not read.
        /// </summary>
        public event ExtraDataEventHandler NodeExtraDataReading;
        public event ExtraDataEventHandler LinkExtraDataWriting;
        public event ExtraDataEventHandler LinkExtraDataReading;

        #endregion

        #region Properties

        /// <summary>
        /// Every node and link of the graph in z-order, the last one drawn on top.
        /// </summary>
        [Browsable(false)]
        public ItemsCollection Items
        {
            get { return m_items; }
        }

        /// <summary>
        /// The selected items; the first one is the primary selection.
        /// </summary>
        [Browsable(false)]
        public ItemsCollection SelectedItems
        {
            get { return m_selItems; }
        }

        /// <summary>
        /// The nodes of the graph.
        /// </summary>
        [Browsable(false)]
        public NodesCollection Nodes
        {
            get { return m_nodes; }
        }

        /// <summary>
        /// The default node: new nodes take its values and XML leaves out what equals them.
        /// </summary>
        [Category("Defaults")]
        public DefNode DefNodeProp
        {
            get { return m_defnode; }
        }

        /// <summary>
        /// The images that Node.ImageIndex indexes.
        /// </summary>
        [Category("Appearance")]
        public ImagesCollection Images
        {
            get { return m_icImages; }
        }

        /// <summary>
        /// The zoom of the view; world units are device pixels at zoom 1.
        /// </summary>
        [Category("Appearance")]
        public Zoom Zoom
        {
            get { return m_zoom; }
            set
            {
                if (value != null && !m_zoom.Equals(value) && !IfCancelUpdating("Zoom", m_zoom, value))
                {
                    Zoom old = m_zoom;
                    m_zoom.Change -= new Zoom.ChangeEventHandler(zoom_Change);
                    m_zoom = value;
                    m_zoom.Change += new Zoom.ChangeEventHandler(zoom_Change);
                    zoom_Change(m_zoom, EventArgs.Empty);
                    FireUpdated("Zoom", old, value);
                }
            }
        }

        /// <summary>
        /// The grid drawn under the diagram and used to snap moved nodes.
        /// </summary>
        [Category("Appearance")]
        public Grid Grid
        {
            get { return m_grid; }
            set
            {
                if (value != null && value != m_grid && !IfCancelUpdating("Grid", m_grid, value))
                {
                    Grid old = m_grid;
                    m_grid.Change -= new Grid.ChangeEventHandler(grid_Change);
                    m_grid = value;
                    m_grid.Change += new Grid.ChangeEventHandler(grid_Change);
                    Invalidate();
                    FireUpdated("Grid", old, value);
                }
            }
        }

        /// <summary>
        /// Size of the arcs drawn where links with a jump cross earlier links.
        /// </summary>
        [Category("Appearance"), DefaultValue(JumpSize.Medium)]
        public JumpSize JumpSize
        {
            get { return m_jsJumpSize; }
            set
            {
                if (m_jsJumpSize != value && !IfCancelUpdating("JumpSize", m_jsJumpSize, value))
                {
                    JumpSize old = m_jsJumpSize;
                    m_jsJumpSize = value;
                    Invalidate();
                    FireUpdated("JumpSize", old, value);
                }
            }
        }

        /// <summary>
        /// Size of the rounded corners of links whose Line has RoundedCorner set.
        /// </summary>
        [Category("Appearance"), DefaultValue(RoundedCornerSize.Medium)]
        public RoundedCornerSize RoundedCornerSize
        {
            get { return m_rcRoundedCornerSize; }
            set
            {
                if (m_rcRoundedCornerSize != value && !IfCancelUpdating("RoundedCornerSize", m_rcRoundedCornerSize, value))
                {
                    RoundedCornerSize old = m_rcRoundedCornerSize;
                    m_rcRoundedCornerSize = value;
                    Invalidate();
                    FireUpdated("RoundedCornerSize", old, value);
                }
            }
        }

        /// <summary>
        /// When true, the add and remove events of links fire only for changes made with the mouse.
        /// </summary>
        [Category("Behavior"), DefaultValue(false)]
        public bool InteractiveEventsOnly
        {
            get { return m_bInteractiveEventsOnly; }
            set { m_bInteractiveEventsOnly = value; }
        }

        /// <summary>
        /// The extent of the diagram in world units; it always holds the origin.
        /// </summary>
        [Browsable(false)]
        public RectangleF GraphRect
        {
            get { return m_rcGraph; }
        }

        /// <summary>
        /// The scroll offset in device pixels. Setting a position beyond the scrollable region pads
        /// the region so the position can be reached.
        /// </summary>
        [Browsable(false)]
        public Point ScrollPosition
        {
            get
            {
                Point pt = AutoScrollPosition;
                return new Point(-pt.X, -pt.Y);
            }
            set
            {
                Point pt = new Point(Math.Max(value.X, 0), Math.Max(value.Y, 0));
                Size szMin = AutoScrollMinSize;
                Size szClient = ClientSize;
                Size szNeed = new Size(Math.Max(szMin.Width, pt.X + szClient.Width), Math.Max(szMin.Height, pt.Y + szClient.Height));
                if (szNeed != szMin)
                {
                    AutoScrollMinSize = szNeed;
                }
                AutoScrollPosition = pt;
                Invalidate();
            }
        }

        /// <summary>
        /// Whether changes are recorded for undo now.
        /// </summary>
        internal bool UndoAllowed
        {
            get { return m_undo.CanUndoRedo && !m_undo.SkipUndo; }
        }

        /// <summary>
        /// True when one world unit is one device pixel, so images can be drawn at whole pixels.
        /// </summary>
        internal bool IsOnePixelUnit
        {
            get { return m_zoom.X == 1f && m_zoom.Y == 1f; }
        }

        #endregion

        #region Nodes and links

        /// <summary>
        /// Adds a node to the graph.
        /// </summary>
        /// <exception cref="QuadaRenException">The node already belongs to a graph.</exception>
        public void AddNode(Node node)
        {
            if (node.Existing)
            {
                throw new QuadaRenException(GetExceptionText(ExceptionType.ItemAlreadyOwned));
            }
            node.m_af = this;
            m_nodes.Add(node);
            m_items.Add(node);
            node.AdjustNodeSize();
            UpdateRectByRect(node.GetShadowRect());
            node.InvalidateItem();
            if (UndoAllowed)
            {
                m_undo.SubmitTask(new AddNodeTask(node));
            }
            // Undo and redo replay this with SkipUndo set and count the change themselves.
            if (!m_undo.SkipUndo)
            {
                IncrementChangedFlag(1);
            }
        }

        /// <summary>
        /// Removes a node from the graph with its links, and with its children when its
        /// RemoveChildren is set, as one undo step.
        /// </summary>
        public void RemoveNode(Node node)
        {
            if (!node.Existing || node.m_af != this)
            {
                return;
            }
            BeforeRemoveNodeEventArgs eBefore = new BeforeRemoveNodeEventArgs(node);
            if (BeforeRemoveNode != null)
            {
                BeforeRemoveNode(this, eBefore);
            }
            if (eBefore.Cancel.Cancel)
            {
                return;
            }
            bool bGroup = m_undo.CanUndoRedo && !m_undo.IsCurrentActionGroup();
            if (bGroup)
            {
                m_undo.BeginActionInternal(Action.NodeRemove);
            }
            // The links go first, so undo brings the node back before its links.
            ArrayList alLinks = new ArrayList(node.m_aLinks);
            foreach (Link link in alLinks)
            {
                if (link.Existing)
                {
                    RemoveLink(link);
                }
            }
            if (node.m_bRemoveChildren)
            {
                for (int i = node.m_ccChildren.Count - 1; i >= 0; i--)
                {
                    RemoveNode(node.m_ccChildren[i]);
                }
            }
            if (node.m_selected)
            {
                node.Selected = false;
            }
            node.InvalidateItem();
            if (UndoAllowed)
            {
                m_undo.SubmitTask(new DeleteNodeTask(node, node.ZOrder));
            }
            m_nodes.RemoveFromList(node);
            m_items.Remove(node);
            node.m_af = null;
            UpdateRect();
            if (!m_undo.SkipUndo)
            {
                IncrementChangedFlag(1);
            }
            if (bGroup)
            {
                m_undo.EndActionInternal();
            }
            if (AfterRemoveNode != null)
            {
                AfterRemoveNode(this, new AfterRemoveNodeEventArgs(node));
            }
        }

        /// <summary>
        /// Adds a link from org to dst.
        /// </summary>
        /// <exception cref="QuadaRenException">The link already belongs to a graph.</exception>
        public void AddLink(Link link, Node org, Node dst)
        {
            if (link.Existing)
            {
                throw new QuadaRenException(GetExceptionText(ExceptionType.ItemAlreadyOwned));
            }
            AddUnownedLink(link, org, dst);
        }

        /// <summary>
        /// Adds a link that belongs to no graph: joins it to its nodes, builds its points and
        /// records the change.
        /// </summary>
        internal void AddUnownedLink(Link link, Node org, Node dst)
        {
            AddUnownedLink(link, org, dst, !m_bInteractiveEventsOnly);
        }

        /// <summary>
        /// AddUnownedLink with the add events raised or not.
        /// </summary>
        private void AddUnownedLink(Link link, Node org, Node dst, bool bEvents)
        {
            if (bEvents && IfCancelAddLink(org, dst))
            {
                return;
            }
            link.m_org = org;
            link.m_dst = dst;
            AddLinkToGraph(link);
            link.InitPoints();
            if (link.m_line.HVStyle)
            {
                link.ChangeLineStyle();
            }
            link.CalcRect();
            UpdateRectByRect(link.m_rcSeg);
            link.InvalidateItem();
            if (UndoAllowed)
            {
                m_undo.SubmitTask(new AddLinkTask(link));
            }
            if (!m_undo.SkipUndo)
            {
                IncrementChangedFlag(1);
            }
            if (bEvents)
            {
                FireAfteAddLinkEvent(link);
            }
        }

        /// <summary>
        /// Removes a link from the graph, with its children when its RemoveChildren is set.
        /// </summary>
        public void RemoveLink(Link link)
        {
            if (!link.Existing || link.m_af != this)
            {
                return;
            }
            if (!m_bInteractiveEventsOnly && IfCancelRemoveLink(link))
            {
                return;
            }
            bool bGroup = m_undo.CanUndoRedo && !m_undo.IsCurrentActionGroup() && link.m_bRemoveChildren && link.m_ccChildren.Count > 0;
            if (bGroup)
            {
                m_undo.BeginActionInternal(Action.LinkRemove);
            }
            if (link.m_bRemoveChildren)
            {
                for (int i = link.m_ccChildren.Count - 1; i >= 0; i--)
                {
                    RemoveNode(link.m_ccChildren[i]);
                }
            }
            // The task reads the link's place and children, so it is made before the removal.
            if (UndoAllowed)
            {
                m_undo.SubmitTask(new DeleteLinkTask(link, link.ZOrder));
            }
            if (link.m_selected)
            {
                link.Selected = false;
            }
            link.InvalidateItem();
            RemoveLinkFromGraph(link);
            if (!m_undo.SkipUndo)
            {
                IncrementChangedFlag(1);
            }
            if (bGroup)
            {
                m_undo.EndActionInternal();
            }
            if (!m_bInteractiveEventsOnly)
            {
                FireAfteRemoveLinkEvent(link);
            }
        }

        /// <summary>
        /// Puts back a link that keeps its nodes and points; no undo, no event.
        /// </summary>
        internal void AddLinkToGraph(Link link)
        {
            link.m_af = this;
            // A reflexive link goes into its node's list twice, one after the other.
            link.m_org.m_aLinks.Add(link);
            link.m_dst.m_aLinks.Add(link);
            m_items.Add(link);
        }

        /// <summary>
        /// Takes a link out of the graph; it keeps its nodes and points for undo.
        /// </summary>
        internal void RemoveLinkFromGraph(Link link)
        {
            link.m_org.m_aLinks.Remove(link);
            link.m_dst.m_aLinks.Remove(link);
            m_items.Remove(link);
            link.m_af = null;
        }

        internal bool IfCancelAddLink(Node org, Node dst)
        {
            BeforeAddLinkEventArgs e = new BeforeAddLinkEventArgs(org, dst);
            if (BeforeAddLink != null)
            {
                BeforeAddLink(this, e);
            }
            return e.Cancel.Cancel;
        }

        internal bool IfCancelRemoveLink(Link link)
        {
            BeforeRemoveLinkEventArgs e = new BeforeRemoveLinkEventArgs(link);
            if (BeforeRemoveLink != null)
            {
                BeforeRemoveLink(this, e);
            }
            return e.Cancel.Cancel;
        }

        internal void FireAfteAddLinkEvent(Link link)
        {
            if (AfterAddLink != null)
            {
                AfterAddLink(this, new AfterAddLinkEventArgs(link));
            }
        }

        internal void FireAfteRemoveLinkEvent(Link link)
        {
            if (AfterRemoveLink != null)
            {
                AfterRemoveLink(this, new AfterRemoveLinkEventArgs(link));
            }
        }

        private void items_ClearColl(object sender, EventArgs e)
        {
            m_nodes.Clear();
        }

        private void items_RemoveAtIndex(object sender, RemoveAtIndexEventArgs e)
        {
            Item item = m_items[e.Index];
            if (item is Node)
            {
                RemoveNode((Node)item);
            }
            else
            {
                RemoveLink((Link)item);
            }
        }

        private void selItems_ClearColl(object sender, EventArgs e)
        {
            ArrayList alSelected = new ArrayList(m_selItems);
            foreach (Item item in alSelected)
            {
                item.Selected = false;
            }
        }

        private void selItems_RemoveAtIndex(object sender, RemoveAtIndexEventArgs e)
        {
            m_selItems[e.Index].Selected = false;
        }

        #endregion

        #region Extent and scrolling

        /// <summary>
        /// Recomputes the extent from every item, so it may shrink.
        /// </summary>
        public void UpdateRect()
        {
            RectangleF rc = new RectangleF(0f, 0f, 0f, 0f);
            foreach (Item item in m_items)
            {
                RectangleF rcItem = (item is Node) ? ((Node)item).GetShadowRect() : ((Link)item).m_rcSeg;
                rc = RectangleF.Union(rc, rcItem);
            }
            m_rcGraph = rc;
            UpdateScrollSize();
        }

        /// <summary>
        /// Grows the extent to hold rc.
        /// </summary>
        internal void UpdateRectByRect(RectangleF rc)
        {
            if (!m_rcGraph.Contains(rc))
            {
                m_rcGraph = RectangleF.Union(m_rcGraph, rc);
                UpdateScrollSize();
            }
        }

        private void UpdateScrollSize()
        {
            AutoScrollMinSize = new Size((int)Math.Ceiling(m_rcGraph.Right * m_zoom.X), (int)Math.Ceiling(m_rcGraph.Bottom * m_zoom.Y));
        }

        /// <summary>
        /// The visible part of the diagram in world units.
        /// </summary>
        public Rectangle GetClientRectangleInWorldCoordinates()
        {
            Point pt = ScrollPosition;
            Size sz = ClientSize;
            return Rectangle.Round(new RectangleF(pt.X / m_zoom.X, pt.Y / m_zoom.Y, sz.Width / m_zoom.X, sz.Height / m_zoom.Y));
        }

        /// <summary>
        /// True when rc lies wholly outside the visible area, so nothing in it can show.
        /// </summary>
        internal bool IsOutsideClientArea(RectangleF rc)
        {
            return !rc.IntersectsWith(GetClientRectangleInWorldCoordinates());
        }

        #endregion

        #region Coordinates

        /// <summary>
        /// Sets g to draw and measure in world units: the zoom, then the scroll offset.
        /// </summary>
        internal void CoordinatesDeviceToWorld(Graphics g)
        {
            Point pt = AutoScrollPosition;
            g.PageUnit = GraphicsUnit.Pixel;
            g.ResetTransform();
            g.TranslateTransform(pt.X, pt.Y);
            g.ScaleTransform(m_zoom.X, m_zoom.Y);
        }

        /// <summary>
        /// Sets g back to device pixels.
        /// </summary>
        internal void CoordinatesWorldToDevice(Graphics g)
        {
            g.PageUnit = GraphicsUnit.Pixel;
            g.ResetTransform();
        }

        internal static float GetPicOffset(Graphics g, float devicePixels)
        {
            return Misc.DistanceDeviceToWorld(g, devicePixels);
        }

        internal static Rectangle GetFrameRect(Graphics g, Rectangle rect)
        {
            return Rectangle.Round(Misc.RectFWorldToDevice(g, rect));
        }

        internal static SizeF GetFrameSizeF(Graphics g, SizeF pixelSize)
        {
            return Misc.SizeDeviceToPage(g, pixelSize);
        }

        #endregion

        #region Painting

        /// <summary>
        /// Suspends the repaints of single items until the matching EndUpdate.
        /// </summary>
        public void BeginUpdate()
        {
            m_repaint++;
        }

        /// <summary>
        /// Ends a BeginUpdate; the last one repaints the control.
        /// </summary>
        public void EndUpdate()
        {
            if (m_repaint > 0 && --m_repaint == 0)
            {
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            CoordinatesDeviceToWorld(g);
            if (m_grid.m_draw)
            {
                Rectangle rcWorld = GetClientRectangleInWorldCoordinates();
                rcWorld.Inflate(1, 1);
                m_grid.DrawPageGrid(g, rcWorld);
            }
            foreach (Item item in m_items)
            {
                if (item.m_hidden)
                {
                    continue;
                }
                Link link = item as Link;
                if (link != null && link.m_Shadow.m_style != ShadowStyle.None)
                {
                    float width = Misc.DistanceDeviceToWorld(g, (link.m_drawWidth == 0) ? 1 : link.m_drawWidth);
                    link.m_Shadow.Draw(g, link.GetPath(), false, width);
                }
                item.Draw(g);
            }
            // The primary selection is drawn last, on top of the others.
            for (int i = m_selItems.Count - 1; i >= 0; i--)
            {
                Item item = m_selItems[i];
                if (!item.m_hidden)
                {
                    DrawSelection(g, item, i == 0);
                }
            }
            if (m_maAction == MouseAction.NewLink && m_bActionStarted)
            {
                Pen pen = new Pen(SystemColors.WindowText, Misc.DistanceDeviceToWorld(g, 1f));
                pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                g.DrawLine(pen, Misc.CenterPoint(m_itemDown.m_rc), m_ptLinkEnd);
                pen.Dispose();
            }
        }

        /// <summary>
        /// Draws the selection frame and the handles of a node, or the point handles of a link.
        /// The primary selection has filled handles.
        /// </summary>
        private void DrawSelection(Graphics g, Item item, bool bPrimary)
        {
            if (item is Node)
            {
                ((Node)item).DrawSelectionFrame(g);
            }
            PointF[] aptHandles = GetHandleDevicePoints(g, item);
            CoordinatesWorldToDevice(g);
            Brush brush = bPrimary ? SystemBrushes.Highlight : SystemBrushes.Window;
            for (int i = 0; i < aptHandles.Length; i++)
            {
                PointF pt = aptHandles[i];
                Rectangle rc = new Rectangle((int)Math.Round(pt.X) - m_selGrabSize / 2, (int)Math.Round(pt.Y) - m_selGrabSize / 2, m_selGrabSize, m_selGrabSize);
                // The centre handle of a node, which draws new links, is round.
                if (item is Node && i == Node.HandlesNode)
                {
                    g.FillEllipse(brush, rc);
                    g.DrawEllipse(SystemPens.WindowText, rc);
                }
                else
                {
                    g.FillRectangle(brush, rc);
                    g.DrawRectangle(SystemPens.WindowText, rc);
                }
            }
            CoordinatesDeviceToWorld(g);
        }

        /// <summary>
        /// The handles of a selected item in device pixels, g being in world units: the eight
        /// frame handles of a node and its centre, or the points of a link with the middles of its segments where
        /// new points are allowed, in the order Link.InvalidateHandles uses.
        /// </summary>
        private PointF[] GetHandleDevicePoints(Graphics g, Item item)
        {
            PointF[] apt;
            Node node = item as Node;
            if (node != null)
            {
                // GetHandlePoints maps its result with Graphics.TransformPoints, which the
                // libgdiplus of Mono leaves undone; given device units it returns world points on
                // every platform, which are mapped here.
                CoordinatesWorldToDevice(g);
                apt = node.GetHandlePoints(g);
                CoordinatesDeviceToWorld(g);
            }
            else
            {
                Link link = (Link)item;
                if (!link.m_line.NewPointsAllowed)
                {
                    apt = (PointF[])link.m_aptf.Clone();
                }
                else
                {
                    apt = new PointF[2 * link.m_aptf.Length - 1];
                    for (int i = 0; i < apt.Length; i++)
                    {
                        apt[i] = ((i % 2) == 0) ? link.m_aptf[i / 2] : Misc.MiddlePoint(link.m_aptf[i / 2], link.m_aptf[i / 2 + 1]);
                    }
                }
            }
            for (int i = 0; i < apt.Length; i++)
            {
                apt[i] = Misc.PointWorldToDevice(g, apt[i]);
            }
            return apt;
        }

        /// <summary>
        /// Raises DrawNode for an owner-drawn node and returns the parts the node still draws.
        /// </summary>
        internal NodeDrawFlags GetNodeDrawFlags(Graphics g, Node node)
        {
            DrawNodeEventArgs e = new DrawNodeEventArgs(g, node, NodeDrawFlags.Shadow | NodeDrawFlags.Fill |
                NodeDrawFlags.Shape | NodeDrawFlags.Image | NodeDrawFlags.Text);
            if (DrawNode != null)
            {
                DrawNode(this, e);
            }
            return e.Flags;
        }

        /// <summary>
        /// Raises DrawLink for an owner-drawn link and returns the parts the link still draws.
        /// </summary>
        internal LinkDrawFlags GetLinkDrawFlags(Graphics g, Link link)
        {
            DrawLinkEventArgs e = new DrawLinkEventArgs(g, link, LinkDrawFlags.Shape | LinkDrawFlags.Arrows | LinkDrawFlags.Text);
            if (DrawLink != null)
            {
                DrawLink(this, e);
            }
            return e.Flags;
        }

        private void zoom_Change(object sender, EventArgs e)
        {
            m_linkWidthWorld = LinkHitWidth / Math.Min(m_zoom.X, m_zoom.Y);
            // Link bounds hold widths measured in device pixels, so they change with the zoom.
            foreach (Item item in m_items)
            {
                if (item is Link)
                {
                    ((Link)item).CalcRect();
                }
            }
            UpdateRect();
            Invalidate();
        }

        private void grid_Change(object sender, EventArgs e)
        {
            Invalidate();
        }

        private void def_Change(object sender, EventArgs e)
        {
            if (DesignMode && DesignModeChange != null)
            {
                DesignModeChange(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Hit testing

        /// <summary>
        /// The topmost visible item of the set under pt, in world units, or null.
        /// </summary>
        internal Item GetItemByPoint(PointF pt, ItemSet set)
        {
            return (set == ItemSet.Nodes) ? GetItemAt(pt, true) : null;
        }

        /// <summary>
        /// The topmost visible node, or node or link, under pt in world units, or null.
        /// </summary>
        private Item GetItemAt(PointF pt, bool bNodesOnly)
        {
            for (int i = m_items.Count - 1; i >= 0; i--)
            {
                Item item = m_items[i];
                if (!item.m_hidden && ((item is Node) ? ((Node)item).HitTest(pt) : !bNodesOnly && ((Link)item).HitTest(pt)))
                {
                    return item;
                }
            }
            return null;
        }

        #endregion

        #region Mouse editing

        /// <summary>
        /// What a press of the left button started.
        /// </summary>
        private enum MouseAction
        {
            None,
            Move,
            Resize,
            Stretch,
            NewLink
        }

        private MouseAction m_maAction = MouseAction.None;
        /// <summary>
        /// True once the mouse has moved far enough for the action to change the diagram.
        /// </summary>
        private bool m_bActionStarted;
        private bool m_bMouseTracking;
        private Item m_itemDown;
        private Point m_ptDown;
        private PointF m_ptDownWorld;
        /// <summary>
        /// The handle dragged: a node's frame handle, or the index of a link's point.
        /// </summary>
        private int m_nHandle;
        /// <summary>
        /// True when the dragged link handle is the middle of a segment, where a point is inserted.
        /// </summary>
        private bool m_bNewPoint;
        private RectangleF m_rcStart;
        private ArrayList m_alMoved = new ArrayList();
        /// <summary>
        /// The end of the line shown while a new link is drawn, in world units.
        /// </summary>
        private PointF m_ptLinkEnd;

        private PointF DeviceToWorld(Point pt)
        {
            Point ptScroll = ScrollPosition;
            return new PointF((pt.X + ptScroll.X) / m_zoom.X, (pt.Y + ptScroll.Y) / m_zoom.Y);
        }

        private PointF Snap(PointF pt)
        {
            return m_grid.m_snap ? m_grid.Adjust(pt) : pt;
        }

        /// <summary>
        /// Finds the handle of a selected item under the device point pt; the primary selection
        /// is tried first.
        /// </summary>
        private bool GetHandleAt(Point pt, out Item itemHit, out int nHandle)
        {
            Graphics g = CreateGraphics();
            CoordinatesDeviceToWorld(g);
            try
            {
                foreach (Item item in m_selItems)
                {
                    PointF[] apt = GetHandleDevicePoints(g, item);
                    for (int i = 0; i < apt.Length; i++)
                    {
                        if (Math.Abs(apt[i].X - pt.X) <= m_selGrabSize / 2 + 1 && Math.Abs(apt[i].Y - pt.Y) <= m_selGrabSize / 2 + 1)
                        {
                            itemHit = item;
                            nHandle = i;
                            return true;
                        }
                    }
                }
            }
            finally
            {
                g.Dispose();
            }
            itemHit = null;
            nHandle = -1;
            return false;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            Focus();
            m_bMouseTracking = true;
            m_bActionStarted = false;
            m_maAction = MouseAction.None;
            m_ptDown = e.Location;
            m_ptDownWorld = DeviceToWorld(e.Location);
            Item item;
            int nHandle;
            if (GetHandleAt(e.Location, out item, out nHandle))
            {
                m_itemDown = item;
                Node node = item as Node;
                if (node != null)
                {
                    // The eight frame handles resize; the centre one draws a new link.
                    if (nHandle < Node.HandlesNode && (node.m_xSizeable || node.m_ySizeable))
                    {
                        m_maAction = MouseAction.Resize;
                        m_nHandle = nHandle;
                        m_rcStart = node.m_rc;
                    }
                    else if (nHandle == Node.HandlesNode && node.m_outLinkable)
                    {
                        m_maAction = MouseAction.NewLink;
                        m_ptLinkEnd = m_ptDownWorld;
                    }
                }
                else
                {
                    Link link = (Link)item;
                    m_bNewPoint = link.m_line.NewPointsAllowed && (nHandle % 2) == 1;
                    m_nHandle = link.m_line.NewPointsAllowed ? (nHandle + 1) / 2 : nHandle;
                    if (link.m_stretchable && !(m_bNewPoint && link.m_rigid))
                    {
                        m_maAction = MouseAction.Stretch;
                    }
                }
                return;
            }
            item = GetItemAt(m_ptDownWorld, false);
            m_itemDown = item;
            bool bAdd = (ModifierKeys & (Keys.Control | Keys.Shift)) != Keys.None;
            if (item == null)
            {
                if (!bAdd)
                {
                    m_selItems.Clear();
                }
                return;
            }
            if (bAdd)
            {
                item.Selected = !item.m_selected;
                return;
            }
            if (!item.m_selected)
            {
                m_selItems.Clear();
                item.Selected = true;
            }
            if (item is Node && item.m_selected)
            {
                m_maAction = MouseAction.Move;
                m_rcStart = item.m_rc;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (m_maAction == MouseAction.None)
            {
                return;
            }
            PointF pt = DeviceToWorld(e.Location);
            if (!m_bActionStarted)
            {
                Size szDrag = SystemInformation.DragSize;
                if (Math.Abs(e.X - m_ptDown.X) < szDrag.Width && Math.Abs(e.Y - m_ptDown.Y) < szDrag.Height)
                {
                    return;
                }
                m_bActionStarted = true;
                StartAction();
            }
            switch (m_maAction)
            {
                case MouseAction.Move:
                    MoveSelection(pt);
                    break;
                case MouseAction.Resize:
                    ResizeNode(pt);
                    break;
                case MouseAction.Stretch:
                    StretchLink(Snap(pt));
                    break;
                case MouseAction.NewLink:
                    m_ptLinkEnd = pt;
                    Invalidate();
                    break;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left && m_bActionStarted)
            {
                PointF pt = DeviceToWorld(e.Location);
                switch (m_maAction)
                {
                    case MouseAction.Move:
                    case MouseAction.Resize:
                        foreach (Item item in m_items)
                        {
                            item.m_drag = false;
                        }
                        UpdateRect();
                        IncrementChangedFlag(1);
                        m_undo.EndActionInternal();
                        break;
                    case MouseAction.Stretch:
                        EndStretch(Snap(pt));
                        break;
                    case MouseAction.NewLink:
                        Invalidate();
                        Node dst = GetItemByPoint(pt, ItemSet.Nodes) as Node;
                        Node org = (Node)m_itemDown;
                        if (dst != null && dst.m_inLinkable && !org.IsOriginOf(dst))
                        {
                            AddUnownedLink(new Link(m_deflink), org, dst, true);
                        }
                        break;
                }
            }
            m_maAction = MouseAction.None;
            m_bActionStarted = false;
            m_bMouseTracking = false;
            if (m_bSelChanged)
            {
                SetSelChangedFlag(true);
            }
        }

        /// <summary>
        /// A double-click on a node whose LabelEdit is set opens its in-place text box.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            Node node = GetItemAt(DeviceToWorld(e.Location), false) as Node;
            if (node != null && node.m_labelEdit)
            {
                node.BeginEdit();
            }
        }

        /// <summary>
        /// Records for undo what a move, a resize or a stretch is about to change.
        /// </summary>
        private void StartAction()
        {
            switch (m_maAction)
            {
                case MouseAction.Move:
                    m_undo.BeginActionInternal(Action.NodeMove);
                    m_alMoved.Clear();
                    foreach (Item item in m_selItems)
                    {
                        Node node = item as Node;
                        if (node != null && (node.m_xMoveable || node.m_yMoveable) && !node.IfDockable())
                        {
                            m_alMoved.Add(node);
                        }
                    }
                    SubmitMoveTasks(m_alMoved, Action.NodeMove);
                    break;
                case MouseAction.Resize:
                    m_undo.BeginActionInternal(Action.NodeResize);
                    m_alMoved.Clear();
                    m_alMoved.Add(m_itemDown);
                    SubmitMoveTasks(m_alMoved, Action.NodeResize);
                    break;
                case MouseAction.Stretch:
                    Link link = (Link)m_itemDown;
                    if (UndoAllowed)
                    {
                        m_undo.SubmitTask(new StretchLinkTask(link));
                    }
                    link.m_aptfStart = (PointF[])link.m_aptf.Clone();
                    if (m_bNewPoint)
                    {
                        link.InvalidateHandles();
                        link.m_aptf = link.InsetOnePoint(m_ptDownWorld, m_nHandle - 1);
                    }
                    break;
            }
        }

        /// <summary>
        /// The nodes first, then their links, so undo puts the links' points back last and
        /// exactly. A link whose two nodes both move is dragged whole.
        /// </summary>
        private void SubmitMoveTasks(ArrayList alNodes, Action code)
        {
            ArrayList alLinks = new ArrayList();
            foreach (Node node in alNodes)
            {
                if (UndoAllowed)
                {
                    m_undo.SubmitTask(new NodeMoveTask(node, code));
                }
                foreach (Link link in node.m_aLinks)
                {
                    if (!alLinks.Contains(link))
                    {
                        alLinks.Add(link);
                        link.m_drag = code == Action.NodeMove && alNodes.Contains(link.m_org) && alNodes.Contains(link.m_dst);
                    }
                }
            }
            if (UndoAllowed)
            {
                foreach (Link link in alLinks)
                {
                    m_undo.SubmitTask(link.m_drag ? (Task)new LinkMoveTask(link) : new LinkPositionTask(link));
                }
            }
        }

        /// <summary>
        /// Moves the moving nodes so that the pressed node follows the mouse, on the grid when it
        /// snaps.
        /// </summary>
        private void MoveSelection(PointF pt)
        {
            PointF ptTarget = Snap(new PointF(m_rcStart.X + pt.X - m_ptDownWorld.X, m_rcStart.Y + pt.Y - m_ptDownWorld.Y));
            PointF ptLocation = m_itemDown.m_rc.Location;
            PointF offset = new PointF(ptTarget.X - ptLocation.X, ptTarget.Y - ptLocation.Y);
            // Node.Move marks the links it drags whole, so none moves twice in one step.
            foreach (Item item in m_items)
            {
                item.m_flag = false;
            }
            foreach (Node node in m_alMoved)
            {
                // A node does not leave the graph area, which starts at 0,0.
                node.m_xCanMove = node.m_xMoveable && node.m_rc.X + offset.X >= 0f;
                node.m_yCanMove = node.m_yMoveable && node.m_rc.Y + offset.Y >= 0f;
                node.Move(offset);
                if (node.m_ccChildren.Count > 0)
                {
                    node.DockChildren();
                }
                UpdateRectByRect(node.GetShadowRect());
            }
        }

        /// <summary>
        /// Moves the sides of the pressed node that its handle holds, as far as XSizeable and
        /// YSizeable allow.
        /// </summary>
        private void ResizeNode(PointF pt)
        {
            Node node = (Node)m_itemDown;
            // Handles 0-2 are on the top side, 5-7 on the bottom, 0, 3 and 5 on the left, 2, 4
            // and 7 on the right.
            bool bLeft = node.m_xSizeable && (m_nHandle == 0 || m_nHandle == 3 || m_nHandle == 5);
            bool bRight = node.m_xSizeable && (m_nHandle == 2 || m_nHandle == 4 || m_nHandle == 7);
            bool bTop = node.m_ySizeable && m_nHandle <= 2;
            bool bBottom = node.m_ySizeable && m_nHandle >= 5;
            // The moved sides follow the mouse from where it was pressed, on the grid when it
            // snaps, and stay in the graph area.
            PointF ptSide = new PointF((bLeft ? m_rcStart.Left : m_rcStart.Right) + pt.X - m_ptDownWorld.X,
                (bTop ? m_rcStart.Top : m_rcStart.Bottom) + pt.Y - m_ptDownWorld.Y);
            ptSide = Snap(new PointF(Math.Max(ptSide.X, 0f), Math.Max(ptSide.Y, 0f)));
            float left = bLeft ? ptSide.X : m_rcStart.Left;
            float right = bRight ? ptSide.X : m_rcStart.Right;
            float top = bTop ? ptSide.Y : m_rcStart.Top;
            float bottom = bBottom ? ptSide.Y : m_rcStart.Bottom;
            node.SetRect2(RectangleF.FromLTRB(Math.Min(left, right), Math.Min(top, bottom), Math.Max(left, right), Math.Max(top, bottom)));
            if (node.m_ccChildren.Count > 0)
            {
                node.DockChildren();
            }
        }

        /// <summary>
        /// Moves the dragged point of the link, keeping orthogonal and database links in shape.
        /// </summary>
        private void StretchLink(PointF pt)
        {
            Link link = (Link)m_itemDown;
            link.InvalidateItem();
            link.InvalidateHandles();
            PointF ptOld = link.m_aptf[m_nHandle];
            bool bEnd = m_nHandle == 0 || m_nHandle == link.m_aptf.Length - 1;
            if (link.m_line.m_style == LineStyle.Database)
            {
                link.UpdateDatabaseLinks(pt, m_nHandle);
            }
            else if (link.m_line.HVStyle)
            {
                link.UpdateVHLink(pt, m_nHandle);
            }
            else if (link.m_line.m_orthogonalDynamic && bEnd)
            {
                link.UpdateDynaLink(pt, m_nHandle);
            }
            else
            {
                link.m_aptf[m_nHandle] = pt;
                link.MoveChildrenNodes((pt.X - ptOld.X) / 2f, (pt.Y - ptOld.Y) / 2f, m_nHandle - 1);
            }
            if (link.m_line.m_style == LineStyle.Database || link.m_line.HVStyle)
            {
                link.UpdateChildrenFromParent();
            }
            link.CalcRect();
            UpdateRectByRect(link.m_rcSeg);
            link.InvalidateItem();
            link.InvalidateHandles();
        }

        /// <summary>
        /// Ends a stretch. An end dropped on another node whose links may start or end there is
        /// joined to it; an end that is not adjustable, or one outside a node it must stay inside,
        /// goes back onto its node's outline.
        /// </summary>
        private void EndStretch(PointF pt)
        {
            Link link = (Link)m_itemDown;
            link.InvalidateItem();
            Node node = GetItemByPoint(pt, ItemSet.Nodes) as Node;
            if (m_nHandle == 0)
            {
                if (node != null && node != link.m_org && node.m_outLinkable && !link.m_dst.IsDestinationOf(node))
                {
                    link.SetOrg2(node);
                }
                else if (!link.m_adjustOrg || node != link.m_org && link.m_csConnectionStyleOrg == ConnectionStyle.Inside)
                {
                    link.CalcLinkTips(true, false);
                }
            }
            else if (m_nHandle == link.m_aptf.Length - 1)
            {
                if (node != null && node != link.m_dst && node.m_inLinkable && !link.m_org.IsOriginOf(node))
                {
                    link.SetDst2(node);
                }
                else if (!link.m_adjustDst || node != link.m_dst && link.m_csConnectionStyleDst == ConnectionStyle.Inside)
                {
                    link.CalcLinkTips(false, true);
                }
            }
            link.m_aptfStart = null;
            link.CalcRect();
            link.Invalidate(false);
            UpdateRect();
            IncrementChangedFlag(1);
        }

        #endregion

        #region Change bookkeeping

        internal int GetChangedFlag()
        {
            return m_nChangedFlag;
        }

        internal void IncrementChangedFlag(int delta)
        {
            m_nChangedFlag += delta;
        }

        internal bool IfUndoAllowed()
        {
            return UndoAllowed;
        }

        /// <summary>
        /// Records a change of the selection and raises SelectionChanged for it, once for a whole
        /// mouse action when the mouse made it.
        /// </summary>
        internal void SetSelChangedFlag(bool bChanged)
        {
            m_bSelChanged = bChanged;
            if (m_bSelChanged && !m_bMouseTracking)
            {
                m_bSelChanged = false;
                if (SelectionChanged != null)
                {
                    SelectionChanged(this, EventArgs.Empty);
                }
            }
        }

        #endregion

        #region In-place edition

        /// <summary>
        /// Opens the in-place text box over the node.
        /// </summary>
        internal void StartEdition(Node node)
        {
            m_inPlaceEdition = true;
            node.m_isEditing = true;
            m_tbInPlace = new InPlaceTextBox(node);
        }

        /// <summary>
        /// Closes the in-place text box; with accept, its text becomes the node's text as one undo step.
        /// </summary>
        internal void StopEdition(Node node, bool accept)
        {
            InPlaceTextBox tb = m_tbInPlace;
            if (tb == null)
            {
                return;
            }
            m_tbInPlace = null;
            m_inPlaceEdition = false;
            node.m_isEditing = false;
            string text = tb.Text;
            Controls.Remove(tb);
            tb.Dispose();
            if (accept && text != node.Text)
            {
                node.Text = text;
            }
            Focus();
        }

        #endregion

        #region XML

        internal void WriteNodeExtraData(XmlWriter writer, Node node)
        {
            if (NodeExtraDataWriting != null)
            {
                NodeExtraDataWriting(this, new ExtraDataEventArgs(node, writer, null));
            }
        }

        /// <summary>
        /// Hands an element the node does not read to the host; what no handler reads is skipped.
        /// </summary>
        internal void ReadNodeExtraData(XmlReader reader, Node node)
        {
            ReadExtraData(NodeExtraDataReading, reader, node);
        }

        internal void WriteLinkExtraData(XmlWriter writer, Link link)
        {
            if (LinkExtraDataWriting != null)
            {
                LinkExtraDataWriting(this, new ExtraDataEventArgs(link, writer, null));
            }
        }

        internal void ReadLinkExtraData(XmlReader reader, Link link)
        {
            ReadExtraData(LinkExtraDataReading, reader, link);
        }

        private void ReadExtraData(ExtraDataEventHandler handler, XmlReader reader, Item item)
        {
            if (reader.NodeType != XmlNodeType.Element)
            {
                return;
            }
            ExtraDataEventArgs e = new ExtraDataEventArgs(item, null, reader);
            if (handler != null)
            {
                handler(this, e);
            }
            if (!e.Handled)
            {
                reader.Skip();
            }
        }

        /// <summary>
        /// Writes a Font element holding the font in attributes.
        /// </summary>
        internal static void WriteXmlFont(XmlWriter writer, Font font)
        {
            writer.WriteStartElement("Font");
            writer.WriteAttributeString("Name", font.Name);
            writer.WriteAttributeString("Size", XmlConvert.ToString(font.Size));
            writer.WriteAttributeString("Style", font.Style.ToString());
            writer.WriteAttributeString("Unit", font.Unit.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the font of the Font element the reader is on, without moving the reader.
        /// </summary>
        internal static Font ReadXmlFont(XmlReader reader)
        {
            string name = reader.GetAttribute("Name");
            float size = XmlConvert.ToSingle(reader.GetAttribute("Size"));
            FontStyle style = (FontStyle)Enum.Parse(typeof(FontStyle), reader.GetAttribute("Style"), false);
            GraphicsUnit unit = (GraphicsUnit)Enum.Parse(typeof(GraphicsUnit), reader.GetAttribute("Unit"), false);
            return new Font(name, size, style, unit);
        }

        public delegate void BeforeReadXMLNodeEventHandler(object sender, BeforeReadXMLNodeEventArgs e);
        public delegate void BeforeReadXMLLinkEventHandler(object sender, BeforeReadXMLLinkEventArgs e);

        /// <summary>
        /// Raised before each node is read from XML; a handler may set the node to read into.
        /// </summary>
        public event BeforeReadXMLNodeEventHandler BeforeReadXMLNode;
        /// <summary>
        /// Raised before each link is read from XML; a handler may set the link to read into.
        /// </summary>
        public event BeforeReadXMLLinkEventHandler BeforeReadXMLLink;

        /// <summary>
        /// Writes the diagram as a Graph element: the default node and link, the nodes, then the
        /// links. Nodes are numbered by their place in Nodes and links after them in z-order;
        /// links and parents refer to these numbers. The changed count starts again from zero.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            int nIndex = 0;
            foreach (Item item in m_nodes)
            {
                item.m_nIndex = nIndex++;
            }
            foreach (Item item in m_items)
            {
                if (item is Link)
                {
                    item.m_nIndex = nIndex++;
                }
            }
            writer.WriteStartElement("Graph");
            m_defnode.WriteXml(writer);
            m_deflink.WriteXml(writer);
            foreach (Node node in m_nodes)
            {
                Item parent = node.m_fiParent;
                node.m_nParentIndex = (parent != null && parent.m_af == this) ? parent.m_nIndex : -1;
                node.WriteXml(writer);
            }
            foreach (Item item in m_items)
            {
                Link link = item as Link;
                if (link != null)
                {
                    link.m_nOrgIndex = ((Item)link.m_org).m_nIndex;
                    link.m_nDstIndex = ((Item)link.m_dst).m_nIndex;
                    link.WriteXml(writer);
                }
            }
            writer.WriteEndElement();
            m_nChangedFlag = 0;
        }

        /// <summary>
        /// Replaces the diagram with the Graph element that WriteXml wrote. The reader must ignore
        /// whitespace (XmlReaderSettings.IgnoreWhitespace), because the readers of the items stop
        /// at the first node that is not an element. Loading is no undoable change: it clears
        /// the undo history and the changed count.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            bool bSkipUndo = m_undo.SkipUndo;
            m_undo.SkipUndo = true;
            BeginUpdate();
            m_nodes.Clear();
            // The file leaves out what equals the defaults, so reading starts from them.
            m_defnode.Reset();
            m_deflink.Reset();
            reader.MoveToContent();
            reader.ReadStartElement("Graph");
            m_defnode.ReadXml(reader);
            m_deflink.ReadXml(reader);
            Hashtable htItems = new Hashtable();
            while (reader.IsStartElement("Node"))
            {
                BeforeReadXMLNodeEventArgs e = new BeforeReadXMLNodeEventArgs(null, m_defnode);
                if (BeforeReadXMLNode != null)
                {
                    BeforeReadXMLNode(this, e);
                }
                Node node = (e.Node != null) ? e.Node : new Node(m_defnode);
                // The node hands the elements it does not know to this control through m_af.
                node.m_af = this;
                node.ReadXml(reader);
                node.m_af = null;
                AddNode(node);
                htItems[((Item)node).m_nIndex] = node;
            }
            while (reader.IsStartElement("Link"))
            {
                BeforeReadXMLLinkEventArgs e = new BeforeReadXMLLinkEventArgs(null, m_deflink);
                if (BeforeReadXMLLink != null)
                {
                    BeforeReadXMLLink(this, e);
                }
                Link link = (e.Link != null) ? e.Link : new Link(m_deflink);
                link.m_af = this;
                link.ReadXml(reader);
                link.m_org = (Node)htItems[link.m_nOrgIndex];
                link.m_dst = (Node)htItems[link.m_nDstIndex];
                // The file holds the inner points and only the ends that are adjustable; the
                // other ends go back onto the outlines of their nodes. An empty Link element
                // holds no points.
                ArrayList alPoints = (link.m_alLinkPointList != null) ? new ArrayList(link.m_alLinkPointList) : new ArrayList();
                if (!link.m_adjustOrg)
                {
                    alPoints.Insert(0, PointF.Empty);
                }
                if (!link.m_adjustDst)
                {
                    alPoints.Add(PointF.Empty);
                }
                link.m_aptf = (PointF[])alPoints.ToArray(typeof(PointF));
                link.CalcLinkTips(!link.m_adjustOrg, !link.m_adjustDst);
                AddLinkToGraph(link);
                link.CalcRect();
                UpdateRectByRect(link.m_rcSeg);
                htItems[link.m_nIndex] = link;
            }
            reader.ReadEndElement();
            foreach (Node node in m_nodes)
            {
                if (node.m_nParentIndex != -1)
                {
                    node.SetParent((Item)htItems[node.m_nParentIndex]);
                }
            }
            m_undo.SkipUndo = bSkipUndo;
            m_undo.Clear();
            m_nChangedFlag = 0;
            EndUpdate();
        }

        #endregion

        #region Undo and redo

        /// <summary>
        /// Undoes the last change, or the last group of changes, as one step.
        /// </summary>
        public void Undo()
        {
            m_undo.Undo();
        }

        /// <summary>
        /// Makes again the last step that was undone.
        /// </summary>
        public void Redo()
        {
            m_undo.Redo();
        }

        /// <summary>
        /// Whether there is a step to undo.
        /// </summary>
        public bool CanUndo()
        {
            return m_undo.CanUndo();
        }

        /// <summary>
        /// Whether there is an undone step to make again.
        /// </summary>
        public bool CanRedo()
        {
            return m_undo.CanRedo();
        }

        /// <summary>
        /// What Undo would undo: the code of the step's group, or of its change; None when nothing.
        /// </summary>
        [Browsable(false)]
        public Action UndoCode
        {
            get { return m_undo.UndoCode; }
        }

        /// <summary>
        /// What Redo would make again: the code of the step's group, or of its change; None when
        /// nothing.
        /// </summary>
        [Browsable(false)]
        public Action RedoCode
        {
            get { return m_undo.RedoCode; }
        }

        /// <summary>
        /// Opens a group of changes that undo and redo take as one step, until EndAction. The
        /// codes 1 to 999 are the control's own, so code must be 0 or less, or 1000 or more.
        /// </summary>
        /// <exception cref="IndexOutOfRangeException">The code lies between 1 and 999.</exception>
        public void BeginAction(int code)
        {
            m_undo.BeginAction(code);
        }

        /// <summary>
        /// Closes the group that BeginAction opened; it counts as one change.
        /// </summary>
        public void EndAction()
        {
            m_undo.EndAction();
        }

        /// <summary>
        /// How many changes the history keeps; 0 or less keeps them all.
        /// </summary>
        [Category("Behavior"), DefaultValue(0)]
        public int UndoSize
        {
            get { return m_undo.UndoSize; }
            set { m_undo.UndoSize = value; }
        }

        /// <summary>
        /// Whether changes are recorded for undo; switching it off clears the history.
        /// </summary>
        [Category("Behavior"), DefaultValue(true)]
        public bool CanUndoRedo
        {
            get { return m_undo.CanUndoRedo; }
            set { m_undo.CanUndoRedo = value; }
        }

        /// <summary>
        /// The changes since the diagram was last written or read, undone ones counted back; not
        /// zero when the diagram has changed.
        /// </summary>
        [Browsable(false)]
        public int ChangedCount
        {
            get { return m_nChangedFlag; }
        }

        #endregion

        #region Graph analysis

        /// <summary>
        /// True when no cycle joins the logical nodes, links taken either way; self links aside.
        /// </summary>
        public bool IsAcyclicGraph()
        {
            return m_connect.IsAcyclicGraph();
        }

        /// <summary>
        /// True when the connected part of the node, links taken either way, holds a cycle.
        /// </summary>
        public bool IsCycle(Node node)
        {
            return m_connect.IsCycle(node);
        }

        /// <summary>
        /// True when no cycle runs through the logical nodes from origins to destinations; self
        /// links aside.
        /// </summary>
        public bool IsDirectedAcyclicGraph()
        {
            return m_connect.IsDirectedAcyclicGraph();
        }

        #endregion

        #region Property updates

        public delegate void UpdatingEventHandler(object sender, UpdatingEventArgs e);
        public delegate void UpdatedEventHandler(object sender, UpdatedEventArgs e);

        /// <summary>
        /// Raised before Zoom, Grid, JumpSize or RoundedCornerSize changes; setting Cancel.Cancel
        /// keeps the old value.
        /// </summary>
        public event UpdatingEventHandler Updating;
        /// <summary>
        /// Raised after a property of the control has changed.
        /// </summary>
        public event UpdatedEventHandler Updated;

        private bool IfCancelUpdating(string name, object oldValue, object newValue)
        {
            UpdatingEventArgs e = new UpdatingEventArgs(name, oldValue, newValue);
            if (Updating != null)
            {
                Updating(this, e);
            }
            return e.Cancel.Cancel;
        }

        private void FireUpdated(string name, object oldValue, object newValue)
        {
            if (Updated != null)
            {
                Updated(this, new UpdatedEventArgs(name, oldValue, newValue));
            }
        }

        #endregion

        #region Exception texts

        internal static string GetExceptionText(ExceptionType type)
        {
            return m_rmResources.GetString(type.ToString());
        }

        #endregion
    }
}
