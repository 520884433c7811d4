using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;


namespace Alrerel.Graph
{
	/// <summary>
	/// Represents a link between two nodes, with all the associated properties: font, colors, routed lines, arrows, start and end caps, etc.
	/// </summary>
	public class Link : Item, System.ICloneable, IXmlSerializable
	{
		# region Fields
		internal static float m_distance ;
		const int NbPtDyn = 16;
		const int NbPtBezierHit = 17;
		static int m_nJumpUnit ;
		static int m_nCornerUnit ;

		internal bool m_adjustDst;
		internal bool m_adjustOrg;
		internal PointF[] m_aptf ;
		internal PointF[] m_aptfStart ;
		internal Arrow m_arrowDst ;
		internal Arrow m_arrowMid ;
		internal Arrow m_arrowOrg ;
		internal CustomLineCap m_customEndCap ;
		internal CustomLineCap m_customStartCap ;
		internal Node m_dst ;
		internal LineCap m_endCap ;
		internal Jump m_jump ;
		internal Line m_line;
		internal Node m_org;
		internal bool m_orientedText;
		internal RectangleF m_rcSeg ;
		internal bool m_rigid ;
		internal LineCap m_startCap ;
		internal bool m_stretchable;
		internal int m_nOrgIndex;
		internal int m_nDstIndex;
		internal ConnectionStyle m_csConnectionStyleOrg;
		internal ConnectionStyle m_csConnectionStyleDst;
		internal LinkPointsCollection m_lpcPointsList;

		/// <summary>
		/// Store the new link points which read from xml file.
		/// </summary>
		internal ArrayList m_alLinkPointList;

		internal YtLinkTextPosMode m_tpmTextPosMode;
		internal YtLinkEndPoiPosMode m_leppLinkEndPoiPosMode;
		internal int m_maxPointsCount;

		# endregion

		# region Constructor

		static Link ()
		{
			// The jump and corner sizes scale with the system icon size, so they follow the
			// display's DPI setting.
			m_nJumpUnit = SystemInformation.IconSize.Width / 6 ;
			m_nCornerUnit = SystemInformation.IconSize.Width / 6 ;
			m_distance = 0 ;
		}
		/// <overload>Initializes a new instance of the Link class.</overload>
		/// <summary>
		/// Initializes a new instance of the Link class.
		/// </summary>
		public Link()
		{
			m_customStartCap = null ;
			m_customEndCap = null ;
			m_rcSeg = new RectangleF() ;
			Init();
		}

		/// <summary>
		/// Initializes a new instance of the Link class with the specified default link.
		/// </summary>
		/// <param name="deflink">The default link for initializing the new instance of the Link class.</param>
		public Link(DefLink deflink)
		{
			m_customStartCap = null ;
			m_customEndCap = null ;
			m_rcSeg = new RectangleF() ;
			InitWithDefLink(deflink);
		}

		/// <summary>
		/// Initializes a new instance of the Link class with the specified text.
		/// </summary>
		/// <param name="text">The text of the new link.</param>
		public Link(string text)
		{
			m_customStartCap = null ;
			m_customEndCap = null ;
			m_rcSeg = new RectangleF() ;
			Init();
			m_text = text;
		}

		/// <summary>
		/// Initializes a new instance of the Link class with the specified text and default link.
		/// </summary>
		/// <param name="text">The text of the nex link.</param>
		/// <param name="deflink">The default link for initializing the new instance of the Link class.</param>
		public Link(string text, DefLink deflink)
		{
			m_customStartCap = null ;
			m_customEndCap = null ;
			m_rcSeg = new RectangleF() ;
			InitWithDefLink(deflink);
			m_text = text;
		}
		# endregion

