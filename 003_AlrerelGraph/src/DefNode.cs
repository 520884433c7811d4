/*
 * Holds the default appearance and behaviour settings that a graph applies to its nodes: colours,
 * font, pen style, shape, shadow, text, image placement and a set of move, size, link and edit
 * flags. Every property setter stores a value only when it differs and then raises the internal
 * Change event, so a listener learns of edits made through a property grid or from code. Reset
 * puts the fields back to their default values. IsDefault and the ShouldSerialize methods test
 * against those same values, and WriteXml uses them to write only settings that differ from the
 * defaults. ReadXml reads that sparse DefaultNode element back, and Clone makes a separate copy
 * whose font, shape and shadow are cloned.
 */
using System;
using System.ComponentModel;			// attributes
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;


namespace Alrerel.Graph
{
    [ TypeConverter(typeof(ExpandableObjectConverter)) ]		// to make properties expandable in a PropertyGrid
        [Serializable]
        public class DefNode : ICloneable {

        #region Constructor

        /// <summary>
        /// Reset assigns the default values here. Change has no subscribers yet at this point, so
        /// the OnChange calls inside Reset do nothing during construction.
        /// </summary>
        public DefNode() {
            Reset();
        }

        #endregion

        #region Clone

        /// <summary>
        /// Builds a new instance through the constructor, which creates a default shape and shadow,
        /// and then overwrites every field from this object. The Change event is not copied, so the
        /// copy starts with no listeners and edits to it notify nobody who listens to the source.
        /// </summary>
        public object Clone() {

            DefNode defnode = new DefNode();

            // The font, shape and shadow are reference types, so each is cloned rather than
            // shared. A later change to one of them on either object then cannot show up on the
            // other.
            defnode.m_font = (Font)m_font.Clone();
            defnode.m_textColor = m_textColor;
            defnode.m_drawColor = m_drawColor;
            defnode.m_fillColor = m_fillColor;
            defnode.m_gradientColor = m_gradientColor;
            defnode.m_gradientMode = m_gradientMode;
            defnode.m_hidden = m_hidden;
            defnode.m_logical = m_logical;
            defnode.m_selectable = m_selectable;
            defnode.m_ownerDraw = m_ownerDraw;
            defnode.m_labelEdit = m_labelEdit;
            defnode.m_dashStyle = m_dashStyle;
            defnode.m_drawWidth = m_drawWidth;
            defnode.m_backMode = m_backMode;
            defnode.m_transparent = m_transparent;
            defnode.m_gradient = m_gradient;
            // Replaces the default Shape and Shadow made by the constructor with copies of this
            // object's instances.
            defnode.m_shape = (Shape)m_shape.Clone();
            defnode.m_shadow = (Shadow)m_shadow.Clone();
            defnode.m_alignment = m_alignment;
            defnode.m_autoSize = m_autoSize;
            defnode.m_imagePosition = m_imagePosition;
            defnode.m_trimming = m_trimming;
            defnode.m_xMoveable = m_xMoveable;
            defnode.m_yMoveable = m_yMoveable;
            defnode.m_xSizeable = m_xSizeable;
            defnode.m_ySizeable = m_ySizeable;
            defnode.m_inLinkable = m_inLinkable;
            defnode.m_outLinkable = m_outLinkable;
            defnode.m_textMargin = m_textMargin;
            defnode.m_imageIndex = m_imageIndex;
            defnode.m_imageLocation = m_imageLocation;
            // Strings are immutable, so copying the references is enough for text, tooltip and
            // url.
            defnode.m_text = m_text;
            defnode.m_tooltip = m_tooltip;
            defnode.m_url = m_url;
            defnode.m_dsDock = m_dsDock;
            defnode.m_asAttachmentStyle = m_asAttachmentStyle;
            defnode.m_bHighlightChildren = m_bHighlightChildren;
            defnode.m_bRemoveChildren = m_bRemoveChildren;

            return defnode;

        }

        #endregion

        #region Methods

        /// <summary>
        /// Compares every setting tested here against the value Reset assigns, and returns true
        /// only when all of them match. Text, tooltip and url must be null; an empty string counts
        /// as non-default here. Margin and image location reuse their ShouldSerialize tests, and
        /// shape and shadow defer to their own IsDefault.
        /// </summary>
        internal bool IsDefault() {

            // tests to see if the defnode is set to its default properties
            
            return 
                (m_textColor.Equals(SystemColors.WindowText)) &&
                (m_drawColor.Equals(SystemColors.WindowText)) &&
                (m_fillColor.Equals(SystemColors.Window)) &&
                (m_gradientColor.Equals(SystemColors.Window)) &&
                (m_gradientMode == LinearGradientMode.BackwardDiagonal) &&
                (m_dashStyle == DashStyle.Solid) &&
                (m_drawWidth == 1) &&
                (m_shape.IsDefault()) &&
                (m_shadow.IsDefault()) &&
                (m_backMode == BackMode.Transparent) &&
                (m_alignment == Alignment.CenterMIDDLE) &&
                (m_autoSize == AutoSize.None) &&
                (m_imagePosition == ImagePosition.RelativeToText) &&
                (m_trimming == StringTrimming.None) &&
                (!ShouldSerializeTextMargin()) &&
                (m_font.Equals(Control.DefaultFont)) &&
                (!m_hidden) &&
                (!m_transparent) &&
                (!m_gradient) &&
                (m_logical) &&
                (m_selectable) &&
                (!m_ownerDraw) &&
                (m_labelEdit) &&
                (m_xMoveable) &&
                (m_yMoveable) &&
                (m_xSizeable) &&
                (m_ySizeable) &&
                (m_inLinkable) &&
                (m_outLinkable) &&
                (m_imageIndex == -1) &&
                (!ShouldSerializeImageLocation()) &&
                (m_text == null) &&
                (m_tooltip == null) &&
                (m_url == null);
        }

