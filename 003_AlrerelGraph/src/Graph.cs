/*
 * Supplies the supporting types of a graph editor: event-argument classes for property updates,
 * XML reading and node or link removal, two collections, a designer type converter for the grid,
 * and graph traversal. The Before* and Updating arguments carry a CancelEventArgs that handlers
 * can set to stop the default action. The read arguments let a handler hand back a Node or Link.
 * ItemsCollection raises an internal event before a clear and hands RemoveAt entirely to another
 * internal event. LinkPointsCollection is a view over a link's point array that records undo tasks
 * and repaints around each edit. Connect runs depth-first searches over the owner's nodes and
 * links using the m_visited flag on every item, so each entry point resets those flags before it
 * searches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;

namespace Alrerel.Graph
{
    /// <summary>
    /// 描述图属性修改可取消的事件参数的类。出现此类型的事件后，
    /// 大部分的属性都会修改成新的属性值。但也有例外，如网格，
    /// 在修改之前就会处理。事件参数中包含一个可以影响事件触发
    /// 的参数，默认是不取消默认的动作。
    /// </summary>
    public class UpdatingEventArgs : UpdatedEventArgs
    {
        /// <summary>
        /// Holds the cancel flag as a CancelEventArgs object rather than a bool, so a handler can
        /// either set Cancel.Cancel on the existing object or replace the whole object through the
        /// Cancel property.
        /// </summary>
        CancelEventArgs m_canceldate;

        /// <summary>
        /// 事件参数的构造函数
        /// </summary>
        /// <param name="name">更改的属性</param>
        /// <param name="oldValue">原来的值</param>
        /// <param name="newValue">现在的值</param>
        public UpdatingEventArgs(string name, object oldValue, object newValue)
            : base(name, oldValue, newValue)
        {
            // Starts uncancelled, so the default action goes ahead unless some handler opts out.
            m_canceldate = new CancelEventArgs(false);
        }

        /// <summary>
        /// 获取或者设置该事件参数是否取消操作的属性
        /// </summary>
        public CancelEventArgs Cancel
        {
            get
            {
                // Both accessors lock on this instance, so a get and a set of the cancel object
                // never overlap; setting Cancel.Cancel on the returned object happens outside this
                // lock.
                lock (this)
                {
                    return m_canceldate;
                }
            }
            set
            {
                lock (this)
                {
                    m_canceldate = value;
                }
            }
        }
    }

    /// <summary>
    /// 文件读入弧信息事件的参数类
    /// </summary>
    public class BeforeReadXMLLinkEventArgs : EventArgs
    {
        private string m_sCustom;
        private DefLink m_dlDefLink;
        private Link m_lkLink;

        /// <summary>
        /// 读入文件中弧信息事件参数的构造函数
        /// </summary>
        /// <param name="custom">读入自定义信息</param>
        /// <param name="deflink">读入的弧的信息</param>
        public BeforeReadXMLLinkEventArgs(string custom, DefLink deflink)
        {
            m_sCustom = custom;
            m_dlDefLink = deflink;
            // Starts as null; a handler may assign a Link through the setter below, and it stays
            // null unless one does.
            m_lkLink = null;
        }

        /// <summary>
        /// 读入的弧的自定义数据
        /// </summary>
        public string Custom
        {
            get { return m_sCustom; }
        }

        /// <summary>
        /// 读入的弧的信息
        /// </summary>
        public DefLink DefLink
        {
            get { return m_dlDefLink; }
        }

        /// <summary>
        ///　读入的弧的弧
        /// </summary>
        public Link Link
        {
            // Unlike Custom and DefLink, which are fixed at construction, this is the one writable
            // member, the slot through which a handler returns its result.
            get { return m_lkLink; }
            set
            {
                m_lkLink = value;
            }
        }
    }

    /// <summary>
    /// 文件读节点信息事件的参数类
    /// </summary>
    public class BeforeReadXMLNodeEventArgs : EventArgs
    {
        private string m_sReadNodeCustom;
        private DefNode m_dnReadDefNode;
        private Node m_ndReadNode;

        /// <summary>
        /// 文件读节点信息事件的参数构造函数
        /// </summary>
        /// <param name="custom">读入自定义信息</param>
        /// <param name="defnode">读入的节点的信息</param>
        public BeforeReadXMLNodeEventArgs(string custom, DefNode defnode)
        {
            m_sReadNodeCustom = custom;
            m_dnReadDefNode = defnode;
            // Starts as null; a handler may assign a Node through the setter below, and it stays
            // null unless one does.
            m_ndReadNode = null;
        }

        /// <summary>
        /// 读入的节点的自定义数据
        /// </summary>
        public string Custom
        {
            get { return m_sReadNodeCustom; }
        }

        /// <summary>
        /// 读入的节点的信息
        /// </summary>
        public DefNode DefNode
        {
            get { return m_dnReadDefNode; }
        }

        /// <summary>
        ///　读入的节点的节点
        /// </summary>
        public Node Node
        {
            // The only writable member of this class; Custom and DefNode stay as passed to the
            // constructor.
            get { return m_ndReadNode; }
            set
            {
                m_ndReadNode = value;
            }
        }
    }

    /// <summary>
    /// 定义删除节点之后产生事件的参数类
    /// </summary>
    public class AfterRemoveNodeEventArgs : EventArgs
    {
        Node m_ndDel;     // 已经删除的节点

        /// <summary>
        /// 触发删除节点之后事件的事件参数的构造函数。
        /// </summary>
        /// <param name="node">已经删除的节点对象</param>
        public AfterRemoveNodeEventArgs(Node node)
        {
            // The node is stored as given, with no null check.
            m_ndDel = node;
        }

        /// <summary>
        /// 获取已经删除的节点对象的属性
        /// </summary>
        public Node Node
        {
            get { return m_ndDel; }
        }
    }

    /// <summary>
    /// 定义删除弧之后触发事件的类
    /// </summary>
    public class AfterRemoveLinkEventArgs : EventArgs
    {
        Link m_lkDel;     // 已经删除的弧

        /// <summary>
        /// 触发弧删除之后事件的事件参数的构造函数
        /// </summary>
        /// <param name="link">已经删除的弧</param>
        public AfterRemoveLinkEventArgs(Link link)
        {
            // The link is stored as given, with no null check.
            m_lkDel = link;
        }

        /// <summary>
        /// 已经删除的弧的属性
        /// </summary>
        public Link Link
        {
            get { return m_lkDel; }
        }
    }

    /// <summary>
    /// 定义删除弧之前触发事件的事件参数类
    /// </summary>
    public class BeforeRemoveLinkEventArgs : EventArgs
    {
        private Link m_link;     // 存储将要删除的弧的变量
        /// <summary>
        /// Each instance gets its own uncancelled CancelEventArgs at construction, so cancelling
        /// one removal does not carry over to the next event.
        /// </summary>
        private CancelEventArgs m_canceldate = new CancelEventArgs(false); // 事件参数定义是否要取消默认方法

        /// <summary>
        /// 删除之前弧事件参数的构造函数
        /// </summary>
        /// <param name="link">将要删除的弧</param>
        public BeforeRemoveLinkEventArgs(Link link)
        {
            m_link = link;
        }

        /// <summary>
        /// 将要删除的弧的属性
        /// </summary>
        public Link Link
        {
            get { return m_link; }
        }

        /// <summary>
        /// 用于设置或获取删除之前事件参数定义的是否要取消删除的默认行为
        /// </summary>
        public CancelEventArgs Cancel
        {
            get { return m_canceldate; }
            // Replacing the object drops any Cancel value already set on the previous one.
            set { m_canceldate = value; }
        }
    }

    /// <summary>
    /// 定义删除节点之前触发事件的事件参数类
    /// </summary>
    public class BeforeRemoveNodeEventArgs : EventArgs
    {
        private Node m_node; // 将要删除的节点
        /// <summary>
        /// A fresh, uncancelled object per instance, as for link removal.
        /// </summary>
        private CancelEventArgs m_canceldate = new CancelEventArgs(false); // 事件参数定义是否要取消默认方法

        /// <summary>
        /// 删除之前节点事件参数的构造函数
        /// </summary>
        /// <param name="node">将要删除的节点</param>
        public BeforeRemoveNodeEventArgs(Node node)
        {
            m_node = node;
        }

        /// <summary>
        /// 将要删除的节点的属性
        /// </summary>
        public Node Node
        {
            get { return m_node; }
        }

        /// <summary>
        /// 用于设置或获取删除之前节点事件参数定义的是否要取消删除的默认行为
        /// </summary>
        public CancelEventArgs Cancel
        {
            get { return m_canceldate; }
            // Replacing the object discards a cancel request made on the old one.
            set { m_canceldate = value; }
        }
    }

    /// <summary>
	/// ItemsCollection 包含了对图元素的集合。
    /// </summary>
    public class ItemsCollection : CollectionBase
    {
        /// <summary>
        /// 定义一个用于清除集合事件引发方法的委托
        /// </summary>
        internal delegate void ClearCollEventHandler(object sender, EventArgs e);

        /// <summary>
        /// 定义一个用于删除某个项方法引发的委托
        /// </summary>
        internal delegate void RemoveAtIndexEventHandler(object sender, RemoveAtIndexEventArgs e);

        /// <summary>
        /// 清除集合时引发的事件
        /// </summary>
        internal event ClearCollEventHandler ClearColl;

        /// <summary>
        /// 删除某个项时引发的事件
        /// </summary>
        internal event RemoveAtIndexEventHandler RemoveAtIndex;

        /// <summary>
        /// ItemsCollection 的构造函数
        /// </summary>
        internal ItemsCollection()
        {
        }

        /// <summary>
        /// 添加一个实例到集合中去
        /// </summary>
        /// <param name="item">被添加的集合成员</param>
        /// <returns>返回插入的位置－添加项的添至末尾，返回集合元素的数量－1</returns>
        internal int Add(Item item)
        {
            // Returns the position of the appended item, which is Count minus one after the add;
            // e.g. adding to an empty collection returns 0.
            return List.Add(item);
        }

        /// <summary>
        /// 判断集合中是否包含对象
        /// </summary>
        /// <param name="item">指定一个某集合想判断的集合元素的对象</param>
        /// <returns>如果集合包含指定对象，则为 true；否则为 false。</returns>
        public bool Contains(Item item)
        {
            return List.Contains(item);
        }

        /// <summary>
        /// 从集合元素索引位置开始，复制全部集合成员到一个一维数组中
        /// </summary>
        /// <param name="array">一维数组</param>
        /// <param name="index">array 中从零开始的索引位置，从此处开始复制集合中的所有成员</param>
        public void CopyTo(Item[] array, int index)
        {
            List.CopyTo(array, index);
        }

        /// <summary>
        /// 在自定义的集合中搜索指定对象并返回集合中第一个匹配项的索引
        /// </summary>
        /// <param name="item">指定某自定义集合想判断的集合元素的对象</param>
        /// <returns>Int32 类型，表示指定集合成员的下标。</returns>
        public int IndexOf(Item item)
        {
            return List.IndexOf(item);
        }

        /// <summary>
        /// 在集合中的指定索引处插入一项。
        /// </summary>
        /// <param name="index">装置集合成员对象的下标</param>
        /// <param name="item">被插入的集合成员</param>
        internal void Insert(int index, Item item)
        {
            List.Insert(index, item);
        }
        /// <summary>
        /// 清除集合全部元素
        /// </summary>
        protected override void OnClear()
        {
            // CollectionBase calls OnClear before it empties its inner list, so ClearColl
            // subscribers still see every item, and an exception thrown by a subscriber stops the
            // clear.
            OnClearColl(EventArgs.Empty);
        }

        internal virtual void OnClearColl(EventArgs e)
        {
            // With no subscribers the event is null and raising it is skipped.
            if (ClearColl != null)
                ClearColl(this, e);
        }

        internal virtual void OnRemoveAtIndex(RemoveAtIndexEventArgs e)
        {
            // With no subscribers nothing happens, which leaves the collection unchanged for
            // RemoveAt.
            if (RemoveAtIndex != null)
                RemoveAtIndex(this, e);
        }

        /// <summary>
        /// 从集合中删除某个成员
        /// </summary>
        /// <param name="item">被删除的集合成员</param>
        internal void Remove(Item item)
        {
            List.Remove(item);
        }

        /// <summary>
        /// 从集合的指定索引处，移除一个成员
        /// </summary>
        /// <param name="index">被移除的集合成员下标。</param>
        public void RemoveAt(int index)
        {
            // Removes nothing itself: it only raises RemoveAtIndex with the index, leaving the
            // removal and any range check to the event's subscribers.
            OnRemoveAtIndex(new RemoveAtIndexEventArgs(index));
        }
        /// <summary>
        /// 从集合中取得一个 Item
        /// </summary>
        public Item this[int index]
        {
            get
            {
                // Valid indexes run from 0 to Count - 1; e.g. with 3 items, index 3 or -1 throws
                // IndexOutOfRangeException before the inner list is touched.
                if (index < 0 || index > Count - 1)
                {
                    throw new IndexOutOfRangeException();
                }
                return (Item)List[index];
            }
        }
    }

    /// <summary>
	/// LinkPointsCollection 表示曲线控制点的集合
    /// </summary>
    public class LinkPointsCollection : CollectionBase
    {
        /// <summary>
        /// The owning link; this class never stores points in the inner list of CollectionBase but
        /// reads and writes the link's m_aptf array directly.
        /// </summary>
        private Link m_link;  // 曲线

        /// <summary>
        /// Private so that a collection is never built without an owning link, which every member
        /// dereferences.
        /// </summary>
        private LinkPointsCollection()
        {
        }

        /// <summary>
        /// 类的构造函数
        /// </summary>
        /// <param name="link">此集合所属的曲线对象</param>
        internal LinkPointsCollection(Link link)
        {
            m_link = link;
        }

        /// <summary>
        /// 在数组末尾添加一个控制点
        /// </summary>
        /// <param name="pt">控制点的坐标</param>
        public void Add(PointF pt)
        {
            // Each mutator checks NewPointsAllowed on the link's m_line first, so a refused change
            // leaves no repaint and no undo record behind.
            if (!m_link.m_line.NewPointsAllowed)
            {
                throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.ChangePoints));
            }
            // Only non-negative coordinates are accepted; e.g. (5, -1) throws before anything
            // changes.
            if (pt.X < 0 || pt.Y < 0)
            {
                throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.OutOfAreaError));
            }
            // Invalidate(false) before the edit and Invalidate(true) after it bracket every change
            // made by this class.
            m_link.Invalidate(false);
            if (m_link.m_af.m_undo.CanUndoRedo)
            {
                // The undo task is built while the points are still unchanged, before InsertPoint
                // replaces the array.
                m_link.m_af.m_undo.SubmitTask(new StretchLinkTask(m_link));
            }
            // The new point is inserted before the last entry of the point array, so the
            // destination end stays last. Example: with 4 points the new one goes in at index 3.
            m_link.m_aptf = m_link.InsertPoint(m_link.m_aptf.Length - 2, pt);
            m_link.Invalidate(true);
            // UpdateRect runs only when the new point lies inside the current GraphRect.
            if (m_link.m_af.GraphRect.Contains(pt))
            {
                m_link.m_af.UpdateRect();
            }
        }

        /// <summary>
        /// 指定从数组的指定索引位置开始将所有控制点对象复制到数组中。 
        /// </summary>
        /// <param name="array">从集合复制成员到的一维数组，该数组必须具有从零开始的索引。</param>
        /// <param name="arrayIndex">array 中从零开始的索引位置，从此位置开始复制集合中的所有成员。</param>
        public void CopyTo(Array array, Int32 arrayIndex)
        {
            m_link.m_aptf.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// 返回控制点集合的枚举对象
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return m_link.m_aptf.GetEnumerator();
        }

        /// <summary>
        /// 清空控制点数组
        /// </summary>
        protected override void OnClear()
        {
            // Runs from CollectionBase.Clear; throwing here aborts the clear before any repaint or
            // undo record.
            if (!m_link.m_line.NewPointsAllowed)
            {
                throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.ChangePoints));
            }
            m_link.Invalidate(false);
            if (m_link.m_af.m_undo.CanUndoRedo)
            {
                m_link.m_af.m_undo.SubmitTask(new StretchLinkTask(m_link));
            }
            // Rather than emptying the array, the link's points are rebuilt by InitPoints and its
            // bounds recalculated by CalcRect before the repaint; here UpdateRect runs
            // unconditionally.
            m_link.InitPoints();
            m_link.CalcRect();
            m_link.Invalidate(true);
            m_link.m_af.UpdateRect();
        }

        /// <summary>
        /// 移除指定位置的控制点,除了起点控制点和终点控制点
        /// </summary>
        /// <param name="index">下标的位置</param>
        public void Remove(int index)
        {
            if (!m_link.m_line.NewPointsAllowed)
            {
                throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.ChangePoints));
            }
            // Only interior points can be removed, because index 0 is the origin end and the last
            // index the destination end. Example: with 5 points, indexes 1 to 3 are accepted while
            // 0 or 4 throw; a null array also throws.
            if (m_link.m_aptf == null || index <= 0 || index >= m_link.m_aptf.Length - 1)
            {
                throw new IndexOutOfRangeException();
            }
            m_link.Invalidate(false);
            if (m_link.m_af.m_undo.CanUndoRedo)
            {
                m_link.m_af.m_undo.SubmitTask(new StretchLinkTask(m_link));
            }
            // The array returned by RemovePoint replaces m_aptf.
            m_link.m_aptf = m_link.RemovePoint(index);
            m_link.Invalidate(true);
            m_link.m_af.UpdateRect();
        }

        /// <summary>
        /// 控制点数量的属性
        /// </summary>
        public Int32 Count
        {
            get
            {
                // A link without a point array reports zero points instead of throwing.
                if (m_link.m_aptf == null)
                {
                    return 0;
                }
                return m_link.m_aptf.Length;
            }
        }

        /// <summary>
        /// 返回这是否是定长的集合，控制点集合不能是定长的
        /// </summary>
        public Boolean IsFixedSize
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// 返回是否只读，控制点集合能修改
        /// </summary>
        public Boolean IsReadOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// 返回控制点数组是否同步
        /// </summary>
        public Boolean IsSynchronized
        {
            get
            {
                return m_link.m_aptf.IsSynchronized;
            }
        }

        /// <summary>
        /// 控制点集合的索引器，有修改的权限
        /// </summary>
        /// <param name="index">索引</param>
        /// <returns>控制点坐标</returns>
        public PointF this[Int32 index]
        {
            get
            {
                // Both accessors accept 0 to Length - 1 and treat a null array as out of range.
                if (m_link.m_aptf == null || index < 0 || index > m_link.m_aptf.Length - 1)
                {
                    throw new IndexOutOfRangeException();
                }
                return m_link.m_aptf[index];
            }
            set
            {
                if (m_link.m_aptf == null || index < 0 || index > m_link.m_aptf.Length - 1)
                {
                    throw new IndexOutOfRangeException();
                }
                // The two end points can only be moved when the link allows it: index 0 needs
                // m_adjustOrg and the last index needs m_adjustDst, while interior points need
                // neither.
                if (index == 0 && !m_link.m_adjustOrg)
                {
                    throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.AdjustOrg));
                }
                if (index == m_link.m_aptf.Length - 1 && !m_link.m_adjustDst)
                {
                    throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.AdjustDst));
                }
                // The undo task records only this index, unlike the whole-link StretchLinkTask
                // used by Add, Clear and Remove, and it is submitted before the value changes.
                if (m_link.m_af.m_undo.CanUndoRedo)
                {
                    m_link.m_af.m_undo.SubmitTask(new LinkPointTask(m_link, index));
                }
                m_link.Invalidate(false);
                m_link.m_aptf[index] = value;
                m_link.Invalidate(true);
                // As in Add, bounds are updated only when the moved point lands inside GraphRect.
                if (m_link.m_af.GraphRect.Contains(m_link.m_aptf[index]))
                {
                    m_link.m_af.UpdateRect();
                }
            }
        }

        /// <summary>
        /// 返回控制点数组的同步对象
        /// </summary>
        public Object SyncRoot
        {
            get
            {
                return m_link.m_aptf.SyncRoot;
            }
        }
    }

    /// <summary>
    /// 网格对象的类型转换器
    /// </summary>
    internal class GridConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// 获取一个值，该值指示此类型转换器是否可以将给定源类型的对象转换为它的实现类型
        /// </summary>
        /// <param name="context">一个触发器，一个属性，也可能用于访问附加的上下文信息</param>
        /// <param name="sourceType">一个 Type，它表示进行转换的对象的类型</param>
        /// <returns>如果转换器可以执行此转换，则为 true；否则为 false</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Accepting strings lets a Grid be typed as text in a property grid and parsed by
            // ConvertFrom.
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// 获取一个值，该值指示此转换器是否可以将此类型的对象转换为某指定类型
        /// </summary>
        /// <param name="context">一个触发器，一个属性，也可能用于访问附加的上下文信息</param>
        /// <param name="destinationType">一个 Type，它表示要将此转换器的实例转换到的类型</param>
        /// <returns>如果转换器可以执行转换，则为 true；否则为 false</returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Supporting InstanceDescriptor lets designer serialization emit a constructor call
            // that recreates the Grid.
            if (destinationType == typeof(InstanceDescriptor))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// 使用指定的上下文和指定的区域性信息（如果适用），将给定值对象转换为此转换器的类型
        /// </summary>
        /// <param name="context">一个触发器，一个属性，也可能用于访问附加的上下文信息</param>
        /// <param name="info">有关当前区域性的信息</param>
        /// <param name="value">要转换的 Object</param>
        /// <returns>转换后的对象，它将被转换到类型转换器的类型上</returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo info, object value)
        {
            if (value is string)
            {
                try
                {
                    // Parsing is left to the Grid(string) constructor; any exception it throws is
                    // replaced with a QuadaRenException carrying ArgumentsNotValid text, so
                    // callers see one exception type.
                    return new Grid((string)value);
                }
                catch
                {
                    throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.ArgumentsNotValid));
                }
            }
            return base.ConvertFrom(context, info, value);
        }

        /// <summary>
        /// 使用指定的上下文和参数将给定值对象转换为指定类型
        /// </summary>
        /// <param name="context">一个触发器，一个属性和一个组件首先被转换成对象类型，也可能用于访问附加的上下文信息</param>
        /// <param name="culture">有关当前区域性的信息</param>
        /// <param name="value">要转换的 Object</param>
        /// <param name="destinationType">value 参数应转换到的 Type</param>
        /// <returns>转换后的对象</returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Values that are not a Grid, and target types other than string and
            // InstanceDescriptor, fall through to the base converter.
            if (value is Grid)
            {
                Grid grid = (Grid)value;
                if (destinationType == typeof(string))
                {
                    return grid.ToString();
                }
                // The values array and paramTypes must keep the same order, Draw, Snap, Style,
                // Color, Size, matching the five-argument Grid constructor; GetConstructor returns
                // null when no constructor matches.
                if (destinationType == typeof(InstanceDescriptor))
                {
                    // Get the original values from the Grid object
                    // so they can be serialized.
                    object[] values = new object[]
                    {
                      grid.Draw,
                      grid.Snap,
                      grid.Style,
                      grid.Color,
                      grid.Size
                    };
                    // Create an array to store the types of the parameters.
                    Type[] paramTypes = new Type[]
                     {
                      typeof(bool),
                      typeof(bool),
                      typeof(GridStyle),
                      typeof(System.Drawing.Color),
                      typeof(System.Drawing.Size)
                    };
                    // Pass in the values and parameter types to this
                    // version of GetConstructor to return the correct
                    // constructor of the Grid class.
                    ConstructorInfo cInfo =
                      typeof(Grid).GetConstructor(paramTypes);
                    // Create an instance of the InstanceDescriptor class.
                    return new InstanceDescriptor(cInfo, values);
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// 根据给定的属性值创建网格对象的实例
        /// </summary>
        /// <param name="context">提供格式化上下文的 ITypeDescriptorContext</param>
        /// <param name="propertyValues">IDictionary，包含用来创建转换器能识别的类型实例的属性及其对应的新值。每个字典键是一个属性名，具体相当于该类型的内部属性名。</param>
        /// <returns>新创建的网格对象</returns>
        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // The dictionary must hold all five keys with values of exactly these types, because
            // the unboxing casts throw on a missing key or a different type.
            return new Grid((bool)propertyValues["Draw"],
                  (bool)propertyValues["Snap"],
                  (GridStyle)propertyValues["Style"],
                  (System.Drawing.Color)propertyValues["Color"],
                   (System.Drawing.Size)propertyValues["Size"]);
        }

        /// <summary>
        /// 确定是否支持通过 CreateInstance 创建实例
        /// </summary>
        /// <param name="context">一个触发器，一个属性和一个组件被转换成对象类型，也可能用于访问附加的上下文信息</param>
        /// <returns>总是返回 true</returns>
        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            // Returning true makes the property grid rebuild the whole Grid through CreateInstance
            // whenever one of its expanded sub-properties changes, instead of setting that
            // property on the existing object.
            return true;
        }
    }
    /// <summary>
    /// 该类实现图的连通分支查找、无向图中环的判别以及有向图中环的判别（有向无环图的判别）。
    /// </summary>
    internal class Connect
    {
        private QuadaRen m_af;          // 启动程序类
        /// <summary>
        /// Reused by every GetConnectedPart call and returned itself, so a later call clears and
        /// refills a collection that an earlier caller still holds.
        /// </summary>
        private ItemsCollection m_connectedItems;  // 连通分支中的图元素
        /// <summary>
        /// Counter for post-order numbers handed out by DFS; IsCycleDirected resets it to 0 before
        /// numbering.
        /// </summary>
        private Int32 m_postOrderNumber;  // 深度遍历图的结点时，某点的后序序列号

        /// <summary>
        ///无参构造函数是私有的，不允许创建该空白对象
        /// </summary>
        private Connect()
        {
        }

        /// <summary>
        ///定义 Connect 类的构造函数，用于实例化一个图
        /// </summary>
        internal Connect(QuadaRen af)
        {
            m_af = af;
            m_postOrderNumber = 0;
            m_connectedItems = new ItemsCollection();
        }

        /// <summary>
        ///深度优先访问选定点服务程序
        /// </summary>
        /// <param name="node">被遍历的点，即选中点</param>
        private void DFS(Node node)
        {
            // DFS treats the graph as directed: it follows only links whose m_org is this node,
            // skipping reflexive links and anything not logical.
            node.m_visited = true;     // 选中点标记被访问过
            foreach (Link link in node.Links)
            {
                if (!link.Reflexive && link.m_logical && Object.ReferenceEquals(link.m_org, node) && !link.m_visited)  // 可见的弧和未被访问过的弧，且选中点是主动点
                {
                    link.m_visited = true;  // 弧标记被访问过
                    Node nodeNext = link.m_dst;    // 取弧的被动点
                    if (nodeNext.m_logical && !nodeNext.m_visited)  //  未被访问过的可见点
                    {
                        DFS(nodeNext);  //  递归调用深度优先访问某点的服务程序
                    }
                }
            }
            // The number is assigned only after every reachable successor is finished. Example:
            // for A->B->C starting at A, C gets 0, B gets 1 and A gets 2.
            node.m_postOrderNumber = m_postOrderNumber++;  //  标记深度优先序列号
        }

        /// <summary>
        ///求图中包括初始选定点的一个连通分支，返回存在图元素集合的类
        /// </summary>
        /// <param name="startNode">初始选定点</param>
        internal ItemsCollection GetConnectedPart(Node startNode)
        {
            // The m_visited flags are shared by all traversals here, so a stale flag left by an
            // earlier search would hide part of the graph.
            ResetGraph();       //  首先初始化图，防止前一次选择点影响本次查找
            m_connectedItems.Clear();    //  清除集合连通分支中的以前成员，防止影响本次查找
            // Visit adds the start node without checking that it is logical, so the start node is
            // always in the result.
            Visit(startNode);   //  调用深度优先访问服务程序
            return m_connectedItems;  //  返回连通分支集合
        }

        /// <summary>
        ///判断该图是否是无向无环图
        /// </summary>
        internal bool IsAcyclicGraph()
        {
            Boolean safe = true;
            ResetGraph();       //  首先初始化图，防止前一次选择点影响本次查找

            // Starting from each logical node not yet reached covers every connected component
            // once; an empty graph returns true.
            foreach (Node node in m_af.Nodes)   // 搜索所有可见点
            {
                if (node.m_logical && !node.m_visited && VisitNode(node))
                {
                    safe = false;
                    break;    // 搜索到某结点时，结果有环时退出而不必全部查找
                }
            }
            return safe;
        }

        /// <summary>
        ///判断选中结点所在的连通分支（按无向图）中是否有环
        /// </summary>
        /// <param name="node">选定结点</param>
        internal bool IsCycle(Node node)
        {
            // A non-logical start returns false before any flags are reset.
            if (!node.m_logical)
                return false;   // 选定结点不可见，则返回不成功
            ResetGraph();       // 首先初始化图，防止前一次选择点影响本次查找
            // Only the component containing node is searched, so cycles elsewhere in the graph are
            // not seen.
            return VisitNode(node);
        }

        /// <summary>
        ///判断该有向图是否有环，采用深度优先遍历的后序序列号判别
        /// </summary>
        internal bool IsCycleDirected()
        {
            Boolean hasCycle = false;

            ResetGraph();       // 首先初始化图，防止前一次选择点影响本次查找
            m_postOrderNumber = 0;
            foreach (Node node in m_af.Nodes)
            {
                // First pass: restarting DFS from each unreached logical node gives post-order
                // numbers to nodes in all components.
                if (node.Logical && !node.m_visited)
                {
                    DFS(node);
                }
            }

            foreach (Node node in m_af.Nodes)
            {
                if (node.m_logical)
                {
                    foreach (Link link in node.Links)
                    {
                        // Second pass: a link whose destination has a higher post-order number
                        // than its origin leads back to a node that was still open, which means a
                        // cycle. Example: with A->B and B->A, starting at A, B gets 0 and A gets
                        // 1; link B->A has destination 1 > origin 0, so a cycle is reported.
                        // Reflexive links are skipped, so a self-loop alone is not reported.
                        if (!link.Reflexive && link.m_logical && link.m_dst.m_logical && link.m_org.m_logical && link.m_dst.m_postOrderNumber > link.m_org.m_postOrderNumber)
                        {
                            hasCycle = true;
                            break;
                        }
                    }
                }
                if (hasCycle)
                    break;
            }
            return hasCycle;
        }

        /// <summary>
        ///判断该图是否是有向无环图
        /// </summary>
        internal bool IsDirectedAcyclicGraph()
        {
            // True for an empty graph, since IsCycleDirected then finds no link.
            return !IsCycleDirected();
        }

        /// <summary>
        ///搜索可见点时，清除前一次的标记
        /// </summary>
        private void ResetGraph()
        {
            foreach (Item item in m_af.Items)
            {
                // Clears the flag on links as well as nodes, since both kinds of item are marked
                // during a search.
                item.m_visited = false;
            }
        }

        /// <summary>
        ///选中点深度遍历服务程序
        /// </summary>
        private void Visit(Node node)
        {
            node.m_visited = true;   // 选中点标记被访问过
            m_connectedItems.Add(node);    //  添加至连通分支集合中
            foreach (Link link in node.Links)
            {
                // Unlike DFS, Visit crosses links from either end, skipping reflexive and
                // non-logical links.
                if (!link.Reflexive && link.m_logical && !link.m_visited)  // 可见的弧和未被访问过的弧
                {
                    link.m_visited = true;  // 弧标记被访问过
                    // A logical link is added when first crossed, even if its far node is not
                    // logical and so is never visited.
                    m_connectedItems.Add(link);  // 添加至连通分支集合中
                    Node nodeNext = Object.ReferenceEquals(node, link.m_org) ? link.m_dst : link.m_org;    // 取弧的邻接点
                    if (nodeNext.m_logical && !nodeNext.m_visited)  //  未被访问过的可见点
                        Visit(nodeNext);  //  递归调用深度遍历服务程序
                }
            }
        }

        /// <summary>
        ///该类实现图的深度遍历中结点访问的算法
        /// </summary>
        /// <param name="node">待检测环的结点</param>
        private bool VisitNode(Node node)
        {
            Boolean hasCycle = false;  // 判断无向无环图的变量

            node.m_visited = true;   // 该节点标识已经访问过
            foreach (Link link in node.Links)  // 搜索选中节点的所有可见的弧
            {
                if (!link.Reflexive && link.m_logical && !link.m_visited)
                {
                    // Marking the link before crossing it keeps the search from walking straight
                    // back over the link it arrived by, so only a second, different path to a
                    // visited node counts.
                    link.m_visited = true;   // 该弧的标记已访问属性为真
                    Node nodeNext = Object.ReferenceEquals(node, link.m_org) ? link.m_dst : link.m_org;    // 取弧的邻接点
                    if (nodeNext.m_logical)
                    {
                        // Reaching an already visited logical node over an unused link closes a
                        // cycle. Example: in triangle A-B-C starting at A, the search takes A-B,
                        // then B-C, and at C the unused link C-A reaches visited A. Two parallel
                        // links between the same pair of nodes also count.
                        if (nodeNext.m_visited)  // 遍历时发现已经遍历过的结点，则判断无向有环
                        {
                            hasCycle = true;
                        }
                        else
                        {
                            hasCycle = VisitNode(nodeNext);  // 递归调用遍历图结点的子程序
                        }
                        // The first cycle found stops this loop and returns true up through every
                        // recursive call.
                        if (hasCycle)
                            break;  // 根据是否已经判断无向有环退出无向无环图的判断
                    }
                }
            }
            return hasCycle;
        }
    }
}