		# region Public Properties
		/// <summary>
		/// Returns/sets the value that determines whether the link end point will be automatically adjusted when node moved
		/// </summary>
		public bool AdjustDst
		{
			get
			{
				return m_adjustDst;
			}
			set
			{
				if (m_adjustDst != value)
				{
					if (!Existing)
						m_adjustDst = value;
					else
					{
						if (m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
							m_af.m_undo.SubmitTask(new LinkAdjustDstTask(this));
						m_adjustDst = value;
						OnAdjustChanged();
						m_af.IncrementChangedFlag(1);
					}
				}
			}
		}

		/// <summary>
		/// Returns/sets the value that determines whether the link origin point will be automatically adjusted when node moved
		/// </summary>
		public bool AdjustOrg
		{
			get
			{
				return m_adjustOrg;
			}
			set
			{
				if (m_adjustOrg != value)
				{
					if (!Existing)
						m_adjustOrg = value;
					else
					{
						if (m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
							m_af.m_undo.SubmitTask(new LinkAdjustOrgTask(this));
						m_adjustOrg = value;
						OnAdjustChanged();
						m_af.IncrementChangedFlag(1);
					}
				}
			}
		}
		/// <summary>
		/// Returns/sets the Arrow which is located at the end point of the link.
		/// </summary>
		[NotifyParentProperty(true)]
		public Arrow ArrowDst
		{
			get
			{
				return m_arrowDst;
			}
			set
			{
				if (!m_arrowDst.Equals(value))
				{
					if (!Existing)
						m_arrowDst = value;
					else
					{
						if (m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
							m_af.m_undo.SubmitTask(new LinkArrowDstTask(this));

						SetArrowDst2(value);
						m_af.IncrementChangedFlag(1);
					}
				}
			}
		}
		/// <summary>
		/// Returns/sets the Arrow which is located at the middle point of the polyline.
		/// </summary>
		[NotifyParentProperty(true)]
		public Arrow ArrowMid
		{
			get
			{
				return m_arrowMid;
			}
			set
			{
				if (!m_arrowMid.Equals(value))
				{
					if (!Existing)
						m_arrowMid = value;
					else
					{
						if (m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
						{
							m_af.m_undo.SubmitTask(new LinkArrowMidTask(this));
						}

						SetArrowMid2(value);
						m_af.IncrementChangedFlag(1);
					}
				}
			}
		}
		/// <summary>
		///  Returns/sets the Arrow which is located at the start point of the link.
		/// </summary>
		[NotifyParentProperty(true)]
		public Arrow ArrowOrg
		{
			get
			{
				return m_arrowOrg;
			}
			set
			{
				if (!m_arrowOrg.Equals(value))
				{
					if (!Existing)
						m_arrowOrg = value;
					else
					{
						if (m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
						{
							m_af.m_undo.SubmitTask(new LinkArrowOrgTask(this));
						}

						SetArrowOrg2(value);
						m_af.IncrementChangedFlag(1);
					}
				}
			}
		}

		/// <summary>
		/// Returns/sets Link end custom cap which is customized by user .
		/// </summary>
		public CustomLineCap CustomEndCap
		{
			get
			{
				return m_customEndCap ;
			}
			set
			{
				if (m_customEndCap != value)
				{
					if (!Existing)
						m_customEndCap = value ;
					else
					{
						if (m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
							m_af.m_undo.SubmitTask(new LinkCustomEndCapTask(this));
						m_customEndCap = value ;
						InvalidateItem();
						m_af.IncrementChangedFlag(1);
					}
				}
			}
		}
		/// <summary>
		/// Returns/sets  Link start custom cap which is customized by user .
		/// </summary>
		public CustomLineCap CustomStartCap
		{
			get
			{
				return m_customStartCap ;
			}
			set
			{
				if (m_customStartCap != value)
				{
					if (!Existing)
						m_customStartCap = value ;
					else
					{
						if (m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
							m_af.m_undo.SubmitTask(new LinkCustomStartCapTask(this));
						m_customStartCap = value ;
						InvalidateItem();
						m_af.IncrementChangedFlag(1);
					}
				}
			}
		}
		/// <summary>
		/// Returns/sets the destination of the link.
		/// </summary>
		public Node Dst
		{
			get
			{
				return m_dst;
			}
			set
			{
				if (!Existing)
					throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.ItemMustBeInGraph));
				Node newValue = value ;
				if (newValue != m_dst)
				{
					if (m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
					{
						m_af.m_undo.SubmitTask(new SetLinkDstTask(this));
					}

					SetDst2(newValue);
					m_af.IncrementChangedFlag(1);
				}
			}
		}
		/// <summary>
		/// Returns/sets the End Cap  of the link 
		/// </summary>
		public LineCap EndCap
		{
			get
			{
				return m_endCap;
			}
			set
			{
				if (m_endCap != value)
				{
					if (!Existing)
						m_endCap = value;
					else
					{
						if (m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
						{
							m_af.m_undo.SubmitTask(new LinkEndCapTask(this));
						}
						m_endCap = value;
						InvalidateItem();
						m_af.IncrementChangedFlag(1);
					}
				}
			}
		}

		/// <summary>
		/// Returns/sets the action to use to represent a link when 2 links intersect (LineNone, Line, Arc)
		/// </summary>
		public Jump Jump
		{
			get
			{
				return m_jump;
			}
			set
			{
				if (m_jump != value)
				{
					if (!Existing)
						m_jump = value;
					else
					{
						if (m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
						{
							m_af.m_undo.SubmitTask(new LinkJumpTask(this));
						}
						m_jump = value;
						InvalidateItem();
						m_af.IncrementChangedFlag(1);
					}
				}
			}
		}
		/// <summary>
		/// Returns/sets the drawing style of the link
		/// </summary>
		[NotifyParentProperty(true)]
		public Line Line
		{
			get
			{
				return m_line;
			}
			set
			{
				if (!m_line.Equals(value))
				{
					if (!Existing)
						m_line = value;
					else
					{
						if (m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
						{
							m_af.m_undo.SubmitTask(new LinkLineTask(this));
						}

						SetLine2(value);
						m_af.IncrementChangedFlag(1);
					}
				}
			}
		}
		/// <summary>
		/// Returns/sets the source of the link.
		/// </summary>
		public Node Org
		{
			get
			{
				return m_org;
			}
			set
			{
				if (!Existing)
					throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.ItemMustBeInGraph));
				Node newValue = value;
				if (newValue != m_org)
				{
					if (m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
					{
						m_af.m_undo.SubmitTask(new SetLinkOrgTask(this));
					}
					SetOrg2(newValue);
					m_af.IncrementChangedFlag(1);
				}
			}
		}
		/// <summary>
		/// Returns/sets the value that indicates whether the text of the link is rotated to be readable from left or from bottom and determines, if so, the angle 
		/// of rotation for the text
		/// </summary>
		public bool OrientedText
		{
			get
			{
				return m_orientedText;
			}
			set
			{
				if (m_orientedText != value)
				{
					if (!Existing)
						m_orientedText = value;
					else
					{
						if (m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
						{
							m_af.m_undo.SubmitTask(new LinkFlagTask(this, Action.OrientedText));
						}

						SetOrientedText2(value);
						m_af.IncrementChangedFlag(1);
					}
				}
			}
		}

		/// <summary>
		/// Returns the points list of this link.
		/// </summary>
		[Browsable(false)]
		[Category("Data")]
		[Description("Returns a reference to the link collection of points")]
		public LinkPointsCollection Points
		{
			get
			{
				if (!Existing)
					throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.ItemMustBeInGraph));
				return	m_lpcPointsList;
			}
		}

		/// <summary>
		/// Returns whether the link connects a node to itself.
		/// </summary>
		internal bool Reflexive
		{
			get
			{
				return m_org == m_dst;
			}
		}
		/// <summary>
		/// Returns/sets the value that specifies whether the link is linear or is composed of several route segments
		/// </summary>
		public bool Rigid
		{
			get
			{
				return m_rigid;
			}
			set
			{
				if (m_rigid != value)
				{
					if (!Existing)
						m_rigid = value;
					else
					{
						if (m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
						{
							m_af.m_undo.SubmitTask(new LinkFlagTask(this, Action.Rigid));
						}

						m_rigid = value;
						m_af.IncrementChangedFlag(1);
					}
				}
			}
		}
		/// <summary>
		/// Returns/sets the style for the beginning of the link.
		/// </summary>
		public LineCap StartCap
		{
			get
			{
				return m_startCap;
			}
			set
			{
				if (m_startCap != value)
				{
					if (!Existing)
						m_startCap = value;
					else
					{
						if (m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
						{
							m_af.m_undo.SubmitTask(new LinkStartCapTask(this));
						}
						m_startCap = value;
						InvalidateItem();
						m_af.IncrementChangedFlag(1);
					}
				}
			}
		}
		/// <summary>
		/// Returns/sets the value that specifies whether the ends of the segments that compose the link, can be moved
		/// </summary>
		public bool Stretchable
		{
			get
			{
				return m_stretchable;
			}
			set
			{
				if (m_stretchable != value)
				{
					if (!Existing)
						m_stretchable = value;
					else
					{
						if (m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
						{
							m_af.m_undo.SubmitTask(new LinkFlagTask(this, Action.Stretchable));
						}

						m_stretchable = value;
						m_af.IncrementChangedFlag(1);
					}
				}
			}
		}

		/// <summary>
		/// Returns/sets the text of the link
		/// </summary>
		public override string Text
		{
			get
			{
				return m_text;
			}
			set
			{
				if (m_text != value)
				{
					if (!Existing)
						m_text = value;
					else
					{
						if (m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
						{
							m_af.m_undo.SubmitTask(new LinkTextTask(this));
						}

						SetText2(value);
						m_af.IncrementChangedFlag(1);
					}
				}
			}
		}

		/// <summary>
		/// Returns/sets the tooltip text
		/// </summary>
		public override string Tooltip
		{
			get
			{
				return m_tooltip;
			}
			set
			{
				if (m_tooltip != value)
				{
					if (!Existing)
						m_tooltip = value;
					else
					{
						if (m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
						{
							m_af.m_undo.SubmitTask(new LinkTooltipTask(this));
						}
						m_tooltip = value;
						m_af.IncrementChangedFlag(1);
					}
				}
			}
		}

		/// <summary>
		/// Returns/sets a value that determines where the link origin point can be placed relatively to the origin node.
		/// </summary>
		[Category("Appearance"), Description("Returns/sets a value that determines where the link origin point can be placed relatively to the origin node.")]
		public ConnectionStyle ConnectionStyleOrg
		{
			get
			{
				return m_csConnectionStyleOrg;
			} 
			set
			{
				if (m_csConnectionStyleOrg != value)
				{
					if (Existing)
					{
						if (m_af.UndoAllowed)
							m_af.m_undo.SubmitTask(new ItemConnectionStyleTask(this, Action.ConnectionStyleOrg));
						m_csConnectionStyleOrg = value;
						// Changing to Inside moves the end only if it lies outside the node and
						// the end is adjustable.
						if (m_csConnectionStyleOrg == ConnectionStyle.Inside && m_adjustOrg)
							if (!m_org.HitTest(m_aptf[0]))
							{
								CalcLinkTips(true, !m_adjustDst);
								InvalidateItem();
							}
						m_af.IncrementChangedFlag(1);
					}
					else
						m_csConnectionStyleOrg = value;
				}
			}
		}

		/// <summary>
		/// Returns/sets a value that determines where the link end point can be placed relatively to the destination node.
		/// </summary>
		[Category("Appearance"), Description("Returns/sets a value that determines where the link end point can be placed relatively to the destination node.")]
		public ConnectionStyle ConnectionStyleDst
		{
			get
			{
				return m_csConnectionStyleDst;
			} 
			set
			{
				if (m_csConnectionStyleDst != value)
				{
					if (Existing)
					{
						if (m_af.UndoAllowed)
							m_af.m_undo.SubmitTask(new ItemConnectionStyleTask(this, Action.ConnectionStyleDst));
						m_csConnectionStyleDst = value;
						if (m_csConnectionStyleDst == ConnectionStyle.Inside && m_adjustDst)
							if (!m_dst.HitTest(m_aptf[m_aptf.Length - 1]))
							{
								CalcLinkTips(!m_adjustOrg, true);
								InvalidateItem();
							}
						m_af.IncrementChangedFlag(1);
					}
					else
						m_csConnectionStyleDst = value;
				}
			}
		}

		/// <summary>
		/// Returns/sets the DashStyle of  the link
		/// </summary>
		[Description("Returns/sets the DashStyle of  the link")]
		[Category("Appearance")]
		public override DashStyle DashStyle
		{
			get
			{
				return m_dashStyle;
			}
			set
			{
				if (m_dashStyle != value)
				{
					// Custom dash is ignored here because the link keeps no dash pattern.
					if (value != DashStyle.Custom)
					{
						if (!Existing)
							m_dashStyle = value;
						else
						{
							if (m_af.UndoAllowed)
								m_af.m_undo.SubmitTask(new LinkDashStyleTask(this));
							SetDashStyleInt(value);
							m_af.IncrementChangedFlag(1);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns/sets the Shadow object associated with the link
		/// </summary>
		[Category("Appearance"), Description("Returns/sets the Shadow object associated with the link")]
		public override Shadow Shadow
		{
			get
			{
				return m_Shadow;
			}
			set
			{
				if (!m_Shadow.Equals(value))
				{
					if (Existing)
					{
						if (m_af.UndoAllowed)
							m_af.m_undo.SubmitTask(new ItemShadowTask(this));
						SetShadowInt(value);
						m_af.IncrementChangedFlag(1);
					}
					else 
						m_Shadow = value;	
				}
			}
		}

		/// <summary>
		/// Returns/sets the pen width used to draw the link
		/// </summary>
		[Description("Returns/sets the pen width used to draw the link")]
		[Category("Appearance")]
		public override int DrawWidth
		{
			get
			{
				return m_drawWidth;
			}
			set
			{
				// Negative widths throw. Zero is allowed and is drawn as one pixel.
				if (value >= 0)
				{
					if (m_drawWidth != value)
					{
						if (Existing)
						{
							if (m_af.UndoAllowed)
								m_af.m_undo.SubmitTask(new ItemDrawWidthTask(this));
							SetDrawWidthInt(value);
							m_af.IncrementChangedFlag(1);
						}
						else 
							m_drawWidth = value;
					}
				}
				else
					throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.DrawWidthCannotBeNegative));
			}
		}

		/// <summary>
		/// This property used for setting the position mode of the text on the link
		/// </summary>
		[Description("Returns/sets the position mode of the text on the link")]
		[Category("Appearance")]
		public YtLinkTextPosMode TextPosMode
		{
			get
			{
				return m_tpmTextPosMode;
			}
			set
			{
				if (m_tpmTextPosMode != value)
				{
					if (Existing)
					{
						if (m_af.UndoAllowed)
							m_af.m_undo.SubmitTask(new LinkTextPosTask(this));
						m_tpmTextPosMode = value;
						m_af.IncrementChangedFlag(1);
					}
					else 
					{
						m_tpmTextPosMode = value;
					}
				}
			}
		}

		/// <summary>
		/// This property used for setting the position mode of the link end point.
		/// </summary>
		[DefaultValue(0)]
		[NotifyParentProperty(true)]
		[Description("Returns/sets the default Link End Point Postion Mode ( ...) of the link.")]
		public YtLinkEndPoiPosMode LinkEndPoiPosMode
		{
			get
			{
				return this.m_leppLinkEndPoiPosMode;
			}
			set
			{
				if (m_leppLinkEndPoiPosMode != value)
				{
					m_leppLinkEndPoiPosMode = value;
					if (Existing)
						m_af.IncrementChangedFlag(1) ;
				}
			}
		}
		# endregion

		# region Public Methods

		/// <summary>
		/// Creates a new link with the same properties and points as this link.
		/// </summary>
		/// <returns>The new link.</returns>
		public object Clone()
		{
			Link link = new Link();
			link.CloneProperties(this);
			return link;
		}

		/// <summary>
		/// Removes the link from the graph.
		/// </summary>
		public void Remove()
		{
			if (Existing)
				m_org.OutLinks.Remove(this);
		}

		/// <summary>
		/// Exchanges the origin and the destination of the link.
		/// </summary>
		public void Reverse()
		{
			if (Existing)
			{
				if (m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
					m_af.m_undo.SubmitTask(new ReverseLinkTask(this));
				Reverse2();
				m_af.IncrementChangedFlag(1);
			}
		}
		# endregion

		#region set methods

		internal void SetArrowDst2(Arrow newValue)
		{
			if (newValue != null)
			{
				m_arrowDst = newValue;
				m_arrowDst.BeforeChange += new Arrow.BeforeChangeEventHandler(arrowDst_BeforeChange);
				m_arrowDst.AfterChange += new Arrow.AfterChangeEventHandler(arrow_AfterChange);
				InvalidateItem();
			}
		}

		internal void SetArrowMid2(Arrow newValue)
		{
			if (newValue != null)
			{
				m_arrowMid = newValue;
				m_arrowMid.BeforeChange += new Arrow.BeforeChangeEventHandler(arrowMid_BeforeChange);
				m_arrowMid.AfterChange += new Arrow.AfterChangeEventHandler(arrow_AfterChange);
				InvalidateItem();
			}
		}

		internal void SetArrowOrg2(Arrow newValue)
		{
			if (newValue != null)
			{
				m_arrowOrg = newValue;
				m_arrowOrg.BeforeChange += new Arrow.BeforeChangeEventHandler(arrowOrg_BeforeChange);
				m_arrowOrg.AfterChange += new Arrow.AfterChangeEventHandler(arrow_AfterChange);
				InvalidateItem();
			}
		}

		internal void SetDst2(Node newDst)
		{
			m_dst.m_aLinks.Remove(this);
			m_dst = newDst;
			newDst.m_aLinks.Add(this);
			// Two points cannot draw a self loop, so making the link reflexive replaces them with
			// the 4-point loop.
			if (Reflexive && m_aptf.Length == 2)
				InitPoints();

			InvalidateItem();
			if (m_line.HVStyle)  
				FixLinkPoints();

			CalcLinkTips(!AdjustOrg, !AdjustDst);
			CalcRect();
			InvalidateItem();
		}

		internal void SetLine2(Line newValue)
		{
			if (newValue != null)
			{
				Invalidate(false);
				// The route is rebuilt only when the style itself changed, not for other Line
				// property changes.
				bool bNeedAdjust = newValue.m_style != m_line.m_style;
				m_line = newValue;
				m_line.BeforeChange += new Line.BeforeChangeEventHandler(line_BeforeChange);
				m_line.AfterChange += new Line.AfterChangeEventHandler(line_AfterChange);
				if (bNeedAdjust)
				{
					if (m_line.HVStyle)
						ChangeLineStyle();
					else if (m_line.m_style == LineStyle.Bezier && m_aptf.Length != 4)
						InitPoints();
				}
				Invalidate(true);
			}
		}
		internal void SetOrg2(Node newOrg)
		{
			m_org.m_aLinks.Remove(this);
			m_org = newOrg;
			newOrg.m_aLinks.Add(this);
			if (Reflexive && m_aptf.Length == 2)
				InitPoints();
			InvalidateItem();
			if (m_line.HVStyle) 
				FixLinkPoints();

			CalcLinkTips(!AdjustOrg, !AdjustDst);
			CalcRect();
			InvalidateItem();
		}

		internal void SetOrientedText2(bool newValue)
		{
			Invalidate(false);
			m_orientedText = newValue;
			Invalidate(true);			
		}

		internal void SetText2(string newValue)
		{
			Invalidate(false);
			m_text = newValue;
			Invalidate(true);
		}

		internal override void SetDashStyleInt(DashStyle newValue)
		{
			m_dashStyle = newValue;
			InvalidateItem();
			InvalidateHandles(); 
		}

		internal void SetDashStyle2(DashStyle newValue)
		{
			m_dashStyle = newValue;
			InvalidateItem();
			InvalidateHandles();
		}

		internal override void SetFontInt(Font newValue)
		{
			InvalidateItem();
			InvalidateHandles();
			m_font =  newValue;
			CalcRect();
			InvalidateItem();
			InvalidateHandles();
		}

		internal void SetFont2(Font newValue)
		{
			InvalidateItem();
			InvalidateHandles();
			m_font = newValue;
			CalcRect();
			InvalidateItem();
			InvalidateHandles();
		}
		internal override void SetShadowInt(Shadow newValue)
		{
			if (newValue != null)
			{
				m_Shadow = newValue;
				m_Shadow.BeforeChange += new Shadow.BeforeChangeEventHandler(shadow_BeforeChange);
				m_Shadow.AfterChange += new Shadow.AfterChangeEventHandler(shadow_AfterChange);
				InvalidateItem();
			}
		}
		internal override void SetDrawWidthInt(int newValue)
		{
			m_drawWidth = newValue;
			InvalidateItem();
			InvalidateHandles(); 
		}

		internal void SetDrawWidth2(int newValue)
		{
			m_drawWidth = newValue;
			InvalidateItem();
			InvalidateHandles();
		}
		# endregion

		# region Private Methods

		/// <summary>
		/// Draws a polyline with each inner corner replaced by a Bezier. The Bezier starts
		/// roundedSize before the corner and ends roundedSize after it.
		/// </summary>
		private void AddLineRounded(GraphicsPath path)
		{
			SizeF roundedSize = GetSizeByRoundCounerSize();
			PointF _pointA;
			PointF _pointB;
			PointF _previousPoint = m_aptf[0];
			for (int i = 0; i < m_aptf.Length - 2; i++)
			{
				//计算顶点的2个溢出点
				_pointB = GetPointF_b(i, roundedSize);
				_pointA = GetPointF_a(i, roundedSize);
				//线段俩边都进行偏移，整体偏移
				if (_pointB.IsEmpty || _pointA.IsEmpty)
				{
					path.AddLine(_previousPoint, m_aptf[i + 1]);
					_previousPoint = m_aptf[i + 1];
				}
				else
				{
					path.AddLine(_previousPoint, _pointB);
					path.AddBezier(_pointB, m_aptf[i + 1], m_aptf[i + 1], _pointA);
					_previousPoint = _pointA;
				}
			}
			//画最后一段
			path.AddLine(_previousPoint, m_aptf[m_aptf.Length - 1]);
		}

		/// <summary>
		/// The jump radius is based on a sixth of the system icon width: 2/3 of it for Small, 1 for
		/// Medium and 4/3 for Large. It is empty for any other setting. The multiplication and
		/// division are done in integers, so an m_nJumpUnit of 5 gives 3 for Small.
		/// </summary>
		private SizeF GetSizeByJumpSize()
		{
			SizeF sizeBy = SizeF.Empty;
			switch (m_af.m_jsJumpSize)
			{
				case JumpSize.Medium:
					sizeBy = new SizeF(m_nJumpUnit,m_nJumpUnit);
					break;
				case JumpSize.Small:
					sizeBy = new SizeF(m_nJumpUnit*2/3,m_nJumpUnit*2/3);
					break;
				case JumpSize.Large:
					sizeBy = new SizeF(m_nJumpUnit*4/3,m_nJumpUnit*4/3);
					break;
			}
			return sizeBy;
		}

		/// <summary>
		/// The corner set-back is m_nCornerUnit, 2·m_nCornerUnit or 4·m_nCornerUnit. It is empty
		/// for other settings, and an empty size leaves the corners sharp.
		/// </summary>
		private SizeF GetSizeByRoundCounerSize()
		{
			SizeF sizeBy = SizeF.Empty;
			switch (m_af.m_rcRoundedCornerSize)
			{
				case RoundedCornerSize.Medium:
					sizeBy = new SizeF(2*m_nCornerUnit,2*m_nCornerUnit);
					break;
				case RoundedCornerSize.Small:
					sizeBy = new SizeF(m_nCornerUnit,m_nCornerUnit);
					break;
				case RoundedCornerSize.Large:
					sizeBy = new SizeF(4*m_nCornerUnit,4*m_nCornerUnit);
					break;
			}
			return sizeBy;
		}
		/// <summary>
		/// Returns the point roundedSize before corner i+1 on the incoming segment. Y is flipped so
		/// sina is positive upward on screen. For a segment from (0,0) to (10,0) with size 2, the
		/// result is (8,0).
		/// </summary>
		private PointF GetPointF_b(int i, SizeF roundedSize)
		{
			float width = m_aptf[i + 1].X - m_aptf[i].X;
			float height = m_aptf[i].Y - m_aptf[i + 1].Y;
			float length = (float)Math.Sqrt((width * width) + (height * height));
			if (length > 0)
			{
				float cosa = width / length;
				float sina = height / length;
				return new PointF(m_aptf[i + 1].X - (roundedSize.Width * cosa), m_aptf[i + 1].Y + (roundedSize.Height * sina));
			}
			else
				return PointF.Empty;
		}

		/// <summary>
		/// Returns the point roundedSize past corner i+1 on the outgoing segment. Zero length
		/// returns PointF.Empty.
		/// </summary>
		private PointF GetPointF_a(int i, SizeF roundedSize)
		{
			float width = m_aptf[i + 2].X - m_aptf[i + 1].X;
			float height = m_aptf[i + 1].Y - m_aptf[i + 2].Y;
			float length = (float)Math.Sqrt((width * width) + (height * height));
			if (length > 0)
			{
				float cosa = width / length;
				float sina = height / length;
				return new PointF(m_aptf[i + 1].X + (roundedSize.Width * cosa), m_aptf[i + 1].Y - (roundedSize.Height * sina));
			}
			else
				return PointF.Empty;
		}

		/// <summary>
		/// Builds the path of a polyline or orthogonal link with jumps where it crosses earlier
		/// links. Each link in Items that comes before this one and has jumps enabled is tested.
		/// Crossing points are sorted by distance from the segment start so the arcs are added in
		/// drawing order.
		/// </summary>
		private void AddLineInter(GraphicsPath path)
		{
			ArrayList crossPoints;
			int nbPt;
			Item item;
			Link link;
			RectangleF rc;
			int i;
			int n;
			PointF pt1;
			PointF pt2;
			bool bCanJump;
			float fCosa;
			float fSina;
			float fOffsetY;
			float fOffsetX;
			float distance;
			float fSegAngle;
			float fSweepAngle;
			float fStartAngle;
			int j;
			PointF pt;
			PointF pt0;
			PointF pt3;
			float fDx;
			float fDy;
			SizeF jumpSize = GetSizeByJumpSize();
			PointF _previousPoint = m_aptf[0];
			for (i = 0; i < m_aptf.Length - 1; i++)
			{
				crossPoints = new ArrayList();
				nbPt = 0;
				pt1 = _previousPoint;
				pt2 = m_aptf[i + 1];
				// A segment is drawn only when it does not run straight on into the next one
				// (Misc.IsStraightRun). Collinear runs are merged into a single segment that starts
				// at _previousPoint.
				if ((i >= m_aptf.Length - 2) || !Misc.IsStraightRun(pt1, pt2, m_aptf[i + 2]))
				{
					bCanJump = false;
					// Calcul de l'ensemble des points d'intersection avec bon ordre pour l'affichage des sauts
					for (j = 0; j < m_af.Items.Count; j++)
					{
						item = m_af.Items[j];
						// Only links earlier in Items are tested, so of two crossing links only
						// the later one draws the jump.
						if (bCanJump)
							break;
						if (item is Link)
						{
							link = item as Link;
							// Hidden links, links without jumps and curved links are never jumped
							// over.
							if (link.m_hidden || link.m_jump == Jump.None || link.m_line.CurveStyle)
								continue;
							if (link == this)
								bCanJump = true;

							rc = link.RC;
							if (m_af.IsOutsideClientArea(rc) || !rc.IntersectsWith(m_rc))
								continue;
							for (n = 0; n < link.m_aptf.Length - 1; n++)
							{
								// This link's own segments are tested up to the current one. The
								// segment itself and its neighbours are skipped, since they always
								// meet at shared points.
								if (bCanJump)
								{
									if (n == i)
										break;
									if (Math.Abs(n - i) == 1)
										continue;
								}
								pt = link.m_aptf[n];
								pt3 = link.m_aptf[n + 1];
								// Collinear segments of the other link are merged, so a straight
								// run split by extra points counts as one crossing.
								for (; n < link.m_aptf.Length - 2 && Misc.IsStraightRun(pt, pt3, link.m_aptf[n + 2]); n++, pt3 = link.m_aptf[n + 1])
								{
								}

								if (Misc.InterSeg(pt1, pt2, pt, pt3))
								{
									// Calcul du point d'intersection
									bool bIntersect = true;
									float intx, inty;
									intx = inty = 0;
									// A vertical segment has no slope, so its line is x = pt1.X
									// and only the other slope is used. Two vertical or two
									// parallel segments give no single point.
									if (pt1.X == pt2.X)
									{
										if (pt.X == pt3.X)
											bIntersect = false;
										else
										{
											float k4;

											k4 = (pt.Y - pt3.Y) / (pt.X - pt3.X);
											intx = pt1.X;
											inty = k4 * (pt1.X - pt3.X) + pt3.Y;
										}
									}
									else
									{
										float k3;

										k3 = (pt2.Y - pt1.Y) / (pt2.X - pt1.X);
										if (pt3.X == pt.X)
										{
											intx = pt.X;
											inty = k3 * (pt.X - pt2.X) + pt2.Y;
										}
										else
										{
											float k4;

											k4 = (pt.Y - pt3.Y) / (pt.X - pt3.X);
											if (k4 == k3)
												bIntersect = false;
											else
											{
												intx = (0 - (pt2.Y - k3 * pt2.X - pt3.Y + k4 * pt3.X)) / (k3 - k4);
												inty = k4 * (intx - pt3.X) + pt3.Y;
											}
										}
									}
									if (bIntersect)
									{
										// Calcul du nombre de segments rencontres, si le segment du link est hors
										// du groupe de link de la courbe de beizer alors on ne calcule pas le point d'intersection
										if (intx != pt1.X || inty != pt1.Y)
											if (intx != pt2.X || inty != pt2.Y)
												if (intx != pt.X || inty != pt.Y)
													if (intx != pt3.X || inty != pt3.Y)
													{
														crossPoints.Add(new PointF(intx, inty));
														nbPt++;
													}
												
									}
								}
							}
						}
					}
					pt0 = new PointF(pt1.X, pt1.Y);

					if (nbPt > 0)
					{
						int ii;
						PointF pt_1;
						int k;
						PointF arc_pt;

						// The points are made relative to pt1 before sorting because
						// PointsComparetor orders by squared distance from the origin. They are
						// shifted back afterwards.
						if (nbPt > 1)
						{
							// Calcul du reindexage des points d'intersection
							for (ii=0; ii<nbPt; ii++)
							{
								pt_1 = (PointF)crossPoints[ii];
								pt_1.X -= pt1.X;
								pt_1.Y -= pt1.Y;
								crossPoints[ii] = pt_1;
							}
							// Tri des points par ordre croissant du carre de leur distance
							crossPoints.Sort(new PointsComparetor());
		
							for (k=0; k<nbPt; k++)
							{
								arc_pt = (PointF)crossPoints[k];
								arc_pt.X += pt1.X;
								arc_pt.Y += pt1.Y;
								crossPoints[k] = arc_pt;
							}
						}
						fDx = pt2.X - pt1.X;
						fDy = pt1.Y - pt2.Y;
						distance = (float)Math.Sqrt(fDx * fDx + fDy * fDy);
						// A zero-length segment has no direction, so it is skipped with no line
						// added. _previousPoint is left unchanged.
						if (distance == 0)
							continue;
						fCosa = fDx / distance;
						fSina = fDy / distance;
						// The sideways offset of the jump ends is the jump size scaled by the
						// segment direction. On a horizontal segment fSina is 0, so both ends stay
						// on the segment line.
						fOffsetY = jumpSize.Height * fSina;
						fOffsetX = jumpSize.Width * fCosa;
						// The segment angle in degrees, from 0 to 180, which sets where the arc
						// starts.
						fSegAngle = (float)(180 / 3.14159 * Math.Acos(fCosa));
						// Calcul des element du carre dans lequel sera inscrit l'arc de cercle representant le saut
						for (j = 0; j < nbPt; j++)
						{
							arc_pt = (PointF)crossPoints[j];
							if (j > 0)
							{
								pt_1 = (PointF)crossPoints[j - 1];
								// A crossing within one jump size of the one before it is skipped,
								// because the two arcs would overlap.
								if ((arc_pt.X > pt_1.X - jumpSize.Width) && (arc_pt.X < pt_1.X + jumpSize.Width)
									&& (arc_pt.Y > pt_1.Y - jumpSize.Height) && (arc_pt.Y < pt_1.Y + jumpSize.Height))
									continue;
							}
							PointF coin1 = new PointF();
							PointF coin2 = new PointF();
							RectangleF rcArc = new RectangleF(arc_pt.X - jumpSize.Width, arc_pt.Y - jumpSize.Height, 2 * jumpSize.Width, 2*jumpSize.Height);
							// Mostly horizontal segments jump across X and mostly vertical ones
							// across Y. The pair of corners follows the drawing direction so the
							// path stays continuous.
							if (Math.Abs(fDx) >= Math.Abs(fDy))
							{
								if (fDx < 0)
								{
									coin1.X = arc_pt.X + jumpSize.Width;
									coin1.Y = arc_pt.Y + fOffsetY;
									coin2.X = arc_pt.X - jumpSize.Width;
									coin2.Y = arc_pt.Y - fOffsetY;
								}
								else
								{
									coin1.X = arc_pt.X - jumpSize.Width;
									coin1.Y = arc_pt.Y + fOffsetY;
									coin2.X = arc_pt.X + jumpSize.Width;
									coin2.Y = arc_pt.Y - fOffsetY;
								}
							}
							else
							{
								if (fDy < 0)
								{
									coin1.X = arc_pt.X - fOffsetX;
									coin1.Y = arc_pt.Y - jumpSize.Height;
									coin2.X = arc_pt.X + fOffsetX;
									coin2.Y = arc_pt.Y + jumpSize.Height;
								}
								else
								{
									coin1.X = arc_pt.X - fOffsetX;
									coin1.Y = arc_pt.Y + jumpSize.Height;
									coin2.X = arc_pt.X + fOffsetX;
									coin2.Y = arc_pt.Y - jumpSize.Height;
								}
							}
							path.AddLine(pt0, coin1);
							pt0 = new PointF(coin2.X, coin2.Y);
							switch (m_jump)
							{			
								case Jump.Arc:
									if (coin1.Y < coin2.Y)
										fStartAngle = 180 + fSegAngle;
									else
										fStartAngle = -fSegAngle + 180;
									if (coin1.X < coin2.X)
										fSweepAngle = 180;
									else
										fSweepAngle = -180;
									// The sweep is ±180 degrees, so the arc is a half circle
									// inside rcArc. Its sign follows the direction of travel.
									path.AddArc(rcArc, fStartAngle, fSweepAngle);
									break;
								case Jump.Break:
									// Break leaves a gap: StartFigure ends the current figure and
									// the next AddLine starts at coin2.
									path.StartFigure();
									break;
								default:
									break;
							}
						}
					}
					// With rounded corners, the corner is replaced by a Bezier between two points
					// set back by the corner size. The next segment then starts at the far
					// set-back point.
					if (m_line.m_roundedCorner && m_aptf.Length > 2 && i < m_aptf.Length - 2)
					{
						SizeF roundedSize = GetSizeByRoundCounerSize();
						PointF _pointA = GetPointF_b(i, roundedSize);
						PointF _pointB = GetPointF_a(i, roundedSize);
						//far to near start point
						if (!_pointA.IsEmpty && !_pointB.IsEmpty)
						{
							path.AddLine(pt0, _pointA);
							path.AddBezier(_pointA, m_aptf[i + 1], m_aptf[i + 1], _pointB);
							_previousPoint = _pointB;
						}
						else
						{
							path.AddLine(pt0, m_aptf[i + 1]);
							_previousPoint = m_aptf[i + 1];
						}
						continue;
					}
					path.AddLine(pt0, m_aptf[i + 1]);
					_previousPoint = m_aptf[i + 1];
				}
			}
		}

		/// <summary>
		/// Fills 10 points of one Catmull-Rom-style cubic, with tension 0.5, running from pt1 to
		/// pt2. pt0 and pt3 only set the tangents. Coordinates are cut to integers.
		/// </summary>
		private void CanonicalSegment(PointF[] apt, int start, PointF pt0, PointF pt1, PointF pt2, PointF pt3)
		{
			const float t = 0.5F;
			float b = t * (pt2.X - pt0.X);
			float f = t * (pt2.Y - pt0.Y);
			float d = t * (pt3.X - pt1.X);
			float e = t * (pt3.Y - pt1.Y);
			float a = b + d + 2 * pt1.X - 2 * pt2.X;
			float u = f + e + 2 * pt1.Y - 2 * pt2.Y;
			float c = -2 * b - d - 3 * pt1.X + 3 * pt2.X;
			float s = -2 * f - e - 3 * pt1.Y + 3 * pt2.Y;
			float g = b;
			float h = f;
			float i = pt1.X;
			float j = pt1.Y;

			for(int q=0 ; q<10 ; q++)
			{
                // q/9 makes the 10 samples cover t from 0 to 1 inclusive, so each piece ends
                // exactly on pt2.
                float q1 = q / 9F;
                apt[q + start].X = (int)(a * q1 * q1 * q1 + c * q1 * q1 + g * q1 + i);
                apt[q + start].Y = (int)(u * q1 * q1 * q1 + s * q1 * q1 + h * q1 + j);
			}
		}
		
		/// <summary>
		/// Returns in argument the points of the spine of the spline created using the control points of this link
		/// </summary>
		/// <param name="aptf">An array of points that must be as a length of 10 * (number of control points - 1)</param>
		private void CanonicalSpline(PointF[] aptf)
		{
			// The end control points are repeated so that the first and last pieces get tangents.
			// The output needs 10 slots per segment, so the caller sizes it at 10·(n-1).
			if (m_aptf.Length == 3)
			{
				CanonicalSegment(aptf, 0, m_aptf[0], m_aptf[0], m_aptf[1], m_aptf[2]);
				CanonicalSegment(aptf, 10, m_aptf[0], m_aptf[1], m_aptf[2], m_aptf[2]);
				return;
			}
			CanonicalSegment(aptf, 0, m_aptf[0], m_aptf[0], m_aptf[1], m_aptf[2]);
			for(int i=0 ; i<m_aptf.Length - 3 ; i++)
                CanonicalSegment(aptf, 10 * (i + 1), m_aptf[i], m_aptf[i + 1], m_aptf[i + 2], m_aptf[i + 3]);

			CanonicalSegment(aptf, 10 * (m_aptf.Length - 2), m_aptf[m_aptf.Length - 3], m_aptf[m_aptf.Length - 2], m_aptf[m_aptf.Length - 1], m_aptf[m_aptf.Length - 1]);
		}

		/// <summary>
		/// Rebuilds m_aptf from scratch for the current orthogonal style. The end points are placed
		/// on the sides facing the other node. If an end is adjustable, that end is treated as a
		/// zero-size rectangle at its current point, so the point is kept.
		/// </summary>
		internal void ChangeLineStyle()
		{
			RectangleF rcOrg = m_adjustOrg	? RectangleF.FromLTRB(m_aptf[0].X,					m_aptf[0].Y,					m_aptf[0].X,					m_aptf[0].Y)				 : m_org.m_rc;
			RectangleF rcDest = m_adjustDst	? RectangleF.FromLTRB(m_aptf[m_aptf.Length-1].X,	m_aptf[m_aptf.Length-1].Y,		m_aptf[m_aptf.Length-1].X,		m_aptf[m_aptf.Length-1].Y)	 : m_dst.m_rc;
			PointF ptOrgMid = Misc.CenterPoint(rcOrg);
			PointF ptDstMid = Misc.CenterPoint(rcDest);
			switch (m_line.m_style)
			{
				case LineStyle.VH :
					m_aptf = new PointF[3];

					m_aptf[0].X = ptOrgMid.X;
					// The vertical first leg leaves the node from the side facing the destination:
					// its bottom if the destination centre is lower, otherwise its top.
					m_aptf[0].Y = (ptDstMid.Y > ptOrgMid.Y)? rcOrg.Bottom : rcOrg.Top;

					m_aptf[2].X = (ptDstMid.X > ptOrgMid.X)? rcDest.Left : rcDest.Right;
					m_aptf[2].Y = ptDstMid.Y;

					// Calcul du point intermediaire. Coincidence sur le X avec le point
					// [0] et sur le Y avec le point [2]
					m_aptf[1].X = m_aptf[0].X;
					m_aptf[1].Y = m_aptf[2].Y;
					break;
				case LineStyle.HV:
					m_aptf = new PointF[3];

					m_aptf[0].X = (ptDstMid.X > ptOrgMid.X)? rcOrg.Right : rcOrg.Left;
					m_aptf[0].Y = ptOrgMid.Y;

					m_aptf[2].X = ptDstMid.X;
					m_aptf[2].Y = (ptDstMid.Y > ptOrgMid.Y)? rcDest.Top : rcDest.Bottom;

					// Calcul du point intermediaire. Coincidence sur le X avec le point
					// [2] et sur le Y avec le point [0]
					m_aptf[1].X = m_aptf[2].X;
					m_aptf[1].Y = m_aptf[0].Y;
					break;
				case LineStyle.VHV:
					m_aptf = new PointF[4];

					m_aptf[0].X = ptOrgMid.X;
					m_aptf[3].X = ptDstMid.X;

					// Calcul du point intermediaire
					m_aptf[1].X = m_aptf[0].X;
					m_aptf[2].X = m_aptf[3].X;
					// Two cases. Where the nodes do not overlap vertically, the middle run sits
					// halfway between them. Where they overlap, the run is pushed one node height
					// away so it clears the nodes. It is clamped at 0 so it stays on the canvas.
					if (rcDest.Bottom <= rcOrg.Bottom)
					{
						m_aptf[0].Y = rcOrg.Top;
						if (rcDest.Bottom < rcOrg.Top)
						{
							m_aptf[3].Y = rcDest.Bottom;
							m_aptf[1].Y = (m_aptf[0].Y + m_aptf[3].Y) / 2;
						}
						else
						{
							m_aptf[3].Y = rcDest.Top;
							m_aptf[1].Y = m_aptf[3].Y - (rcDest.Bottom - rcDest.Top);
							if (m_aptf[1].Y < 0)
								m_aptf[1].Y = 0;
						}
					}
					else
					{
						m_aptf[0].Y = rcOrg.Bottom;
						if (rcDest.Top <= rcOrg.Bottom)
						{
							m_aptf[3].Y = rcDest.Bottom;
							m_aptf[1].Y = m_aptf[3].Y + (rcDest.Bottom - rcDest.Top);
						}
						else
						{
							m_aptf[3].Y = rcDest.Top;
							m_aptf[1].Y = (m_aptf[0].Y + m_aptf[3].Y) / 2;
						}
					}
					m_aptf[2].Y = m_aptf[1].Y;
					break;
				case LineStyle.HVH:
					m_aptf = new PointF[4];

					// Calcul du premier et du dernier point
					if (rcDest.Right <= rcOrg.Right)
					{
						m_aptf[0].X = rcOrg.Left;

						if (rcDest.Right < rcOrg.Left)
						{
							m_aptf[3].X = rcDest.Right;
							m_aptf[1].X = (m_aptf[0].X + m_aptf[3].X)/ 2;
						}
						else
						{
							m_aptf[3].X = rcDest.Left;
							m_aptf[1].X = m_aptf[3].X - (rcDest.Right - rcDest.Left);
							if (m_aptf[1].X < 0)
								m_aptf[1].X = 0;
						}
					}
					else
					{
						m_aptf[0].X = rcOrg.Right;
						if (rcDest.Left <= rcOrg.Right)
						{
							m_aptf[3].X = rcDest.Right;
							m_aptf[1].X = m_aptf[3].X + (rcDest.Right - rcDest.Left);
						}
						else
						{
							m_aptf[3].X = rcDest.Left;
							m_aptf[1].X = (m_aptf[0].X + m_aptf[3].X)/ 2;
						}
					}

					m_aptf[0].Y = ptOrgMid.Y;
					m_aptf[3].Y = ptDstMid.Y;
					m_aptf[2].X = m_aptf[1].X;
					m_aptf[1].Y = m_aptf[0].Y;
					m_aptf[2].Y = m_aptf[3].Y;
					break;
				case LineStyle.VHVH:
					m_aptf = new PointF[5];
					m_aptf[0].X = ptOrgMid.X;
					m_aptf[0].Y =(ptDstMid.Y > ptOrgMid.Y)? rcOrg.Bottom : rcOrg.Top;
					m_aptf[4].X = (ptDstMid.X > ptOrgMid.X)? rcDest.Left : rcDest.Right;
					m_aptf[4].Y = ptDstMid.Y;

					m_aptf[1].X = m_aptf[0].X;
					m_aptf[1].Y = (m_aptf[0].Y + m_aptf[4].Y)/2;
					m_aptf[2].X = (m_aptf[0].X + m_aptf[4].X)/2;
					m_aptf[2].Y = m_aptf[1].Y;
					m_aptf[3].X = m_aptf[2].X;
					m_aptf[3].Y = m_aptf[4].Y;
					// If the corner lands inside the destination, the last horizontal run is moved
					// one node width outward so the route does not cut through the node.
					if (rcDest.Contains(m_aptf[3]))
					{
						if (m_aptf[4].X == rcDest.Right)
						{
							m_aptf[3].X = m_aptf[4].X + (rcDest.Right - rcDest.Left);
						}
						else
						{
							m_aptf[3].X = m_aptf[4].X - (rcDest.Right - rcDest.Left);
						}
						m_aptf[2].X = m_aptf[3].X;
					}
					if (rcOrg.Contains(m_aptf[1]))
					{
						if (m_aptf[0].Y == rcOrg.Bottom)
						{
							m_aptf[1].Y = m_aptf[0].Y + (rcOrg.Bottom - rcOrg.Top);
						}
						else
						{
							m_aptf[1].Y = m_aptf[0].Y - (rcOrg.Bottom - rcOrg.Top);
						}
						m_aptf[2].Y = m_aptf[1].Y;
					}
					break;
				case LineStyle.HVHV:
					m_aptf = new PointF[5];
					m_aptf[0].X = (ptDstMid.X > ptOrgMid.X)? rcOrg.Right : rcOrg.Left;
					m_aptf[0].Y = ptOrgMid.Y;
					m_aptf[4].X = ptDstMid.X;
					m_aptf[4].Y = (ptDstMid.Y > ptOrgMid.Y)? rcDest.Top : rcDest.Bottom;

					m_aptf[1].X = (m_aptf[0].X + m_aptf[4].X)/2;
					m_aptf[1].Y = m_aptf[0].Y;
					m_aptf[2].X = m_aptf[1].X;
					m_aptf[2].Y = (m_aptf[0].Y + m_aptf[4].Y)/2;
					m_aptf[3].X = m_aptf[4].X;
					m_aptf[3].Y = m_aptf[2].Y;
					if (rcDest.Contains(m_aptf[3]))
					{
						if (m_aptf[4].Y == rcDest.Bottom)
						{
							m_aptf[3].Y = m_aptf[4].Y + (rcDest.Bottom - rcDest.Top);
						}
						else
						{
							m_aptf[3].Y = m_aptf[4].Y - (rcDest.Bottom - rcDest.Top);
						}
						m_aptf[2].Y = m_aptf[3].Y;
					}
					if (rcOrg.Contains(m_aptf[1]))
					{
						if (m_aptf[0].X == rcOrg.Right)
						{
							m_aptf[1].X = m_aptf[0].X + (rcOrg.Right - rcOrg.Left);
						}
						else
						{
							m_aptf[1].X = m_aptf[0].X - (rcOrg.Right - rcOrg.Left);
						}
						m_aptf[2].X = m_aptf[1].X;
					}
					break;
				case LineStyle.VHVHV :
					m_aptf = new PointF[6];
					
					m_aptf[0].X = ptOrgMid.X;
					m_aptf[0].Y = (ptDstMid.Y > ptOrgMid.Y)? rcOrg.Top : rcOrg.Bottom;
					m_aptf[5].X =ptDstMid.X;
					m_aptf[5].Y = (ptDstMid.Y > ptOrgMid.Y)? rcDest.Bottom : rcDest.Top;

					m_aptf[1].X = m_aptf[0].X;
					m_aptf[1].Y = m_aptf[0].Y - (rcOrg.Bottom - rcOrg.Top);
					m_aptf[2].X = (m_aptf[0].X + m_aptf[5].X)/2;
					m_aptf[2].Y = m_aptf[1].Y;
					m_aptf[4].X = m_aptf[5].X;
					m_aptf[4].Y = m_aptf[5].Y + (rcDest.Bottom - rcDest.Top);
					m_aptf[3].X = m_aptf[2].X;
					m_aptf[3].Y = m_aptf[4].Y;
					break;
				case LineStyle.HVHVH:
					m_aptf = new PointF[6];
					
					m_aptf[0].Y = ptOrgMid.Y;
					m_aptf[0].X = (ptDstMid.X > ptOrgMid.X)? rcOrg.Left : rcOrg.Right;
					m_aptf[5].Y = ptDstMid.Y;
					m_aptf[5].X = (ptDstMid.X > ptOrgMid.X)? rcDest.Right : rcDest.Left;

					m_aptf[1].Y = m_aptf[0].Y;
					m_aptf[1].X = m_aptf[0].X - (rcOrg.Right - rcOrg.Left);
					m_aptf[2].Y = (m_aptf[0].Y + m_aptf[5].Y)/2;
					m_aptf[2].X = m_aptf[1].X;
					m_aptf[4].Y = m_aptf[5].Y;
					m_aptf[4].X = m_aptf[5].X + (rcDest.Right - rcDest.Left);
					m_aptf[3].Y = m_aptf[2].Y;
					m_aptf[3].X = m_aptf[4].X;
					break;
				case LineStyle.VHVHVH:
					m_aptf = new PointF[7];

					m_aptf[0].X = ptOrgMid.X;
					m_aptf[0].Y = (ptDstMid.Y > ptOrgMid.Y)? rcOrg.Top : rcOrg.Bottom;
					m_aptf[6].X = (ptDstMid.X > ptOrgMid.X)? rcDest.Right : rcDest.Left;
					m_aptf[6].Y = ptDstMid.Y;

					m_aptf[1].X = m_aptf[0].X;
					m_aptf[1].Y = m_aptf[0].Y - (rcOrg.Bottom - rcOrg.Top);
					m_aptf[5].X = m_aptf[6].X + (rcDest.Right - rcDest.Left);
					m_aptf[5].Y = m_aptf[6].Y;
					m_aptf[2].X = (ptOrgMid.X + ptDstMid.X)/2;
					m_aptf[2].Y = m_aptf[1].Y;
					m_aptf[4].X = m_aptf[5].X;
					m_aptf[4].Y = m_aptf[5].Y + (rcDest.Bottom - rcDest.Top);					
					m_aptf[3].X = m_aptf[2].X;
					m_aptf[3].Y = m_aptf[4].Y;
					break;
				case LineStyle.HVHVHV:
					m_aptf = new PointF[7];

					m_aptf[0].X = (ptDstMid.X > ptOrgMid.X)? rcOrg.Right : rcOrg.Left;
					m_aptf[0].Y = ptOrgMid.Y;
					m_aptf[6].X = ptDstMid.X;
					m_aptf[6].Y = (ptDstMid.Y > ptOrgMid.Y)? rcDest.Bottom : rcDest.Top;

					m_aptf[1].X = m_aptf[0].X + (rcOrg.Right - rcOrg.Left);
					m_aptf[1].Y = m_aptf[0].Y;
					m_aptf[5].X = m_aptf[6].X;
					m_aptf[5].Y = m_aptf[6].Y + (rcDest.Bottom - rcDest.Top);
					m_aptf[2].X = m_aptf[1].X;
					m_aptf[2].Y = (ptOrgMid.Y + ptDstMid.Y)/2;
					m_aptf[4].X = m_aptf[5].X + (rcDest.Right - rcDest.Left);
					m_aptf[4].Y = m_aptf[5].Y;
					m_aptf[3].X = m_aptf[4].X;
					m_aptf[3].Y = m_aptf[2].Y;
					break;
				case LineStyle.VHVHVHV:
					m_aptf = new PointF[8];

					m_aptf[0].X = ptOrgMid.X;
					m_aptf[0].Y = (ptDstMid.Y > ptOrgMid.Y)? rcOrg.Top : rcOrg.Bottom;
					m_aptf[1].X = m_aptf[0].X;
					m_aptf[1].Y = m_aptf[0].Y - (rcOrg.Bottom - rcOrg.Top);
					m_aptf[2].X = m_aptf[1].X - (rcOrg.Right - rcOrg.Left);
					m_aptf[2].Y = m_aptf[1].Y;
					m_aptf[7].X = ptDstMid.X;
					m_aptf[7].Y = (ptDstMid.Y > ptOrgMid.Y)? rcDest.Bottom : rcDest.Top;
					m_aptf[6].X = m_aptf[7].X;
					m_aptf[6].Y = m_aptf[7].Y + (rcDest.Bottom - rcDest.Top);
					m_aptf[5].X = m_aptf[6].X + (rcDest.Right - rcDest.Left);
					m_aptf[5].Y = m_aptf[6].Y;
					m_aptf[3].X = m_aptf[2].X;
					m_aptf[3].Y = (ptOrgMid.Y + ptDstMid.Y)/2;
					m_aptf[4].X = m_aptf[5].X;
					m_aptf[4].Y = (ptOrgMid.Y + ptDstMid.Y)/2;
					break;
				case LineStyle.HVHVHVH:
					m_aptf = new PointF[8];

					m_aptf[0].Y = ptOrgMid.Y;
					m_aptf[0].X = (ptDstMid.X > ptOrgMid.X)? rcOrg.Left : rcOrg.Right;
					m_aptf[1].Y = m_aptf[0].Y;
					m_aptf[1].X = m_aptf[0].X - (rcOrg.Right - rcOrg.Left);
					m_aptf[2].Y = m_aptf[1].Y - (rcOrg.Bottom - rcOrg.Top);
					m_aptf[2].X = m_aptf[1].X;
					m_aptf[7].X = (ptDstMid.X > ptOrgMid.X)? rcDest.Right : rcDest.Left;
					m_aptf[7].Y = ptDstMid.Y;
					m_aptf[6].Y = m_aptf[7].Y;
					m_aptf[6].X = m_aptf[7].X + (rcDest.Right - rcDest.Left);
					m_aptf[5].Y = m_aptf[6].Y + (rcDest.Bottom - rcDest.Top);
					m_aptf[5].X = m_aptf[6].X;
					m_aptf[3].Y = m_aptf[2].Y;
					m_aptf[3].X = (ptOrgMid.X + ptDstMid.X)/2;
					m_aptf[4].Y = m_aptf[5].Y;
					m_aptf[4].X = (ptOrgMid.X + ptDstMid.X)/2;
					break;
			} 
		}
		
		/// <summary>
		/// Moves point idx. For orthogonal styles it then drags neighbouring coordinates so every
		/// segment stays horizontal or vertical. An end point is moved only when its side is
		/// adjustable.
		/// </summary>
		internal void ChangePoint(int idx, PointF pt)
		{
			m_aptf[idx] = pt;
			// Mettre a jour les lignes en fct du style de ligne
			if (!m_line.HVStyle)
				return;
			if (idx <= 1 && m_adjustOrg)
			{
				if (idx == 1)
					switch (m_line.m_style)
					{
						case LineStyle.VH:
							m_aptf[0].X = pt.X;
							if (m_adjustDst)
								m_aptf[2].Y = pt.Y;
							break;
						case LineStyle.HV:
							m_aptf[0].Y = pt.Y;
							if (m_adjustDst)
								m_aptf[2].X = pt.X;
							break;
						case LineStyle.VHV:
						case LineStyle.VHVH:
						case LineStyle.VHVHV:
						case LineStyle.VHVHVH:
						case LineStyle.VHVHVHV:
							m_aptf[0].X = pt.X;
							break ;
						case LineStyle.HVH:
						case LineStyle.HVHV:
						case LineStyle.HVHVH:
						case LineStyle.HVHVHV:
						case LineStyle.HVHVHVH:
							m_aptf[0].Y = pt.Y;
							break;
					}
				FixLinkPoints();
			}
			else
				if (idx >= m_aptf.Length - 2  && m_adjustDst)
			{
				// The second-to-last point shares one coordinate with the end. Which coordinate
				// depends on whether the last leg is vertical or horizontal, and that follows from
				// the style name.
				if (idx == m_aptf.Length - 2)
				{
					switch (m_line.m_style)
					{
						case LineStyle.VH:
						case LineStyle.HVH:
						case LineStyle.VHVH:
						case LineStyle.HVHVH:
						case LineStyle.VHVHVH:
						case LineStyle.HVHVHVH:
							m_aptf[m_aptf.Length - 1].Y = pt.Y;
							break ;
						case LineStyle.HV:
						case LineStyle.VHV:
						case LineStyle.HVHV:
						case LineStyle.VHVHV:
						case LineStyle.HVHVHV:
						case LineStyle.VHVHVHV:
							m_aptf[m_aptf.Length - 1].X = pt.X;
							break ;
					}
				}
				FixLinkPoints();
			}
			else
				FixLinkPoints();
			UpdateLinkPoints(pt, idx);
		}

		/// <summary>
		/// Inserts pt after index pos. When MaxPointsCount is reached, the same array is returned
		/// unchanged. Zero means no limit.
		/// </summary>
		internal PointF[] InsertPoint(int pos, PointF pt)
		{
			// A full link returns the same array, so callers can tell nothing was added.
			if (m_maxPointsCount>0 && m_aptf != null && m_aptf.Length >= m_maxPointsCount)
				return m_aptf;
			
			PointF[] res = null;

			if (m_aptf == null)
			{
				return new PointF[]{ pt };
			}
			else 
			{
				res = new PointF[m_aptf.Length + 1]; 
				// The loop copies indices 0 through pos, so pos must be below the current length.
				for (int i=0; i<=pos; i++)
				{
					res[i] = m_aptf[i];
				}
				res[pos + 1] = pt;

				for (int i = pos + 2; i < m_aptf.Length + 1; i++)
				{
					res[i] = m_aptf[i - 1];
				}
			}
			
			return res;
		}

		/// <summary>
		/// Get Or Set the max points count of the link,
		/// while count equals zero will set no limited.
		/// </summary>
		public int MaxPointsCount
		{
			get
			{
				return m_maxPointsCount;
			}
		
			set
			{
				m_maxPointsCount = value;
				// Negative limits are stored as 0, which means no limit.
				if (m_maxPointsCount < 0)
					m_maxPointsCount = 0;
			}
		}

		/// <summary>
		/// Returns the X where a horizontal line at y meets the shape's left or right side.
		/// Ellipses use the closed form, rectangles use the edge, and other shapes use the nearest
		/// point on the flattened outline.
		/// </summary>
		private float InterX(float y, Shape shape, RectangleF rc, bool bLeft)
		{
			float f,
				delta;
			PointF pt,
				center;

			float distx2 = (rc.Right - rc.Left) / 2;
			float disty2 = (rc.Bottom - rc.Top) / 2;
			if (disty2 == 0)
			{
				if (bLeft)
					return rc.Left;
				return rc.Right;
			}

			center = Misc.CenterPoint(rc);
			float dy = y - center.Y;
			int coteA = bLeft ? -1 : 1;
			switch (shape.m_style)
			{
				case ShapeStyle.Connector :
				case ShapeStyle.Ellipse :
				case ShapeStyle.Or :
				case ShapeStyle.SummingJunction :
				{
					// Math.Max(a, -a) is |a|, so a y outside the ellipse mirrors back instead of
					// taking the square root of a negative number.
					f = Math.Max((disty2 * disty2) - (dy * dy), (dy * dy) - (disty2 * disty2));
					delta = (float)(distx2 / disty2 * Math.Sqrt(f));
					return center.X + coteA * delta;
				}
				case ShapeStyle.InternalStorage :
				case ShapeStyle.PredefinedProcess :
				case ShapeStyle.Process :
				case ShapeStyle.Rectangle :
				case ShapeStyle.RectEdgeBump :
				case ShapeStyle.RectEdgeEtched :
				case ShapeStyle.RectEdgeRaised :
				case ShapeStyle.RectEdgeSunken :
					if (bLeft)
						return rc.Left;
					return rc.Right;
			}
			pt = new PointF(bLeft ? rc.Left : rc.Right, y);
			center.Y = y;
			GraphicsPath path = shape.GetPathOfShape(rc);
			path.Flatten();
			PointF[] pa = path.PathPoints;
			pt = Misc.GetPolyNearestPt(pa, pa.Length, pt, center);
			return pt.X;
		}

		private float InterY(float x, Shape shape, RectangleF rc, bool bTop)
		{
			float f,
				delta;
			PointF pt, 
				center;

			float distx2 = (rc.Right - rc.Left) / 2;
			float disty2 = (rc.Bottom - rc.Top) / 2;
			if (disty2 == 0)
			{
				if (bTop)
					return rc.Top;
				return rc.Bottom;
			}

			center = Misc.CenterPoint(rc);
			float dx = x - center.X;
			int coteA = bTop ? -1 : 1;
			switch (shape.m_style)
			{
				case ShapeStyle.Connector :
				case ShapeStyle.Ellipse :
				case ShapeStyle.Or :
				case ShapeStyle.SummingJunction :
				{
					f = Math.Max((distx2 * distx2) - (dx * dx), (dx * dx) - (distx2 * distx2));
					delta = (float)(disty2 / distx2 * Math.Sqrt(f));
					return center.Y + coteA * delta;
				}
				case ShapeStyle.InternalStorage :
				case ShapeStyle.PredefinedProcess :
				case ShapeStyle.Process :
				case ShapeStyle.Rectangle :
				case ShapeStyle.RectEdgeBump :
				case ShapeStyle.RectEdgeEtched :
				case ShapeStyle.RectEdgeRaised :
				case ShapeStyle.RectEdgeSunken :
					if (bTop)
						return rc.Top;
					return rc.Bottom;
			}
			pt = new PointF(x, bTop ? rc.Top : rc.Bottom);
			center.X = x;
			GraphicsPath path = shape.GetPathOfShape(rc);
			path.Flatten();
			PointF[] pa = path.PathPoints;
			pt = Misc.GetPolyNearestPt(pa, pa.Length, pt, center);
			return pt.Y;
		}
	
		/// <summary>
		/// Returns the smallest distance from pt to the polyline. The first and last segments count
		/// only when pt lies within their extent, so a click just beyond the arrow end is not a
		/// hit.
		/// </summary>
		private float GetDistance(PointF[] apt, int nbPt, PointF pt, float linkWidth)
		{
			float distanceMin = float.PositiveInfinity;
			for (int i = 0; i < nbPt - 1; i++)
			{
				// Le premier segment d'un lien OV et le dernier dans le cas d'un lien VO
				// doit etre verifie de maniere a eviter l'effet visuel de l'agrandissement
				// de la fleche du lien vers la boite.
				if ((i == 0) || (i == nbPt - 2))
				{
					float apt0_x = apt[i].X;
					float apt0_y = apt[i].Y;
					float apt1_x = apt[i+1].X;
					float apt1_y = apt[i+1].Y;
					if (apt0_x == apt1_x)
					{
						if ((pt.Y < Math.Min(apt0_y,apt1_y)) || (pt.Y > Math.Max(apt0_y,apt1_y)))
							continue;
					}
					else if (apt0_y == apt1_y)
					{
						if ((pt.X < Math.Min(apt0_x,apt1_x)) || (pt.X > Math.Max(apt0_x,apt1_x)))
							continue;
					}
					else
					{
						PointF pt0 = new PointF(apt0_x,apt0_y);
						PointF pt1 = new PointF(apt1_x,apt1_y);
						RectangleF rcPts = Misc.Rect(pt0,pt1);
						rcPts.Inflate (linkWidth / 2,linkWidth / 2);
						if (!rcPts.Contains (pt))
							continue;
					}
				}
				distanceMin = Math.Min(distanceMin, Misc.GetSegDist(apt[i], apt[i + 1], pt));
			}
			return distanceMin;
		}

		private GraphicsPath GetLinePath()
		{
			GraphicsPath path = new GraphicsPath();
			switch (m_line.m_style)
			{
				case LineStyle.Bezier:
					path.AddBeziers(m_aptf);
					break;
				case LineStyle.Spline:
					path.AddCurve(m_aptf);
					break;
				default:
					if (m_jump != Jump.None)
						AddLineInter(path);
					else{
						if (m_line.m_roundedCorner)
						{
							AddLineRounded(path);
						}
						else
							path.AddLines(m_aptf);
					}
					break;
			}
			return path;
		}
		
		/// <summary>
		/// Return the graphic path of the link, equals GetLinePath.
		/// </summary>
		/// <returns>Return the graphic path of the link.</returns>
		public GraphicsPath GetPath()
		{
			return GetLinePath();
		}

		/// <summary>
		/// Returns the position of a point relative to a rectangle.
		/// </summary>
		/// <param name="point">The point to locate.</param>
		/// <param name="rc">The reference rectangle.</param>
		private StretchPos GetStretchPos(PointF point, RectangleF rc)
		{
			StretchPos stretchPos = StretchPos.MidMid;

			if (point.Y < rc.Top)
			{
				if (point.X < rc.Left)
				{
					return StretchPos.LeftTop;
				}
				else if(point.X >= rc.Left && point.X <= rc.Right)
				{
					return StretchPos.MidTop;
				}
				else if (point.X > rc.Right)
				{
					stretchPos = StretchPos.RightTop;
				}
				return stretchPos;
			}
			else if (point.Y >= rc.Top && point.Y <= rc.Bottom)
			{
				if (point.X < rc.Left)
				{
					return StretchPos.LeftMid;
				}
				else if(point.X >= rc.Left && point.X <= rc.Right)
				{
					return StretchPos.MidMid;
				}
				else if (point.X > rc.Right)
				{
					stretchPos = StretchPos.RightMid;
				}
				return stretchPos;
			}
			else if (point.Y > rc.Bottom)
			{
				if (point.X < rc.Left)
				{
					return StretchPos.LeftBottom;

				}
				else if(point.X >= rc.Left && point.X <= rc.Right)
				{
					return StretchPos.MidBottom;
				}
				else if (point.X > rc.Right)
				{
					stretchPos = StretchPos.RightBottom;
				}
			}
			return stretchPos;
		}

		/// <summary>
		/// Returns the angle in degrees of the middle segment, used to rotate the text. Leftward
		/// segments get 180 added so the text never reads upside down. A zero-length segment gives
		/// 0.
		/// </summary>
		private int GetTextAngle()
		{
			int alpha = 0;
			int i = m_aptf.Length/2;
			float x1 = m_aptf[i - 1].X;
			float y1 = m_aptf[i - 1].Y;
			float x2 = m_aptf[i].X;
			float y2 = m_aptf[i].Y;
			float dx = x2 - x1;
			float dy = -(y2 - y1);
			float dist = (float)Math.Sqrt(dx * dx + dy * dy);
			if (dist == 0)
				return 0;
			float cosa = dx / dist;
			float sina = dy / dist;
			// The magic 3.14159 is an approximation of pi, so the degrees are off by a tiny
			// fraction.
			alpha = (int) (180 / 3.14159 * Math.Acos(cosa));
			if (sina < 0)
				alpha = -alpha;
			if (cosa < 0)
				alpha +=180; 
			return alpha;
		}

		/// <summary>
		/// Return the text position by it position mode.
		/// </summary>
		private PointF GetTextPosition()
		{
			PointF pt = m_aptf[0] ;
			int iPtCount = m_aptf.Length ;
			int _middPt ;
			switch ( m_tpmTextPosMode )
			{
				case YtLinkTextPosMode.YtMiddelSectPoint :
					_middPt = iPtCount / 2 ;
					pt = Misc.MiddlePoint(m_aptf[_middPt - 1], m_aptf[_middPt]);
					break ;
				case YtLinkTextPosMode.YtFirstSectMiddlePoint :
					pt = Misc.MiddlePoint(m_aptf[0], m_aptf[1]) ;
					break ;
				case YtLinkTextPosMode.YtLastSectMiddlePoint :
					pt =  Misc.MiddlePoint(m_aptf[iPtCount - 2], m_aptf[iPtCount - 1]) ;
					break ;
			}
			return pt;
		}

		/// <summary>
		/// Returns the index of the last link point, searching backwards from the second last one, that does not lie on the destination node.
		/// </summary>
		private int GetLinkValidFromPointIndex() 
		{
			int _idx = m_aptf.Length - 2 ;
			PointF _pt = m_aptf[_idx] ;
			Item _itm = m_af.GetItemByPoint( _pt, ItemSet.Nodes);

			// The loop walks back while a point is over the destination node. It stops at index 0.
			while(_itm != null && ((Node)_itm).Index == m_dst.Index )
			{
				if (_idx <= 0)
					break ;

				_idx -- ;
				_pt = m_aptf[_idx] ;
				_itm = m_af.GetItemByPoint( _pt, ItemSet.Nodes);
			}
			return _idx ;
		}

		/// <summary>
		/// Ajust link end point to the frame of the destination node.
		/// </summary>
		public int AjustLinkEndPointToFrame() 
		{
			int _validIndex = 0 ;
			int _ptCount = this.m_aptf.Length ;

				//修正node的frame
				if ( ! m_dst.RC.IsEmpty	) 
				{
					PointF _outerPt1 ;
					PointF _outerPt2 ;
					switch ( m_dst.m_shape.m_style )
					{
						case ShapeStyle.Connector :
						case ShapeStyle.Ellipse :
						case ShapeStyle.Or :
						case ShapeStyle.SummingJunction :
							_outerPt1 = m_aptf[_ptCount - 2] ;
							_outerPt2 = m_aptf[_ptCount - 1] ;
							m_aptf[_ptCount - 1] = Misc.GetEllipseNearestPt( m_dst.m_rc, _outerPt1, _outerPt2)	;
							break ;
						default:
						{
							_outerPt1 = m_aptf[_ptCount - 2] ;
							_outerPt2 = m_aptf[_ptCount - 1] ;
							GraphicsPath path = m_dst.m_shape.GetPathOfShape(m_dst.m_rc);
							path.Flatten();
							PointF[] pa = path.PathPoints;
							PointF _dstPt = Misc.GetPolyNearestPt(pa, pa.Length, _outerPt1, _outerPt2);
							Item item = m_af.GetItemByPoint(_dstPt, ItemSet.Nodes);
							if (item == null)
							{
								PointF center = Misc.CenterPoint(m_dst.Rect);
								_dstPt = Misc.GetPolyNearestPt(pa, pa.Length, _outerPt1, center);
								m_aptf[_ptCount - 1] = _dstPt	;
							}
							else
								m_aptf[_ptCount - 1] = _dstPt;
						}
						break;
					}
				}

			return _validIndex ;
		}

		/// <summary>
		/// This method is used for inserting New point to link Points List.
		/// </summary>
		/// <param name="pt">The point to insert.</param>
		/// <param name="pos">The index of the point after which the new point is inserted.</param>
		/// <returns>The new array of points.</returns>
		internal PointF[] InsetOnePoint(PointF pt, int pos)
		{
			PointF[] res = null;
			if (m_aptf != null)
			{
				res = new PointF[m_aptf.Length + 1];
				for (int i=0; i<=pos; i++)
				{
					res[i] = m_aptf[i];
				}
				res[pos + 1] = pt;

				for (int i = pos + 2; i < m_aptf.Length + 1; i++)
				{
					res[i] = m_aptf[i - 1];
				}
			}
			else 
			{
				res =	new PointF[]{ pt };
			}
			return res;

		}

		# endregion
		# region Internal Methods

		internal void Adjust(Node node)
		{
			if (m_line.HVStyle)
				FixLinkPoints();				// Recupere la position des points de type lien HV 
			else
				if (m_line.m_style == LineStyle.Database)
			{
				UpdateDatabaseConnectors(); 
			}
			if (m_org == node)
				CalcLinkTips(!m_adjustOrg, !m_adjustDst);
			else
				if (m_dst == node)
					CalcLinkTips(!m_adjustOrg, !m_adjustDst);
			UpdateChildrenFromParent();
		}

		/// <summary>
		/// Puts the end points on the node outlines. A true flag puts that end where the line
		/// toward the neighbouring point leaves the node. A false flag keeps the current point. A
		/// node with an empty rectangle gets its centre.
		/// </summary>
		internal void CalcLinkTips(bool bCanNotAjustOrg, bool bCanNotAjustDst)
		{
			PointF opm = bCanNotAjustOrg ? Misc.CenterPoint(m_org.m_rc) : m_aptf[0];
			PointF dpm = bCanNotAjustDst ? Misc.CenterPoint(m_dst.m_rc) : m_aptf[m_aptf.Length-1];
			
			if (bCanNotAjustOrg && !m_org.RC.IsEmpty)
			{
				// A two-point link aims at the other end's reference point, because there is no
				// inner point.
				PointF secondPt = m_aptf.Length == 2 ? dpm : m_aptf[1];

				switch (m_org.m_shape.m_style)
				{
					case ShapeStyle.Connector :
					case ShapeStyle.Ellipse :
					case ShapeStyle.Or :
					case ShapeStyle.SummingJunction :
						m_aptf[0] = Misc.GetEllipseNearestPt(m_org.m_rc, secondPt, opm);
						break;
					default :
						GraphicsPath path = m_org.m_shape.GetPathOfShape(m_org.m_rc);
						path.Flatten();
						PointF[] pa = path.PathPoints;
						path.Dispose();
						m_aptf[0] = Misc.GetPolyNearestPt(pa, pa.Length, secondPt, opm);
						break;
				}
				
			}
			else
				m_aptf[0] = opm;
			if (bCanNotAjustDst && !m_dst.RC.IsEmpty)
			{
				PointF secondLastPt = m_aptf.Length == 2 ? opm : m_aptf[m_aptf.Length - 2];

				switch (m_dst.m_shape.m_style)
				{
					case ShapeStyle.Connector :
					case ShapeStyle.Ellipse :
					case ShapeStyle.Or :
					case ShapeStyle.SummingJunction :
						m_aptf[m_aptf.Length - 1] = Misc.GetEllipseNearestPt(m_dst.m_rc, secondLastPt, dpm);
						break;
					default :
						GraphicsPath path = m_dst.m_shape.GetPathOfShape(m_dst.m_rc);
						path.Flatten();
						PointF[] pa = path.PathPoints;
						path.Dispose();
						m_aptf[m_aptf.Length - 1] = Misc.GetPolyNearestPt(pa, pa.Length, secondLastPt, dpm);
						break;
				}
			}
			else
				m_aptf[m_aptf.Length-1] = dpm;

		}

		/// <summary>
		/// Computes m_rc, the wide bounds used for repainting and hit tests, and m_rcSeg, the
		/// tighter bounds sent to UpdateRectByRect. Curves are sampled, because the control points do
		/// not bound the drawn curve.
		/// </summary>
		internal void CalcRect()
		{
            RectangleF rc;
            PointF[] aptf;
            int i;
            float t;

			// Points de la courbe de Bezier
			if (m_line.m_style == LineStyle.Bezier)
			{
				aptf = new PointF[11];
				i = 0;
				// Eleven samples: t runs 0, 0.1 … 0.9, and the last point is set to the end
				// exactly, because float steps can miss t = 1.
				for(t=0 ; t<1 ; t+=0.1F)
				{
					aptf[i].X = (int)((1-t)*(1-t)*(1-t)*m_aptf[0].X + 
						3*t*(1-t)*(1-t)*m_aptf[1].X +
						3*t*t*(1-t)*m_aptf[2].X + 
						t*t*t*m_aptf[3].X);

					aptf[i].Y = (int)((1-t)*(1-t)*(1-t)*m_aptf[0].Y + 
						3*t*(1-t)*(1-t)*m_aptf[1].Y +
						3*t*t*(1-t)*m_aptf[2].Y + 
						t*t*t*m_aptf[3].Y);
					i++;
				}
				aptf[i] = m_aptf[3];
				rc = Misc.Rect(aptf[0], aptf[0]);
				for(i=1 ; i<11 ; i++)
						rc = RectangleF.FromLTRB(Math.Min(rc.Left, aptf[i].X), 
								Math.Min(rc.Top, aptf[i].Y), 
								Math.Max(rc.Right, aptf[i].X), 
								Math.Max(rc.Bottom, aptf[i].Y));
			}
			// Points de la spline passant par les points de controle
			else
				if (m_line.m_style == LineStyle.Spline && m_aptf.Length > 2)
			{
				aptf = new PointF[10 * (m_aptf.Length - 1)];
				CanonicalSpline(aptf);
				rc = Misc.Rect(aptf[0], aptf[0]);
				for(i=1 ; i<aptf.Length ; i++)
					rc = RectangleF.FromLTRB(Math.Min(rc.Left, aptf[i].X), 
						Math.Min(rc.Top, aptf[i].Y), 
						Math.Max(rc.Right, aptf[i].X), 
						Math.Max(rc.Bottom, aptf[i].Y));
			}
			// Calcul pour les liens Hv, MHV, VH, VHV, ..ainsi que Segment
			else
			{
				rc = Misc.Rect(m_aptf[0], m_aptf[0]);
				for(i=1 ; i<m_aptf.Length ; i++)
					rc = RectangleF.FromLTRB(Math.Min(rc.Left, m_aptf[i].X), 
						Math.Min(rc.Top, m_aptf[i].Y), 
						Math.Max(rc.Right, m_aptf[i].X), 
						Math.Max(rc.Bottom, m_aptf[i].Y));
			}
			RectangleF rcSeg;
			rcSeg = new RectangleF( rc.Location, rc.Size);
			// A width of 0 is drawn as 1 pixel, so it is measured the same way here. The pixel
			// width is converted to world units before inflating.
			float width = (m_drawWidth == 0) ? 1 : m_drawWidth;
			Graphics g = m_af.CreateGraphics();
			m_af.CoordinatesDeviceToWorld(g);
			float dist = Misc.DistanceDeviceToWorld(g, width);
			rcSeg.Inflate(dist, dist);
			width = dist + m_af.m_linkWidthWorld + 2;
			rc.Inflate(width, width);
            
			// Agrandissement pour prendre en compte le ou les textes ratachs au link
            if (m_text != null && m_text.Length > 0)
            {
                PointF pt = GetTextPosition();
                SizeF textSize = g.MeasureString(m_text, m_font);
                RectangleF rcText = RectangleF.FromLTRB(
                    pt.X - textSize.Width / 2,   //left
                    pt.Y - textSize.Height / 2,  //top
                    pt.X + textSize.Width / 2,   //right
                    pt.Y + textSize.Height / 2   //bottom
                    );
                rc = RectangleF.FromLTRB(Math.Min(rc.Left, rcText.Left),
                    Math.Min(rc.Top, rcText.Top), Math.Max(rc.Right, rcText.Right),
                    Math.Max(rc.Bottom, rcText.Bottom));

                rcSeg = RectangleF.FromLTRB(Math.Min(rcSeg.Left, rcText.Left),
                    Math.Min(rcSeg.Top, rcText.Top), Math.Max(rcSeg.Right, rcText.Right),
                    Math.Max(rcSeg.Bottom, rcText.Bottom));
            }

			g.Dispose();
			m_rc = rc;
			m_rcSeg = rcSeg;
		}

		/// <summary>
		/// Copies style and geometry. The nodes and ownership are not copied. Line and arrows are
		/// cloned so the copy does not share mutable objects, but event handlers are not reattached
		/// to the clones.
		/// </summary>
		internal void CloneProperties(Link link)
		{
			m_font = link.m_font;
			m_drawColor = link.m_drawColor;
			m_textColor = link.m_textColor;
			m_dashStyle = link.m_dashStyle;
			m_drawWidth = link.m_drawWidth;
			m_jump = link.m_jump;
			m_line = (Line)link.m_line.Clone();
			m_startCap = link.m_startCap;
			m_endCap = link.m_endCap;
			m_arrowDst = (Arrow)link.m_arrowDst.Clone();
			m_arrowOrg = (Arrow)link.m_arrowOrg.Clone();
			m_arrowMid = (Arrow)link.m_arrowMid.Clone();
			m_rigid = link.m_rigid;
			m_hidden = link.m_hidden;
			m_adjustOrg = link.m_adjustOrg;
			m_adjustDst = link.m_adjustDst;
			m_orientedText = link.m_orientedText;
			m_stretchable = link.m_stretchable;
			m_selectable = link.m_selectable;
			m_logical = link.m_logical;
			m_maxPointsCount = link.m_maxPointsCount;
			m_text = link.m_text;
			m_tooltip = link.m_tooltip;
			m_tag = link.m_tag;
			if (link.m_aptf != null)
				m_aptf = (PointF[])link.m_aptf.Clone();
			else
				m_aptf = null;
			m_nOrgIndex = link.m_nOrgIndex;
			m_nDstIndex = link.m_nDstIndex;
		}

		internal override void Draw(Graphics grfx)
		{
			// With owner draw, the host chooses which parts are drawn. A result of 0 draws
			// nothing.
			LinkDrawFlags flags = m_ownerDraw ? m_af.GetLinkDrawFlags(grfx, this) : (LinkDrawFlags.Shape | LinkDrawFlags.Arrows | LinkDrawFlags.Text);
			if (flags == 0)
				return;

			Pen pen = new Pen(m_drawColor);
			float width = (m_drawWidth == 0) ? 1 : m_drawWidth;
			pen.Width = Misc.DistanceDeviceToWorld(grfx, width);
			pen.DashStyle = m_dashStyle;
			if ((flags & LinkDrawFlags.Shape) == LinkDrawFlags.Shape)
			{
				GraphicsPath path = GetLinePath();
				pen.EndCap = m_endCap;
				if (pen.EndCap == LineCap.Custom && m_customEndCap != null)
					pen.CustomEndCap = m_customEndCap;
				pen.StartCap = m_startCap;
				if (pen.StartCap == LineCap.Custom && m_customStartCap != null)
					pen.CustomStartCap = m_customStartCap;
				grfx.DrawPath(pen, path);
				// The caps are cleared, and the dash style below is reset, before the same pen
				// outlines the arrowheads. Otherwise the arrows would get caps or dashes.
				pen.EndCap = LineCap.Flat;
				pen.StartCap = LineCap.Flat;
			}
			pen.DashStyle = DashStyle.Solid;

			if ((flags & LinkDrawFlags.Arrows) == LinkDrawFlags.Arrows)
			{
				// An arrow is drawn only when the end uses a Flat cap, so an arrow and a line cap
				// never overlap. Hollow arrows are filled with the back colour to hide the line
				// under them.
				if (m_endCap == LineCap.Flat && m_arrowDst.m_style != ArrowStyle.None)
				{
					GraphicsPath pathDst = m_arrowDst.GetPath(m_aptf[m_aptf.Length - 2], m_aptf[m_aptf.Length - 1], grfx);
					Color colorDst = m_arrowDst.Filled ? m_drawColor : m_af.BackColor;
					grfx.FillPath(new SolidBrush(colorDst), pathDst);
					grfx.DrawPath(pen, pathDst);
				}
				if (m_startCap == LineCap.Flat && m_arrowOrg.m_style != ArrowStyle.None)
				{
					GraphicsPath pathOrg = m_arrowOrg.GetPath(m_aptf[1], m_aptf[0], grfx);
					Color colorOrg = m_arrowOrg.Filled ? m_drawColor : m_af.BackColor;
					grfx.FillPath(new SolidBrush(colorOrg), pathOrg);
					grfx.DrawPath(pen, pathOrg);
				}
				if (m_arrowMid.m_style != ArrowStyle.None && !m_line.CurveStyle)
				{
					for (int i = 0; i < m_aptf.Length - 1; i++)
					{
						// One middle arrow per segment, pointing toward the segment midpoint.
						GraphicsPath pathMid = m_arrowMid.GetPath(m_aptf[i], Misc.MiddlePoint(m_aptf[i], m_aptf[i + 1]), grfx);
						Color colorMid = m_arrowMid.Filled ? m_drawColor : m_af.BackColor;
						grfx.FillPath(new SolidBrush(colorMid), pathMid);
						grfx.DrawPath(pen, pathMid);
					}
				}
			}

			if (m_text != null && m_text.Length > 0 && (flags & LinkDrawFlags.Text) == LinkDrawFlags.Text)
			{
				PointF ptText;
				PointF pt = GetTextPosition();
				// Translation and rotation are undone in reverse order afterwards, so the shared
				// Graphics transform is left as it was.
				grfx.TranslateTransform(pt.X, pt.Y);
				int angle = m_orientedText ? GetTextAngle() : 0;
				if (angle != 0)
					grfx.RotateTransform(-angle);
				Brush brush = new SolidBrush(m_textColor);
				SizeF size = grfx.MeasureString(m_text, m_font);
				if (m_backMode == BackMode.Opaque)
				{
					ptText = new PointF(-size.Width / 2, -size.Height / 2);
					RectangleF rcText = new RectangleF(ptText, size);
					grfx.FillRectangle(new SolidBrush(m_af.BackColor), rcText);
				}
				else
					ptText = new PointF(-size.Width / 2, 0);
				grfx.DrawString(m_text, m_font, brush, ptText);
				if (angle != 0)
					grfx.RotateTransform(angle);
				grfx.TranslateTransform(-pt.X, -pt.Y);
			}
		}

		/// <summary>
		/// Re-aligns the second point and the second-to-last point with the ends so the first and
		/// last legs stay orthogonal. An odd count means the last leg runs perpendicular to the
		/// first.
		/// </summary>
		internal void FixLinkPoints()
		{
			PointF opm = m_adjustOrg ? m_aptf[0] : Misc.CenterPoint(m_org.m_rc);
			PointF dpm = m_adjustDst ? m_aptf[m_aptf.Length-1] : Misc.CenterPoint(m_dst.m_rc);
			switch (m_line.m_style)
			{
				case LineStyle.VH :
				case LineStyle.VHV :
				case LineStyle.VHVH :
				case LineStyle.VHVHV :
				case LineStyle.VHVHVH :
				case LineStyle.VHVHVHV :
					m_aptf[1].X = opm.X;
					if (m_aptf.Length % 2 != 0)
						m_aptf[m_aptf.Length-2].Y = dpm.Y;
					else
						m_aptf[m_aptf.Length-2].X = dpm.X;
					break;
				case LineStyle.HV :
				case LineStyle.HVH :
				case LineStyle.HVHV :
				case LineStyle.HVHVH :
				case LineStyle.HVHVHV :
				case LineStyle.HVHVHVH :
					m_aptf[1].Y = opm.Y;
					if (m_aptf.Length % 2 !=0)
						m_aptf[m_aptf.Length-2].X = dpm.X;
					else
						m_aptf[m_aptf.Length-2].Y = dpm.Y;
					break;
			}
		}

		private void Init()
		{
			m_font = Control.DefaultFont;
			m_drawColor = SystemColors.WindowText;
			m_textColor = SystemColors.WindowText;
			m_hidden = false;
			m_logical = true;
			m_maxPointsCount = 0;
			m_selectable = true;
			m_ownerDraw = false;
			m_rigid = false;
			m_adjustOrg = false;
			m_adjustDst = false;
			m_orientedText = false;
			m_stretchable = true;
			m_startCap = LineCap.Flat;
			m_endCap = LineCap.Flat;
			m_customStartCap = null;
			m_customEndCap = null;
			m_arrowDst = new Arrow(ArrowStyle.Arrow, ArrowSize.Small, ArrowAngle.deg15, false);
			m_arrowDst.BeforeChange += new Arrow.BeforeChangeEventHandler(arrowDst_BeforeChange);
			m_arrowDst.AfterChange += new Arrow.AfterChangeEventHandler(arrow_AfterChange);
			m_arrowOrg = new Arrow(ArrowStyle.None, ArrowSize.Small, ArrowAngle.deg15, false);
			m_arrowOrg.BeforeChange += new Arrow.BeforeChangeEventHandler(arrowOrg_BeforeChange);
			m_arrowOrg.AfterChange += new Arrow.AfterChangeEventHandler(arrow_AfterChange);
			m_arrowMid = new Arrow(ArrowStyle.None, ArrowSize.Small, ArrowAngle.deg15, false);
			m_arrowMid.BeforeChange += new Arrow.BeforeChangeEventHandler(arrowMid_BeforeChange);
			m_arrowMid.AfterChange += new Arrow.AfterChangeEventHandler(arrow_AfterChange);
			m_line = new Line(LineStyle.Polyline, false, false);
			m_line.BeforeChange += new Line.BeforeChangeEventHandler(line_BeforeChange);
			m_line.AfterChange += new Line.AfterChangeEventHandler(line_AfterChange);
			m_jump = Jump.None;
			m_drawWidth = 1;
			m_dashStyle = DashStyle.Solid;
			m_backMode = BackMode.Transparent;
			m_org = null;
			m_dst = null;
			m_aptfStart = null;
			m_aptf = null;
			m_nOrgIndex = 0;
			m_nDstIndex = 0;
			m_bHighlightChildren = true;
			m_bRemoveChildren = true;
			m_Shadow = new Shadow(ShadowStyle.None, SystemColors.GrayText, new Size(SystemInformation.IconSize.Width / 8, SystemInformation.IconSize.Height / 8));
			m_Shadow.BeforeChange += new Shadow.BeforeChangeEventHandler(shadow_BeforeChange);
			m_Shadow.AfterChange += new Shadow.AfterChangeEventHandler(shadow_AfterChange);
			m_lpcPointsList = new LinkPointsCollection(this);
			m_tpmTextPosMode = YtLinkTextPosMode.YtMiddelSectPoint;
			m_leppLinkEndPoiPosMode = YtLinkEndPoiPosMode.YtAnyPoint;
		}

		/// <summary>
		/// Sets default geometry. A self link becomes a 4-point loop above the node, or below it
		/// when there is no room above. Bezier links get two control points offset by a fifth of
		/// the length. Database links get horizontal stubs of 27 units.
		/// </summary>
		internal void InitPoints()
		{
			if (!Reflexive && m_line.m_style != LineStyle.Database)
				m_aptf = new PointF[2];
			else
				m_aptf = new PointF[4];

			if (Reflexive)
			{
				// Boucle au-dessus ou au-dessous du noeud
				RectangleF rc = m_org.m_rc;
				m_aptf[0] = Misc.CenterPoint(rc);
				m_aptf[1].X = rc.Right + rc.Width / 2;
				m_aptf[2].X = rc.Left + rc.Width / 2;
				if (rc.Top - rc.Height >= 0)
				{
					m_aptf[1].Y = rc.Top - rc.Height / 2;
					m_aptf[2].Y = rc.Top - rc.Height;
				}
				else
				{
					m_aptf[1].Y = rc.Bottom + rc.Height / 2;
					m_aptf[2].Y = rc.Bottom + rc.Height;
				}
				m_aptf[3] = m_aptf[0];
				// Each end of the loop is clipped separately, so each tip is aimed from its own
				// neighbour.
				CalcLinkTips(true, false);
				CalcLinkTips(false, true);
				return;
			}

			CalcLinkTips(true, true);
			if (m_line.m_style == LineStyle.Bezier)
			{
				PointF ptStart = m_aptf[0];
				PointF ptEnd = m_aptf[1];
				PointF ptCtrl1 = new PointF();
				PointF ptCtrl2 = new PointF();
				float dx = ptEnd.X - ptStart.X;
				float dy = ptEnd.Y - ptStart.Y;
				float dist = (float)Math.Sqrt(dx * dx + dy * dy);
				ptCtrl1.X = ptStart.X + dx / 2 - dist / 5;
				ptCtrl1.Y = ptStart.Y + dy / 2 - dist / 5;
				ptCtrl2.X = ptStart.X + dx / 2 + dist / 5;
				ptCtrl2.Y = ptStart.Y + dy / 2 + dist / 5;
				m_aptf = new PointF[] { ptStart, ptCtrl1, ptCtrl2, ptEnd };
			}
			else if (m_line.m_style == LineStyle.Database)
			{
				RectangleF rcOrg = m_org.m_rc;
				RectangleF rcDst = m_dst.m_rc;
				if (rcOrg.Left + rcOrg.Width / 2 < rcDst.Left + rcDst.Width / 2)
				{
					m_aptf[0].X = rcOrg.Left + rcOrg.Width;
					m_aptf[0].Y = rcOrg.Top + rcOrg.Height / 2;
					m_aptf[3].X = rcDst.Left;
					m_aptf[3].Y = rcDst.Top + rcDst.Height / 2;
					m_aptf[1].X = Math.Max(m_aptf[0].X + 27, 0);
					m_aptf[1].Y = m_aptf[0].Y;
					m_aptf[2].X = Math.Max(m_aptf[3].X - 27, 0);
					m_aptf[2].Y = m_aptf[3].Y;
				}
				else
				{
					m_aptf[0].X = rcOrg.Left;
					m_aptf[0].Y = rcOrg.Top + rcOrg.Height / 2;
					m_aptf[3].X = rcDst.Left + rcDst.Width;
					m_aptf[3].Y = rcDst.Top + rcDst.Height / 2;
					m_aptf[1].X = Math.Max(m_aptf[0].X - 27, 0);
					m_aptf[1].Y = m_aptf[0].Y;
					m_aptf[2].X = Math.Max(m_aptf[3].X + 27, 0);
					m_aptf[2].Y = m_aptf[3].Y;
				}
			}
		}

		internal void InitWithDefLink(DefLink deflink)
		{
			if (deflink == null)
				return;

			m_font = deflink.m_font;
			m_drawColor = deflink.m_drawColor;
			m_textColor = deflink.m_textColor;
			m_hidden = deflink.m_hidden;
			m_logical = deflink.m_logical;
			m_maxPointsCount = deflink.m_maxPointsCount;
			m_selectable = deflink.m_selectable;
			m_ownerDraw = deflink.m_ownerDraw;
			m_backMode = deflink.m_backMode;
			m_rigid = deflink.m_rigid;
			m_adjustOrg = deflink.m_adjustOrg;
			m_adjustDst = deflink.m_adjustDst;
			m_orientedText = deflink.m_orientedText;
			m_stretchable = deflink.m_stretchable;
			m_startCap = deflink.m_startCap;
			m_endCap = deflink.m_endCap;
			if (deflink.m_customStartCap != null)
				m_customStartCap = (CustomLineCap)deflink.m_customStartCap.Clone();
			if (deflink.m_customEndCap != null)
				m_customEndCap = (CustomLineCap)deflink.m_customEndCap.Clone();
			m_arrowDst = (Arrow)deflink.m_arrowDst.Clone();
			m_arrowDst.BeforeChange += new Arrow.BeforeChangeEventHandler(arrowDst_BeforeChange);
			m_arrowDst.AfterChange += new Arrow.AfterChangeEventHandler(arrow_AfterChange);
			m_arrowOrg = (Arrow)deflink.m_arrowOrg.Clone();
			m_arrowOrg.BeforeChange += new Arrow.BeforeChangeEventHandler(arrowOrg_BeforeChange);
			m_arrowOrg.AfterChange += new Arrow.AfterChangeEventHandler(arrow_AfterChange);
			m_arrowMid = (Arrow)deflink.m_arrowMid.Clone();
			m_arrowMid.BeforeChange += new Arrow.BeforeChangeEventHandler(arrowMid_BeforeChange);
			m_arrowMid.AfterChange += new Arrow.AfterChangeEventHandler(arrow_AfterChange);
			m_line = (Line)deflink.m_line.Clone();
			m_line.BeforeChange += new Line.BeforeChangeEventHandler(line_BeforeChange);
			m_line.AfterChange += new Line.AfterChangeEventHandler(line_AfterChange);
			m_jump = deflink.m_jump;
			m_drawWidth = deflink.m_drawWidth;
			m_dashStyle = deflink.m_dashStyle;
			m_text = deflink.m_text;
			m_tooltip = deflink.m_tooltip;
			m_org = null;
			m_dst = null;
			m_aptfStart = null;
			m_aptf = null;
			m_bHighlightChildren = deflink.m_bHighlightChildren;
			m_bRemoveChildren = deflink.m_bRemoveChildren;
			m_Shadow = (Shadow)deflink.m_shadow.Clone();
			m_Shadow.BeforeChange += new Shadow.BeforeChangeEventHandler(shadow_BeforeChange);
			m_Shadow.AfterChange += new Shadow.AfterChangeEventHandler(shadow_AfterChange);
			m_lpcPointsList = new LinkPointsCollection(this);
			m_tpmTextPosMode = deflink.m_tpmTextPosMode;
			m_leppLinkEndPoiPosMode = deflink.m_leppLinkEndPoiPosMode;
		}

		internal override void InvalidateHandles()
		{
			if (Existing && m_af.m_repaint == 0 && m_selectable)
			{
				Graphics grfx = m_af.CreateGraphics();
				m_af.CoordinatesDeviceToWorld(grfx);
				SizeF gs = new SizeF(m_af.m_selGrabSize + 2, m_af.m_selGrabSize + 2);
				bool mid = m_line.NewPointsAllowed;
				// With new points allowed, the midpoint handles are also repainted: 2n-1 handles
				// for n points.
				int nb = mid ? 2 * m_aptf.Length - 1 : m_aptf.Length;
				for (int i = 0; i < nb; i++)
				{
					PointF pt;
					if (mid)
					{
						pt = ((i % 2) == 0) ? m_aptf[i / 2] : Misc.MiddlePoint(m_aptf[i / 2], m_aptf[i / 2 + 1]);
					}
					else
					{
						pt = m_aptf[i];
					}
					pt = Misc.PointWorldToDevice(grfx, pt);
					RectangleF rc = RectangleF.FromLTRB(pt.X - gs.Width / 2, pt.Y - gs.Height / 2, 
						pt.X + gs.Width / 2, pt.Y + gs.Height / 2);
					m_af.Invalidate(Rectangle.Round(rc));
						
				}
				grfx.Dispose();
			}
		}
		internal override void InvalidateItem()
		{
			if (Existing && m_af.m_repaint == 0)
			{
				Graphics grfx = m_af.CreateGraphics();
				m_af.CoordinatesDeviceToWorld(grfx);
				RectangleF rc = Misc.RectFWorldToDevice(grfx, RC);
				rc.Inflate(m_drawWidth, m_drawWidth);
				rc.Inflate(m_af.m_selGrabSize, m_af.m_selGrabSize);
				m_af.Invalidate(Rectangle.Round(rc));
				grfx.Dispose();
			}
		}


		/// <summary>
		/// Hit test in world coordinates. It first tests the bounds, then measures the distance to
		/// the sampled curve or polyline. A hit stores its distance in the static m_distance.
		/// </summary>
		internal bool HitTest(PointF pt)
		{
			bool bRes = false;
			RectangleF rc = m_rc ;
			float d = 0;
			if (rc.Contains(pt))
			{
				PointF[] aptf ;
				if (m_line.m_style == LineStyle.Bezier)
				{
					aptf = new PointF[11];
					int i = 0;
					for(float t=0 ; t<1 ; t+=0.1F)
					{
						aptf[i].X = (int)((1-t)*(1-t)*(1-t)*m_aptf[0].X + 
							3*t*(1-t)*(1-t)*m_aptf[1].X +
							3*t*t*(1-t)*m_aptf[2].X + 
							t*t*t*m_aptf[3].X);

						aptf[i].Y = (int)((1-t)*(1-t)*(1-t)*m_aptf[0].Y + 
							3*t*(1-t)*(1-t)*m_aptf[1].Y +
							3*t*t*(1-t)*m_aptf[2].Y + 
							t*t*t*m_aptf[3].Y);
						i++;
					}
					aptf[i] = m_aptf[3];
				}
				else if (m_line.m_style == LineStyle.Spline && m_aptf.Length > 2)
				{
					aptf = new PointF[10 * (m_aptf.Length - 1)];
					CanonicalSpline(aptf);
				}
				else
				{
					aptf = m_aptf ;
				}
				d = GetDistance (aptf, aptf.Length, pt, m_af.m_linkWidthWorld);
				if (d < m_af.m_linkWidthWorld)
				{
					m_distance = d ;
					bRes = true ;
				}
			}
			return bRes;
		}

		/// <summary>
		/// Invalidate(false) repaints the old area before a change, and Invalidate(true) recomputes
		/// the tips and bounds, then repaints the new area. Setters call both around the change.
		/// </summary>
		internal void Invalidate(bool change)
		{
			if (change)
			{
				// Tips are recomputed only when at least one end is fixed to its node.
				if (!m_adjustOrg || !m_adjustDst)
					CalcLinkTips(!m_adjustOrg, !m_adjustDst);
				CalcRect();
				m_af.UpdateRectByRect(m_rcSeg);
			}
			InvalidateItem();
			InvalidateHandles();
		}

		internal void MoveChildrenNodes(float fXGap, float fYGap, int nSegmentIndex)
		{
			foreach (Node nodeChild in m_ccChildren)
			{
				if (nodeChild.m_asAttachmentStyle == AttachmentStyle.Item)
				{
					if ( nSegmentIndex == nodeChild.m_nAttachSegment ||
						nSegmentIndex == nodeChild.m_nAttachSegment - 1)
					{
						PointF pt = nodeChild.Location;
						nodeChild.SetLocation2(new PointF(pt.X + fXGap, pt.Y + fYGap));
					}
				}
			}
		}

		internal void OnAdjustChanged()
		{
			Invalidate(false);
			if (m_line.HVStyle)
				FixLinkPoints();
			Invalidate(true);
		}

		/// <summary>
		/// Returns a copy without the point at pos. m_aptf is left unchanged, and pos must be a
		/// valid index.
		/// </summary>
		internal PointF[] RemovePoint(int pos)
		{
			if (m_aptf == null)
				return null;

			int nb = m_aptf.Length - 1;
			PointF[] res = new PointF[nb];
			for (int i = 0; i < pos; i++)
				res[i] = m_aptf[i];
			for (int i = pos; i < nb; i++)
				res[i] = m_aptf[i + 1];
			return res;
		}

		/// <summary>
		/// Swaps the end nodes and reverses the point order, so the route is drawn the same way but
		/// in the opposite direction.
		/// </summary>
		internal void Reverse2()
		{
			m_org.m_aLinks.Remove(this);
			m_dst.m_aLinks.Remove(this);
			Node oldOrg = m_org;
			Node oldDst = m_dst;
			m_org = oldDst;
			m_dst = oldOrg;
			int nb = m_aptf.Length;
			for (int i = 0; i < nb / 2; i++)
			{
				PointF _tmp = m_aptf[i];
				m_aptf[i] = m_aptf[nb - i - 1];
				m_aptf[nb - i - 1] = _tmp;
			}
			oldDst.m_aLinks.Add(this);
			oldOrg.m_aLinks.Add(this);
			InvalidateItem();
			if (m_line.HVStyle)
				FixLinkPoints();
			CalcLinkTips(!m_adjustOrg, !m_adjustDst);
			CalcRect();
			InvalidateItem();
		}

		/// <summary>
		/// This method is called when a database link moved.
		/// </summary>
		internal void UpdateDatabaseConnectors()
		{
			PointF opm = !m_adjustOrg ? Misc.CenterPoint(m_org.m_rc) : m_aptf[0];
			PointF dpm = m_adjustDst ? m_aptf[3] : Misc.CenterPoint(m_dst.m_rc);
			m_aptf[1].Y = opm.Y;
			m_aptf[2].Y = dpm.Y;
		}

		/// <summary>
		/// Moves one of the four points of a database link.
		/// </summary>
		/// <param name="pt">The new position of the point.</param>
		/// <param name="nHandle">The index of the moved point.</param>
		internal void UpdateDatabaseLinks(PointF pt, int nHandle)
		{
			// Moving an end keeps the horizontal stub length. It is carried as the X offset to the
			// neighbouring point, and the stub stays horizontal.
			switch (nHandle)
			{
				case 0:
					float dxOrg = m_aptf[1].X - m_aptf[0].X;
					m_aptf[0] = pt;
					m_aptf[1].X = m_aptf[0].X + dxOrg;
					m_aptf[1].Y = pt.Y;
					break;
				case 1:
					m_aptf[1].X = pt.X;
					break;
				case 2:
					m_aptf[2].X = pt.X;
					break;
				case 3:
					float dxDst = m_aptf[2].X - m_aptf[3].X;
					m_aptf[3] = pt;
					m_aptf[2].X = m_aptf[3].X + dxDst;
					m_aptf[2].Y = pt.Y;
					break;
			}
		}
		
		/// <summary>
		/// Items attached to a segment are placed at that segment's midpoint plus their stored
		/// offset, centred on their own size.
		/// </summary>
		internal void UpdateChildrenFromParent()
		{
			PointF pt;
			SizeF sz;
			foreach (Node nodeChild in m_ccChildren)
			{
				if (nodeChild.m_asAttachmentStyle == AttachmentStyle.Item)
				{
					int i = nodeChild.m_nAttachSegment;
					sz = nodeChild.m_szAttachOffset;					
					pt = Misc.MiddlePoint(m_aptf[i], m_aptf[i + 1]);
					nodeChild.SetLocation2(new PointF(
						pt.X + sz.Width - nodeChild.Size.Width / 2,
						pt.Y + sz.Height - nodeChild.Size.Height / 2));

				}
			}
		}
		
		/// <summary>
		/// Recomputes the points of an orthogonal link while one of its end points is dragged;
		/// the number of segments depends on where the point lies relative to the node.
		/// </summary>
		/// <param name="point">The new position of the dragged point.</param>
		/// <param name="nHandle">The index of the dragged point.</param>
		internal void UpdateDynaLink(PointF point, int nHandle)
		{
			// Rebuilds an orthogonal link while an end segment is dragged. The route is first
			// mirrored so that the destination lies right of and below the origin. The new point
			// count is picked from where the dragged point falls around the end node. The result
			// is then mirrored back. m_aptfStart must hold the route as it was when the drag
			// started, because the end segment directions are read from it.
			int	iLen = m_aptf.Length;
			RectangleF rcSrc = m_org.m_rc;
			RectangleF rcDst = m_dst.m_rc;
			float xs0 = rcSrc.Left;
			float xs1 = rcSrc.Right;
			float ys0 = rcSrc.Top;
			float ys1 = rcSrc.Bottom;
			float xd0 = rcDst.Left;
			float xd1 = rcDst.Right;
			float	yd0 = rcDst.Top;
			float	yd1 = rcDst.Bottom;
			float xsMid = (xs0 + xs1) / 2;
			float	ysMid = (ys0 + ys1) / 2;
			float	xdMid = (xd0 + xd1) / 2;
			float ydMid = (yd0 + yd1) / 2;
			// Direction du premier et du dernier segment du lien
			StretchDir sdOrg;
			// The direction of the first segment is read from the route as it was before the drag.
			// With a vertical segment, North means the start point is below the second point in
			// screen coordinates.
			if (m_aptfStart[0].X == m_aptfStart[1].X)
				sdOrg = m_aptfStart[0].Y > m_aptfStart[1].Y ? StretchDir.North : StretchDir.South;
			else
				sdOrg = m_aptfStart[0].X < m_aptfStart[1].X ? StretchDir.East : StretchDir.West;

			int iLen2 = m_aptfStart.Length;
			StretchDir sdDst;
			if (m_aptfStart[iLen2 - 1].X == m_aptfStart[iLen2 - 2].X)
				sdDst = m_aptfStart[iLen2 - 1].Y > m_aptfStart[iLen2 - 2].Y ? StretchDir.North : StretchDir.South;
			else
				sdDst = m_aptfStart[iLen2 - 1].X < m_aptfStart[iLen2 - 2].X ? StretchDir.East : StretchDir.West;

			// The working buffer holds NbPtDyn (16) points, so the current route must have no more
			// than 16 points or CopyTo throws.
			PointF[] dynaLink = new PointF[NbPtDyn];
			m_aptf.CopyTo(dynaLink, 0);

			// Mettre de l'ordre dans tout ca avant de faire les calculs
			int quad;
			// quad records which mirrors are applied, so the final copy can undo them. 1 is both
			// axes, 2 is X only, 3 is Y only and 0 is none.
			if (xdMid < xsMid)
				if (ydMid < ysMid)
					quad = 1;
				else
					quad = 2;
			else
				if (ydMid < ysMid)
				quad = 3;
			else
				quad = 0;

			float _tmp;
			// Negating both edges reverses their order, so each pair is swapped back afterwards to
			// keep x0 <= x1. For example, 10..30 becomes -10..-30 and is then swapped to -30..-10.
			if (xdMid < xsMid)
			{
				// Symetrie horizontale: la destination passe a droite de l'origine
				xs0 = -xs0;
				xs1 = -xs1;
				xd0 = -xd0;
				xd1 = -xd1;
				xsMid = -xsMid;
				xdMid = -xdMid;
				point.X = -point.X;
				_tmp = xs0;
				xs0 = xs1;
				xs1 = _tmp;
				_tmp = xd0;
				xd0 = xd1;
				xd1 = _tmp;
				for (int i = 0; i < NbPtDyn; i++)
					dynaLink[i].X = -dynaLink[i].X;
			}
			if (ydMid < ysMid)
			{
				// Symetrie verticale: la destination passe sous l'origine
				ys0 = -ys0;
				ys1 = -ys1;
				yd0 = -yd0;
				yd1 = -yd1;
				ysMid = -ysMid;
				ydMid = -ydMid;
				point.Y = -point.Y;
				_tmp = ys0;
				ys0 = ys1;
				ys1 = _tmp;
				_tmp = yd0;
				yd0 = yd1;
				yd1 = _tmp;
				for (int i = 0; i < NbPtDyn; i++)
					dynaLink[i].Y = -dynaLink[i].Y;
			}

			int nbPtDynamic = iLen;
			// Only handles on the first two or last two points change the segment count. Dragging
			// any other handle keeps iLen points.
			if (nHandle <= 1 || nHandle >= iLen - 2)
			{
				bool bOrgSide = nHandle <= 1;
				StretchDir sdEnd = bOrgSide ? sdOrg : sdDst;
				StretchDir sdOther = bOrgSide ? sdDst : sdOrg;
				bool bEndHoriz = sdEnd == StretchDir.East || sdEnd == StretchDir.West;
				bool bOtherVert = sdOther == StretchDir.North || sdOther == StretchDir.South;
				bool bAdjust = bOrgSide ? m_adjustOrg : m_adjustDst;
				Shape shape = bOrgSide ? m_org.m_shape : m_dst.m_shape;
				float x0 = bOrgSide ? xs0 : xd0;
				float x1 = bOrgSide ? xs1 : xd1;
				float y0 = bOrgSide ? ys0 : yd0;
				float y1 = bOrgSide ? ys1 : yd1;
				float xMid = bOrgSide ? xsMid : xdMid;
				float yMid = bOrgSide ? ysMid : ydMid;

				// Cote origine: on travaille sur le lien inverse
				if (bOrgSide)
				{
					for (int i = 0; i < nbPtDynamic / 2; i++)
					{
						PointF _swap = dynaLink[i];
						dynaLink[i] = dynaLink[nbPtDynamic - i - 1];
						dynaLink[nbPtDynamic - i - 1] = _swap;
					}
				}

				RectangleF rc = RectangleF.FromLTRB(x0, y0, x1, y1);
				StretchPos spLabel = GetStretchPos(point, rc);

				// Nombre de points du lien selon la position du point deplace
				switch (spLabel)
				{
					case StretchPos.MidTop :
						if (bOrgSide)
							nbPtDynamic = sdOther == StretchDir.North ? 4 : (sdOther == StretchDir.South ? 6 : 5);
						else
							nbPtDynamic = bOtherVert ? 4 : 5;
						break;
					case StretchPos.MidBottom :
						if (bOrgSide)
							nbPtDynamic = bOtherVert ? 4 : 5;
						else
							nbPtDynamic = sdOther == StretchDir.North ? 6 : (sdOther == StretchDir.South ? 4 : 5);
						break;
					case StretchPos.LeftMid :
						if (bOrgSide)
							nbPtDynamic = bOtherVert ? 5 : (sdOther == StretchDir.East ? 6 : 4);
						else
							nbPtDynamic = bOtherVert ? 5 : 4;
						break;
					case StretchPos.RightMid :
						if (bOrgSide)
							nbPtDynamic = bOtherVert ? 5 : 4;
						else
							nbPtDynamic = bOtherVert ? 5 : (sdOther == StretchDir.East ? 4 : 6);
						break;
					case StretchPos.LeftTop :
					case StretchPos.RightTop :
					case StretchPos.RightBottom :
					case StretchPos.LeftBottom :
						if (bEndHoriz)
							nbPtDynamic = bOtherVert ? 6 : 5;
						else if (!bOrgSide && spLabel == StretchPos.LeftBottom && sdOther == StretchDir.South)
							nbPtDynamic = 7;
						else
							nbPtDynamic = bOtherVert ? 5 : 6;
						break;
				}

				// Recalcul des derniers points du lien
				switch (spLabel)
				{
					case StretchPos.MidTop :
					case StretchPos.MidBottom :
					{
						bool bTop = spLabel == StretchPos.MidTop;
						dynaLink[nbPtDynamic - 3].Y = point.Y;
						dynaLink[nbPtDynamic - 2].X = bAdjust ? point.X : xMid;
						dynaLink[nbPtDynamic - 2].Y = point.Y;
						dynaLink[nbPtDynamic - 1].X = bAdjust ? point.X : xMid;
						// With Adjust on, the end point slides along the node outline under the
						// pointer. With Adjust off, it snaps to the middle of the node edge.
						dynaLink[nbPtDynamic - 1].Y = bAdjust ? InterY(point.X, shape, rc, bTop) : (bTop ? y0 : y1);
						break;
					}
					case StretchPos.LeftMid :
					case StretchPos.RightMid :
					{
						bool bLeft = spLabel == StretchPos.LeftMid;
						dynaLink[nbPtDynamic - 3].X = point.X;
						dynaLink[nbPtDynamic - 2].X = point.X;
						dynaLink[nbPtDynamic - 2].Y = bAdjust ? point.Y : yMid;
						dynaLink[nbPtDynamic - 1].X = bAdjust ? InterX(point.Y, shape, rc, bLeft) : (bLeft ? x0 : x1);
						dynaLink[nbPtDynamic - 1].Y = bAdjust ? point.Y : yMid;
						break;
					}
					case StretchPos.LeftTop :
					case StretchPos.RightTop :
					case StretchPos.RightBottom :
					case StretchPos.LeftBottom :
					{
						bool bTop = spLabel == StretchPos.LeftTop || spLabel == StretchPos.RightTop;
						bool bLeft = spLabel == StretchPos.LeftTop || spLabel == StretchPos.LeftBottom;
						if (bEndHoriz)
						{
							dynaLink[nbPtDynamic - 4].X = point.X;
							dynaLink[nbPtDynamic - 3].X = point.X;
							dynaLink[nbPtDynamic - 3].Y = point.Y;
							dynaLink[nbPtDynamic - 2].X = xMid;
							dynaLink[nbPtDynamic - 2].Y = point.Y;
							dynaLink[nbPtDynamic - 1].X = xMid;
							dynaLink[nbPtDynamic - 1].Y = bTop ? y0 : y1;
						}
						else
						{
							dynaLink[nbPtDynamic - 4].Y = point.Y;
							dynaLink[nbPtDynamic - 3].X = point.X;
							dynaLink[nbPtDynamic - 3].Y = point.Y;
							dynaLink[nbPtDynamic - 2].X = point.X;
							dynaLink[nbPtDynamic - 2].Y = yMid;
							dynaLink[nbPtDynamic - 1].X = bLeft ? x0 : x1;
							dynaLink[nbPtDynamic - 1].Y = yMid;
						}
						break;
					}
				}

				// Remise dans le bon sens
				if (bOrgSide)
				{
					for (int i = 0; i < nbPtDynamic / 2; i++)
					{
						PointF _swap = dynaLink[i];
						dynaLink[i] = dynaLink[nbPtDynamic - i - 1];
						dynaLink[nbPtDynamic - i - 1] = _swap;
					}
				}
			}

			// Remplacer les points de debut et de fin du link par des coordonnees absolues
			switch (nbPtDynamic)
			{
				case 3 :
					m_line.m_style = (dynaLink[0].Y == dynaLink[1].Y) ? LineStyle.HV : LineStyle.VH;
					break;
				case 4 :
					m_line.m_style = (dynaLink[0].Y == dynaLink[1].Y) ? LineStyle.HVH : LineStyle.VHV;
					break;
				case 5 :
					m_line.m_style = (dynaLink[0].Y == dynaLink[1].Y) ? LineStyle.HVHV : LineStyle.VHVH;
					break;
				case 6 :
					m_line.m_style = (dynaLink[0].Y == dynaLink[1].Y) ? LineStyle.HVHVH : LineStyle.VHVHV;
					break;
				case 7 :
					m_line.m_style = (dynaLink[0].Y == dynaLink[1].Y) ? LineStyle.HVHVHV : LineStyle.VHVHVH;
					break;
				case 8 :
					m_line.m_style = (dynaLink[0].Y == dynaLink[1].Y) ? LineStyle.HVHVHVH : LineStyle.VHVHVHV;
					break;
				default :
					m_line.m_style = (dynaLink[0].Y == dynaLink[1].Y) ? LineStyle.Bezier: LineStyle.Polyline;
					break;
			}

			m_aptf = new PointF[nbPtDynamic];
			// Undoes the mirroring recorded in quad. Negating a coordinate twice restores it, so
			// the points return to world space.
			switch (quad)
			{
				case 1 :
					for (int i = 0; i < nbPtDynamic; i += 1)
					{
						m_aptf[i].Y = -dynaLink[i].Y;
						m_aptf[i].X = -dynaLink[i].X;
					}
					break;
				case 2 :
					for (int i = 0; i < nbPtDynamic; i += 1)
					{
						m_aptf[i].X = -dynaLink[i].X;
						m_aptf[i].Y = dynaLink[i].Y;
					}
					break;
				case 3 :
					for (int i = 0; i < nbPtDynamic; i += 1)
					{
						m_aptf[i].X = dynaLink[i].X;
						m_aptf[i].Y = -dynaLink[i].Y;
					}
					break;
				default :
					for (int i = 0; i < nbPtDynamic; i += 1)
					{
						m_aptf[i].Y = dynaLink[i].Y;
						m_aptf[i].X = dynaLink[i].X;
					}
					break;
			}
		}

		# region VH HV HVH HVHV HVHVH style lines change event procedure
		/// <summary>
		/// Keeps orthogonal segments orthogonal after handle nHandle moved. Each neighbour takes
		/// the coordinate it shares with the moved point. Three-point links are left to the caller.
		/// </summary>
		internal void UpdateLinkPoints(PointF pt, int nHandle)
		{
			switch (m_line.m_style)
			{
				case LineStyle.VH :
				case LineStyle.VHV :
				case LineStyle.VHVH :
				case LineStyle.VHVHV :
				case LineStyle.VHVHVH :
				case LineStyle.VHVHVHV :
					if (m_aptf.Length > 3)
					{
						// On bouge le premier point d'un link vertical puis horizontal
						if (nHandle == 0)
						{
							m_aptf[1].X = pt.X;
						}
						// on bouge le deuxieme point d'un link veritcal puis horizontal
						else if (nHandle == 1)
						{
							m_aptf[1].Y = pt.Y;
							m_aptf[2].Y = pt.Y;
						}
						else if (nHandle == m_aptf.Length - 1)
						{
							if ((m_aptf.Length % 2) == 0)
								m_aptf[m_aptf.Length-2].X = pt.X;
							else
								m_aptf[m_aptf.Length-2].Y = pt.Y;
						}
						else if (nHandle == m_aptf.Length - 2)
						{
							if ((m_aptf.Length % 2) == 0)
							{
								m_aptf[m_aptf.Length-3].Y = pt.Y;
								m_aptf[m_aptf.Length-2].Y = pt.Y;
							}
							else
							{
								m_aptf[m_aptf.Length-3].X = pt.X;
								m_aptf[m_aptf.Length-2].X = pt.X;
							}
						}
						else
						{
							m_aptf[nHandle] = pt;
							// Whether the segment before an inner point is vertical or horizontal
							// alternates with the index. Even and odd indices copy opposite
							// coordinates.
							if (nHandle % 2 == 0)
							{
								m_aptf[nHandle - 1].Y = pt.Y;
								m_aptf[nHandle + 1].X = pt.X;
							}
							else
							{
								m_aptf[nHandle - 1].X = pt.X;
								m_aptf[nHandle + 1].Y = pt.Y;
							}
						}
					}
					break;
				case LineStyle.HV:
				case LineStyle.HVH:
				case LineStyle.HVHV:
				case LineStyle.HVHVH:
				case LineStyle.HVHVHV:
				case LineStyle.HVHVHVH:
					if (m_aptf.Length > 3)
					{
						if (nHandle == 0)
							m_aptf[1].Y = pt.Y;
						else if (nHandle == 1)
						{
							m_aptf[1].X = pt.X;
							m_aptf[2].X = pt.X;
						}
						else if (nHandle == m_aptf.Length - 1)
						{
							if ((m_aptf.Length % 2) == 0)
								m_aptf[m_aptf.Length-2].Y = pt.Y;
							else
								m_aptf[m_aptf.Length-2].X = pt.X;
						}
						else if (nHandle == m_aptf.Length - 2)
						{
							if ((m_aptf.Length % 2) == 0)
							{
								m_aptf[m_aptf.Length-3].X = pt.X;
								m_aptf[m_aptf.Length-2].X = pt.X;
							}
							else
							{
								m_aptf[m_aptf.Length-3].Y = pt.Y;
								m_aptf[m_aptf.Length-2].Y = pt.Y;
							}
						}
						else
						{
							m_aptf[nHandle] = pt;
							if (nHandle % 2 == 0)
							{
								m_aptf[nHandle - 1].X = pt.X;
								m_aptf[nHandle + 1].Y = pt.Y;
							}
							else
							{
								m_aptf[nHandle - 1].Y = pt.Y;
								m_aptf[nHandle + 1].X = pt.X;
							}
						}
					}
					break;
			}
		}

		// Procedure de determination du nouveau point pour le changement de style de ligne
		// Les liens horizontaux ou verticaux doivent toujours etre horizontaux ou verticaux
		internal void UpdateVHLink(PointF pt, int nHandle)
		{
			// Types de ligne bien definis
			if (nHandle <= 1)
			{
				m_aptf[nHandle] = pt;
				if (nHandle == 1)
					switch (m_line.m_style)
					{
						case LineStyle.VH :
							m_aptf[0].X = pt.X;
							m_aptf[2].Y = pt.Y;
							break;
						case LineStyle.HV :
							m_aptf[0].Y = pt.Y;
							m_aptf[2].X = pt.X;
							break;
						case LineStyle.VHV :
						case LineStyle.VHVH :
						case LineStyle.VHVHV :
						case LineStyle.VHVHVH :
						case LineStyle.VHVHVHV :
							m_aptf[0].X = pt.X;
							break ;
						case LineStyle.HVH :
						case LineStyle.HVHV :
						case LineStyle.HVHVH :
						case LineStyle.HVHVHV :
						case LineStyle.HVHVHVH :
							m_aptf[0].Y = pt.Y;
							break ;
					}
			}
			else
			if (nHandle >= m_aptf.Length - 2)
			{
				m_aptf[nHandle] = pt;
				if (nHandle == m_aptf.Length - 2)
				{
					switch (m_line.m_style)
					{
						case LineStyle.VH :
						case LineStyle.HVH :
						case LineStyle.VHVH :
						case LineStyle.HVHVH :
						case LineStyle.VHVHVH :
						case LineStyle.HVHVHVH :
							m_aptf[m_aptf.Length - 1].Y = pt.Y;
							break ;
						case LineStyle.HV :
						case LineStyle.VHV :
						case LineStyle.HVHV :
						case LineStyle.VHVHV :
						case LineStyle.HVHVHV :
						case LineStyle.VHVHVHV :
							m_aptf[m_aptf.Length - 1].X = pt.X;
							break ;
					}
				}
			}
			// Recopier les differentes positions des points en fct du style de ligne
			UpdateLinkPoints(pt, nHandle);
		}
		#endregion

		# endregion 

		# region Serialization checks
		/// <summary>
		/// Called when the related property inspected to judge whether serialize/inherit and show it out.
		/// </summary>
		/// <returns>Return value that judged whether serialize/inherit and show it out.</returns>
		public bool ShouldSerializeAdjustDst() { return m_adjustDst != m_af.m_deflink.m_adjustDst; }

		/// <summary>
		/// Called when the related property inspected to judge whether serialize/inherit and show it out.
		/// </summary>
		/// <returns>Return value that judged whether serialize/inherit and show it out.</returns>
		public bool ShouldSerializeAdjustOrg() { return m_adjustOrg != m_af.m_deflink.m_adjustOrg; }

		/// <summary>
		/// Called when the related property inspected to judge whether serialize/inherit and show it out.
		/// </summary>
		/// <returns>Return value that judged whether serialize/inherit and show it out.</returns>
		public bool ShouldSerializeArrowDst() { return !m_arrowDst.Equals(m_af.m_deflink.m_arrowDst); }

		/// <summary>
		/// Called when the related property inspected to judge whether serialize/inherit and show it out.
		/// </summary>
		/// <returns>Return value that judged whether serialize/inherit and show it out.</returns>
		public bool ShouldSerializeArrowMid() { return !m_arrowMid.Equals(m_af.m_deflink.m_arrowMid); }

		/// <summary>
		/// Called when the related property inspected to judge whether serialize/inherit and show it out.
		/// </summary>
		/// <returns>Return value that judged whether serialize/inherit and show it out.</returns>
		public bool ShouldSerializeArrowOrg() { return !m_arrowOrg.Equals(m_af.m_deflink.m_arrowOrg); }

		/// <summary>
		/// Called when the related property inspected to judge whether serialize/inherit and show it out.
		/// </summary>
		/// <returns>Return value that judged whether serialize/inherit and show it out.</returns>
		public bool ShouldSerializeBackMode() { return m_backMode != m_af.m_deflink.m_backMode; }

		/// <summary>
		/// Called when the related property inspected to judge whether serialize/inherit and show it out.
		/// </summary>
		/// <returns>Return value that judged whether serialize/inherit and show it out.</returns>
		public bool ShouldSerializeConnectionStyleDst() { return m_csConnectionStyleDst != m_af.m_deflink.m_csConnectionStyleDst; }

		/// <summary>
		/// Called when the related property inspected to judge whether serialize/inherit and show it out.
		/// </summary>
		/// <returns>Return value that judged whether serialize/inherit and show it out.</returns>
		public bool ShouldSerializeConnectionStyleOrg() { return m_csConnectionStyleOrg != m_af.m_deflink.m_csConnectionStyleOrg; }

		/// <summary>
		/// Called when the related property inspected to judge whether serialize/inherit and show it out.
		/// </summary>
		/// <returns>Return value that judged whether serialize/inherit and show it out.</returns>
		public bool ShouldSerializeDashStyle() { return m_dashStyle != m_af.m_deflink.m_dashStyle; }

		/// <summary>
		/// Called when the related property inspected to judge whether serialize/inherit and show it out.
		/// </summary>
		/// <returns>Return value that judged whether serialize/inherit and show it out.</returns>
		public bool ShouldSerializeDrawColor() { return !m_drawColor.Equals(m_af.m_deflink.m_drawColor); }

		/// <summary>
		/// Called when the related property inspected to judge whether serialize/inherit and show it out.
		/// </summary>
		/// <returns>Return value that judged whether serialize/inherit and show it out.</returns>
		public bool ShouldSerializeDrawWidth() { return m_drawWidth != m_af.m_deflink.m_drawWidth; }

		/// <summary>
		/// Called when the related property inspected to judge whether serialize/inherit and show it out.
		/// </summary>
		/// <returns>Return value that judged whether serialize/inherit and show it out.</returns>
		public bool ShouldSerializeEndCap() { return m_endCap != m_af.m_deflink.m_endCap; }

		/// <summary>
		/// Called when the related property inspected to judge whether serialize/inherit and show it out.
		/// </summary>
		/// <returns>Return value that judged whether serialize/inherit and show it out.</returns>
		public bool ShouldSerializeFont() { return !m_font.Equals(m_af.m_deflink.m_font); }

		/// <summary>
		/// Called when the related property inspected to judge whether serialize/inherit and show it out.
		/// </summary>
		/// <returns>Return value that judged whether serialize/inherit and show it out.</returns>
		public bool ShouldSerializeHidden() { return m_hidden != m_af.m_deflink.m_hidden; }

		/// <summary>
		/// Called when the related property inspected to judge whether serialize/inherit and show it out.
		/// </summary>
		/// <returns>Return value that judged whether serialize/inherit and show it out.</returns>
		public bool ShouldSerializeHighlightChildren() { return m_bHighlightChildren != m_af.m_deflink.m_bHighlightChildren; }

		/// <summary>
		/// Called when the related property inspected to judge whether serialize/inherit and show it out.
		/// </summary>
		/// <returns>Return value that judged whether serialize/inherit and show it out.</returns>
		public bool ShouldSerializeJump() { return m_jump != m_af.m_deflink.m_jump; }

		/// <summary>
		/// Called when the related property inspected to judge whether serialize/inherit and show it out.
		/// </summary>
		/// <returns>Return value that judged whether serialize/inherit and show it out.</returns>
		public bool ShouldSerializeLine() { return !m_line.Equals(m_af.m_deflink.m_line); }

		/// <summary>
		/// Called when the related property inspected to judge whether serialize/inherit and show it out.
		/// </summary>
		/// <returns>Return value that judged whether serialize/inherit and show it out.</returns>
		public bool ShouldSerializeLogical() { return m_logical != m_af.m_deflink.m_logical; }

		/// <summary>
		/// Called when the related property inspected to judge whether serialize/inherit and show it out.
		/// </summary>
		/// <returns>Return value that judged whether serialize/inherit and show it out.</returns>
		public bool ShouldSerializeOrientedText() { return m_orientedText != m_af.m_deflink.m_orientedText; }

		/// <summary>
		/// Called when the related property inspected to judge whether serialize/inherit and show it out.
		/// </summary>
		/// <returns>Return value that judged whether serialize/inherit and show it out.</returns>
		public bool ShouldSerializeOwnerDraw() { return m_ownerDraw != m_af.m_deflink.m_ownerDraw; }

		/// <summary>
		/// Called when the related property inspected to judge whether serialize/inherit and show it out.
		/// </summary>
		/// <returns>Return value that judged whether serialize/inherit and show it out.</returns>
		public bool ShouldSerializeRemoveChildren() { return m_bRemoveChildren != m_af.m_deflink.m_bRemoveChildren; }

		/// <summary>
		/// Called when the related property inspected to judge whether serialize/inherit and show it out.
		/// </summary>
		/// <returns>Return value that judged whether serialize/inherit and show it out.</returns>
		public bool ShouldSerializeRigid() { return m_rigid != m_af.m_deflink.m_rigid; }

		/// <summary>
		/// Called when the related property inspected to judge whether serialize/inherit and show it out.
		/// </summary>
		/// <returns>Return value that judged whether serialize/inherit and show it out.</returns>
		public bool ShouldSerializeSelectable() { return m_selectable != m_af.m_deflink.m_selectable; }

		/// <summary>
		/// Called when the related property inspected to judge whether serialize/inherit and show it out.
		/// </summary>
		/// <returns>Return value that judged whether serialize/inherit and show it out.</returns>
		public bool ShouldSerializeShadow() { return !m_Shadow.Equals(m_af.m_deflink.m_shadow); }

		/// <summary>
		/// Called when the related property inspected to judge whether serialize/inherit and show it out.
		/// </summary>
		/// <returns>Return value that judged whether serialize/inherit and show it out.</returns>
		public bool ShouldSerializeStartCap() { return m_startCap != m_af.m_deflink.m_startCap; }

		/// <summary>
		/// Called when the related property inspected to judge whether serialize/inherit and show it out.
		/// </summary>
		/// <returns>Return value that judged whether serialize/inherit and show it out.</returns>
		public bool ShouldSerializeStretchable() { return m_stretchable != m_af.m_deflink.m_stretchable; }

		/// <summary>
		/// Called when the related property inspected to judge whether serialize/inherit and show it out.
		/// </summary>
		/// <returns>Return value that judged whether serialize/inherit and show it out.</returns>
		public bool ShouldSerializeText() { return m_text != m_af.m_deflink.m_text; }

		/// <summary>
		/// Called when the related property inspected to judge whether serialize/inherit and show it out.
		/// </summary>
		/// <returns>Return value that judged whether serialize/inherit and show it out.</returns>
		public bool ShouldSerializeTextColor() { return !m_textColor.Equals(m_af.m_deflink.m_textColor); }

		/// <summary>
		/// Called when the related property inspected to judge whether serialize/inherit and show it out.
		/// </summary>
		/// <returns>Return value that judged whether serialize/inherit and show it out.</returns>
		public bool ShouldSerializeTooltip() { return !m_tooltip.Equals(m_af.m_deflink.m_tooltip); }

		/// <summary>
		/// Called when the related property inspected to judge whether serialize/inherit and show it out.
		/// </summary>
		/// <returns>Return value that judged whether serialize/inherit and show it out.</returns>
		public bool ShouldSerializeUrl() { return !m_sUrl.Equals(m_af.m_deflink.m_url); }
		# endregion

		# region Write

		private void WriteLinkAttr(XmlWriter writer)
		{
			writer.WriteAttributeString("Index", XmlConvert.ToString(m_nIndex));
			writer.WriteAttributeString("Org", XmlConvert.ToString(m_nOrgIndex));
			writer.WriteAttributeString("Dst", XmlConvert.ToString(m_nDstIndex));
		}
		/// <summary>
		/// Writes itself on an XmlWriter object.
		/// </summary>
		/// <param name="writer">The XmlWriter object used to write this object.</param>
		public void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("Link");
			WriteLinkAttr(writer);
			WriteXmlProperties(writer);
			writer.WriteEndElement();
		}

		private void WriteXmlPoints(XmlWriter writer)
		{
			// The end points are saved only when adjustable. Fixed ends are recomputed from the
			// nodes on load.
			if (m_adjustOrg)
			{
				writer.WriteStartElement("Point");
				PointF point = Points[0] ;
				writer.WriteAttributeString("X", XmlConvert.ToString(point.X));
				writer.WriteAttributeString("Y", XmlConvert.ToString(point.Y));
				writer.WriteEndElement();
			}
			for (int i = 1; i < Points.Count - 1; i++)
			{
				writer.WriteStartElement("Point");
				PointF point = Points[i] ;
				writer.WriteAttributeString("X", XmlConvert.ToString(point.X));
				writer.WriteAttributeString("Y", XmlConvert.ToString(point.Y));
				writer.WriteEndElement();
			}

			if (m_adjustDst)
			{
				writer.WriteStartElement("Point");
				PointF point = Points[Points.Count - 1] ;
				writer.WriteAttributeString("X", XmlConvert.ToString(point.X));
				writer.WriteAttributeString("Y", XmlConvert.ToString(point.Y));
				writer.WriteEndElement();
			}
		}
		/// <summary>
		/// Writes its properties on an XmlWriter object.
		/// </summary>
		/// <param name="writer">The XmlWriter object used to write this object.</param>
		public virtual void WriteXmlProperties(XmlWriter writer)
		{
			if (ShouldSerializeHidden())
				 writer.WriteElementString("Hidden", m_hidden ? "True" : "False");
			if (ShouldSerializeSelectable())
				 writer.WriteElementString("Selectable", m_selectable ? "True" : "False");
			if (ShouldSerializeLogical())
				 writer.WriteElementString("Logical", m_logical ? "True" : "False");
			if (ShouldSerializeOwnerDraw())
				 writer.WriteElementString("OwnerDraw", m_ownerDraw ? "True" : "False");
			if (ShouldSerializeOrientedText())
				 writer.WriteElementString("OrientedText", m_orientedText ? "True" : "False");
			if (ShouldSerializeRigid())
				writer.WriteElementString("Rigid", m_rigid ? "True" : "False");
			if (ShouldSerializeAdjustOrg())
				 writer.WriteElementString("AdjustOrg", m_adjustOrg ? "True" : "False");
			if (ShouldSerializeAdjustDst())
				 writer.WriteElementString("AdjustDst", m_adjustDst ? "True" : "False");
			if (ShouldSerializeStretchable())
				 writer.WriteElementString("Stretchable", m_stretchable ? "True" : "False");
			if (ShouldSerializeHighlightChildren())
				 writer.WriteElementString("HighlightChildren", m_bHighlightChildren ? "True" : "False");
            if (ShouldSerializeLine() )
				m_line.WriteXml(writer);
			if (ShouldSerializeShadow() )
				m_Shadow.WriteXml(writer  );
			if (ShouldSerializeArrowDst() )
			{
				writer.WriteStartElement("ArrowDst");
				m_arrowDst.WriteXml(writer);
				writer.WriteEndElement();
			}
			if (ShouldSerializeArrowOrg() )
			{
				writer.WriteStartElement("ArrowOrg");
				m_arrowOrg.WriteXml(writer);
				writer.WriteEndElement();
			}
			if (ShouldSerializeArrowMid() )
			{
				writer.WriteStartElement("ArrowMid");
				m_arrowMid.WriteXml(writer);
				writer.WriteEndElement();
			}
			if (ShouldSerializeStartCap() )
				writer.WriteElementString("StartCap", m_startCap.ToString());
			if (ShouldSerializeEndCap() )
				writer.WriteElementString("EndCap", m_endCap.ToString());
			if (ShouldSerializeJump() )
				writer.WriteElementString("Jump", m_jump.ToString());
			if (ShouldSerializeBackMode() )
				writer.WriteElementString("BackMode", m_backMode.ToString());
			if (ShouldSerializeDashStyle() )
				writer.WriteElementString("DashStyle", m_dashStyle.ToString());
			if (ShouldSerializeDrawWidth() )
				writer.WriteElementString("DrawWidth", m_drawWidth.ToString());
			if (ShouldSerializeConnectionStyleOrg() )
				writer.WriteElementString("ConnectionStyleOrg", m_csConnectionStyleOrg.ToString());
			if (ShouldSerializeConnectionStyleDst() )
				writer.WriteElementString("ConnectionStyleDst", m_csConnectionStyleDst.ToString());
			if (ShouldSerializeDrawColor() )
				writer.WriteElementString("DrawColor", m_drawColor.ToArgb().ToString());
			if (ShouldSerializeTextColor() )
				writer.WriteElementString("TextColor", m_textColor.ToArgb().ToString());
			if (m_text != null && m_text.Length > 0)
				writer.WriteElementString("Text", m_text);
			if (m_tooltip != null && m_tooltip.Length > 0)
				writer.WriteElementString("Tooltip", m_tooltip);
			if (m_sUrl != null && m_sUrl.Length > 0)
				writer.WriteElementString("Url", m_sUrl);
			if (ShouldSerializeFont() )
				QuadaRen.WriteXmlFont(writer, m_font);
			// Si on rencontre les tags Org  et Dst alors on a un lien sans point, on ne doit pas s'attendre a lire les tags
			// de points
			if (Points.Count > 2 || m_adjustOrg || m_adjustDst)
				WriteXmlPoints(writer);

			// The host may add its own elements. ReadXmlProperties gives any unknown element to
			// ReadLinkExtraData.
			m_af.WriteLinkExtraData(writer, this);
		}
		# endregion

		# region Read
		/// <summary>
		/// Reads itself from an XmlReader object.
		/// </summary>
		/// <param name="reader">The XmlReader object used to read this object.</param>
		public void ReadXml(XmlReader reader)
		{
			string	sIndex = reader.GetAttribute("Index");
			if (sIndex != null )
				m_nIndex = XmlConvert.ToInt32(sIndex);
			// Org and Dst are required. Missing attributes reach XmlConvert.ToInt32 as null and
			// throw.
			m_nOrgIndex = XmlConvert.ToInt32(reader.GetAttribute("Org"));
			m_nDstIndex = XmlConvert.ToInt32(reader.GetAttribute("Dst"));

			if (reader.IsEmptyElement)
			{
				reader.Read();
				return;
			}

			reader.ReadStartElement();
			ReadXmlProperties(reader);
			reader.ReadEndElement();
		}

		/// <summary>
		/// Reads its properties from an XmlReader object.
		/// </summary>
		/// <param name="reader">The XmlReader object used to read this object.</param>
		public virtual void ReadXmlProperties(XmlReader reader)
		{
			int	iTag;

			m_alLinkPointList = new ArrayList();
			Dictionary<string,int> dicTag = new Dictionary<string,int>(31);
			dicTag.Add("Font", 0);
			dicTag.Add("DrawColor", 1);
			dicTag.Add("TextColor", 2);
			dicTag.Add("Line", 3);
			dicTag.Add("Shadow", 4);
			dicTag.Add("ArrowDst", 5);
			dicTag.Add("ArrowOrg", 6);
			dicTag.Add("ArrowMid", 7);
			dicTag.Add("StartCap", 8);
			dicTag.Add("EndCap", 9);
			dicTag.Add("ConnectionStyleOrg", 10);
			dicTag.Add("ConnectionStyleDst", 11);
			dicTag.Add("Jump", 12);
			dicTag.Add("BackMode", 13);
			dicTag.Add("DashStyle", 14);
			dicTag.Add("DrawWidth", 15);
			dicTag.Add("Selectable", 16);
			dicTag.Add("Hidden", 17);
			dicTag.Add("OwnerDraw", 18);
			dicTag.Add("Logical", 19);
			dicTag.Add("OrientedText", 20);
			dicTag.Add("Rigid", 21);
			dicTag.Add("AdjustOrg", 22);
			dicTag.Add("AdjustDst", 23);
			dicTag.Add("Stretchable", 24);
			dicTag.Add("HighlightChildren", 25);
			dicTag.Add("RemoveChildren", 26);
			dicTag.Add("Text", 27);
			dicTag.Add("Tooltip", 28);
			dicTag.Add("Url", 29);
			dicTag.Add("Point", 30);

			// Reads child elements in any order. Each case must leave the reader past its element,
			// or the loop stalls on the same element.
			while (reader.NodeType == XmlNodeType.Element)
			{
				string	sName = reader.Name;
				if ( sName != null  && 	dicTag.TryGetValue(sName, out iTag) )
				{
					switch (iTag)
					{
						case 0:
							// Font
                            m_font = QuadaRen.ReadXmlFont(reader);
							reader.Read();
							break;
						case 1:
							// DrawColor
							reader.ReadStartElement();
							m_drawColor = Color.FromArgb( XmlConvert.ToInt32(reader.ReadString()));
							reader.ReadEndElement();
							break;
						case 2:
							// TextColor
							reader.ReadStartElement();
							m_textColor = Color.FromArgb(XmlConvert.ToInt32(reader.ReadString()));
							reader.ReadEndElement();
							break;
						case 3:
							// Line
							m_line.ReadXml(reader);
							break;
						case 4:
							// Shadow
							m_Shadow.ReadXml(reader  );
							break;
						case 5:
							// ArrowDst
							m_arrowDst.ReadXml(reader);
							break;
						case 6:
							// ArrowOrg
							m_arrowOrg.ReadXml(reader);
							break;
						case 7:
							// ArrowMid
							m_arrowMid.ReadXml(reader);
							break;
						case 8:
							// StartCap
							reader.ReadStartElement();
							m_startCap = (LineCap) Enum.Parse(typeof (LineCap), reader.ReadString(), false);
							reader.ReadEndElement();
							break;
						case 9:
							// EndCap
							reader.ReadStartElement();
							m_endCap = (LineCap) Enum.Parse(typeof (LineCap), reader.ReadString(), false);
							reader.ReadEndElement();
							break;
						case 10:
							// ConnectionStyleOrg
							reader.ReadStartElement();
							m_csConnectionStyleOrg = (ConnectionStyle) Enum.Parse(typeof (ConnectionStyle), reader.ReadString(), false);
							reader.ReadEndElement();
							break;
						case 11: 
							// ConnectionStyleDst
							reader.ReadStartElement();
							m_csConnectionStyleDst = (ConnectionStyle) Enum.Parse(typeof (ConnectionStyle), reader.ReadString(), false);
							reader.ReadEndElement();
							break;
						case 12:
							// Jump
							reader.ReadStartElement();
							m_jump = (Jump) Enum.Parse(typeof (Jump), reader.ReadString(), false);
							reader.ReadEndElement();
							break;
						case 13:
							// BackMode
							reader.ReadStartElement();
							m_backMode = (BackMode) Enum.Parse(typeof (BackMode), reader.ReadString(), false);
							reader.ReadEndElement();
							break;
						case 14:
							// DashStyle
							reader.ReadStartElement();
							m_dashStyle = (DashStyle) Enum.Parse(typeof (DashStyle), reader.ReadString(), false);
							reader.ReadEndElement();
							break;
						case 15:
							// DrawWidth
							m_drawWidth = reader.ReadElementContentAsInt();
							break;
						case 16:
							// Selectable
							reader.ReadStartElement();
							m_selectable = reader.ReadString() == "True";
							reader.ReadEndElement();
							break;
						case 17:
							// Hidden
							reader.ReadStartElement();
							m_hidden = reader.ReadString() == "True";
							reader.ReadEndElement();
							break;
						case 18:
							// OwnerDraw
							reader.ReadStartElement();
							m_ownerDraw = reader.ReadString() == "True";
							reader.ReadEndElement();
							break;
						case 19:
							// Logical
							reader.ReadStartElement();
							m_logical = reader.ReadString() == "True";
							reader.ReadEndElement();
							break;
						case 20:
							// OrientedText
							reader.ReadStartElement();
							m_orientedText = reader.ReadString() == "True";
							reader.ReadEndElement();
							break;
						case 21:
							// Rigid
							reader.ReadStartElement();
							m_rigid = reader.ReadString() == "True";
							reader.ReadEndElement();
							break;
						case 22:
							// AdjustOrg
							reader.ReadStartElement();
							m_adjustOrg = reader.ReadString() == "True";
							reader.ReadEndElement();
							break;
						case 23:
							// AdjustDst
							reader.ReadStartElement();
							m_adjustDst = reader.ReadString() == "True";
							reader.ReadEndElement();
							break;
						case 24:
							// Stretchable
							reader.ReadStartElement();
							m_stretchable = reader.ReadString() == "True";
							reader.ReadEndElement();
							break;
						case 25:
							// HighlightChildren
							reader.ReadStartElement();
							m_bHighlightChildren = reader.ReadString() == "True";
							reader.ReadEndElement();
							break;
						case 26:
							// RemoveChildren
							reader.ReadStartElement();
							m_bRemoveChildren = reader.ReadString() == "True";
							reader.ReadEndElement();
							break;
						case 27:
							// Text
							m_text = reader.ReadElementContentAsString();
							break;
						case 28:
							// Tooltip
							m_tooltip  = reader.ReadElementContentAsString();
							break;
						case 29:
							// Url
							m_sUrl = reader.ReadElementContentAsString();
							break;
						case 30:
							// Point
							float xRead = XmlConvert.ToSingle(reader.GetAttribute(0));
							float yRead = XmlConvert.ToSingle(reader.GetAttribute(1));
							m_alLinkPointList.Add(new PointF(xRead, yRead));
							
							reader.Read();
							break;
					}
					continue;
				}
				// Anything not in the table is left to the host. The host must advance the reader,
				// or the loop never ends.
				m_af.ReadLinkExtraData(reader, this);

			}
		}
		# endregion
		# region IXmlSerializable Members
		public System.Xml.Schema.XmlSchema GetSchema()
		{
			return null;
		}
		#endregion

		# region Event Handler

		private void arrowDst_BeforeChange(object sender, System.EventArgs e)
		{
			if (m_af != null && m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
				m_af.m_undo.SubmitTask(new LinkArrowDstTask(this));
		}

		private void arrowMid_BeforeChange(object sender, System.EventArgs e)
		{
			if (m_af != null && m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
				m_af.m_undo.SubmitTask(new LinkArrowMidTask(this));
		}

		private void arrowOrg_BeforeChange(object sender, System.EventArgs e)
		{
			if (m_af != null && m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
				m_af.m_undo.SubmitTask(new LinkArrowOrgTask(this));
		}
		
		private void arrow_AfterChange(object sender, System.EventArgs e)
		{
			if (m_af != null)
			{
				InvalidateItem();
				m_af.IncrementChangedFlag(1);
			}
		}

		private void line_BeforeChange(object sender, System.EventArgs e)
		{
			if (m_af != null && m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
				m_af.m_undo.SubmitTask(new LinkLineTask(this));
		}

		private void line_AfterChange(object sender, System.EventArgs e)
		{
			// When the line style changes, orthogonal styles get a new route, and Bezier needs
			// exactly 4 points, so other counts are reset.
			if (m_af != null)
			{
				Invalidate(false);
				if (m_line.HVStyle)
					ChangeLineStyle();
				else
					if (m_line.m_style == LineStyle.Bezier && m_aptf.Length != 4)
						InitPoints();
				Invalidate(true);
				m_af.IncrementChangedFlag(1);
			}
		}

		private void shadow_AfterChange(object sender, System.EventArgs e)
		{
			if (m_af != null)
			{
				InvalidateItem();
				m_af.IncrementChangedFlag(1);
			}
		}
	
		private void shadow_BeforeChange(object sender, System.EventArgs e)
		{
			if (m_af != null && m_af.m_undo.CanUndoRedo && !m_af.m_undo.SkipUndo)
				m_af.m_undo.SubmitTask(new ItemShadowTask(this));
		}
		# endregion

		#region IComparer
		/// <summary>
		/// Insection point comparator
		/// </summary>
		private class PointsComparetor : IComparer
		{
			/// <summary>
			/// Compares the two points
			/// </summary>
			/// <param name="x">point1</param>
			/// <param name="y">point2</param>
			/// <returns>1, -1 or 0 depending on the squared distances of the points to the origin.</returns>
			public int Compare(object x, object y)
			{
				PointF pt1 = (PointF) x;
				PointF pt2 = (PointF) y;
				int iDist1 = (int) (pt1.X * pt1.X + pt1.Y * pt1.Y);
				int iDist2 = (int) (pt2.X * pt2.X + pt2.Y * pt2.Y);
				if (iDist1 != iDist2)
				{
					if (iDist1 > iDist2)
						return 1;
					else return (-1);
				}
				else return (0);
			}
		}
		#endregion

		#region Nested enums
		/// <summary>
		/// Direction of an end segment of the link.
		/// </summary>
		private enum StretchDir
		{
			North = 0,
			East = 1,
			South = 2,
			West = 3,
		}

		/// <summary>
		/// Position of a point relative to a node rectangle.
		/// </summary>
		private enum StretchPos
		{
			MidMid = 0,
			MidTop = 1,
			RightTop = 2,
			RightMid = 3,
			RightBottom = 4,
			MidBottom = 5,
			LeftBottom = 6,
			LeftMid = 7,
			LeftTop = 8,
		}
		#endregion

    }
}