        /// <summary>
        /// Central point through which every setter and reset method notifies listeners. The null
        /// check skips the call when nobody has subscribed, as happens during construction.
        /// </summary>
        internal virtual void OnChange(EventArgs e) {
            if (Change != null)
                Change(this, e);
        }

        #endregion

        #region Reset

        /// <summary>
        /// Creates a fresh Shape and Shadow rather than resetting the existing ones, so any outside
        /// code holding the old instances no longer affects this object. Subscribers receive two
        /// Change notifications per call: one from ResetTextMargin partway through and one at the
        /// end.
        /// </summary>
        internal void Reset() {
            // resets all default values

            m_textColor = SystemColors.WindowText;
            m_drawColor = SystemColors.WindowText;
            m_fillColor = SystemColors.Window;
            m_gradientColor = SystemColors.Window;
            m_gradientMode = LinearGradientMode.BackwardDiagonal;
            m_dashStyle = DashStyle.Solid;
            m_drawWidth = 1;
            m_shape = new Shape();
            m_shadow = new Shadow();
            m_backMode = BackMode.Transparent;
            m_alignment = Alignment.CenterMIDDLE;
            m_autoSize = AutoSize.None;
            m_imagePosition = ImagePosition.RelativeToText;
            m_trimming = StringTrimming.None;
            // Goes through the public reset, which raises a Change event of its own before the
            // remaining fields are assigned.
            ResetTextMargin();
            // Stores the shared Control.DefaultFont instance rather than a copy; Clone is what
            // produces a separate font object.
            m_font = Control.DefaultFont;
            m_hidden = false;
            m_transparent = false;
            m_gradient = false;
            m_logical = true;
            m_selectable = true;
            m_ownerDraw = false;
            m_labelEdit = true;
            m_xMoveable = true;
            m_yMoveable = true;
            m_xSizeable = true;
            m_ySizeable = true;
            m_inLinkable = true;
            m_outLinkable = true;
            m_imageIndex = -1;
            m_imageLocation = new PointF(0, 0);
            m_text = null;
            m_tooltip = null;
            m_url = null;
            // Dock style and the two child flags are not assigned here. On a new object they keep
            // their field initial values: DockStyle.None as the enum's zero value, and true for
            // both flags.
            m_asAttachmentStyle = AttachmentStyle.Item;

            OnChange(EventArgs.Empty);
        }

        /// <summary>
        /// The ResetXxx and ShouldSerializeXxx pairs follow the component model naming pattern. A
        /// property grid or designer finds them by reflection for properties that carry no
        /// DefaultValue attribute, and uses them to offer Reset and to decide whether a value is
        /// shown in bold and persisted.
        /// </summary>
        public void ResetDrawColor() {
            m_drawColor = SystemColors.WindowText;
            OnChange(EventArgs.Empty);
        }

        public void ResetFillColor() {
            m_fillColor = SystemColors.Window;
            OnChange(EventArgs.Empty);
        }

        /// <summary>
        /// Restores the shared default font and, unlike the colour resets, raises no Change
        /// notification.
        /// </summary>
        public void ResetFont() {
            m_font = Control.DefaultFont;
        }

        public void ResetGradientColor() {
            m_gradientColor = SystemColors.Window;
            OnChange(EventArgs.Empty);
        }

        /// <summary>
        /// Moves the image back to the origin without raising Change.
        /// </summary>
        public void ResetImageLocation() {
            m_imageLocation = new PointF(0, 0);
        }

        /// <summary>
        /// Resets the existing Shadow in place, so the same instance is kept and only its values go
        /// back to their defaults.
        /// </summary>
        public void ResetShadow() {
            m_shadow.Reset();
            OnChange(EventArgs.Empty);
        }

        /// <summary>
        /// Resets the existing Shape in place, the same way as the shadow, rather than replacing
        /// it.
        /// </summary>
        public void ResetShape() {
            m_shape.Reset();
            OnChange(EventArgs.Empty);
        }

        public void ResetTextColor() {
            m_textColor = SystemColors.WindowText;
            OnChange(EventArgs.Empty);
        }

        /// <summary>
        /// Zero width and height is the default margin, which matches the test in
        /// ShouldSerializeTextMargin.
        /// </summary>
        public void ResetTextMargin() {
            m_textMargin = new Size(0, 0);
            OnChange(EventArgs.Empty);
        }

        #endregion

        #region ShouldSerialize

        /// <summary>
        /// Color equality compares the ARGB value and also whether the colour is a named or system
        /// colour. A colour rebuilt with Color.FromArgb from the same ARGB number as
        /// SystemColors.WindowText therefore still counts as changed here.
        /// </summary>
        public bool ShouldSerializeDrawColor() {
            return (m_drawColor != SystemColors.WindowText);
        }

        public bool ShouldSerializeFillColor() {
            return (m_fillColor != SystemColors.Window);
        }

        /// <summary>
        /// Font.Equals compares the font's values, such as family, size, style and unit, not its
        /// reference. Any font equal to the default in those values is not serialized, even if it
        /// is a different instance.
        /// </summary>
        public bool ShouldSerializeFont() {
            return !m_font.Equals(Control.DefaultFont);
        }

        public bool ShouldSerializeGradientColor() {
            return (m_gradientColor != SystemColors.Window);
        }

        /// <summary>
        /// Either coordinate off zero is enough; for example (0, 2.5) is serialized.
        /// </summary>
        public bool ShouldSerializeImageLocation() {
            return (m_imageLocation.X != 0) || (m_imageLocation.Y != 0);
        }

