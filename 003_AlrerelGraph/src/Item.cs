using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Runtime.Remoting.Lifetime;

namespace Alrerel.Graph
{

	
	/// <summary>
	/// Represents the base class for nodes and links.
	/// </summary>
	public abstract class Item : MarshalByRefObject
	{
		#region Member Variables
		internal QuadaRen m_af;
		internal Task m_task;
		
		internal RectangleF m_rc;
		
		internal string m_text;		
		internal string m_tooltip;
		internal object m_tag;
		internal bool m_selectable;
		internal bool m_selected;
		internal bool m_visited;
		internal bool m_flag;
		internal bool m_drag;
		internal int m_nIndex;
		internal Color m_drawColor;
		internal Color m_textColor;
		internal BackMode m_backMode;
		internal DashStyle m_dashStyle;
		internal Font m_font;
		internal int m_drawWidth;
		internal bool m_bSelectable;
		internal bool m_logical;
		internal bool m_ownerDraw;
		internal bool m_hidden;
		internal Shadow m_Shadow;
		internal string m_sUrl;
		internal bool m_bHighlightChildren;
		internal bool m_bRemoveChildren;
		internal int m_nSizeExt;
		internal ChildrenCollection m_ccChildren;
		internal PropertyBag m_pbProperties;
		#endregion
		
		#region Constructor and conversion

		public Item()
		{
			m_af = null;
			m_task = null;
			m_rc = new RectangleF();
			m_text = null;
			m_tooltip = null;
			m_tag = null;
			m_selected = false;
			m_visited = false;
			m_flag = false;
			m_drag = false;
			// An index of -1 means no index has been assigned yet.
			m_nIndex = -1;

			// The handler is attached when the collection is created, so any later clear removes
			// the child nodes from the graph.
			m_ccChildren = new ChildrenCollection(this);
			// Clearing the children collection removes every child node from the graph, so
			// clearing ownership also deletes the children.
			m_ccChildren.ClearColl += new ChildrenCollection.ClearCollHandler(OnClear);
			m_pbProperties = new PropertyBag(this);
		}

		#endregion
		#region Methods
		/// <summary>
		/// Makes the item visible within the control's client area by scrolling
		/// its parent container if necessary.
		/// </summary>
		public void BringIntoView()
		{
			Rectangle rcClient = m_af.GetClientRectangleInWorldCoordinates();
			
			// Determine the center of this item.
			PointF pt = Misc.CenterPoint(m_rc);
			// This shifts the item's center by half the client size, giving the top-left scroll
			// point that centers the item. For example, center (500,400) with a 200x100 client
			// gives (400,350).
			pt = new PointF(pt.X - rcClient.Width / 2 , pt.Y - rcClient.Height / 2);
			
			// Create a seed rectangle.
			RectangleF rc = RectangleF.FromLTRB(0, 0, pt.X, pt.Y);

			// If free space is below this item, ScrollPosition property will 
			// automatically pad the scrollable region, so start with no scrolling.
			m_af.ScrollPosition = Point.Empty;

			// Convert the seed rectangle from world to device coordinates.
			Graphics g = m_af.CreateGraphics();
			// The graphics object needs the graph's world transform before RectFWorldToDevice can
			// convert the rectangle.
			m_af.CoordinatesDeviceToWorld(g);
			rc = Misc.RectFWorldToDevice(g, rc);
			g.Dispose();
			
			// Get the scrolling position that centers this item in the client area.
			pt = new PointF(rc.Right, rc.Bottom);
			
			// Now ScrollPosition computes the minimum padding necessary.
			m_af.ScrollPosition = Point.Round(pt);
		}

