/*
 * Holds a set of default link settings (colors, pen, caps, arrows, line, shadow, flags, text and
 * position modes) and raises a Change event whenever a setting actually changes. Reset sets the
 * default values and the constructor calls it. IsDefault and the ShouldSerialize methods compare
 * the current values against those same defaults. The Reset and ShouldSerialize pairs follow the
 * component-model naming pattern that the designer and property grid look for, and WriteXml uses
 * the ShouldSerialize results too. WriteXml writes only the settings that differ from their
 * defaults into one DefaultLink element. ReadXml reads any child elements of that element back in
 * any order, straight into the fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;

namespace Alrerel.Graph
{
	/// <summary>
	/// Link default properties.
	/// </summary>
	[Serializable]
	[TypeConverterAttribute(typeof(ExpandableObjectConverter))]	    
	public class DefLink: ICloneable
	{
	/// <summary>
	/// Reset assigns the default values here. No handler can be attached yet, so the Change it
	/// raises reaches no one.
	/// </summary>
	public DefLink()
	{
		Reset();
	}

	/// <summary>
	/// The Font, the Line, the Shadow and the three Arrows are cloned, so edits to the copy do not
	/// reach this instance. The CustomLineCap objects are copied by reference and stay shared
	/// between both. The copy starts with no Change subscribers.
	/// </summary>
	public object Clone()
	{
		// The constructor runs Reset first, and every field is then overwritten below. A field
		// added to the class needs its own line here, or the copy keeps whatever value the
		// constructor leaves in it.
		DefLink l = new DefLink();
	
		l.m_font = (System.Drawing.Font)this.m_font.Clone();
		l.m_textColor = this.m_textColor;
		l.m_drawColor = this.m_drawColor;
		l.m_hidden = this.m_hidden;
		l.m_logical = this.m_logical;
		l.m_maxPointsCount = this.m_maxPointsCount;
		l.m_selectable = this.m_selectable;
		l.m_ownerDraw = this.m_ownerDraw;
		l.m_dashStyle = this.m_dashStyle;
		l.m_drawWidth = this.m_drawWidth;
		l.m_backMode = this.m_backMode;
		l.m_jump = this.m_jump;
		l.m_line = (Line)this.m_line.Clone();
		l.m_startCap = this.m_startCap;
		l.m_endCap = this.m_endCap;
		l.m_customStartCap = this.m_customStartCap;
		l.m_customEndCap = this.m_customEndCap;
		l.m_arrowDst = (Arrow)this.m_arrowDst.Clone();
		l.m_arrowOrg = (Arrow)this.m_arrowOrg.Clone();
		l.m_arrowMid = (Arrow)this.m_arrowMid.Clone();
		l.m_rigid = this.m_rigid;
		l.m_adjustOrg = this.m_adjustOrg;
		l.m_adjustDst = this.m_adjustDst;
		l.m_orientedText = this.m_orientedText;
		l.m_stretchable = this.m_stretchable;
		// Strings are immutable, so sharing the text, tooltip and url references between the two
		// instances is enough.
		l.m_text = this.m_text;
		l.m_tooltip = this.m_tooltip;
		l.m_url = this.m_url;

        l.m_tpmTextPosMode = this.m_tpmTextPosMode;
		l.m_leppLinkEndPoiPosMode = this.m_leppLinkEndPoiPosMode;
		l.m_shadow = (Shadow)this.m_shadow.Clone();
		l.m_bHighlightChildren = this.m_bHighlightChildren;
		l.m_bRemoveChildren = this.m_bRemoveChildren;
		l.m_csConnectionStyleOrg = this.m_csConnectionStyleOrg;
		l.m_csConnectionStyleDst = this.m_csConnectionStyleDst;

		return l;
	}

	/// <summary>
	/// The font is compared by value with Equals, so a distinct Font with equal values still counts
	/// as default. The destination arrow is tested with IsDefaultDst to match the style Reset gives
	/// it.
	/// </summary>
	internal bool IsDefault()
	{
		// The values tested here repeat what Reset assigns, so a default changed in Reset needs
		// the same change here.
		return
			m_textColor.Equals(System.Drawing.SystemColors.WindowText) &&
			m_drawColor.Equals(System.Drawing.SystemColors.WindowText) &&
			m_dashStyle == System.Drawing.Drawing2D.DashStyle.Solid &&
			m_drawWidth == 1 &&
			m_jump == Jump.None &&
			m_line.IsDefault() &&
			m_startCap == System.Drawing.Drawing2D.LineCap.Flat &&
			m_endCap == System.Drawing.Drawing2D.LineCap.Flat &&
			m_customStartCap == null &&
			m_customEndCap == null &&
			m_arrowDst.IsDefaultDst() &&
			m_arrowOrg.IsDefault()  &&
			m_arrowMid.IsDefault()  &&
			m_backMode == BackMode.Transparent && 
			m_font.Equals(System.Windows.Forms.Control.DefaultFont) && 
			m_hidden == false && 
			m_logical == true &&
			m_selectable == true &&
			m_ownerDraw == false &&
			m_rigid == false &&
			m_adjustOrg == false &&
			m_adjustDst == false &&
			m_orientedText == false &&
			m_stretchable == true &&
			m_text == null &&
			m_tooltip == null &&
			m_maxPointsCount == 0 &&
			m_url == null;
	}

	/// <summary>
	/// Called by the setters after a real change, by Reset, and by the Reset methods for the
	/// colors, line and arrows. The null test skips the call when no handler is attached.
	/// </summary>
	internal void OnChange(EventArgs e)
	{
		if(Change != null)
			Change(this, e);
	}

	/// <summary>
	/// Line, Arrow and Shadow are replaced by new objects rather than reset in place. A reference
	/// obtained earlier through Line, ArrowDst, ArrowOrg, ArrowMid or Shadow no longer belongs to
	/// this instance after the call.
	/// </summary>
	internal void Reset()
	{
		m_textColor = System.Drawing.SystemColors.WindowText;
		m_drawColor = System.Drawing.SystemColors.WindowText;
		m_dashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
		m_drawWidth = 1;
		m_jump = Jump.None;
		m_line = new Line();
		m_startCap = System.Drawing.Drawing2D.LineCap.Flat;
		m_endCap = System.Drawing.Drawing2D.LineCap.Flat;
		m_customStartCap = null;
		m_customEndCap = null;
		// Only the destination arrow gets a non-default style. Only it is tested with IsDefaultDst
		// and reset with ResetDst in this class, so this line, IsDefault, ResetArrowDst and
		// ShouldSerializeArrowDst must agree.
		m_arrowDst = new Arrow();
		m_arrowDst.m_style=ArrowStyle.Arrow;
		m_arrowOrg = new Arrow();
		m_arrowMid = new Arrow();
		m_backMode = BackMode.Transparent;
		// The shared Control.DefaultFont object is stored, not a copy, and ShouldSerializeFont and
		// IsDefault compare against it by value.
		m_font = System.Windows.Forms.Control.DefaultFont;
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
		m_text = null;
		m_tooltip = null;
		m_url = null;

        // These two values are the ones ShouldSerializeLinkTextPosMode and
        // ShouldSerializeLinkEndPoiPosMode treat as default, so they must stay in step with those
        // checks.
        m_tpmTextPosMode = YtLinkTextPosMode.YtMiddelSectPoint;
        m_leppLinkEndPoiPosMode = YtLinkEndPoiPosMode.YtAnyPoint;

		// The shadow and both children flags are reset here but are not examined by IsDefault.
		m_shadow = new Shadow();
		m_bHighlightChildren = true;
		m_bRemoveChildren = true;

		// Raised once after every field is assigned, so handlers never see a half-reset state.
		OnChange(System.EventArgs.Empty);
	}

   	internal delegate void ChangeEventHandler(object sender, EventArgs e);

	/// <summary>
	/// Internal, so only code in the same assembly can attach handlers. Clone does not carry
	/// handlers over to the copy.
	/// </summary>
	internal event ChangeEventHandler Change;

	/*
	* Gets or sets the default flag adjustDst.
	*/
	[
	Description("Determines whether, by default, you can adjust the destination point of links."),
	DefaultValue(false),
	NotifyParentProperty(true)]
 	public bool AdjustDst
	{
		get{ return m_adjustDst; }
		set
		{
			// As in the other setters that raise Change, the event fires only when the new value
			// differs from the stored one. Assigning the current value is silent.
			if(m_adjustDst != value)
			{
				m_adjustDst = value;
				OnChange(System.EventArgs.Empty);
			}
		}
	}

	/*
	* Gets or sets the default flag adjustOrg.
	*/
	[
	Description("Determines whether, by default, you can adjust the origin point of links."),
	DefaultValue(false),
	NotifyParentProperty(true)]
	public bool AdjustOrg
	{
		get{ return m_adjustOrg; }
		set
		{
			if(m_adjustOrg != value)
			{
				m_adjustOrg = value;
				OnChange(System.EventArgs.Empty);
			}
		}
	}

	/*
	* Gets or sets the default destination arrow.
	*/
	[
	Description("Returns/sets the default destination arrow for links."),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
	NotifyParentProperty(true)]
	public Arrow ArrowDst
	{
		get{ return m_arrowDst; }
		set
		{
			if(m_arrowDst != value)
			{
				m_arrowDst = value;
				OnChange(System.EventArgs.Empty);
			}
		}
	}
	
	/// <summary>
	/// Resets the existing arrow in place with ResetDst, which gives the destination style Reset
	/// sets up. Change is raised even if the arrow was already at its default.
	/// </summary>
	public void ResetArrowDst()
	{
		m_arrowDst.ResetDst();
		OnChange(System.EventArgs.Empty);
	}

	/// <summary>
	/// Also decides whether WriteXml emits an ArrowDst element.
	/// </summary>
	public bool ShouldSerializeArrowDst()
	{
		return !m_arrowDst.IsDefaultDst();
	}

	/*
	* Gets or sets the default middle arrow.
	*/
	[
	Description("Returns/sets the default middle segment arrow shape for links."),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
	NotifyParentProperty(true)]
	public Arrow ArrowMid
	{
		get{ return m_arrowMid; }
		set
		{
			if(m_arrowMid != value)
			{
				m_arrowMid = value;
				OnChange(System.EventArgs.Empty);
			}
		}
	}

	/// <summary>
	/// Resets the middle arrow in place with the plain Arrow defaults and always raises Change.
	/// </summary>
	public void ResetArrowMid()
	{
		m_arrowMid.Reset();
		OnChange(System.EventArgs.Empty);
	}

	public bool ShouldSerializeArrowMid()
	{
		return !m_arrowMid.IsDefault();
	}

	/*
	* Gets or sets the default origin arrow.
	*/
	[
	Description("Returns/sets the default origin arrow for links."),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
	NotifyParentProperty(true)]
	public Arrow ArrowOrg
	{
		get{ return m_arrowOrg; }
		set
		{
			if(m_arrowOrg != value)
			{
				m_arrowOrg = value;
				OnChange(System.EventArgs.Empty);
			}
		}
	}

	/// <summary>
	/// Same as ResetArrowMid, applied to the origin arrow.
	/// </summary>
	public void ResetArrowOrg()
	{
		m_arrowOrg.Reset();
		OnChange(System.EventArgs.Empty);
	}
	
	public bool ShouldSerializeArrowOrg()
	{
		return !m_arrowOrg.IsDefault();
	}

	/*
	* Gets or sets the default background mode
	*/
	[
	Description("Returns/sets the default background mode used for the text of links."),
	DefaultValue(BackMode.Transparent),
	NotifyParentProperty(true)]
 	public BackMode BackMode
	{
		get{ return m_backMode; }
		set
		{
			if(m_backMode != value)
			{
				m_backMode = value;
				OnChange(System.EventArgs.Empty);
			}
		}
	}

	/*
	* Gets or sets the default user-defined ending cap.
	*/
	[
	Description("Returns/sets the default user-defined ending cap for links."),
	DefaultValue(null),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
	Browsable(false), 
	NotifyParentProperty(true)]
	public System.Drawing.Drawing2D.CustomLineCap CustomEndCap
	{
		get{ return m_customEndCap; }
		set
		{
			if(m_customEndCap != value)
			{
				m_customEndCap = value;
				OnChange(System.EventArgs.Empty);
			}
		}
	}

	/*
	* Gets or sets the default user-defined starting cap.
	*/
	[
	Description("Returns/sets the default user-defined starting cap for links."),
	DefaultValue(null),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
	Browsable(false), 
	NotifyParentProperty(true)]
 	public System.Drawing.Drawing2D.CustomLineCap CustomStartCap
	{
		get{ return m_customStartCap; }
		set
		{
			if(m_customStartCap != value)
			{
				m_customStartCap = value;
				OnChange(System.EventArgs.Empty);
			}
		}
	}

	/*
	* Gets or sets the default dash style.
	*/
	[
	Description("Returns/sets the default style (solid, dot, ...) of the pen used to draw links."),
	DefaultValue(DashStyle.Solid),
	NotifyParentProperty(true)]
 	public System.Drawing.Drawing2D.DashStyle DashStyle
	{
		get{ return m_dashStyle; }
		set
		{
			// DashStyle.Custom is refused: the old style stays and no Change is raised. For
			// example, with Dash stored, assigning Custom leaves Dash.
			if(m_dashStyle != value && value != System.Drawing.Drawing2D.DashStyle.Custom)
			{
				m_dashStyle = value;
				OnChange(System.EventArgs.Empty);
			}
		}
	}

	/*
	* Gets or sets the default drawing color.
	*/
	[
	Description("Returns/sets the default drawing color for links."),
	NotifyParentProperty(true)]
 	public Color DrawColor
	{
		get{ return m_drawColor; }
		set
		{
			if(m_drawColor != value)
			{
				m_drawColor = value;
				OnChange(System.EventArgs.Empty);
			}
		}
	}

	/// <summary>
	/// Raises Change even when the color already equals WindowText.
	/// </summary>
	public void ResetDrawColor()
	{
		m_drawColor = System.Drawing.SystemColors.WindowText;
		OnChange(System.EventArgs.Empty);
	}

	/// <summary>
	/// Color equality also compares the color's name and known-color state. A color built from ARGB
	/// values with the same channels as WindowText therefore still counts as changed and is
	/// serialized.
	/// </summary>
	public bool ShouldSerializeDrawColor()
	{
		return m_drawColor != System.Drawing.SystemColors.WindowText;
	}

	/*
	* Gets or sets the default drawing width.
	*/
	[
	Description("Returns/sets the default width of the pen used to draw links."),
	DefaultValue(1), 
	NotifyParentProperty(true)]
	public int DrawWidth
	{
		get
		{
			return m_drawWidth;
		}
		set
		{
			// The check runs before anything is stored. A negative value throws and leaves the old
			// width. Zero passes the check, so -1 throws while 0 is stored.
			if(value < 0)
				throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.DrawWidthCannotBeNegative));
			if (m_drawWidth != value)
			{
				m_drawWidth = value;
				OnChange(System.EventArgs.Empty);
			}
		}
	}

	/*
	* Gets or sets the default ending cap.
	*/
	[
	Description("Returns/sets the default cap used at the end of links."),
	DefaultValue(LineCap.Flat),
	NotifyParentProperty(true)]
	public System.Drawing.Drawing2D.LineCap EndCap
	{
		get{ return m_endCap; }
		set
		{
			if(m_endCap != value)
			{
				m_endCap = value;
				OnChange(System.EventArgs.Empty);
			}
		}
	}

	/*
	* Gets or sets the default font.
	*/
	[
	Description("Returns/sets the default font used for links."),
	NotifyParentProperty(true)]
	public System.Drawing.Font Font
	{
		get{ return m_font; }
		set
		{
			if(m_font != value)
			{
				m_font = value;
				OnChange(System.EventArgs.Empty);
			}
		}
	}

	public void ResetFont()
	{
		m_font = System.Windows.Forms.Control.DefaultFont;
	}

	/// <summary>
	/// Equals compares the font values, not the object references, which matches the test in
	/// IsDefault.
	/// </summary>
	public bool ShouldSerializeFont()
	{
		return !m_font.Equals(System.Windows.Forms.Control.DefaultFont);
	}

	/*
	* Gets or sets the default hidden flag.
	*/
	[
	Description("Determines whether, by default, links are hidden or not."),
	DefaultValue(false),
	NotifyParentProperty(true)]
	public bool Hidden
	{
		get{ return m_hidden; }
		set
		{
			if(m_hidden != value)
			{
				m_hidden = value;
				OnChange(System.EventArgs.Empty);
			}
		}
	}

	/*
	* Gets or sets the default jump value
	*/
	[
	Description("Returns/sets a value that determines whether jumps are, by default, displayed at the intersection of links."),
	DefaultValue(Jump.None),
	NotifyParentProperty(true)]
 	public Jump Jump
	{
		get{ return m_jump; }
		set
		{
			if(m_jump != value)
			{
				m_jump = value;
				OnChange(System.EventArgs.Empty);
			}
		}
	}

	/*
	* Gets or sets the default link Line.
	*/
	[
	Description("Returns/sets the default link line."),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Content),	
	NotifyParentProperty(true)]
	public Line Line
	{
		get{ return m_line; }
		set
		{
			if(m_line != value)
			{
				m_line = value;
				OnChange(System.EventArgs.Empty);
			}
		}
	}

	/// <summary>
	/// Resets the existing Line object in place instead of replacing it, then raises Change.
	/// </summary>
	public void ResetLine()
	{
		m_line.Reset();
		OnChange(System.EventArgs.Empty);
	}

	public bool ShouldSerializeLine()
	{
		return !m_line.IsDefault();
	}

	/*
	* Gets or sets the default logical flag.
	*/
	[
	Description("Determines whether, by default, links are logical or not."),
	DefaultValue(true),
	NotifyParentProperty(true)]
	public bool Logical
	{
		get{ return m_logical; }
		set
		{
			if(m_logical != value)
			{
				m_logical = value;
				OnChange(System.EventArgs.Empty);
			}
		}
	}
	
	/*
	* Gets or sets the default maximum points count.
	*/
	[
	Description(""),
	DefaultValue(0)]
	public int MaxPointsCount
	{	
		get{
			return m_maxPointsCount;
		}
		set
		{
			// Negative input is clamped rather than rejected. Assigning -5 stores 0, which is also
			// the default.
			m_maxPointsCount = value;
			if(m_maxPointsCount<0)
				m_maxPointsCount=0;
		}
	}

	/*
	* Gets or sets the default orientedText flag.
	*/
	[
	Description("Determines whether, by default, the text of links is oriented or not."),
	DefaultValue(false),
	NotifyParentProperty(true)]
 	public bool OrientedText
	{
		get{ return m_orientedText; }
		set
		{
			if(m_orientedText != value)
			{
				m_orientedText = value;
				OnChange(System.EventArgs.Empty);
			}
		}
	}

	/*
	* Gets or sets the default ownerDraw flag.
	*/
	[
	Description("Determines whether, by default, links are ownerdraw or not."),
	DefaultValue(false),
	NotifyParentProperty(true)]
	public bool OwnerDraw
	{
		get{ return m_ownerDraw; }
		set
		{
			if(m_ownerDraw != value)
			{
				m_ownerDraw = value;
				OnChange(System.EventArgs.Empty);
			}
		}
	}

	/*
	* Gets or sets the default rigid flag.
	*/
	[
	Description("Determines whether links are by default rigid or not."),
	DefaultValue(false),
	NotifyParentProperty(true)]
	public bool Rigid
	{
		get{ return m_rigid; }
		set
		{
			if(m_rigid != value)
			{
				m_rigid = value;
				OnChange(System.EventArgs.Empty);
			}
		}
	}
	
	/*
	* Gets or sets the default selectable flag.
	*/
	[
	Description("Determines whether, by default, links are selectable or not."),
	DefaultValue(true),
	NotifyParentProperty(true)]
	public bool Selectable
	{
		get{ return m_selectable; }
		set
		{
			if(m_selectable != value)
			{
				m_selectable = value;
				OnChange(System.EventArgs.Empty);
			}
		}
	}

	/*
	* Gets or sets the default starting cap.
	*/
	[
	Description("Returns/sets the default cap used at the start of links."),
	DefaultValue(LineCap.Flat),
	NotifyParentProperty(true)]
 	public System.Drawing.Drawing2D.LineCap StartCap
	{
		get{ return m_startCap; }
		set
		{
			if(m_startCap != value)
			{
				m_startCap = value;
				OnChange(System.EventArgs.Empty);
			}
		}
	}

	/*
	* Gets or sets the default stretchable flag.
	*/
	[
	Description("Determines whether, by default, you can stretch the links."),
	DefaultValue(true),
	NotifyParentProperty(true)]
	public bool Stretchable
	{
		get{ return m_stretchable; }
		set
		{
			if(m_stretchable != value)
			{
				m_stretchable = value;
				OnChange(System.EventArgs.Empty);
			}
		}
	}

	/*
	* Gets or sets the default link text.
	*/
 	public string Text
	{
		get{ return m_text; }
		set
		{
			if(m_text != value)
			{
				m_text = value;
				OnChange(System.EventArgs.Empty);
			}
		}
	}

	/*
	* Gets or sets the default text color.
	*/
	[
	Description("Returns/sets the default text color for links."),
	NotifyParentProperty(true)]
 	public Color TextColor
	{
		get{ return m_textColor; }
		set
		{
			if(m_textColor != value)
			{
				m_textColor = value;
				OnChange(System.EventArgs.Empty);
			}
		}
	}

	public void ResetTextColor()
	{
		m_textColor = System.Drawing.SystemColors.WindowText;
		OnChange(System.EventArgs.Empty);
	}

	public bool ShouldSerializeTextColor()
	{
		return m_textColor != System.Drawing.SystemColors.WindowText;
	}

	/*
	* Gets or sets the default link tooltip.
	*/
	public string Tooltip
	{
		get{ return m_tooltip; }
		set
		{
			if(m_tooltip != value)
			{
				m_tooltip = value;
				OnChange(System.EventArgs.Empty);
			}
		}
	}

    /// <summary>
    /// Has no Reset method. ShouldSerializeShadow alone tells the designer and WriteXml whether to
    /// persist it.
    /// </summary>
    public Shadow Shadow
	{
		get{ return m_shadow; }
		set
		{
			if(m_shadow != value)
			{
				m_shadow = value;
				OnChange(System.EventArgs.Empty);
			}
		}
	}

	public bool ShouldSerializeShadow()
	{
		return !m_shadow.IsDefault();
	}

	/*
	* Gets or sets the default highlightChildren flag.
	*/
	[
	Description("Returns/sets a flag indicating whether, by default, the children are highlighted when an item is selected"),
	DefaultValue(true),
	Category("Behavior")]
	public bool HighlightChildren
	{
		get { return m_bHighlightChildren; }
		set
		{
			if (m_bHighlightChildren != value)
			{
				m_bHighlightChildren = value;
				OnChange(EventArgs.Empty);
			}
		}
	}

	/*
	* Gets or sets the default removeChildren flag.
	*/
	[
	Description("Returns/sets a flag indicating whether, by default, the children are highlighted when a link is selected"),
	DefaultValue(true),
	Category("Behavior")]
	public bool RemoveChildren
	{
		get { return m_bRemoveChildren; }
		set
		{
			if (m_bRemoveChildren != value)
			{
				m_bRemoveChildren = value;
				OnChange(EventArgs.Empty);
			}
		}
	}

    /*
	* Gets or sets the default connectionStyle value.
	*/
	[
	Description("Returns/sets a value that determines that determines where, by default, the origin point of a link can be placed relatively to the origin node."),
	DefaultValue(ConnectionStyle.Any),
	NotifyParentProperty(true)]
	public ConnectionStyle ConnectionStyleOrg
	{
		get { return m_csConnectionStyleOrg; }
		set
		{
			if (m_csConnectionStyleOrg != value)
			{
				m_csConnectionStyleOrg = value;
				OnChange(System.EventArgs.Empty);
			}
		}
	}

    /*
	* Gets or sets the default connectionStyle value.
	*/
	[
	Description("Returns/sets a value that determines that determines where, by default, the end point of a link can be placed relatively to the destination node."),
	DefaultValue(ConnectionStyle.Any),
	NotifyParentProperty(true)]
	public ConnectionStyle ConnectionStyleDst
	{
		get { return m_csConnectionStyleDst; }
		set
		{
			if (m_csConnectionStyleDst != value)
			{
				m_csConnectionStyleDst = value;
				OnChange(System.EventArgs.Empty);
			}
		}
	}

    /*
	* Gets or sets the default text position mode.
	*/
	[
	Description("Returns/sets the default Text Postion Mode (Middle, First Sect, ...) of the link."),
	DefaultValue(0),
	NotifyParentProperty(true)]
    public YtLinkTextPosMode TextPosMode
	{
		get { return m_tpmTextPosMode; }
		set
		{
			if (m_tpmTextPosMode != value)
			{
				m_tpmTextPosMode = value;
				OnChange(System.EventArgs.Empty);
			}
		}
	}

    /*
	* Gets or sets the default link end point position mode.
	*/
	[
	Description("Returns/sets the default Link End Point Postion Mode ( ...) of the link."),
	DefaultValue(0),
	NotifyParentProperty(true)]
    public YtLinkEndPoiPosMode LinkEndPoiPosMode
	{
		get { return m_leppLinkEndPoiPosMode; }
		set
		{
			if (m_leppLinkEndPoiPosMode != value)
			{
				m_leppLinkEndPoiPosMode = value;
				OnChange(System.EventArgs.Empty);
			}
		}
	}

	/// <summary>
	/// Used by WriteXml to decide whether the LinkEndPoiPosMode element is written.
	/// </summary>
	public bool ShouldSerializeLinkEndPoiPosMode()
	{
        return !m_leppLinkEndPoiPosMode.Equals(YtLinkEndPoiPosMode.YtAnyPoint);
	}

	/// <summary>
	/// Used by WriteXml to decide whether the LinkTextPosMode element is written.
	/// </summary>
	public bool ShouldSerializeLinkTextPosMode()
	{
        return !m_tpmTextPosMode.Equals(YtLinkTextPosMode.YtMiddelSectPoint);
	}

	/// <summary>
	/// The fields are internal, so other code in the assembly can assign them directly. That
	/// bypasses the setter checks and raises no Change, as ReadXml and Clone do.
	/// </summary>
	internal bool m_adjustDst;
	internal bool m_adjustOrg;
	/// <summary>
	/// Each of the three arrows is a separate object. Only the destination one has a non-default
	/// style after Reset.
	/// </summary>
	internal Arrow m_arrowDst;
	internal Arrow m_arrowMid;
	internal Arrow m_arrowOrg;
	internal BackMode m_backMode;
	internal CustomLineCap m_customEndCap;
	internal CustomLineCap m_customStartCap;
	internal DashStyle m_dashStyle;
	internal Color m_drawColor;
	internal int m_drawWidth;
	internal LineCap m_endCap;
	internal Font m_font;
	internal bool m_hidden;
    internal Jump m_jump;
	internal Line m_line;
	internal bool m_logical;
	/// <summary>
	/// Kept at zero or above by the MaxPointsCount setter, with zero as the default.
	/// </summary>
	internal int m_maxPointsCount;
	internal bool m_orientedText;
	internal bool m_ownerDraw;
	internal bool m_rigid;
	internal bool m_selectable;
	internal LineCap m_startCap;
	internal bool m_stretchable;
	internal string m_text;
	internal Color m_textColor;
	internal string m_tooltip;
	internal string m_url;

	internal Shadow m_shadow;

	internal bool m_bHighlightChildren;
	internal bool m_bRemoveChildren;	

	internal ConnectionStyle m_csConnectionStyleOrg;
	internal ConnectionStyle m_csConnectionStyleDst;

	internal YtLinkTextPosMode m_tpmTextPosMode;
	internal YtLinkEndPoiPosMode m_leppLinkEndPoiPosMode;

        /// <summary>
        /// Writes one DefaultLink element. A child element is written only for a setting that
        /// differs from its default, so a link with all defaults produces an empty element. Child
        /// names must match the keys ReadXml looks up.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("DefaultLink");
            if (ShouldSerializeFont())
                QuadaRen.WriteXmlFont(writer, m_font);
            if (ShouldSerializeDrawColor())
                writer.WriteElementString("DrawColor", (DrawColor.ToArgb().ToString()));
            if (ShouldSerializeTextColor())
                writer.WriteElementString("TextColor", (TextColor.ToArgb().ToString()));

            // Enum values are written by their member names. ReadXml parses them back
            // case-sensitively.
            if (m_csConnectionStyleOrg != ConnectionStyle.Any)
                writer.WriteElementString("ConnectionStyleOrg", (m_csConnectionStyleOrg.ToString()));
            if (m_csConnectionStyleDst != ConnectionStyle.Any)
                writer.WriteElementString("ConnectionStyleDst", (m_csConnectionStyleDst.ToString()));

            if (m_jump != Jump.None)
                writer.WriteElementString("Jump", (m_jump.ToString())); 
            if (m_backMode != BackMode.Transparent)
                writer.WriteElementString("BackMode", (m_backMode.ToString())); 

            if (m_drawWidth != 1)
                writer.WriteElementString("DrawWidth", (m_drawWidth.ToString()));    

            if (m_dashStyle != DashStyle.Solid)
                writer.WriteElementString("DashStyle", (m_dashStyle.ToString()));    

            if (m_startCap != LineCap.Flat)
                writer.WriteElementString("StartCap", (m_startCap.ToString()));     
            if (m_endCap != LineCap.Flat)
                writer.WriteElementString("EndCap", (m_endCap.ToString()));     

            // Shadow and Line write their own elements, and ReadXml expects them under the names
            // Shadow and Line.
            if (ShouldSerializeShadow())
                m_shadow.WriteXml(writer);

            if (ShouldSerializeLine())
                m_line.WriteXml(writer);

            // The three arrows share the Arrow type, so each one is wrapped in an element whose
            // name tells ReadXml which field to fill.
            if (ShouldSerializeArrowDst()){
                writer.WriteStartElement("ArrowDst");
                    m_arrowDst.WriteXml(writer);
                writer.WriteEndElement(); //ArrowDst
            }

            if (ShouldSerializeArrowOrg()){
                writer.WriteStartElement("ArrowOrg");
                    m_arrowOrg.WriteXml(writer);
                writer.WriteEndElement(); //ArrowOrg
            }

            if (ShouldSerializeArrowMid()){
                writer.WriteStartElement("ArrowMid");
                    m_arrowMid.WriteXml(writer);
                writer.WriteEndElement(); //ArrowMid
            }

            // Each flag is written only when it differs from its default, as the literal text True
            // or False. ReadXml compares against exactly that text.
            if (m_hidden == true)
                writer.WriteElementString("Hidden", ("True"));     

            if (m_logical == false)
                writer.WriteElementString("Logical", ("False"));

            if (m_selectable == false)
                writer.WriteElementString("Selectable", ("False"));

            if (m_ownerDraw == true)
                writer.WriteElementString("OwnerDraw", ("True"));  

            if (m_orientedText == true)
                    writer.WriteElementString("OrientedText", ("True"));

            if (m_rigid == true)
                writer.WriteElementString("Rigid", ("True"));

            if (m_adjustOrg == true)
                writer.WriteElementString("AdjustOrg", ("True"));

            if (m_adjustDst == true)
                writer.WriteElementString("AdjustDst", ("True"));

            if (m_stretchable == false)
                writer.WriteElementString("Stretchable", ("False")); 

            if (m_bHighlightChildren == false)
                writer.WriteElementString("HighlightChildren", ("False"));
            if (m_bRemoveChildren == false)
                writer.WriteElementString("RemoveChildren", ("False"));

            // A null or empty string is not written. On reading, the field then keeps whatever
            // value it held before.
            if (m_text != null && (m_text.Length>0))
                writer.WriteElementString("Text", (m_text));

            if (m_tooltip != null && (m_tooltip.Length > 0))    
                writer.WriteElementString("Tooltip", (m_tooltip));

            if (m_url != null && (m_url.Length > 0))    
                writer.WriteElementString("Url", (m_url));

            if (ShouldSerializeLinkEndPoiPosMode())
                writer.WriteElementString("LinkEndPoiPosMode", (m_leppLinkEndPoiPosMode.ToString()));

            if (ShouldSerializeLinkTextPosMode())
                writer.WriteElementString("LinkTextPosMode", (m_tpmTextPosMode.ToString()));


            writer.WriteEndElement(); //DefaultLink
        }

        public void ReadXml(XmlReader reader)
        {
            // Only elements that are present are read, and a setting with no element keeps its
            // current value. WriteXml leaves out most settings that equal their default, so the
            // result depends on the values this instance held before the call. Fields are assigned
            // directly, so no Change is raised while reading.
            // An empty element, written when every setting is at its default, holds nothing more.
            if (reader.IsEmptyElement)
            {
                // Read moves past the empty element, so the caller continues after it, just as
                // after the end tag in the non-empty case.
                reader.Read();
                return;
            }
            // Consumes the DefaultLink start tag. It throws if the reader is not positioned on an
            // element.
            reader.ReadStartElement();

            // Maps each child element name that WriteXml can produce to a case number. Lookup by
            // name lets the children appear in any order.
            Dictionary<string, int> readerNames = new Dictionary<string, int>(30);
            readerNames.Add("Font", 0);
            readerNames.Add("DrawColor", 1);
            readerNames.Add("TextColor", 2);
            readerNames.Add("Shadow", 3);
            readerNames.Add("Line", 4);
            readerNames.Add("ArrowDst", 5);
            readerNames.Add("ArrowOrg", 6);
            readerNames.Add("ArrowMid", 7);
            readerNames.Add("StartCap", 8);
            readerNames.Add("EndCap", 9);
            readerNames.Add("ConnectionStyleOrg", 10);
            readerNames.Add("ConnectionStyleDst", 11);
            readerNames.Add("Jump", 12);
            readerNames.Add("BackMode", 13);
            readerNames.Add("DashStyle", 14);
            readerNames.Add("DrawWidth", 15);
            readerNames.Add("Selectable", 16);
            readerNames.Add("OwnerDraw", 17);
            readerNames.Add("Logical", 18);
            readerNames.Add("Hidden", 19);
            readerNames.Add("OrientedText", 20);
            readerNames.Add("Rigid", 21);
            readerNames.Add("AdjustOrg", 22);
            readerNames.Add("AdjustDst", 23);
            readerNames.Add("Stretchable", 24);
            readerNames.Add("HighlightChildren", 25);
            readerNames.Add("RemoveChildren", 26);
            readerNames.Add("Text", 27);
            readerNames.Add("Tooltip", 28);
            readerNames.Add("Url", 29);
            readerNames.Add("LinkEndPoiPosMode", 30);
            readerNames.Add("LinkTextPosMode", 31);
            int result;

            // The loop runs while the current node is an element and stops at the closing
            // DefaultLink tag. Every case must leave the reader just past the child it handled, or
            // the loop stops early or stalls.
            while (reader.NodeType == XmlNodeType.Element)
            {
                // An unknown name is skipped whole by ReadOuterXml, which consumes the element
                // with all its children.
                if (readerNames.TryGetValue(reader.Name, out result))
                {
                    switch (result)
                    {
                        case 0:
                            // The extra Read moves the reader one node further once ReadXmlFont
                            // returns.
                            m_font = QuadaRen.ReadXmlFont(reader); reader.Read();
                            break;
                        case 1:
                            reader.ReadStartElement();
                            // XmlConvert.ToInt32 throws on text that is not an integer. The color
                            // from FromArgb is a plain ARGB value, not a named system color.
                            m_drawColor = Color.FromArgb(System.Xml.XmlConvert.ToInt32(reader.ReadString()));
                            reader.ReadEndElement();
                            break;
                        case 2:
                            reader.ReadStartElement();
                            m_textColor = Color.FromArgb(System.Xml.XmlConvert.ToInt32(reader.ReadString()));
                            reader.ReadEndElement();
                            break;
                        case 3:
                            // The shadow, line and arrows are filled in place in the existing
                            // objects. Each object is handed the reader positioned on its own
                            // start tag.
                            m_shadow.ReadXml(reader);
                            break;
                        case 4:
                            m_line.ReadXml(reader);
                            break;
                        case 5:
                            // The reader is still on the ArrowDst wrapper element that WriteXml
                            // adds, so the arrow's own ReadXml must consume that wrapper as well.
                            m_arrowDst.ReadXml(reader);
                            break;
                        case 6:
                            m_arrowOrg.ReadXml(reader);
                            break;
                        case 7:
                            m_arrowMid.ReadXml(reader);
                            break;
                        case 8:
                            reader.ReadStartElement();
                            // Enum.Parse with ignoreCase false needs the exact member name, or a
                            // numeric string. Any other text throws an ArgumentException.
                            m_startCap = (LineCap)Enum.Parse(typeof(LineCap), reader.ReadString(), false);
                            reader.ReadEndElement();
                            break;
                        case 9:
                            reader.ReadStartElement();
                            m_endCap = (LineCap)Enum.Parse(typeof(LineCap), reader.ReadString(), false);
                            reader.ReadEndElement();
                            break;
                        case 10:
                            reader.ReadStartElement();
                            m_csConnectionStyleOrg = (ConnectionStyle)Enum.Parse(typeof(ConnectionStyle), reader.ReadString(), false);
                            reader.ReadEndElement();
                            break;
                        case 11:
                            reader.ReadStartElement();
                            m_csConnectionStyleDst = (ConnectionStyle)Enum.Parse(typeof(ConnectionStyle), reader.ReadString(), false);
                            reader.ReadEndElement();
                            break;
                        case 12:
                            reader.ReadStartElement();
                            m_jump = (Jump)Enum.Parse(typeof(Jump), reader.ReadString(), false);
                            reader.ReadEndElement();
                            break;
                        case 13:
                            reader.ReadStartElement();
                            m_backMode = (BackMode)Enum.Parse(typeof(BackMode), reader.ReadString(), false);
                            reader.ReadEndElement();
                            break;
                        case 14:
                            reader.ReadStartElement();
                            m_dashStyle = (DashStyle)Enum.Parse(typeof(DashStyle), reader.ReadString(), false);
                            reader.ReadEndElement();
                            break;
                        case 15:
                            // Reads the integer content and moves past the end tag in one call.
                            m_drawWidth = reader.ReadElementContentAsInt();
                            break;
                        case 16:
                            reader.ReadStartElement();
                            // Only the exact text True gives true. Written text of true or False
                            // both give false.
                            m_selectable = (reader.ReadString() == "True");
                            reader.ReadEndElement();
                            break;
                        case 17:
                            reader.ReadStartElement();
                            m_ownerDraw = (reader.ReadString() == "True");
                            reader.ReadEndElement();
                            break;
                        case 18:
                            reader.ReadStartElement();
                            m_logical = (reader.ReadString() == "True");
                            reader.ReadEndElement();
                            break;
                        case 19:
                            reader.ReadStartElement();
                            m_hidden = (reader.ReadString() == "True");
                            reader.ReadEndElement();
                            break;
                        case 20:
                            reader.ReadStartElement();
                            m_orientedText = (reader.ReadString() == "True");
                            reader.ReadEndElement();
                            break;
                        case 21:
                            reader.ReadStartElement();
                            m_rigid = (reader.ReadString() == "True");
                            reader.ReadEndElement();
                            break;
                        case 22:
                            reader.ReadStartElement();
                            m_adjustOrg = (reader.ReadString() == "True");
                            reader.ReadEndElement();
                            break;
                        case 23:
                            reader.ReadStartElement();
                            m_adjustDst = (reader.ReadString() == "True");
                            reader.ReadEndElement();
                            break;
                        case 24:
                            reader.ReadStartElement();
                            m_stretchable = (reader.ReadString() == "True");
                            reader.ReadEndElement();
                            break;
                        case 25:
                            reader.ReadStartElement();
                            m_bHighlightChildren = (reader.ReadString() == "True");
                            reader.ReadEndElement();
                            break;
                        case 26:
                            reader.ReadStartElement();
                            m_bRemoveChildren = (reader.ReadString() == "True");
                            reader.ReadEndElement();
                            break;
                        case 27:
                            // Reads the content and moves past the end tag. An empty element
                            // yields an empty string, not null.
                            m_text = reader.ReadElementContentAsString();
                            break;
                        case 28:
                            m_tooltip = reader.ReadElementContentAsString();
                            break;
                        case 29:
                            m_url = reader.ReadElementContentAsString();
                            break;
                        case 30:
                            reader.ReadStartElement();
                            m_leppLinkEndPoiPosMode = (YtLinkEndPoiPosMode)Enum.Parse(typeof(YtLinkEndPoiPosMode), reader.ReadString(), false);
                            reader.ReadEndElement();
                            break;
                        case 31:
                            reader.ReadStartElement();
                            m_tpmTextPosMode = (YtLinkTextPosMode)Enum.Parse(typeof(YtLinkTextPosMode), reader.ReadString(), false);
                            reader.ReadEndElement();
                            break;
                        default:
                            reader.ReadOuterXml();
                            break;
                    }
                }
                else
                    reader.ReadOuterXml();
            }
            // Consumes the closing DefaultLink tag, leaving the reader on the node after it.
            reader.ReadEndElement(); //DefaultLink
        }

    }
}