        /// <summary>
        /// Shape and shadow decide for themselves what counts as default, and WriteXml writes their
        /// elements only when this returns true.
        /// </summary>
        public bool ShouldSerializeShadow() {
            return !m_shadow.IsDefault();
        }

        public bool ShouldSerializeShape() {
            return !m_shape.IsDefault();
        }

        public bool ShouldSerializeTextColor() {
            return (m_textColor != SystemColors.WindowText);
        }

        public bool ShouldSerializeTextMargin() {
            return ((m_textMargin.Width != 0) || (m_textMargin.Height != 0));
        }

        #endregion

        #region WriteXml

        /// <summary>
        /// Writes one DefaultNode element that contains only the settings that differ from Reset's
        /// defaults, each as a child element holding a string. ReadXml accepts the children in any
        /// order, because it dispatches by element name. It reads the attributed elements by
        /// attribute position, though, so the attribute order written here must stay as it is.
        /// </summary>
        public void WriteXml(XmlWriter writer) {

            writer.WriteStartElement("DefaultNode");

            // The font is written by a helper, and ReadXml passes the Font element back to the
            // matching read helper.
            if (ShouldSerializeFont()) QuadaRen.WriteXmlFont(writer, m_font);
            // Colours are stored as the signed 32-bit ARGB integer. For example, opaque red is
            // 0xFFFF0000, which is written as -65536 and read back through XmlConvert.ToInt32 and
            // Color.FromArgb.
            if (ShouldSerializeFillColor()) writer.WriteElementString("FillColor", m_fillColor.ToArgb().ToString());
            if (ShouldSerializeDrawColor()) writer.WriteElementString("DrawColor", m_drawColor.ToArgb().ToString());
            if (ShouldSerializeTextColor()) writer.WriteElementString("TextColor", m_textColor.ToArgb().ToString());
            if (ShouldSerializeGradientColor()) writer.WriteElementString("GradientColor", m_gradientColor.ToArgb().ToString());

            // The shape and shadow write their own child elements; ReadXml hands those elements
            // back to their ReadXml methods.
            if (ShouldSerializeShape()) m_shape.WriteXml(writer);
            if (ShouldSerializeShadow()) m_shadow.WriteXml(writer);

            // Enum values are written by their member names, which ReadXml parses back with
            // Enum.Parse using a case-sensitive match.
            if (m_autoSize != AutoSize.None) writer.WriteElementString("AutoSize", m_autoSize.ToString());
            if (m_alignment != Alignment.CenterMIDDLE) writer.WriteElementString("Alignment", m_alignment.ToString());
            if (m_imagePosition != ImagePosition.RelativeToText) writer.WriteElementString("ImagePosition", m_imagePosition.ToString());
            if (m_drawWidth != 1) writer.WriteElementString("DrawWidth", m_drawWidth.ToString());
            if (m_dashStyle != DashStyle.Solid) writer.WriteElementString("DashStyle", m_dashStyle.ToString());
            if (m_asAttachmentStyle != AttachmentStyle.Item) writer.WriteElementString("AttachmentStyle", m_asAttachmentStyle.ToString());
            
            if (m_dsDock != DockStyle.None) writer.WriteElementString("DockStyle", m_dsDock.ToString());
            
            // The margin goes into two attributes on an element with no content. ReadXml takes
            // attribute 0 as width and attribute 1 as height, so this order must be kept.
            if (ShouldSerializeTextMargin()) {
                writer.WriteStartElement("TextMargin");
                writer.WriteAttributeString("Width", m_textMargin.Width.ToString());
                writer.WriteAttributeString("Height", m_textMargin.Height.ToString());
                writer.WriteEndElement();
            }

            if (m_backMode != BackMode.Transparent) writer.WriteElementString("BackMode", m_backMode.ToString());
            if (m_trimming != StringTrimming.None) writer.WriteElementString("Trimming", m_trimming.ToString());
            if (m_gradientMode != LinearGradientMode.BackwardDiagonal) writer.WriteElementString("GradientMode", m_gradientMode.ToString());
            // Each flag is written only when it differs from its default, and always as the
            // literal True or False. ReadXml treats only the exact text True as true.
            if (m_hidden) writer.WriteElementString("Hidden", "True");											// booleans
            if (m_transparent) writer.WriteElementString("Transparent", "True");								// booleans
            if (m_gradient) writer.WriteElementString("Gradient", "True");										// booleans
            if (!m_logical) writer.WriteElementString("Logical", "False");										// booleans
            if (!m_selectable) writer.WriteElementString("Selectable", "False");								// booleans
            if (m_ownerDraw) writer.WriteElementString("OwnerDraw", "True");									// booleans
            if (!m_xMoveable) writer.WriteElementString("XMoveable", "False");									// booleans
            if (!m_yMoveable) writer.WriteElementString("YMoveable", "False");									// booleans
            if (!m_xSizeable) writer.WriteElementString("XSizeable", "False");									// booleans
            if (!m_ySizeable) writer.WriteElementString("YSizeable", "False");									// booleans
            if (!m_inLinkable) writer.WriteElementString("InLinkable", "False");								// booleans
            if (!m_outLinkable) writer.WriteElementString("OutLinkable", "False");								// booleans
            if (!m_labelEdit) writer.WriteElementString("LabelEdit", "False");									// booleans

            // Both child flags default to true, so they are written only when false.
            if (!m_bHighlightChildren) writer.WriteElementString("HighlightChildren", "False");					// booleans
            if (!m_bRemoveChildren) writer.WriteElementString("RemoveChildren", "False");						// booleans

            // -1 is the no-image default, so any other index, including 0, is written.
            if (m_imageIndex != -1) writer.WriteElementString("ImageIndex", m_imageIndex.ToString());
            // XmlConvert writes the floats independently of the current culture. ReadXml reads X
            // from attribute 0 and Y from attribute 1.
            if (ShouldSerializeImageLocation()) {
                writer.WriteStartElement("ImageLocation");
                writer.WriteAttributeString("X", XmlConvert.ToString(m_imageLocation.X));
                writer.WriteAttributeString("Y", XmlConvert.ToString(m_imageLocation.Y));
                writer.WriteEndElement();
            }

            // Null and empty strings are both left out. After reading, a missing Text leaves
            // whatever value the object already held.
            if (m_text != null)
                if (m_text.Length > 0) writer.WriteElementString("Text", m_text);

            if (m_tooltip != null)
                if (m_tooltip.Length > 0) writer.WriteElementString("Tooltip", m_tooltip);

            if (m_url != null)
                if (m_url.Length > 0) writer.WriteElementString("Url", m_url);

            // If nothing was written inside, the writer closes the element in its short empty
            // form. ReadXml checks for that form first.
            writer.WriteEndElement();
        }
        #endregion