		internal int GetZOrder()
		{
			// The Z-order is the item's position in the graph's item list. It is -1 if the item is
			// not in the list.
			return m_af.m_items.IndexOf(this);
		}
		/// <summary>
		/// Redraws the node and its selection handles.
		/// </summary>
		public void Refresh()
		{
			InvalidateItem();
			InvalidateHandles();
		}
		internal void SetSelectable2(bool newValue)
		{
			// Handles are invalidated while the item can still show them, before the flag changes.
			if (!newValue)
				InvalidateHandles();
			m_selectable = newValue;
			// An item made unselectable is also dropped from the selection, so it never stays
			// selected while unselectable.
			if (!m_selectable && m_selected)
				Selected = false;
		}
		internal void SetZOrder(int newValue)
		{
			// On an empty item list the call does nothing and throws nothing.
			if (m_af.m_items.Count != 0)
			{
				if (newValue < 0 || newValue >= m_af.m_items.Count)
					throw new ArgumentOutOfRangeException();
				if (GetZOrder() != newValue)
				{
					// The undo task is created before the move, so it can record the current
					// index.
					if (m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
						m_af.m_undo.SubmitTask(new ZOrderIndexTask(this));
					SetZOrder2(newValue);
					m_af.IncrementChangedFlag(1);
				}
			}
		}
		internal void SetZOrder2(int newValue)
		{
			// The index is taken after this item has been removed. For example, with 5 items,
			// setting 4 moves the item from position 1 to the last slot, behind 3 others that
			// shift down by one.
			m_af.m_items.Remove(this);
			m_af.m_items.Insert(newValue, this);
			InvalidateItem();
		}
		#endregion
		#region Event handlers
		/// <summary>
		/// CollectionBase calls OnClear before it empties the list, so the children can still be
		/// read here. The loop runs from the last index down, so indices stay valid if removing a
		/// node also takes it out of this collection.
		/// </summary>
		void OnClear(object sender, EventArgs e)
		{
			int nCount = m_ccChildren.Count;
			for (int ii=nCount-1; ii >= 0; ii--)
				m_af.RemoveNode(m_ccChildren[ii]);
		}
		#endregion

		#region Sealed Properties

		/// <summary>
		/// Gets the graph that owns this item.
		/// </summary>
		public QuadaRen FlowGraph
		{
			get { return (m_af); }
		}
		/// <summary>
		/// Gets and sets the back mode.
		/// </summary>
		public BackMode BackMode
		{
			get { return (m_backMode); }
			set
			{
				if (m_backMode != value)
				{
					// Every setter follows the same rule. Before the item is added to a graph,
					// only the field changes. After that, the change also records undo (unless
					// undo is disabled or skipped), redraws if it affects appearance, and marks
					// the graph as changed.
					if (!Existing)
						m_backMode = value;
					else
					{
						if (m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
							m_af.m_undo.SubmitTask(new ItemBackModeTask(this));

						m_backMode = value;
						InvalidateItem();
						m_af.IncrementChangedFlag(1);
					}
				}
			}
		}
		/// <summary>
		/// Gets and sets the node's drawing color.
		/// </summary>
		public Color DrawColor
		{
			get { return (m_drawColor); }
			set
			{
				if (m_drawColor != value)
				{
					if (!Existing)
						m_drawColor = value;
					else
					{
						if (m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
							m_af.m_undo.SubmitTask(new ItemDrawColorTask(this));

						m_drawColor = value;
						InvalidateItem();
						m_af.IncrementChangedFlag(1);
					}
				}
			}
		}
		/// <summary>
		/// Indicates if this Item has been added to a graph.
		/// </summary>
		internal bool Existing
		{
			get { return (m_af != null); }
		}

		/// <summary>
		/// Gets and sets this item's font.
		/// </summary>
		public Font Font
		{
			get { return (m_font); }
			set
			{
				if (!m_font.Equals(value))
				{
					if (!Existing)
						m_font = value;
					else
					{
						// Every item that is not a Node is treated as a Link here. Each kind
						// records its own font undo task and applies the font through its own
						// SetFont2.
						if (this is Node)
						{
							if (m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
								m_af.m_undo.SubmitTask(new NodeFontTask((Node) this));
							((Node) this).SetFont2(value);
						}
						else
						{
							if (m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
								m_af.m_undo.SubmitTask(new LinkFontTask((Link) this));
							((Link) this).SetFont2(value);
						}
						m_af.IncrementChangedFlag(1);
					}
				}
			}
		}
		/// <summary>
		/// Gets and sets whether this Item will not be drawn at all.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public bool Hidden
		{
			get { return (m_hidden); }
			set
			{
				if (m_hidden != value)
				{
					if (!Existing)
						m_hidden = value;
					else
					{
						if (m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
							m_af.m_undo.SubmitTask(new ItemFlagTask(this, Action.Hidden));

						m_hidden = value;
						InvalidateItem();
						m_af.IncrementChangedFlag(1);
					}
				}
			}
		}
		/// <summary>
		/// Gets a value indicating whether the item is in the visible client
		/// rectangle defined by the owner graph.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public bool IsInView
		{
			get
			{
				Rectangle client = m_af.GetClientRectangleInWorldCoordinates();
				// An item that only touches the client edge gives an empty intersection, so it
				// counts as not in view.
				return (!RectangleF.Intersect(client, m_rc).IsEmpty);
			}
		}
		/// <summary>
		/// Gets and sets whether this item is a logical one.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public bool Logical
		{
			get { return (m_logical); }
			set
			{
				if (m_logical != value)
				{
					if (!Existing)
						m_logical = value;
					else
					{
						if (m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
							m_af.m_undo.SubmitTask(new ItemFlagTask(this, Action.Logical));

						m_logical = value;
						m_af.IncrementChangedFlag(1);
					}
				}
			}
		}
		/// <summary>
		/// Gets and sets whether this Item will be drawn in owner-draw mode.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]

		public bool OwnerDraw
		{
			get { return (m_ownerDraw); }
			set
			{
				if (m_ownerDraw != value)
				{
					if (!Existing)
						m_ownerDraw = value;
					else
					{
						if (m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
							m_af.m_undo.SubmitTask(new ItemFlagTask(this, Action.OwnerDraw));
						m_ownerDraw = value;
						m_af.IncrementChangedFlag(1);
					}
				}
			}
		}
		/// <summary>
		/// Gets and sets this item's bounding rectangle.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal RectangleF RC
		{
			get { return (m_rc); }
			// The bounds change without a redraw, so callers must invalidate when needed.
			set { m_rc = value; } // No Invalidate() necessary
		}
		/// <summary>
		/// Gets and sets whether this Item can be selected.
		/// </summary>
		public bool Selectable
		{
			get { return (m_selectable); }
			set
			{
				if (m_selectable != value)
				{
					if (!Existing)
						m_selectable = value;
					else
					{
						if (m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
							m_af.m_undo.SubmitTask(new ItemFlagTask(this, Action.Selectable));
						SetSelectable2(value);
						m_af.IncrementChangedFlag(1);
					}
				}
			}
		}
		/// <summary>
		/// Gets and sets whether this Item is selected.
		/// </summary>
		public bool Selected
		{
			get { return (m_selected); }
			set
			{
				// Deselecting is always allowed, even for an item that is not selectable. Only
				// selecting is blocked while m_selectable is false.
				if (m_selectable || m_selected)
				{
					if (m_selected != value)
					{
						m_selected = value;
						if (m_selected)
							m_af.m_selItems.Add(this);
						else
							m_af.m_selItems.Remove(this);

						// highlight children
						foreach (Node childNode in m_ccChildren)
							childNode.InvalidateItem();
                       
						m_af.SetSelChangedFlag(true);
						InvalidateHandles();
						// The first entry of m_selItems is drawn as the primary selection. When
						// another item leaves the selection, the primary item's handles are
						// redrawn so its look reflects the new selection.
						if (!m_selected && m_af.m_selItems.Count > 0 && m_af.m_selItems[0] != this)
						{
							// Remove special appearance of the primary item.
							Item item = m_af.m_selItems[0];
							item.InvalidateHandles();
						}
					}
				}
			}
		}
		/// <summary>
		/// Gets and sets this item's tag.
		/// </summary>
		public object Tag
		{
			get { return (m_tag); }
			set
			{
				// Tags are compared by reference, so an equal but distinct object still counts as
				// a change.
				if (m_tag != value)
				{
					if (!Existing)
						m_tag = value;
					else
					{
						if (m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
							m_af.m_undo.SubmitTask(new TagTask(this));

						m_tag = value;
						m_af.IncrementChangedFlag(1);
					}
				}
			}
		}
		/// <summary>
		/// Gets and sets the text of this item.
		/// </summary>
		public virtual string Text
		{
			get { return (m_text); }
			// The base setter ignores the value, so only derived types can change the text.
			set {}
		}
		/// <summary>
		/// Gets and sets the text drawing color.
		/// </summary>
		public Color TextColor
		{
			get { return (m_textColor); }
			set
			{
				if (m_textColor != value)
				{
					if (!Existing)
						m_textColor = value;
					else
					{
						if (m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
							m_af.m_undo.SubmitTask(new ItemTextColorTask(this));

						m_textColor = value;
						InvalidateItem();
						m_af.IncrementChangedFlag(1);
					}
				}
			}
		}
		/// <summary>
		/// Gets and sets the text displayed when mouse hovers this item.
		/// </summary>
		public virtual string Tooltip
		{
			get { return (m_tooltip); }
			// The base setter ignores the value, so only derived types can change the tooltip.
			set {}
		}
		/// <summary>
		/// Gets and sets this item's Z-Order index.
		/// </summary>
		public int ZOrder
		{
			get { return (GetZOrder()); }
			set { SetZOrder(value); }
		}
		#endregion
		#region Abstract methods
		internal abstract void Draw(Graphics grfx);
		internal abstract void InvalidateHandles();
		internal abstract void InvalidateItem();
		internal abstract void SetFontInt(Font newValue);
		#endregion

		#region Virtual Properties

		internal abstract void SetShadowInt(Shadow newValue);
		internal abstract void SetDashStyleInt(DashStyle newValue);
		internal abstract void SetDrawWidthInt(int newValue);

		/// <summary>
		/// Gets and sets this item's dashing style.
		/// </summary>
		public abstract DashStyle DashStyle { get; set; }
		/// <summary>
		/// Gets and sets the width of this item's outline.
		/// </summary>
		public abstract int DrawWidth { get; set; }
		/// <summary>
		/// Gets and sets this item's shadow style.
		/// </summary>
		public abstract Shadow Shadow { get; set;}
		#endregion

		#region property
		/// <summary>
		/// Gets and sets the url associated with the item.
		/// </summary>
		[Description("Returns/sets the url associated with the item")]
		[Category("Data")]
		public string Url
		{ 
			set
			{
				if (m_sUrl != value)
				{
					if (Existing)
					{
						// Url, RemoveChildren and HighlightChildren check UndoAllowed instead of
						// CanUndoRedo and SkipUndo.
						if (m_af.UndoAllowed)
							m_af.m_undo.SubmitTask(new ItemUrlTask(this));
						m_sUrl = value;
						m_af.IncrementChangedFlag(1);
					}
					else
						m_sUrl = value;
				}
			}

			get{return m_sUrl;}
		}

		/// <summary>
		/// Gets and sets whether the children are removed when the item is removed.
		/// </summary>
		[DefaultValue(true)]
		[Category("Behavior")]
		[Description("Returns/sets a flag indicating if the children are removed when the item is removed")]
		public bool RemoveChildren
		{ 
			set
			{
				if (m_bRemoveChildren != value)
				{
					if (Existing)
					{
						if (m_af.UndoAllowed)
							m_af.m_undo.SubmitTask(new ItemOptionTask(this, Action.RemoveChildren));
						m_bRemoveChildren = value;
						m_af.IncrementChangedFlag(1);
					}
					else
						m_bRemoveChildren = value;
				}
			}
			get{return m_bRemoveChildren;}
		}

		/// <summary>
		/// Gets and sets whether the children are highlighted when the item is selected.
		/// </summary>
		[DefaultValue(true)]
		[Category("Behavior")]
		[Description("Returns/sets a flag indicating if the children are highlighted when the item is selected")]
		public bool HighlightChildren
		{ 
			set
			{
				if (m_bHighlightChildren != value)
				{
					if (Existing)
					{
						if (m_af.UndoAllowed)
							m_af.m_undo.SubmitTask(new ItemOptionTask(this, Action.HighlightChildren));
						m_bHighlightChildren = value;
						InvalidateItem();
						m_af.IncrementChangedFlag(1);
					}
					else
						m_bHighlightChildren = value;
				}
			}

			get{return m_bHighlightChildren;}
		}

		/// <summary>
		/// Gets the collection of children of the item.
		/// </summary>
		[Category("Data")]
		[Description("Returns the collection of children used for the item")]
		public ChildrenCollection Children
		{
			get 
			{
				// Returns null until the item belongs to a graph, although the collection exists
				// from construction.
				if (Existing)
					return m_ccChildren;
				else
					return null;
			}
		}
		/// <summary>
		/// Gets the property bag associated with the item.
		/// </summary>
		[Description("Returns the PropertyBag instance associated to the item")]
		[Category("Data")]
		public PropertyBag Properties
		{
			//m_pbProperties should always have an instance
			get{return m_pbProperties;}
		}
		#endregion

		#region Nested Collection classs

		/// <summary>
		/// Collection of the child nodes of an item.
		/// </summary>
		public class ChildrenCollection : CollectionBase
		{
			Item    m_Owner = null;
			public Node this[int index]
			{
				get
				{
					// Out-of-range indices throw IndexOutOfRangeException rather than the
					// ArgumentOutOfRangeException used by the list.
					if (index < 0 || index > Count -1)
						throw new IndexOutOfRangeException();

					return (Node) List[index];
				}
			}
			/// <summary>
			/// Every collection must know its owner item, which is asserted to be non-null.
			/// </summary>
			private ChildrenCollection(){} //prevent the user from trying to instantiate without informing the owner item
			internal ChildrenCollection(Item item)
			{
				m_Owner = item;
				Debug.Assert(m_Owner != null);
			}

			public bool Contains(Node node)
			{
				return List.Contains(node);
			}

			public int IndexOf(Node node)
			{
				return List.IndexOf(node);
			}
			/// <summary>
			/// Add, Insert and Remove are internal, so outside code can read the children but not
			/// change them.
			/// </summary>
			internal int Add(Node node){return List.Add(node);}
			internal void Insert(int index, Node node)
			{
				List.Insert(index, node);
			}
			internal void Remove(Node node) {List.Remove(node);}


			public void CopyTo(Node[] array, int index)
			{
				List.CopyTo(array, index);	
			}
			
			#region Clear event
			// Clear event.
			internal delegate void ClearCollHandler(object sender, EventArgs e);

			internal event ClearCollHandler ClearColl;
    
			internal virtual void OnClearColl(EventArgs e)
			{
				if (ClearColl != null)
					ClearColl(this, e);
			}
    
			/// <summary>
			/// This override runs before the base class empties the list.
			/// </summary>
			protected override void OnClear()
			{
				OnClearColl(EventArgs.Empty);
			}
			#endregion
		}
		#endregion
	}
}