        #region ReadXml

        /// <summary>
        /// Expects the reader to be positioned on the DefaultNode start element. Elements not
        /// present in the XML leave their fields unchanged, so a value comes out as its default
        /// only if the object held the default before reading. Enum names that do not match and
        /// numbers that do not parse throw from Enum.Parse or XmlConvert.
        /// </summary>
        public void ReadXml(XmlReader reader) {

            // An empty element, written when every value is at its default, holds nothing more.
            if (reader.IsEmptyElement) {
                reader.Read();
                return;
            }
            // Moves past the start tag to the first child element, or to the closing tag when no
            // children are present.
            reader.ReadStartElement();

            #region Element names
            // Maps each element name to a case number for the switch below. The 38 entries,
            // numbered 0 through 37, match the capacity passed in. A name not in the table gets -1
            // and falls to the default case.
            System.Collections.Generic.Dictionary<string, int> readerNames = new System.Collections.Generic.Dictionary<string, int>( 38 );

            readerNames.Add("Font", 0);			
            readerNames.Add("FillColor", 1);
            readerNames.Add("DrawColor", 2);
            readerNames.Add("TextColor", 3);
            readerNames.Add("GradientColor", 4);
            readerNames.Add("Shape", 5);
            readerNames.Add("Shadow", 6);
            readerNames.Add("AutoSize", 7);
            readerNames.Add("Alignment", 8);
            readerNames.Add("ImagePosition", 9);
            readerNames.Add("Trimming", 10);
            readerNames.Add("GradientMode", 11);
            readerNames.Add("BackMode", 12);
            readerNames.Add("DashStyle", 13);
            readerNames.Add("AttachmentStyle", 14);
            readerNames.Add("DockStyle", 15);
            readerNames.Add("DrawWidth", 16);
            readerNames.Add("ImageIndex", 17);
            readerNames.Add("ImageLocation", 18);
            readerNames.Add("TextMargin", 19);
            readerNames.Add("Selectable", 20);
            readerNames.Add("Hidden", 21);
            readerNames.Add("Transparent", 22);
            readerNames.Add("OwnerDraw", 23);
            readerNames.Add("Logical", 24);
            readerNames.Add("Gradient", 25);
            readerNames.Add("XMoveable", 26);
            readerNames.Add("YMoveable", 27);
            readerNames.Add("XSizeable", 28);
            readerNames.Add("YSizeable", 29);
            readerNames.Add("InLinkable", 30);
            readerNames.Add("OutLinkable", 31);
            readerNames.Add("LabelEdit", 32);
            readerNames.Add("HighlightChildren", 33);
            readerNames.Add("RemoveChildren", 34);
            readerNames.Add("Text", 35);
            readerNames.Add("Tooltip", 36);
            readerNames.Add("Url", 37);
            #endregion

            // Processes child elements one at a time until the current node is no longer an
            // element, which is expected to be the closing DefaultNode tag. Every case must leave
            // the reader on the next sibling, or the loop will either misread the next element or
            // stop early.
            while (reader.NodeType == XmlNodeType.Element) {

                int index;
                // TryGetValue sets index to zero on failure, so it is forced to -1 here to avoid
                // the Font case.
                if (!readerNames.TryGetValue(reader.Name, out index))
                    index = -1;

                switch ( index ) {
                case 0:		//("Font"): 
                    // The read helper is given the Font element, and one Read afterwards moves the
                    // reader on to the next sibling.
                    m_font = QuadaRen.ReadXmlFont(reader);
                    reader.Read();
                    break;
                case 1:		//("FillColor"):
                    // Colour elements are read as start tag, text, end tag. The text is the signed
                    // ARGB integer that WriteXml produced.
                    reader.ReadStartElement();
                    m_fillColor = Color.FromArgb(XmlConvert.ToInt32(reader.ReadString()));
                    reader.ReadEndElement();
                    break;
                case 2:		//("DrawColor"):
                    reader.ReadStartElement();
                    m_drawColor = Color.FromArgb(XmlConvert.ToInt32(reader.ReadString()));
                    reader.ReadEndElement();
                    break;
                case 3:		//("TextColor"):
                    reader.ReadStartElement();
                    m_textColor = Color.FromArgb(XmlConvert.ToInt32(reader.ReadString()));
                    reader.ReadEndElement();
                    break;
                case 4:		//("GradientColor"):
                    reader.ReadStartElement();
                    m_gradientColor = Color.FromArgb(XmlConvert.ToInt32(reader.ReadString()));
                    reader.ReadEndElement();
                    break;
                case 5:		//("Shape"):
                    // Delegated whole to the shape's reader, which must consume the Shape element
                    // itself.
                    m_shape.ReadXml(reader);
                    break;
                case 6:		//("Shadow"):
                    m_shadow.ReadXml(reader);
                    break;
                case 7:		//("AutoSize"):
                    reader.ReadStartElement();
                    // Parsing is case-sensitive (ignoreCase is false), so the text must match an
                    // enum member name exactly, as ToString wrote it. Any other text throws
                    // ArgumentException.
                    m_autoSize = (AutoSize) Enum.Parse( typeof(AutoSize), reader.ReadString(), false );
                    reader.ReadEndElement();
                    break;						
                case 8:		//("Alignment"):
                    reader.ReadStartElement();
                    m_alignment = (Alignment) Enum.Parse( typeof(Alignment), reader.ReadString(), false);
                    reader.ReadEndElement();
                    break;
                case 9:		//("ImagePosition"):					
                    reader.ReadStartElement();
                    m_imagePosition = (ImagePosition) Enum.Parse( typeof(ImagePosition), reader.ReadString(), false);
                    reader.ReadEndElement();
                    break;
                case 10:		//("Trimming"):
                    reader.ReadStartElement();
                    m_trimming =(StringTrimming) Enum.Parse( typeof(StringTrimming), reader.ReadString(), false);
                    reader.ReadEndElement();
                    break;
                case 11:		//("GradientMode"):
                    reader.ReadStartElement();
                    m_gradientMode = (LinearGradientMode) Enum.Parse( typeof(LinearGradientMode), reader.ReadString(), false);
                    reader.ReadEndElement();
                    break;
                case 12:		//("BackMode"):
                    reader.ReadStartElement();
                    m_backMode = (BackMode) Enum.Parse( typeof(BackMode), reader.ReadString(), false);
                    reader.ReadEndElement();
                    break;
                case 13:		//("DashStyle"):
                    reader.ReadStartElement();
                    m_dashStyle = (DashStyle) Enum.Parse( typeof(DashStyle), reader.ReadString(), false);
                    reader.ReadEndElement();
                    break;
                case 14:		//("AttachmentStyle"):
                    reader.ReadStartElement();
                    m_asAttachmentStyle = (AttachmentStyle) Enum.Parse( typeof(AttachmentStyle), reader.ReadString(), false);
                    reader.ReadEndElement();
                    break;
                case 15:		//("DockStyle")
                    reader.ReadStartElement();
                    m_dsDock =(DockStyle) Enum.Parse( typeof(DockStyle), reader.ReadString(), false);
                    reader.ReadEndElement();
                    break;
                case 16:		//("DrawWidth"):
                    // ReadElementContentAsInt reads the element's text as an integer and moves
                    // past its end tag in one call. No DrawWidth range check is done here, unlike
                    // in the property setter.
                    m_drawWidth = reader.ReadElementContentAsInt();						
                    break;
                case 17:		//("ImageIndex"):
                    m_imageIndex = reader.ReadElementContentAsInt();
                    break;
                case 18:		//("ImageLocation"):					
                    // Attributes are read by position, not by name, so they must appear X then Y.
                    // One Read then steps past the element, which works because WriteXml writes it
                    // with no content.
                    m_imageLocation = new PointF(XmlConvert.ToSingle(reader.GetAttribute(0)), XmlConvert.ToSingle(reader.GetAttribute(1)));
                    reader.Read();
                    break;
                case 19:		//("TextMargin"):
                    // Read as width then height, by attribute position. The setter's 0 to 50 limit
                    // is not applied on this path.
                    m_textMargin = new Size(XmlConvert.ToInt32(reader.GetAttribute(0)), XmlConvert.ToInt32(reader.GetAttribute(1)));
                    reader.Read();
                    break;
                case 20:		//("Selectable"):
                    reader.ReadStartElement();
                    // Only the exact string True gives true; any other text, including the
                    // lower-case word true, gives false.
                    m_selectable = (reader.ReadString() == "True");
                    reader.ReadEndElement();
                    break;
                case 21:		//("Hidden"):
                    reader.ReadStartElement();
                    m_hidden = (reader.ReadString() == "True");
                    reader.ReadEndElement();
                    break;
                case 22:		//("Transparent"):
                    reader.ReadStartElement();
                    m_transparent = (reader.ReadString() == "True");
                    reader.ReadEndElement();
                    break;
                case 23:		//("OwnerDraw"):
                    reader.ReadStartElement();
                    m_ownerDraw = (reader.ReadString() == "True");
                    reader.ReadEndElement();
                    break;
                case 24:		//("Logical"):
                    reader.ReadStartElement();
                    m_logical = (reader.ReadString() == "True");
                    reader.ReadEndElement();
                    break;
                case 25:		//("Gradient"):
                    reader.ReadStartElement();
                    m_gradient = (reader.ReadString() == "True");
                    reader.ReadEndElement();
                    break;
                case 26:		//("XMoveable"):
                    reader.ReadStartElement();
                    m_xMoveable = (reader.ReadString() == "True");
                    reader.ReadEndElement();
                    break;
                case 27:		//("YMoveable"):
                    reader.ReadStartElement();
                    m_yMoveable = (reader.ReadString() == "True");
                    reader.ReadEndElement();
                    break;
                case 28:		//("XSizeable"):
                    reader.ReadStartElement();
                    m_xSizeable= (reader.ReadString() == "True");
                    reader.ReadEndElement();
                    break;
                case 29:		//("YSizeable"):
                    reader.ReadStartElement();
                    m_ySizeable = (reader.ReadString() == "True");
                    reader.ReadEndElement();
                    break;
                case 30:		//("InLinkable"):
                    reader.ReadStartElement();
                    m_inLinkable = (reader.ReadString() == "True");
                    reader.ReadEndElement();
                    break;
                case 31:		//("OutLinkable"):
                    reader.ReadStartElement();
                    m_outLinkable = (reader.ReadString() == "True");
                    reader.ReadEndElement();
                    break;
                case 32:		//("LabelEdit"):
                    reader.ReadStartElement();
                    m_labelEdit = (reader.ReadString() == "True");
                    reader.ReadEndElement();
                    break;

                case 33:		//("HighlightChildren"):
                    reader.ReadStartElement();
                    m_bHighlightChildren = (reader.ReadString() == "True");
                    reader.ReadEndElement();
                    break;
                case 34:		//("RemoveChildren"):
                    reader.ReadStartElement();
                    m_bRemoveChildren = (reader.ReadString() == "True");
                    reader.ReadEndElement();
                    break;

                case 35:		//("Text"):
                    // Reads the element's text and moves past its end tag. An element present but
                    // empty would give an empty string rather than null.
                    m_text = reader.ReadElementContentAsString();
                    break;
                case 36:		//("Tooltip"):
                    m_tooltip = reader.ReadElementContentAsString();
                    break;
                case 37:		//("Url"):
                    m_url = reader.ReadElementContentAsString();					
                    break;
                default:
                    // Unknown elements are skipped whole, children included, so XML carrying extra
                    // settings still loads.
                    reader.ReadOuterXml();
                    break;
                }
            }
            // Consumes the closing DefaultNode tag so the caller continues after this element.
            reader.ReadEndElement();
        }


        #endregion

        #region Properties

        /// <summary>
        /// Every property below follows the same pattern. The getter returns the field, and the
        /// setter stores the value and raises Change only when it differs, so assigning the current
        /// value sends no notification. NotifyParentProperty lets a property grid refresh the
        /// parent entry when this sub-property changes.
        /// </summary>
        [DefaultValue((int) Alignment.CenterMIDDLE), 
            Description("Returns/sets the default node text alignment style."), 
            NotifyParentProperty(true)]		
        public Alignment Alignment {
            get { return m_alignment; }
            set {
                if (m_alignment != value) {
                    m_alignment = value;
                    OnChange(EventArgs.Empty);
                }
            }
        }

        [DefaultValue(AutoSize.None), 
            Description("Returns/sets the default node AutoSize style."), 
            NotifyParentProperty(true)]
        public AutoSize AutoSize {
            get { return m_autoSize; }
            set {
                if (m_autoSize != value) {
                    m_autoSize = value;
                    OnChange(EventArgs.Empty);
                }
            }
        }

        [DefaultValue(BackMode.Transparent), 
            Description("Returns/sets the default background mode used for the text of nodes."), 
            NotifyParentProperty(true)]
        public BackMode BackMode {
            get { return m_backMode; }
            set {
                if (m_backMode != value) {
                    m_backMode = value;
                    OnChange(EventArgs.Empty);
                }
            }
        }
        
        /// <summary>
        /// DefaultValue lets a property grid show non-default values in bold and offer Reset
        /// without a ShouldSerialize method.
        /// </summary>
        [Description("Returns/sets the default style (solid, dot, ...) of the pen used to draw nodes."), 
            NotifyParentProperty(true), 
            DefaultValue(DashStyle.Solid)]
        public DashStyle DashStyle {
            get { return m_dashStyle; }
            set {
                // DashStyle.Custom is ignored without error, so assigning it leaves the current
                // style unchanged and raises no Change.
                if (m_dashStyle != value) 
                    if (value != DashStyle.Custom) {
                        m_dashStyle = value;
                        OnChange(EventArgs.Empty);
                    }
            }
        }
        
        [Description("Returns/sets the default drawing color used for nodes."), 
            NotifyParentProperty(true)]
        public Color DrawColor {
            get { return m_drawColor; }
            set {
                if (m_drawColor != value) {
                    m_drawColor = value;
                    OnChange(EventArgs.Empty);
                }
            }
        }

        [DefaultValue(1), 
            Description("Returns/sets the default width of the pen used to draw nodes."), 
            NotifyParentProperty(true)]
        public int DrawWidth {
            get { return m_drawWidth; }
            set {
                // Zero is accepted and only negative widths throw. The check runs before the
                // equality test, so a negative value throws even when nothing would change.
                if (value < 0)
                    throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.DrawWidthCannotBeNegative));
                if (m_drawWidth != value){
                    m_drawWidth = value;
                    OnChange(EventArgs.Empty);
                }
            }
        }

        [Description("Returns/sets the default node filling color."), 
            NotifyParentProperty(true)]		
        public Color FillColor {
            get { return m_fillColor; }
            set {
                if (m_fillColor != value) {
                    m_fillColor = value;
                    OnChange(EventArgs.Empty);
                }
            }
        }

        [Description("Returns/sets the default font used for nodes."), 
            NotifyParentProperty(true)]
        public Font Font {
            get { return m_font; }
            set {
                // Compares references rather than using Font.Equals. Assigning a different Font
                // instance with identical values still replaces the font and raises Change.
                if ((object)m_font != (object)value) {
                    m_font = value;
                    OnChange(EventArgs.Empty);
                }
            }
        }

        [DefaultValue(false), 
            Description("Determines whether, by default, nodes are filled with a linear gradient color."), 
            NotifyParentProperty(true)]
        public bool Gradient {
            get { return m_gradient; }
            set {
                if (m_gradient != value) {
                    m_gradient = value;
                    OnChange(EventArgs.Empty);
                }
            }
        }

        [Description("Returns/sets the default gradient color used for nodes."), 
            NotifyParentProperty(true)]
        public Color GradientColor {
            get { return m_gradientColor; }
            set {
                if (m_gradientColor != value) {
                    m_gradientColor = value;
                    OnChange(EventArgs.Empty);
                }
            }
        }

        [DefaultValue(LinearGradientMode.BackwardDiagonal), 
            Description("Returns/sets the default node direction of the linear gradient."), 
            NotifyParentProperty(true)]
        public LinearGradientMode GradientMode {
            get { return m_gradientMode; }
            set {
                if (m_gradientMode != value) {
                    m_gradientMode = value;
                    OnChange(EventArgs.Empty);
                }
            }
        }

        [DefaultValue(false), 
            Description("Determines whether, by default, nodes are hidden or not."), 
            NotifyParentProperty(true)]
        public bool Hidden {
            get { return m_hidden; }
            set {
                if (m_hidden != value) {
                    m_hidden = value;
                    OnChange(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// -1 is the default and means no image, matching the test in IsDefault and WriteXml.
        /// </summary>
        [DefaultValue(-1), 
            Description("Returns/sets the index of the image used by default for nodes."), 
            NotifyParentProperty(true)]
        public int ImageIndex {
            get { return m_imageIndex; }
            set {
                if (m_imageIndex != value) {
                    m_imageIndex = value;
                    OnChange(EventArgs.Empty);
                }
            }

        }

        [Description("Returns/sets the relative location of the image in the node."), 
            NotifyParentProperty(true)]
        public PointF ImageLocation {
            get { return m_imageLocation; }
            set {
                if (m_imageLocation != value) {
                    m_imageLocation = value;
                    OnChange(EventArgs.Empty);
                }
            }
        }

        [DefaultValue(ImagePosition.RelativeToText), 
            Description("Returns/sets the default position of an image in a node."), 
            NotifyParentProperty(true)]
        public ImagePosition ImagePosition {
            get { return m_imagePosition; }
            set {
                if (m_imagePosition != value) {
                    m_imagePosition= value;
                    OnChange(EventArgs.Empty);
                }
            }
        }

        [DefaultValue(true), 
            Description("Determines whether, by default, nodes accept incoming links."), 
            NotifyParentProperty(true)]
        public bool InLinkable {
            get { return m_inLinkable; }
            set {
                if (m_inLinkable != value) {
                    m_inLinkable = value;
                    OnChange(EventArgs.Empty);
                }
            }
        }

        [DefaultValue(true), 
            Description("Determines whether, by default, the text of the nodes is editable or not."), 
            NotifyParentProperty(true)]
        public bool LabelEdit {
            get { return m_labelEdit; }
            set {
                if (m_labelEdit != value) {
                    m_labelEdit = value;
                    OnChange(EventArgs.Empty);
                }
            }
        }

        [DefaultValue(true), 
            Description("Determines whether, by default, nodes are logical or not."), 
            NotifyParentProperty(true)]
        public bool Logical {
            get { return m_logical; }
            set {
                if (m_logical != value) {
                    m_logical = value;
                    OnChange(EventArgs.Empty);
                }
            }
        }

        [DefaultValue(true), 
            Description("Determines whether, by default, nodes accept outgoing links."), 
            NotifyParentProperty(true)]
        public bool OutLinkable {
            get { return m_outLinkable; }
            set {
                if (m_outLinkable != value) {
                    m_outLinkable = value;
                    OnChange(EventArgs.Empty);
                }
            }
        }

        [DefaultValue(false), 
            Description("Determines whether, by default, nodes are ownerdraw or not."), 
            NotifyParentProperty(true)]
        public bool OwnerDraw {
            get { return m_ownerDraw; }
            set {
                if (m_ownerDraw != value) {
                    m_ownerDraw = value;
                    OnChange(EventArgs.Empty);
                }
            }
        }

        [DefaultValue(true), 
            Description("Determines whether, by default, nodes are selectable or not."), 
            NotifyParentProperty(true)]
        public bool Selectable {
            get { return m_selectable; }
            set {
                if (m_selectable != value) {
                    m_selectable = value;
                    OnChange(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// DesignerSerializationVisibility.Content tells a designer to persist the shadow's own
        /// properties rather than assign a new Shadow object. The setter compares references, so
        /// only assigning a different instance raises Change.
        /// </summary>
        [Description("Returns/sets the default node shadow."),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]		
        public Shadow Shadow {
            get { return m_shadow; }
            set {
                if ((object)m_shadow != (object)value) {
                    m_shadow = value;
                    OnChange(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Persisted by content like Shadow. Changes made inside the existing Shape instance do not
        /// pass through this setter and so raise no Change from here.
        /// </summary>
        [Description("Returns/sets the default node shape."),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]		
        public Shape Shape {
            get { return m_shape; }
            set {
                if ((object)m_shape != (object)value) {
                    m_shape = value;
                    OnChange(EventArgs.Empty);
                }
            }
        }

        public string Text {
            get { return m_text; }
            set {
                // String inequality compares content, so assigning an equal string raises no
                // Change. Null and empty count as different values.
                if (m_text != value) {
                    m_text = value;
                    OnChange(EventArgs.Empty);
                }
            }
        }

        [Description("Returns/sets the default text color used for nodes."), 
            NotifyParentProperty(true)]
        public Color TextColor {
            get { return m_textColor; }
            set {
                if (m_textColor != value) {
                    m_textColor = value;
                    OnChange(EventArgs.Empty);
                }
            }
        }

        [Description("Returns/sets the default margins used to display the text inside nodes."), 
            NotifyParentProperty(true)]
        public Size TextMargin {
            get { return m_textMargin; }
            set {
                // Each dimension must be between 0 and 50 inclusive. For example, (10, 60) throws
                // because the height is over 50, while (50, 0) is accepted.
                if (value.Width < 0 || value.Width > 50 || value.Height < 0 || value.Height > 50)
                    throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.TextMarginLimits));
                if (m_textMargin != value) {
                    m_textMargin = value;
                    OnChange(EventArgs.Empty);
                }
            }
        }

        public string Tooltip {
            get { return m_tooltip; }
            set {
                if (m_tooltip != value) {
                    m_tooltip = value;
                    OnChange(EventArgs.Empty);
                }
            }
        }

        [DefaultValue(false), 
            Description("Determines whether, by default, nodes are transparent or not."), 
            NotifyParentProperty(true)]
        public bool Transparent {
            get { return m_transparent; }
            set {
                if (m_transparent != value) {
                    m_transparent = value;
                    OnChange(EventArgs.Empty);
                }
            }
        }

        [DefaultValue(StringTrimming.None), 
            Description("Returns/sets the default string trimming of the text in nodes."), 
            NotifyParentProperty(true)]
        public StringTrimming Trimming {
            get { return m_trimming; }
            set {
                if (m_trimming != value) {
                    m_trimming = value;
                    OnChange(EventArgs.Empty);
                }
            }
        }

        [DefaultValue(true), 
            Description("Determines whether, by default, nodes can be moved horizontally or not."), 
            NotifyParentProperty(true)]
        public bool XMoveable {
            get { return m_xMoveable; }
            set {
                if (m_xMoveable != value) {
                    m_xMoveable = value;
                    OnChange(EventArgs.Empty);
                }
            }
        }

        [DefaultValue(true), 
            Description("Determines whether, by default, nodes can be resized horizontally or not."), 
            NotifyParentProperty(true)]
        public bool XSizeable {
            get { return m_xSizeable; }
            set {
                if (m_xSizeable != value) {
                    m_xSizeable = value;
                    OnChange(EventArgs.Empty);
                }
            }
        }

        [DefaultValue(true), 
            Description("Determines whether, by default, nodes can be moved vertically or not."), 
            NotifyParentProperty(true)]
        public bool YMoveable {
            get { return m_yMoveable; }
            set {
                if (m_yMoveable != value) {
                    m_yMoveable = value;
                    OnChange(EventArgs.Empty);
                }
            }
        }

        [DefaultValue(true), 
            Description("Determines whether, by default, nodes can be resized vertically or not."), 
            NotifyParentProperty(true)]
        public bool YSizeable {
            get { return m_ySizeable; }
            set {
                if (m_ySizeable != value) {
                    m_ySizeable = value;
                    OnChange(EventArgs.Empty);
                }
            }
        }

        [DefaultValue(AttachmentStyle.Item), 
            Description("Returns/sets the default attachment style for nodes."), 
            NotifyParentProperty(true)]
        public AttachmentStyle AttachmentStyle {
            get { return m_asAttachmentStyle; }
            set {
                if (m_asAttachmentStyle != value) {
                    m_asAttachmentStyle = value;
                    OnChange(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Determines whether the children should be highlighted when selecting their parent
        /// </summary>
        [Category( "Behavior" ),
        Description("Returns/sets a flag indicating whether, by default, the children are highlighted when a node is selected"),
        DefaultValue( true )]
        public bool HighlightChildren {
            get { return m_bHighlightChildren; }
            set {
                if( m_bHighlightChildren != value ) {
                    m_bHighlightChildren = value;
                    OnChange( EventArgs.Empty );
                }
            }
        }

        /// <summary>
        /// DockStyle.None is the enum's zero value and therefore the field's starting value, and
        /// WriteXml leaves it out as the default.
        /// </summary>
        [ DefaultValue( DockStyle.None ),
          Description( "Returns/sets the default dock style for nodes." ),
          NotifyParentProperty( true ) ]
        public DockStyle Dock {
            get { return m_dsDock; }
            set {
                if( m_dsDock != value ) {
                    m_dsDock = value;
                    OnChange( EventArgs.Empty );
                }
            }
        }

        /// <summary>
        /// Kept internal, so only code in the same assembly can subscribe. Subscribers receive this
        /// object as the sender and EventArgs.Empty as the arguments.
        /// </summary>
        internal delegate void ChangeEventHandler(object sender, EventArgs e);

        internal event ChangeEventHandler Change;

        #endregion

        #region Fields

        /// <summary>
        /// Backing fields for the properties above. Being internal, they can be assigned directly
        /// without validation or Change notifications, as Clone and ReadXml do.
        /// </summary>
        internal Alignment m_alignment;
        internal AutoSize m_autoSize;
        internal BackMode m_backMode;
        internal DashStyle m_dashStyle;
        internal Color m_drawColor;
        internal int m_drawWidth;
        internal Color m_fillColor;
        internal Font m_font;
        internal bool m_gradient;
        internal Color m_gradientColor;
        internal LinearGradientMode m_gradientMode;
        internal bool m_hidden;
        internal int m_imageIndex;
        internal PointF m_imageLocation;
        internal ImagePosition m_imagePosition;
        internal bool m_inLinkable;
        internal bool m_labelEdit;
        internal bool m_logical;
        internal bool m_outLinkable;
        internal bool m_ownerDraw;
        internal bool m_selectable;
        internal Shadow m_shadow;
        internal Shape m_shape;
        internal string m_text;
        internal Color m_textColor;
        internal Size m_textMargin;
        internal string m_tooltip;
        internal bool m_transparent;
        internal StringTrimming m_trimming;
        internal string m_url;
        internal bool m_xMoveable;
        internal bool m_xSizeable;
        internal bool m_yMoveable;
        internal bool m_ySizeable;
        internal AttachmentStyle m_asAttachmentStyle;

        /// <summary>
        /// These are the only fields with initializers. Reset does not assign the two flags, so
        /// their true defaults come from here, and Clone and ReadXml copy or overwrite them.
        /// </summary>
        internal bool m_bHighlightChildren = true;
        internal DockStyle m_dsDock;
        /// <summary>
        /// No property shown exposes this flag. It is written to XML only when false and read back
        /// under the name RemoveChildren.
        /// </summary>
        internal bool m_bRemoveChildren = true;

        #endregion
    }
}
