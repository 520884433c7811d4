/*
 * Implements a drawable node: its rectangle lives in m_rc, its look in the style fields, and its
 * attached links in m_aLinks, with an optional parent item used for docking or for attaching to a
 * link. Most public setters follow one pattern: when Existing is false they only store the value;
 * otherwise they submit an undo task to m_af.m_undo, call a matching *2 or *Int routine that
 * invalidates, re-runs auto-sizing, re-adjusts links and updates the graph rectangle, and then
 * raise the changed counter. Draw fills and strokes the shape path and then calls DrawText, which
 * places the text and image rectangles using the alignment, margin and image-position fields.
 * WriteXml stores the geometry as attributes and only those properties that differ from the
 * default node, and ReadXml/ReadXmlProperties read them back. The nested LinksCollection is a live
 * view of m_aLinks, filtered by link direction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Alrerel.Graph
{
    /// <summary>
    /// Node class
    /// </summary>
    public class Node : Item, ICloneable, IXmlSerializable
    {
        internal const int HandlesNode = 8;

        /// <summary>
        /// Upper bound for each TextMargin component, enforced by the TextMargin setter. The
        /// auto-size routines turn a margin m back into padding with m*w/(100-2m), whose
        /// denominator reaches zero at m = 50, so a margin at or above this value is treated as
        /// half the measured extent instead.
        /// </summary>
        internal const int MaxTextMargin = 50;
        /// <summary>
        /// Lower bound for each TextMargin component; the TextMargin setter rejects negative widths
        /// or heights with a TextMarginLimits exception.
        /// </summary>
        internal const int MinTextMargin = 0;
        /// <summary>
        /// Selects both the horizontal and the line alignment in GetAlignmentStr and GetFormatDT,
        /// and decides how the text rectangle is placed vertically (top, middle or bottom) in the
        /// layout routines. Init sets CenterMIDDLE.
        /// </summary>
        internal Alrerel.Graph.Alignment m_alignment;
        /// <summary>
        /// Every link attached to this node, in either direction. AdjustNodeLinks, Move,
        /// DeleteLinks, InvalidateItem and LinksCollection all iterate it. LinksCollection.Count
        /// and its indexer treat a reflexive link stored at two consecutive positions as a single
        /// entry.
        /// </summary>
        internal ArrayList m_aLinks;
        internal Alrerel.Graph.AutoSize m_autoSize;
        /// <summary>
        /// Gates movement in Move: a false flag zeroes that axis of the offset. Both flags are set
        /// true by Init and InitWithDefNode and are never serialized.
        /// </summary>
        internal bool m_xCanMove;
        internal bool m_yCanMove;
        internal Color m_fillColor;
        internal bool m_gradient;
        internal Color m_gradientColor;
        internal LinearGradientMode m_gradientMode;
        /// <summary>
        /// Index into m_af.m_icImages. GetImage returns null for any value outside 0..Count-1, so
        /// the default of -1 means no image is drawn.
        /// </summary>
        internal int m_imageIndex;
        /// <summary>
        /// Offset from the node's top-left corner (RC.Left, RC.Top), used only when the image
        /// position is Custom. It is not relative to the inset clip rectangle that the other
        /// positions use.
        /// </summary>
        internal PointF m_imageLocation;
        internal Alrerel.Graph.ImagePosition m_imagePosition;
        internal bool m_inLinkable;
        internal bool m_isEditing;
        internal bool m_labelEdit;
        internal bool m_outLinkable;
        internal int m_postOrderNumber;
        /// <summary>
        /// Shadow rectangle captured by shadow_BeforeChange so that shadow_AfterChange can compare
        /// old and new extents and decide whether the graph rectangle has to grow or be recomputed.
        /// </summary>
        internal RectangleF m_rcOldShadow;
        /// <summary>
        /// The node subscribes to this shape's BeforeChange and AfterChange events. Every place
        /// that replaces m_shape (Init, InitWithDefNode, CloneProperties, SetShape2, the Shape
        /// setter) attaches the two handlers to the new object.
        /// </summary>
        internal Shape m_shape;
        /// <summary>
        /// Width and height margins in percent of the node's current width and height. For example,
        /// a width margin of 10 on a node 200 wide insets the text by 20 on each side.
        /// </summary>
        internal Size m_textMargin;
        internal bool m_transparent;
        internal StringTrimming m_trimming;
        /// <summary>
        /// Flags exposed through XMoveable/YMoveable/XSizeable/YSizeable and serialized when they
        /// differ from the default node. Move itself reads m_xCanMove and m_yCanMove, not these
        /// flags.
        /// </summary>
        internal bool m_xMoveable;
        internal bool m_xSizeable;
        internal bool m_yMoveable;
        internal bool m_ySizeable;
        internal int m_nZOrder;
        internal int m_nIndex;
        private bool m_bLabelEdit;
        /// <summary>
        /// Item attachment lets the parent node dock this node through DockChildren.
        /// SetAttachmentStyle and SetDockStyle re-dock the parent only for this value.
        /// </summary>
        internal Alrerel.Graph.AttachmentStyle m_asAttachmentStyle;
        internal Size m_dsTextMargin;
        /// <summary>
        /// Dock position applied by the parent's DockChildren. None leaves the child where it is,
        /// and Fill takes whatever space the earlier docked siblings left.
        /// </summary>
        internal DockStyle m_dsDockStyle;
        /// <summary>
        /// Vector from the midpoint of the chosen link segment to this node's center, recorded by
        /// AttachToLink.
        /// </summary>
        internal SizeF m_szAttachOffset;
        /// <summary>
        /// Index i of the link segment running from m_aptf[i] to m_aptf[i+1] that AttachToLink
        /// found nearest to the node's center.
        /// </summary>
        internal int m_nAttachSegment;
        /// <summary>
        /// Parent item. SetParent keeps the parent's m_ccChildren list in step with this field,
        /// removing the node from the old parent's list and adding it to the new one's.
        /// </summary>
        internal Item m_fiParent;
        internal int m_nTag;
        /// <summary>
        /// Parent index written as the Parent element and read back in ReadXmlProperties. A value
        /// of -1, set by Init and InitWithDefNode, means no Parent element is written.
        /// </summary>
        internal int m_nParentIndex;
        /// <summary>
        /// Text layout mode. GetAlignmentStr adds vertical, right-to-left flags only for the value
        /// 1. The default is 0, and only non-zero values are serialized.
        /// </summary>
        internal int m_nTextLayoutMode;

        #region Construction and Destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="Node"/> class
        /// </summary>
        public Node()
        {
            // Init supplies every default, including a new empty link list and a default ellipse
            // shape. m_rc is not assigned, so the rectangle starts as RectangleF.Empty.
            this.Init();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Node"/> class with a <see cref="DefNode"/> object
        /// </summary>
        /// <param name="defnode"><see cref="DefNode"/> object</param>
        public Node(DefNode defnode)
        {
            // InitWithDefNode copies only when defnode is not null. With a null argument no field
            // is assigned here, and all fields keep their type defaults.
            this.InitWithDefNode(defnode);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Node"/> class with a <see cref="RectangleF"/> object
        /// </summary>
        /// <param name="rectangle"><see cref="RectangleF"/> object</param>
        /// <exception cref="QuadaRenException"> rectangle out of bounderies </exception>
        public Node(RectangleF rectangle)
        {
            // Rejects any negative coordinate or size before anything is stored. Zero is allowed,
            // so a node at (0,0) with width and height 0 is accepted.
            if ((rectangle.Left < 0f) ||
                (rectangle.Top < 0f) ||
                (rectangle.Width < 0f) ||
                (rectangle.Height < 0f))
            {
                throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.OutOfAreaError));
            }
            // Stored before Init, which never touches m_rc, so the given rectangle survives
            // initialization.
            this.m_rc = new RectangleF(rectangle.Location, rectangle.Size);
            this.Init();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Node"/> class with a <see cref="RectangleF"/> object and a <see cref="DefNode"/> object
        /// </summary>
        /// <param name="rectangle"><see cref="RectangleF"/> object</param>
        /// <param name="defnode"><see cref="DefNode"/> object</param>
        /// <exception cref="QuadaRenException"> rectangle out of bounderies</exception>
        public Node(RectangleF rectangle, DefNode defnode)
        {
            if ((rectangle.Left < 0f) ||
                (rectangle.Top < 0f) ||
                (rectangle.Width < 0f) ||
                (rectangle.Height < 0f))
            {
                throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.OutOfAreaError));
            }
            this.m_rc = new RectangleF(rectangle.Location, rectangle.Size);
            this.InitWithDefNode(defnode);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Node"/> class
        /// </summary>
        /// <param name="left">The left coordinate of the node.</param>
        /// <param name="top">The top coordinate of the node</param>
        /// <param name="width">The width of the node</param>
        /// <param name="height">The height of the node</param>
        /// <exception cref="QuadaRenException"> rectangle out of bounderies</exception>
        public Node(float left, float top, float width, float height)
        {
            // Same validation as the rectangle overloads, applied to the four separate values; for
            // example left = -1 throws an OutOfAreaError exception.
            if ((left < 0f) || (top < 0f) || (width < 0f) || (height < 0f))
            {
                throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.OutOfAreaError));
            }
            this.m_rc = new RectangleF(left, top, width, height);
            this.Init();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Node"/> class with a <see cref="DefNode"/> object
        /// </summary>
        /// <param name="left">The left coordinate of the node.</param>
        /// <param name="top">The top coordinate of the node</param>
        /// <param name="width">The width of the node</param>
        /// <param name="height">The height of the node</param>
        /// <param name="defnode"><see cref="DefNode"/> object</param>
        /// <exception cref="QuadaRenException"> rectangle out of bounderies</exception>
        public Node(float left, float top, float width, float height, DefNode defnode)
        {
            if ((left < 0f) || (top < 0f) || (width < 0f) || (height < 0f))
            {
                throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.OutOfAreaError));
            }
            this.m_rc = new RectangleF(left, top, width, height);
            this.InitWithDefNode(defnode);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Node"/> class with a text string
        /// </summary>
        /// <param name="left">The left coordinate of the node.</param>
        /// <param name="top">The top coordinate of the node</param>
        /// <param name="width">The width of the node</param>
        /// <param name="height">The height of the node</param>
        /// <param name="text">The text displayed on the node</param>
        /// <exception cref="QuadaRenException"> rectangle out of bounderies</exception>
        public Node(float left, float top, float width, float height, string text)
        {
            if ((left < 0f) || (top < 0f) || (width < 0f) || (height < 0f))
            {
                throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.OutOfAreaError));
            }
            this.m_rc = new RectangleF(left, top, width, height);
            this.Init();
            // Init does not assign m_text, so the text could be set before or after it.
            this.m_text = text;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Node"/> class with a text string and a <see cref="DefNode"/> object
        /// </summary>
        /// <param name="left">The left coordinate of the node</param>
        /// <param name="top">The top coordinate of the node</param>
        /// <param name="width">The width of the node</param>
        /// <param name="height">The height of the node</param>
        /// <param name="text">The text displayed on the node</param>
        /// <param name="defnode"><see cref="DefNode"/> object</param>
        /// <exception cref="QuadaRenException"> rectangle out of bounderies</exception>
        public Node(float left, float top, float width, float height, string text, DefNode defnode)
        {
            // Validation comes first, so no default-node properties are copied when a coordinate
            // or size is negative.
            if ((left < 0f) || (top < 0f) || (width < 0f) || (height < 0f))
            {
                throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.OutOfAreaError));
            }
            this.m_rc = new RectangleF(left, top, width, height);
            this.InitWithDefNode(defnode);
            // Assigned after InitWithDefNode because that method copies defnode.m_text; this order
            // lets the text argument replace the template text.
            this.m_text = text;
        }

        #endregion Construction and Destruction

        /// <summary>
        /// Applies a new size and position for the links attached at a node when the size or position of the node has been changed
        /// </summary>
        internal void AdjustNodeLinks()
        {
            // Each link is handed this node through Adjust before its CalcRect runs, so the
            // recalculation sees the link after adjustment. Callers invoke this after every change
            // to m_rc or to the shape.
            foreach (Link link in this.m_aLinks)
            {
                link.Adjust(this);
                link.CalcRect();
            }
        }


        /// <summary>
        /// Builds a new StringFormat from an Alignment value. The word before the underscore sets
        /// the horizontal alignment (Left gives Near, Right gives Far, Center gives Center), and
        /// TOP, MIDDLE and BOTTOM give Near, Center and Far line alignment. Any other value falls
        /// back to centered in both directions. Trimming is copied from m_trimming. It differs from
        /// GetFormatDT only in honoring m_nTextLayoutMode, and it is used by DrawText and the text
        /// auto-size paths that take the text as an argument.
        /// </summary>
        private StringFormat GetAlignmentStr(Alrerel.Graph.Alignment alAlign)
        {
            StringFormat format = new StringFormat();
            switch (alAlign)
            {
                case Alrerel.Graph.Alignment.LeftJustifyTOP:
                    format.Alignment = StringAlignment.Near;
                    format.LineAlignment = StringAlignment.Near;
                    break;

                case Alrerel.Graph.Alignment.LeftJustifyMIDDLE:
                    format.Alignment = StringAlignment.Near;
                    format.LineAlignment = StringAlignment.Center;
                    break;

                case Alrerel.Graph.Alignment.LeftJustifyBOTTOM:
                    format.Alignment = StringAlignment.Near;
                    format.LineAlignment = StringAlignment.Far;
                    break;

                case Alrerel.Graph.Alignment.RightJustifyTOP:
                    format.Alignment = StringAlignment.Far;
                    format.LineAlignment = StringAlignment.Near;
                    break;

                case Alrerel.Graph.Alignment.RightJustifyMIDDLE:
                    format.Alignment = StringAlignment.Far;
                    format.LineAlignment = StringAlignment.Center;
                    break;

                case Alrerel.Graph.Alignment.RightJustifyBOTTOM:
                    format.Alignment = StringAlignment.Far;
                    format.LineAlignment = StringAlignment.Far;
                    break;

                case Alrerel.Graph.Alignment.CenterTOP:
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Near;
                    break;

                case Alrerel.Graph.Alignment.CenterMIDDLE:
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Center;
                    break;

                case Alrerel.Graph.Alignment.CenterBOTTOM:
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Far;
                    break;

                default:
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Center;
                    break;
            }
            format.Trimming = this.m_trimming;
            // Only the value 1 changes the flow: the text is laid out vertically and right to
            // left. Every other value keeps the default horizontal layout.
            if (this.m_nTextLayoutMode == 1)
                format.FormatFlags = StringFormatFlags.DirectionVertical | StringFormatFlags.DirectionRightToLeft;
            return format;
        }


        /// <summary>
        /// Adjusts the node's height based on the rendering of the <see cref="Node.Text"/> property.
        /// </summary>
        internal void AdjustNodeToTextVert()
        {
            // Recomputes only the node height so the wrapped text fits at the current width. The
            // usable width is the node minus the pen offset and the width margin; the text is
            // measured wrapped to that width, and the pen offset and margins are added back.
            // Example: a node 100x60, margins 10/10, pen offset 1: the inner area is 79x47; if the
            // text measures 30 high under CenterMIDDLE, the height becomes 30+1 = 31, plus
            // 2*(10*31/80) = 7.75, giving 38.75.
            string text = this.Text;
            if ((text != null) && (text.Length > 0))
            {
                Graphics gr = this.m_af.CreateGraphics();
                this.m_af.CoordinatesDeviceToWorld(gr);
                RectangleF rc = this.RC;
                // A non-zero m_nSizeExt replaces the measured pen offset from
                // QuadaRen.GetPicOffset.
                float nPicOffset = (this.m_nSizeExt == 0) ? QuadaRen.GetPicOffset(gr, 1f) : this.m_nSizeExt;
                // Inflating by -offset/2 on each side shrinks the width and height by the whole
                // offset, so a 100-wide node with offset 1 leaves 99.
                rc.Inflate((-nPicOffset / 2f), (-nPicOffset / 2f));
                // Margins are percentages of the current node size: 10% of a 100-wide node removes
                // 10 from each side.
                float width = (this.m_textMargin.Width * this.RC.Width) / 100f;
                float height = (this.m_textMargin.Height * this.RC.Height) / 100f;
                rc.Inflate(-width, -height);
                StringFormat formatStr = this.GetAlignmentStr(this.m_alignment);
                // The measured text height at the available wrap width (+1 so the last pixel does
                // not force a wrap).
                float textHeight = gr.MeasureString(text, this.m_font, (int)rc.Size.Width + 1, formatStr).Height;
                // For MIDDLE and BOTTOM alignments rc shrinks to the measured text height. The TOP
                // alignments have no case, so rc keeps the full inner height and the new node
                // height is rebuilt from that height rather than from the text.
                switch (this.m_alignment)
                {
                    case Alrerel.Graph.Alignment.LeftJustifyMIDDLE:
                    case Alrerel.Graph.Alignment.RightJustifyMIDDLE:
                    case Alrerel.Graph.Alignment.CenterMIDDLE:
                        rc.Y = Math.Max((rc.Top + rc.Bottom - textHeight) / 2f, rc.Top);
                        rc.Height = textHeight;
                        break;

                    case Alrerel.Graph.Alignment.LeftJustifyBOTTOM:
                    case Alrerel.Graph.Alignment.RightJustifyBOTTOM:
                    case Alrerel.Graph.Alignment.CenterBOTTOM:
                        rc.Y = Math.Max(rc.Bottom - textHeight, rc.Top);
                        rc.Height = textHeight;
                        break;
                }
                // The pen offset removed earlier is added back before the margins are restored.
                rc.Width += nPicOffset;
                rc.Height += nPicOffset;
                // Inverts the percentage margin. If a margin of m% of the final size W sits on
                // each side, the inner extent is W*(100-2m)/100, so each side is m*inner/(100-2m).
                // Example: m = 10 and inner = 80 give 10 per side and W = 100. At m >= 50 the
                // denominator would be zero or negative, so half the inner extent is used instead.
                float widthLeft = (this.m_textMargin.Width >= MaxTextMargin) ? (rc.Width / 2f) : ((this.m_textMargin.Width * rc.Width) / ((float)(100 - (2 * this.m_textMargin.Width))));
                float heightTop = (this.m_textMargin.Height < MaxTextMargin) ? ((this.m_textMargin.Height * rc.Height) / ((float)(100 - (2 * this.m_textMargin.Height)))) : (rc.Height / 2f);
                rc.Width += 2f * widthLeft;
                rc.Height += 2f * heightTop;
                gr.Dispose();
                // Only the height is written back; the node's location and width keep their
                // values.
                this.m_rc.Height = rc.Height;
            }
        }

        /// <summary>
        /// Adjusts the node's width based on the rendering of the <see cref="Node.Text"/> property.
        /// </summary>
        internal void AdjustNodeToTextHorz()
        {
            // Recomputes only the node width so the text fits on unwrapped lines. The text is
            // measured with the alignment format, the pen offset is added, and the margins are
            // restored by the same inverse formula. Example: text 70 wide, offset 1, width margin
            // 10: 71 + 2*(10*71/80) = 71 + 17.75 = 88.75.
            string text = this.Text;
            if ((text != null) && (text.Length > 0))
            {
                Graphics gr = this.m_af.CreateGraphics();
                this.m_af.CoordinatesDeviceToWorld(gr);
                StringFormat formatStr = this.GetAlignmentStr(this.m_alignment);
                // Measuring from a point origin gives no layout width, so lines break only at
                // explicit line breaks and the width is the longest line.
                SizeF size = gr.MeasureString(text, this.m_font, new PointF(0f, 0f), formatStr);
                float nPicOffset = (this.m_nSizeExt == 0) ? QuadaRen.GetPicOffset(gr, 1f) : this.m_nSizeExt;
                size.Width += nPicOffset;
                size.Height += nPicOffset;
                RectangleF rc = new RectangleF(this.RC.Location, size);
                // Same margin inversion as in AdjustNodeToTextVert. The height is computed for
                // symmetry, but only rc.Width reaches m_rc.
                float width = (this.m_textMargin.Width >= MaxTextMargin) ? (rc.Width / 2f) : ((this.m_textMargin.Width * rc.Width) / ((float)(100 - (2 * this.m_textMargin.Width))));
                float height = (this.m_textMargin.Height < MaxTextMargin) ? ((this.m_textMargin.Height * rc.Height) / ((float)(100 - (2 * this.m_textMargin.Height)))) : (rc.Height / 2f);
                rc.Width += 2f * width;
                rc.Height += 2f * height;
                gr.Dispose();
                // Only the width is written back; the location and height are unchanged.
                this.m_rc.Width = rc.Width;
            }
        }

        /// <summary>
        /// Adjusts the node's size base on its <see cref="Node.AutoSize"/> propery
        /// </summary>
        internal void AdjustNodeSize()
        {
            // Dispatches on m_autoSize. None and ImageToNode have no case here, so the rectangle
            // stays as it is. Each branch changes m_rc only; the callers handle links,
            // invalidation and the graph rectangle.
            switch (this.m_autoSize)
            {
                case Alrerel.Graph.AutoSize.NodeToImage:
                    this.AdjustNodeSizeToImage();
                    break;

                case Alrerel.Graph.AutoSize.NodeToText:
                    this.AdjustNodeSizeToText();
                    break;

                case Alrerel.Graph.AutoSize.NodeToTextHorz:
                    this.AdjustNodeToTextHorz();
                    break;

                case Alrerel.Graph.AutoSize.NodeToTextVert:
                    this.AdjustNodeToTextVert();
                    break;
            }
        }

        /// <summary>
        /// Adjusts node size (rc) to image.
        /// </summary>
        internal void AdjustNodeSizeToImage()
        {
            // Sizes the node to its image plus one pen width converted to world units, keeping the
            // top-left corner. image.Size is used without conversion; only the pen width goes
            // through DistanceDeviceToWorld. When GetImage returns null the rectangle stays
            // unchanged.
            Image image = this.GetImage(this.m_imageIndex);
            if (image != null)
            {
                SizeF size = image.Size;
                // A draw width of 0 is treated as 1 so the outline is still counted.
                float nDrawWidth = (this.m_drawWidth != 0) ? ((float)this.m_drawWidth) : 1f;
                Graphics gr = this.m_af.CreateGraphics();
                this.m_af.CoordinatesDeviceToWorld(gr);
                float nPicOffset = Misc.DistanceDeviceToWorld(gr, nDrawWidth);
                gr.Dispose();
                size.Width += nPicOffset;
                size.Height += nPicOffset;
                // RectangleF is a struct, so the rectangle is copied, resized and assigned back;
                // only the size changes.
                RectangleF rc = this.m_rc;
                rc.Size = size;
                this.m_rc = rc;
            }
        }

        /// <summary>
        /// Adjusts node size (rc) to text.
        /// </summary>
        internal void AdjustNodeSizeToText()
        {
            // Sizes the node in both directions to the unwrapped text, measured with GetFormatDT
            // (no vertical flags), plus the pen width in world units, plus the margins restored by
            // m*w/(100-2m). Example: text 60x14, pen width 1 maps to 1 world unit, margins 10/20:
            // 61x15, then width 61+2*(10*61/80) = 76.25 and height 15+2*(20*15/60) = 25. Null or
            // empty text leaves the node unchanged.
            if ((this.m_text != null) && (this.m_text.Length > 0))
            {
                Graphics gr = this.m_af.CreateGraphics();
                this.m_af.CoordinatesDeviceToWorld(gr);
                StringFormat formatStr = this.GetFormatDT();
                SizeF size = gr.MeasureString(this.m_text, this.m_font, new PointF(0f, 0f), formatStr);
                float nDrawWidth = (this.m_drawWidth != 0) ? ((float)this.m_drawWidth) : 1f;
                this.m_af.CoordinatesDeviceToWorld(gr);
                float nPicOffset = Misc.DistanceDeviceToWorld(gr, nDrawWidth);
                gr.Dispose();
                size.Width += nPicOffset;
                size.Height += nPicOffset;
                // The new rectangle keeps the current location from RC, so resizing grows the node
                // right and down.
                RectangleF rc = new RectangleF(this.RC.Location, size);
                // At or above MaxTextMargin the side padding is half the measured extent, so the
                // text occupies half of the final size.
                float width = (this.m_textMargin.Width < MaxTextMargin) ? ((this.m_textMargin.Width * rc.Width) / ((float)(100 - (2 * this.m_textMargin.Width)))) : (rc.Width / 2f);
                float height = (this.m_textMargin.Height < MaxTextMargin) ? ((this.m_textMargin.Height * rc.Height) / ((float)(100 - (2 * this.m_textMargin.Height)))) : (rc.Height / 2f);
                rc.Width += 2f * width;
                rc.Height += 2f * height;
                this.m_rc = rc;
            }
        }

        /// <summary>
        /// Mode node in in-place edition mode. If this item is not in graph it returns without doing anything.
        /// </summary>
        public void BeginEdit()
        {
            // Starts in-place editing through m_af.StartEdition only when Existing is true and no
            // in-place edition is already running; otherwise the call does nothing.
            if (base.Existing && !this.m_af.m_inPlaceEdition)
            {
                this.m_af.StartEdition(this);
            }
        }

        /// <summary>
        /// Clones this item
        /// </summary>
        /// <returns>Item instance that is the clone of the original item</returns>
        public object Clone()
        {
            // The parameterless constructor runs Init, so the clone starts with a fresh empty link
            // list and no parent before CloneProperties overwrites the appearance fields. Links,
            // parent and docking state are therefore not carried over.
            Node node = new Node();
            node.CloneProperties(this);
            return node;
        }

        /// <summary>
        /// Clone this item with node
        /// </summary>
        /// <param name="node">Original node </param>
        internal void CloneProperties(Node node)
        {
            // The shape and shadow are cloned, so editing the copy never changes the original's
            // shape or shadow object; the copies report their changes to this node.
            this.m_rc = new RectangleF(node.RC.Location, node.RC.Size);
            // Not copied: m_aLinks, the parent, dock and attachment style, owner draw, back mode
            // and the text layout mode; the target keeps its own values for those. Several fields
            // are assigned twice below with the same source value.
            this.m_hidden = node.m_hidden;
            this.m_transparent = node.m_transparent;
            this.m_gradient = node.m_gradient;
            this.m_labelEdit = node.m_labelEdit;
            // Cloning requires node.m_shape to be set; the copy is then subscribed so that its
            // changes reach this node's undo and invalidation handlers.
            this.m_shape = (Shape)node.m_shape.Clone();
            this.m_shape.BeforeChange += new Shape.BeforeChangeEventHandler(this.shape_BeforeChange);
            this.m_shape.AfterChange += new Shape.AfterChangeEventHandler(this.shape_AfterChange);
            this.m_dashStyle = node.m_dashStyle;
            this.m_drawWidth = node.m_drawWidth;
            this.m_autoSize = node.m_autoSize;
            this.m_alignment = node.m_alignment;
            this.m_imagePosition = node.m_imagePosition;
            this.m_trimming = node.m_trimming;
            this.m_drawColor = node.m_drawColor;
            this.m_textColor = node.m_textColor;
            this.m_fillColor = node.m_fillColor;
            this.m_gradientColor = node.m_gradientColor;
            this.m_gradientMode = node.m_gradientMode;
            this.m_font = node.m_font;
            this.m_text = node.m_text;
            this.m_tooltip = node.m_tooltip;
            this.m_tag = node.m_tag;
            this.m_imageIndex = node.m_imageIndex;
            this.m_imageLocation = node.m_imageLocation;
            this.m_xMoveable = node.m_xMoveable;
            this.m_yMoveable = node.m_yMoveable;
            this.m_xSizeable = node.m_xSizeable;
            this.m_ySizeable = node.m_ySizeable;
            this.m_inLinkable = node.m_inLinkable;
            this.m_outLinkable = node.m_outLinkable;
            this.m_selectable = node.m_selectable;
            this.m_logical = node.m_logical;
            this.m_textMargin = node.m_textMargin;
            this.m_Shadow = (Shadow)node.m_Shadow.Clone();
            this.m_Shadow.BeforeChange += new Shadow.BeforeChangeEventHandler(this.shadow_BeforeChange);
            this.m_Shadow.AfterChange += new Shadow.AfterChangeEventHandler(this.shadow_AfterChange);
            this.m_dashStyle = node.m_dashStyle;
            this.m_drawWidth = node.m_drawWidth;
            this.m_drawColor = node.m_drawColor;
            this.TextColor = node.m_textColor;
            this.m_font = node.m_font;
            this.m_text = node.m_text;
            this.m_tooltip = node.m_tooltip;
            this.m_sUrl = node.m_sUrl;
            this.m_tag = node.m_tag;
            this.m_selectable = node.m_selectable;
            this.m_logical = node.m_logical;
            this.m_bHighlightChildren = node.m_bHighlightChildren;
            this.m_bRemoveChildren = node.m_bRemoveChildren;
        }

        /// <summary>
        /// Deletes all links from node but do not dispose the links!!! The deleted links are still linked to the items they were linked before the deletion.
        /// </summary>
        /// <param name="type">Defines which links should be deleted: InLinks,OutLinks or all the links</param>
        internal void DeleteLinks(LinksCollection.Type type)
        {
            // Opens an undo group only when undo is possible and no group is already current, so
            // that a caller's surrounding group absorbs these removals instead.
            bool bOwnGroup = m_af.m_undo.CanUndoRedo && !this.m_af.m_undo.IsCurrentActionGroup();
            if (bOwnGroup)
            {
                this.m_af.m_undo.BeginActionInternal(Action.ClearNodes);
            }
            // Iterates backwards so that, if RemoveLink shrinks m_aLinks, the indices still to
            // visit stay valid.
            for (int i = this.m_aLinks.Count - 1; i >= 0; i--)
            {
                Link link = (Link)this.m_aLinks[i];
                // A reflexive link whose m_flag is clear is only marked on this visit and skipped.
                // A later visit with the flag set reaches the switch, so a reflexive link that is
                // listed twice is removed once.
                if (link.Reflexive && !link.m_flag)
                {
                    link.m_flag = true;
                }
                else
                {
                    // In removes links whose destination is this node, Out removes links whose
                    // origin is this node, and InOut removes every link. A reflexive link matches
                    // both In and Out.
                    switch (type)
                    {
                        case LinksCollection.Type.In:
                            if (link.m_dst == this)
                            {
                                this.m_af.RemoveLink(link);
                            }
                            continue;

                        case LinksCollection.Type.Out:
                            if (link.m_org == this)
                            {
                                this.m_af.RemoveLink(link);
                            }
                            continue;

                        case LinksCollection.Type.InOut:
                            // Every link reaching this case is removed regardless of its
                            // direction.
                            this.m_af.RemoveLink(link);
                            continue;

                        default:
                            continue;
                    }
                }
            }
            // The group is closed only if this method opened it. The changed counter is then
            // raised once for the whole batch.
            if (bOwnGroup)
            {
                this.m_af.m_undo.EndActionInternal();
                this.m_af.IncrementChangedFlag(1);
            }
        }

        /// <summary>
        /// Draw the text
        /// </summary>
        /// <param name="grfx">Graphics object</param>
        /// <param name="flags">Parts of the node to draw</param>
        internal void DrawText(Graphics grfx, NodeDrawFlags flags)
        {
            // Draws the image and the text, each only if present and requested in flags. Both are
            // clipped to the node rectangle inset by half the pen width. With only one of them
            // present, that element gets its own rectangle; with both, GetTextAndImageRectangles
            // places them together. The graphics state is saved and restored around the clip, and
            // the image is drawn before the text so the text stays on top.
            string text = this.Text;
            bool bdrText = (((text != null) &&
                           (text.Length > 0)) &&
                           ((flags & NodeDrawFlags.Text) == NodeDrawFlags.Text));
            // GetImage yields null when m_imageIndex is out of range, which also disables the
            // image part.
            Image image = this.GetImage(this.m_imageIndex);
            bool bImage = (image != null) && ((flags & NodeDrawFlags.Image) == NodeDrawFlags.Image);
            if (bdrText || bImage)
            {
                RectangleF rcClip = this.RC;
                // A draw width of 0 falls back to QuadaRen.GetPicOffset for one unit. Shrinking by
                // half that width on each side keeps text and image inside the inner edge of the
                // outline stroke.
                float nPicOffsetE = (this.m_drawWidth != 0) ? ((float)this.m_drawWidth) : QuadaRen.GetPicOffset(grfx, 1f);
                rcClip.Inflate((-nPicOffsetE / 2f), (-nPicOffsetE / 2f));
                RectangleF rcText = RectangleF.Empty;
                RectangleF rcImage = RectangleF.Empty;
                // Exactly one of the two is present here, so the matching single-element layout is
                // used.
                if (!bImage || !bdrText)
                {
                    if (bImage)
                    {
                        rcImage = this.GetImageRectangle(grfx, rcClip, image);
                    }
                    else if (bdrText)
                    {
                        rcText = this.GetTextRectangle(grfx, rcClip, text);
                    }
                }
                else
                {
                    // Both are present; this overload measures the given text and positions the
                    // image relative to it.
                    this.GetTextAndImageRectangles(grfx, ref rcText, ref rcImage, rcClip, text, image);
                }
                // The state is saved so that SetClip can be undone by the matching Restore at the
                // end.
                GraphicsState gs = grfx.Save();
                grfx.SetClip(rcClip);
                // An image rectangle with zero width or height is skipped.
                if (bImage && (rcImage.Width > 0) && (rcImage.Height > 0))
                {
                    // When m_af reports one-pixel units, the rectangle is rounded to whole units
                    // before drawing.
                    if (!this.m_af.IsOnePixelUnit)
                    {
                        grfx.DrawImage(image, rcImage);
                    }
                    else
                    {
                        grfx.DrawImage(image, Rectangle.Round(rcImage));
                    }
                }
                if (bdrText)
                {
                    StringFormat formatStr = this.GetAlignmentStr(this.m_alignment);
                    // With trimming on, the text rectangle is cut to a whole number of lines so
                    // trimming applies at the last line that fits. Example: a height of 50 with a
                    // line height of 14 keeps 3 lines, giving 42.
                    if (m_trimming != StringTrimming.None)
                    {
                        float nHeight = m_font.GetHeight(grfx);
                       
                        rcText.Height =  (int)(rcText.Height/nHeight)* nHeight ; 
                    }
                    // A new brush is created for each call and disposed right after the string is
                    // drawn.
                    Brush brText = new SolidBrush(m_textColor);
                    grfx.DrawString(text, m_font, brText, rcText, formatStr);
                    brText.Dispose();
                }
                // Restores the clip and transform that were saved before drawing.
                grfx.Restore(gs);
            }
        }

        /// <summary>
        /// Draw the node on the Graph raster
        /// </summary>
        /// <param name="grfx">Graphics object</param>
        internal override void Draw(Graphics grfx)
        {
            // Without owner draw, every part is requested. An owner-draw handler returning 0
            // suppresses the node entirely.
            NodeDrawFlags flags = this.m_ownerDraw ? this.m_af.GetNodeDrawFlags(grfx, this) :
                NodeDrawFlags.Shadow | NodeDrawFlags.Fill | NodeDrawFlags.Shape | NodeDrawFlags.Image | NodeDrawFlags.Text;
            // Nothing at all is drawn when the resulting flags are zero.
            if (flags != 0)
            {
                // The same path from the shape serves the shadow, the fill and the outline. A
                // Custom shape without a custom path skips the shadow and fill, and a null path
                // skips the fill and outline.
                GraphicsPath path = this.m_shape.GetPathOfShape(this.m_rc);
                // The shadow needs its flag, a shadow style other than None, and a node that is
                // not transparent.
                if (((flags & NodeDrawFlags.Shadow) == NodeDrawFlags.Shadow) && (this.m_Shadow.m_style != ShadowStyle.None) && !this.m_transparent)
                {
                    if ((this.m_shape.m_style != ShapeStyle.Custom) || (this.m_shape.m_customGraphicsPath != null))
                    {
                        // When the fill is drawn next it covers the overlap, so the shadow is
                        // painted plainly. Without a fill, the node's own region is excluded from
                        // the clip so the shadow does not show through the unfilled interior.
                        if ((flags & NodeDrawFlags.Fill) == NodeDrawFlags.Fill)
                        {
                            this.m_Shadow.Draw(grfx, path, true, 0f);
                        }
                        else
                        {
                            // The saved state is restored after the excluded clip so later drawing
                            // is not clipped.
                            GraphicsState gstate = grfx.Save();
                            grfx.SetClip(new Region(path), CombineMode.Exclude);
                            this.m_Shadow.Draw(grfx, path, true, 0f);
                            grfx.Restore(gstate);
                        }
                    }
                }
                // Filling requires the fill flag, a path, and a shape that is not Custom or has a
                // custom path.
                if ((((flags & NodeDrawFlags.Fill) == NodeDrawFlags.Fill) && (path != null)) && ((this.m_shape.m_style != ShapeStyle.Custom) || (this.m_shape.m_customGraphicsPath != null)))
                {
                    if (!this.m_transparent)
                    {
                        if (this.m_gradient)
                        {
                            // A gradient brush needs a rectangle with positive width and height,
                            // so an empty node rectangle gets no gradient fill at all.
                            if (!this.m_rc.IsEmpty)
                            {
                                LinearGradientBrush br = new LinearGradientBrush(this.m_rc, this.m_fillColor, this.m_gradientColor, this.m_gradientMode);
                                grfx.FillPath(br, path);
                                br.Dispose();
                            }
                        }
                        else
                        {
                            Brush brFill = new SolidBrush(this.m_fillColor);
                            grfx.FillPath(brFill, path);
                            brFill.Dispose();
                        }
                    }
                    else
                    {
                        // A transparent node still fills its path, but with a transparent brush,
                        // so no visible color is painted.
                        grfx.FillPath(Brushes.Transparent, path);
                    }
                }
                // The pen width is the draw width, or one unit from QuadaRen.GetPicOffset when the
                // draw width is 0.
                float nPicOffset = (this.m_drawWidth != 0) ? ((float)this.m_drawWidth) : QuadaRen.GetPicOffset(grfx, 1f);
                if (((flags & NodeDrawFlags.Shape) == NodeDrawFlags.Shape) && (path != null))
                {
                    Pen pn = new Pen(this.m_drawColor);
                    pn.Width = nPicOffset;
                    pn.DashStyle = this.m_dashStyle;

                    // The four RectEdge styles ignore the path and draw a 3D border around the
                    // rounded node rectangle in device coordinates. Every other style strokes the
                    // path with the configured pen.
                    switch (m_shape.Style)
                    {
                        case ShapeStyle.RectEdgeBump:
                        case ShapeStyle.RectEdgeEtched:
                        case ShapeStyle.RectEdgeRaised:
                        case ShapeStyle.RectEdgeSunken:
                            // The border is drawn from the node rectangle rounded to integers and
                            // adjusted by QuadaRen.GetFrameRect.
                            Rectangle rect = Rectangle.Round(this.RC);
                            rect = QuadaRen.GetFrameRect(grfx, rect);
                            Border3DStyle myStyle = Border3DStyle.Bump;
                            switch (m_shape.Style)
                            {
                                case ShapeStyle.RectEdgeBump:
                                    myStyle = Border3DStyle.Bump; break;
                                case ShapeStyle.RectEdgeEtched:
                                    myStyle = Border3DStyle.Etched; break;
                                case ShapeStyle.RectEdgeSunken:
                                    myStyle = Border3DStyle.Sunken; break;
                                case ShapeStyle.RectEdgeRaised:
                                    myStyle = Border3DStyle.Raised; break;
                            }
                            GraphicsState gs = grfx.Save();
                            // ControlPaint works in device units, so the transform is switched for
                            // the call and restored afterwards.
                            this.m_af.CoordinatesWorldToDevice(grfx);
                            ControlPaint.DrawBorder3D(grfx, rect, myStyle);
                            grfx.Restore(gs);
                            break;
                        default:
                            grfx.DrawPath(pn, path);
                            break;
                    }
                    pn.Dispose();
                }
                // Text and image are drawn last so they sit above the fill and the outline.
                this.DrawText(grfx, flags);
            }
        }

        /// <summary>
        /// Draw selection frame around the <see cref="Node"/> object
        /// </summary>
        /// <param name="grfx"></param>
        internal void DrawSelectionFrame(Graphics grfx)
        {
            // The inner rectangle is the node in device units and the outer one is that rectangle
            // inflated by m_selGrabSize on every side. The transform is switched to device units
            // for ControlPaint and back to world units afterwards, so callers keep drawing in
            // world coordinates.
            Rectangle rcInside = Rectangle.Round(Misc.RectFWorldToDevice(grfx, this.m_rc));
            Rectangle rcOutside = new Rectangle(rcInside.Location, rcInside.Size);
            rcOutside.Inflate(this.m_af.m_selGrabSize, this.m_af.m_selGrabSize);
            // Must come after RectFWorldToDevice, which needs the world transform still active to
            // convert m_rc.
            this.m_af.CoordinatesWorldToDevice(grfx);
            ControlPaint.DrawSelectionFrame(grfx, false, rcOutside, rcInside, this.m_af.BackColor);
            this.m_af.CoordinatesDeviceToWorld(grfx);
        }

        /// <summary>
        /// End in-place edition of node.
        /// </summary>
        /// <param name="cancel">if true the changes made to label are not accepted</param>
        /// <remarks>This function applies only under windows.</remarks>
        public void EndEdit(bool cancel)
        {
            // Only when Existing is true. The cancel argument is inverted, so StopEdition receives
            // true when the edited label should be kept.
            if (base.Existing)
            {
                this.m_af.StopEdition(this, !cancel);
            }
        }
        /// <summary>
        /// Same mapping from Alignment to StringFormat as GetAlignmentStr, without the vertical
        /// layout flags. Used by AdjustNodeSizeToText and by the layout overloads that read m_text
        /// directly.
        /// </summary>
        private StringFormat GetFormatDT()
        {
            StringFormat format = new StringFormat();
            switch (this.m_alignment)
            {
                case Alrerel.Graph.Alignment.LeftJustifyTOP:
                    format.Alignment = StringAlignment.Near;
                    format.LineAlignment = StringAlignment.Near;
                    break;

                case Alrerel.Graph.Alignment.LeftJustifyMIDDLE:
                    format.Alignment = StringAlignment.Near;
                    format.LineAlignment = StringAlignment.Center;
                    break;

                case Alrerel.Graph.Alignment.LeftJustifyBOTTOM:
                    format.Alignment = StringAlignment.Near;
                    format.LineAlignment = StringAlignment.Far;
                    break;

                case Alrerel.Graph.Alignment.RightJustifyTOP:
                    format.Alignment = StringAlignment.Far;
                    format.LineAlignment = StringAlignment.Near;
                    break;

                case Alrerel.Graph.Alignment.RightJustifyMIDDLE:
                    format.Alignment = StringAlignment.Far;
                    format.LineAlignment = StringAlignment.Center;
                    break;

                case Alrerel.Graph.Alignment.RightJustifyBOTTOM:
                    format.Alignment = StringAlignment.Far;
                    format.LineAlignment = StringAlignment.Far;
                    break;

                case Alrerel.Graph.Alignment.CenterTOP:
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Near;
                    break;

                case Alrerel.Graph.Alignment.CenterMIDDLE:
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Center;
                    break;

                case Alrerel.Graph.Alignment.CenterBOTTOM:
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Far;
                    break;

                default:
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Center;
                    break;
            }
            format.Trimming = this.m_trimming;
            return format;
        }

        /// <summary>
        /// Get the points of handles
        /// </summary>
        /// <param name="grfx">Graphics object</param>
        /// <returns>Points of handles in array</returns>
        internal PointF[] GetHandlePoints(Graphics grfx)
        {
            // Returns nine handle positions in device coordinates, around the node inflated by
            // half a grab size. Order: 0 top-left, 1 top-center, 2 top-right, 3 middle-left, 4
            // middle-right, 5 bottom-left, 6 bottom-center, 7 bottom-right, 8 center. Example: a
            // node (10,10,100,50) with a grab size of 6 world units becomes (7,7,106,56), giving
            // point 1 at (60,7) and point 8 at (60,35).
            SizeF size = new SizeF((float)this.m_af.m_selGrabSize, (float)this.m_af.m_selGrabSize);
            size = Misc.SizeDeviceToWorld(grfx, size);
            // The array has nine slots, so the center handle is always included after the eight
            // edge handles.
            PointF[] points = new PointF[9];
            RectangleF rect = new RectangleF(RC.Location, RC.Size);
            // Inflating by half the grab size on each side widens the rectangle by one grab size
            // in total.
            rect.Inflate(size.Width / 2f, size.Height / 2f);
            points[0].X = rect.Left;
            points[0].Y = rect.Top;
            points[1].X = (rect.Left + rect.Right) / 2f;
            points[1].Y = rect.Top;
            points[2].X = rect.Right;
            points[2].Y = rect.Top;
            points[3].X = rect.Left;
            points[3].Y = (rect.Top + rect.Bottom) / 2f;
            points[4].X = rect.Right;
            points[4].Y = (rect.Top + rect.Bottom) / 2f;
            points[5].X = rect.Left;
            points[5].Y = rect.Bottom;
            points[6].X = (rect.Left + rect.Right) / 2f;
            points[6].Y = rect.Bottom;
            points[7].X = rect.Right;
            points[7].Y = rect.Bottom;
            points[8].X = (rect.Left + rect.Right) / 2f;
            points[8].Y = (rect.Top + rect.Bottom) / 2f;
            // Converts the world points to device coordinates in place before returning them.
            grfx.TransformPoints(CoordinateSpace.Device, CoordinateSpace.World, points);
            return points;
        }

        /// <summary>
        /// Gets the image associated with this node
        /// </summary>
        /// <param name="imageIndex">index of the image</param>
        /// <returns>the image</returns>
        private Image GetImage(int imageIndex)
        {
            // A bounds check on m_af.m_icImages: negative indices, including the default -1, and
            // indices at or beyond Count give null.
            Image bmp = null;
            if ((imageIndex >= 0) && (imageIndex < this.m_af.m_icImages.Count))
            {
                bmp = this.m_af.m_icImages[imageIndex].Image;
            }
            return bmp;
        }

        /// <summary>
        /// Gets the rectangle where the image will be drawn
        /// </summary>
        /// <param name="grfx">Graphics object</param>
        /// <param name="rcClip">Rectangle where image should be constrained</param>
        /// <param name="image">image</param>
        /// <returns>Rectangle where the image will be drawn</returns>
        internal RectangleF GetImageRectangle(Graphics grfx, RectangleF rcClip, Image image)
        {
            // Places the image inside the clip rectangle, but only for AutoSize None or
            // NodeToText; for every other auto-size value the whole clip rectangle is returned.
            // The image size is converted from device to page units, and the position selects an
            // offset within the clip. Example with CenterMiddle: a clip of (0,0,100,60) and a
            // 20x20 image give (40,20,20,20).
            RectangleF frc = rcClip;
            switch (this.m_autoSize)
            {
                case Alrerel.Graph.AutoSize.None:
                case Alrerel.Graph.AutoSize.NodeToText:
                    {
                        //
                        // Position the image in the frame.
                        //
                        SizeF imgSize = new SizeF(image.Size.Width, (float)image.Size.Height);
                        // Converts the image size from device to page units before placement.
                        imgSize = Misc.SizeDeviceToPage(grfx, imgSize);
                        frc.Width = imgSize.Width;
                        frc.Height = imgSize.Height;
                        switch (m_imagePosition)
                        {
                            case Alrerel.Graph.ImagePosition.LeftTop:
                                break;
                            case Alrerel.Graph.ImagePosition.LeftMiddle:
                                frc.Y += rcClip.Height / 2f - frc.Height / 2f;
                                break;
                            case Alrerel.Graph.ImagePosition.LeftBottom:
                                frc.Y += rcClip.Height - frc.Height;
                                break;
                            case Alrerel.Graph.ImagePosition.RightTop:
                                frc.X += rcClip.Width - frc.Width;
                                break;
                            case Alrerel.Graph.ImagePosition.RightMiddle:
                                frc.X += rcClip.Width - frc.Width;
                                frc.Y += rcClip.Height / 2f - frc.Height / 2f;
                                break;
                            case Alrerel.Graph.ImagePosition.RightBottom:
                                frc.X += rcClip.Width - frc.Width;
                                frc.Y += rcClip.Height - frc.Height;
                                break;
                            case Alrerel.Graph.ImagePosition.CenterTop:
                                frc.X += rcClip.Width / 2f - frc.Width / 2f;
                                break;
                            case Alrerel.Graph.ImagePosition.CenterMiddle:
                                frc.X += rcClip.Width / 2f - frc.Width / 2f;
                                frc.Y += rcClip.Height / 2f - frc.Height / 2f;
                                break;
                            case Alrerel.Graph.ImagePosition.CenterBottom:
                                frc.X += rcClip.Width / 2f - frc.Width / 2f;
                                frc.Y += rcClip.Height - frc.Height;
                                break;
                            // RelativeToText centers the image and then clamps its top between the
                            // clip's top and bottom edges.
                            case Alrerel.Graph.ImagePosition.RelativeToText:
                                {
                                    frc.X += rcClip.Width / 2f - frc.Width / 2f;
                                    frc.Y += rcClip.Height / 2f - frc.Height / 2f;
                                    frc.Y = Math.Min(Math.Max(frc.Y, rcClip.Top), rcClip.Bottom);
                                    break;
                                }
                            // Custom ignores the clip and places the image at m_imageLocation
                            // relative to the node's top-left corner.
                            case Alrerel.Graph.ImagePosition.Custom:
                                frc.X = m_imageLocation.X + this.RC.Left;
                                frc.Y = m_imageLocation.Y + this.RC.Top;
                                break;
                        }
                    }
                    break;

                // With other auto-size values the image keeps the full clip rectangle.
                default:
                    break;
            }
            return frc;
        }

        /// <summary>
        /// Get a reference to node, if the reference exists, which is connected via trough a given link
        /// </summary>
        /// <param name="link"><see cref="Link"/> object</param>
        /// <returns>Returns the other connected <see cref="Node"/> node instance</returns>
        public Node GetLinkedNode(Link link)
        {
            // Returns the node at the other end of link: the destination if this node is the
            // origin, otherwise the origin if this node is the destination. A null link or a link
            // that touches neither end gives null. For a reflexive link the origin test matches
            // first and this node is returned.
            Node node = null;
            if (link != null)
            {
                if (link.m_org == this)
                {
                    return link.m_dst;
                }
                if (link.m_dst == this)
                {
                    node = link.m_org;
                }
            }
            return node;
        }

        /// <summary>
        /// Returns a new graphics path of the node's shape outline
        /// </summary>
        /// <returns>GraphicsPath object</returns>
        public GraphicsPath GetPath()
        {
            // Builds the path from the shape for the current m_rc; Draw builds the same path for
            // fill and outline.
            return this.m_shape.GetPathOfShape(this.m_rc);
        }

        /// <summary>
        /// Gets text and image rectangles
        /// </summary>
        /// <param name="grfx">Graphics object</param>
        /// <param name="rcText">Receives the text rectangle</param>
        /// <param name="rcImage">Receives the image rectangle</param>
        /// <param name="rcClip">Rectangle where text and image should be constrained</param>
        /// <param name="image">image</param>
        internal void GetTextAndImageRectangles(Graphics grfx, ref RectangleF rcText, ref RectangleF rcImage, RectangleF rcClip, Image image)
        {
            // Text and image layout for this node's own m_text, using GetFormatDT. The text
            // rectangle is the clip minus the percentage margins, and the measured text height
            // decides both the image offset for RelativeToText and the vertical text placement.
            // The image positions apply only for AutoSize None and NodeToText. The overload taking
            // a text argument differs in that it uses GetAlignmentStr, handles all four text
            // auto-size modes and converts the image size with QuadaRen.GetFrameSizeF.
            rcText = rcClip;
            rcImage = rcClip;
            // Margins are taken as a percentage of the full node size (RC), not of the clip.
            float width = (this.m_textMargin.Width * this.RC.Width) / 100f;
            float height = (this.m_textMargin.Height * this.RC.Height) / 100f;
            rcText.Inflate(-width, -height);
            // Measured with the height limit of rcText, so the value does not exceed the available
            // height.
            float frcTextHeight = grfx.MeasureString(this.m_text, this.m_font, rcText.Size, this.GetFormatDT()).Height;
            // Positions are offsets within rcClip, so LeftTop needs no case: it keeps the clip's
            // top-left corner.
            switch (this.m_autoSize)
            {
                case Alrerel.Graph.AutoSize.None:
                case Alrerel.Graph.AutoSize.NodeToText:
                    {
                        SizeF imgSize = new SizeF(image.Size.Width, (float)image.Size.Height);
                        imgSize = Misc.SizeDeviceToPage(grfx, imgSize);
                        rcImage.Width = imgSize.Width;
                        rcImage.Height = imgSize.Height;
                        switch (m_imagePosition)
                        {
                            case Alrerel.Graph.ImagePosition.LeftMiddle:
                                rcImage.Y += rcClip.Height / 2f - rcImage.Height / 2f;
                                break;
                            case Alrerel.Graph.ImagePosition.LeftBottom:
                                rcImage.Y += rcClip.Height - rcImage.Height;
                                break;
                            case Alrerel.Graph.ImagePosition.RightTop:
                                rcImage.X += rcClip.Width - rcImage.Width;
                                break;
                            case Alrerel.Graph.ImagePosition.RightMiddle:
                                rcImage.X += rcClip.Width - rcImage.Width;
                                rcImage.Y += rcClip.Height / 2f - rcImage.Height / 2f;
                                break;
                            case Alrerel.Graph.ImagePosition.RightBottom:
                                rcImage.X += rcClip.Width - rcImage.Width;
                                rcImage.Y += rcClip.Height - rcImage.Height;
                                break;
                            case Alrerel.Graph.ImagePosition.CenterTop:
                                rcImage.X += rcClip.Width / 2f - rcImage.Width / 2f;
                                break;
                            case Alrerel.Graph.ImagePosition.CenterMiddle:
                                rcImage.X += rcClip.Width / 2f - rcImage.Width / 2f;
                                rcImage.Y += rcClip.Height / 2f - rcImage.Height / 2f;
                                break;
                            case Alrerel.Graph.ImagePosition.CenterBottom:
                                rcImage.X += rcClip.Width / 2f - rcImage.Width / 2f;
                                rcImage.Y += rcClip.Height - rcImage.Height;
                                break;
                            case Alrerel.Graph.ImagePosition.RelativeToText:
                                {
                                    rcImage.X += rcClip.Width / 2f - rcImage.Width / 2f;
                                    // RelativeToText centers the image horizontally and places it
                                    // so that the image and the text together are vertically
                                    // centered. Example: a clip 100 high, text 20 high and an
                                    // image 30 high give an image top of 50 - 10 - 15 = 25.
                                    rcImage.Y += rcClip.Height / 2f - frcTextHeight / 2f - rcImage.Height / 2f;
                                    rcImage.Y = Math.Min(Math.Max(rcImage.Y, rcClip.Top), rcClip.Bottom);
                                    break;
                                }
                            case Alrerel.Graph.ImagePosition.Custom:
                                rcImage.X = m_imageLocation.X + this.RC.Left;
                                rcImage.Y = m_imageLocation.Y + this.RC.Top;
                                break;
                        }
                    }
                    break;

                default:
                    break;
            }
            // Final vertical placement of the text, and for TOP alignments a correction to the
            // image.
            switch (this.m_alignment)
            {
                case Alrerel.Graph.Alignment.LeftJustifyTOP:
                case Alrerel.Graph.Alignment.RightJustifyTOP:
                case Alrerel.Graph.Alignment.CenterTOP:
                    // Only with AutoSize None and RelativeToText is the image pushed below the
                    // text height and clamped into rcText; the text rectangle keeps its full
                    // height starting at the top.
                    if ((this.m_autoSize == AutoSize.None) && (m_imagePosition == ImagePosition.RelativeToText))
                    {
                        rcImage.Y += frcTextHeight;
                        rcImage.Y = Math.Min(Math.Max(rcImage.Y, rcText.Top), rcText.Bottom);
                    }
                    break;
                case Alrerel.Graph.Alignment.LeftJustifyMIDDLE:
                case Alrerel.Graph.Alignment.RightJustifyMIDDLE:
                case Alrerel.Graph.Alignment.CenterMIDDLE:
                    {
                        // With None and RelativeToText the text is moved down by half the image
                        // height. Continuing the example above (clip 0..100, text 20, image 30),
                        // the text top is (100 - 20 + 30)/2 = 55, just below the image that ends
                        // at 55.
                        float nOffsetY = ((this.m_autoSize == AutoSize.None) && (m_imagePosition == ImagePosition.RelativeToText)) ? rcImage.Height : 0f;
                        rcText.Y = Math.Max(((rcText.Top + rcText.Bottom) - frcTextHeight + nOffsetY) / 2f, rcText.Top);
                        rcText.Height = frcTextHeight;
                        break;
                    }
                case Alrerel.Graph.Alignment.LeftJustifyBOTTOM:
                case Alrerel.Graph.Alignment.RightJustifyBOTTOM:
                case Alrerel.Graph.Alignment.CenterBOTTOM:
                    {
                        rcText.Y = Math.Max(rcText.Bottom - frcTextHeight, rcText.Top);
                        rcText.Height = frcTextHeight;
                        break;
                    }
            }
        }

        /// <summary>
        /// The overload DrawText uses: it measures the text passed in, formats with GetAlignmentStr
        /// (so the vertical layout mode affects the measurement), and applies image positions for
        /// None, NodeToText, NodeToTextHorz and NodeToTextVert. The placement rules otherwise match
        /// the overload above.
        /// </summary>
        internal void GetTextAndImageRectangles(Graphics grfx, ref RectangleF rcText, ref RectangleF rcImage, RectangleF rcClip, string text, Image image)
        {
            rcText = rcClip;
            rcImage = rcClip;
            float width = (this.m_textMargin.Width * this.RC.Width) / 100f;
            float height = (this.m_textMargin.Height * this.RC.Height) / 100f;
            rcText.Inflate(-width, -height);
            // The same format is used for measuring here and for drawing in DrawText, so the
            // measured height matches what is drawn.
            StringFormat formatStr = this.GetAlignmentStr(this.m_alignment);
            float frcTextHeight = grfx.MeasureString(text, this.m_font, rcText.Size, formatStr).Height;
            switch (this.m_autoSize)
            {
                case Alrerel.Graph.AutoSize.None:
                case Alrerel.Graph.AutoSize.NodeToText:
                case Alrerel.Graph.AutoSize.NodeToTextHorz:
                case Alrerel.Graph.AutoSize.NodeToTextVert:
                    {
                        SizeF imgSize = new SizeF(image.Size.Width, (float)image.Size.Height);
                        // The image size is converted with QuadaRen.GetFrameSizeF here, rather
                        // than with Misc.SizeDeviceToPage as in the other layout methods.
                        imgSize = QuadaRen.GetFrameSizeF(grfx, imgSize);
                        rcImage.Width = imgSize.Width;
                        rcImage.Height = imgSize.Height;
                        switch (m_imagePosition)
                        {
                            case Alrerel.Graph.ImagePosition.LeftMiddle:
                                rcImage.Y += rcClip.Height / 2f - rcImage.Height / 2f;
                                break;
                            case Alrerel.Graph.ImagePosition.LeftBottom:
                                rcImage.Y += rcClip.Height - rcImage.Height;
                                break;
                            case Alrerel.Graph.ImagePosition.RightTop:
                                rcImage.X += rcClip.Width - rcImage.Width;
                                break;
                            case Alrerel.Graph.ImagePosition.RightMiddle:
                                rcImage.X += rcClip.Width - rcImage.Width;
                                rcImage.Y += rcClip.Height / 2f - rcImage.Height / 2f;
                                break;
                            case Alrerel.Graph.ImagePosition.RightBottom:
                                rcImage.X += rcClip.Width - rcImage.Width;
                                rcImage.Y += rcClip.Height - rcImage.Height;
                                break;
                            case Alrerel.Graph.ImagePosition.CenterTop:
                                rcImage.X += rcClip.Width / 2f - rcImage.Width / 2f;
                                break;
                            case Alrerel.Graph.ImagePosition.CenterMiddle:
                                rcImage.X += rcClip.Width / 2f - rcImage.Width / 2f;
                                rcImage.Y += rcClip.Height / 2f - rcImage.Height / 2f;
                                break;
                            case Alrerel.Graph.ImagePosition.CenterBottom:
                                rcImage.X += rcClip.Width / 2f - rcImage.Width / 2f;
                                rcImage.Y += rcClip.Height - rcImage.Height;
                                break;
                            case Alrerel.Graph.ImagePosition.RelativeToText:
                                {
                                    rcImage.X += rcClip.Width / 2f - rcImage.Width / 2f;
                                    // Example: a clip 80 high, text 16, image 24: the image top is
                                    // 40 - 8 - 12 = 20 above the clip top, and the result is
                                    // clamped into the clip.
                                    rcImage.Y += rcClip.Height / 2f - frcTextHeight / 2f - rcImage.Height / 2f;
                                    rcImage.Y = Math.Min(Math.Max(rcImage.Y, rcClip.Top), rcClip.Bottom);
                                    break;
                                }
                            case Alrerel.Graph.ImagePosition.Custom:
                                {
                                    rcImage.X = m_imageLocation.X + this.RC.Left;
                                    rcImage.Y = m_imageLocation.Y + this.RC.Top;
                                    break;
                                }
                        }
                    }
                    break;

                default:
                    break;
            }
            switch (this.m_alignment)
            {
                case Alrerel.Graph.Alignment.LeftJustifyTOP:
                case Alrerel.Graph.Alignment.RightJustifyTOP:
                case Alrerel.Graph.Alignment.CenterTOP:
                    if ((this.m_autoSize == AutoSize.None) && (m_imagePosition == ImagePosition.RelativeToText))
                    {
                        rcImage.Y += frcTextHeight;
                        rcImage.Y = Math.Min(Math.Max(rcImage.Y, rcText.Top), rcText.Bottom);
                    }
                    break;

                case Alrerel.Graph.Alignment.LeftJustifyMIDDLE:
                case Alrerel.Graph.Alignment.RightJustifyMIDDLE:
                case Alrerel.Graph.Alignment.CenterMIDDLE:
                    {
                        // The same offset rule as the other overload: half of the image height is
                        // added to the text's centered position only for None with RelativeToText.
                        float nOffsetY = ((this.m_autoSize == AutoSize.None) && (m_imagePosition == ImagePosition.RelativeToText)) ? rcImage.Height : 0f;
                        rcText.Y = Math.Max(((rcText.Top + rcText.Bottom) - frcTextHeight + nOffsetY) / 2f, rcText.Top);
                        rcText.Height = frcTextHeight;
                        break;
                    }
                case Alrerel.Graph.Alignment.LeftJustifyBOTTOM:
                case Alrerel.Graph.Alignment.RightJustifyBOTTOM:
                case Alrerel.Graph.Alignment.CenterBOTTOM:
                    {
                        rcText.Y = Math.Max(rcText.Bottom - frcTextHeight, rcText.Top);
                        rcText.Height = frcTextHeight;
                        break;
                    }
            }
        }

        /// <summary>
        /// Gets the text rectangle.
        /// </summary>
        /// <param name="grfx">Graphics object</param>
        /// <param name="rcClip">Rectangle where text should be constrained</param>
        /// <returns>Rectangle where the text will be drawn</returns>
        internal RectangleF GetTextRectangle(Graphics grfx, RectangleF rcClip)
        {
            // Text rectangle for m_text with no image. It is the clip minus the percentage
            // margins. TOP alignments return it at full height; MIDDLE centers a rectangle of the
            // measured height, and BOTTOM puts it at the bottom edge. Example: an inner area from
            // Y 0 to 60 and text 20 high give Y 20 for MIDDLE and Y 40 for BOTTOM.
            RectangleF frcText = rcClip;
            float width = (this.m_textMargin.Width * this.RC.Width) / 100f;
            float height = (this.m_textMargin.Height * this.RC.Height) / 100f;
            frcText.Inflate(-width, -height);
            float frcTextHeight = grfx.MeasureString(this.m_text, this.m_font, frcText.Size, this.GetFormatDT()).Height;
            switch (this.m_alignment)
            {
                case Alrerel.Graph.Alignment.LeftJustifyTOP:
                case Alrerel.Graph.Alignment.RightJustifyTOP:
                // TOP alignments return the full inner rectangle; the StringFormat's line
                // alignment puts the text at its top.
                case Alrerel.Graph.Alignment.CenterTOP:
                    return frcText;

                case Alrerel.Graph.Alignment.LeftJustifyMIDDLE:
                case Alrerel.Graph.Alignment.RightJustifyMIDDLE:
                case Alrerel.Graph.Alignment.CenterMIDDLE:
                    frcText.Y = Math.Max(((frcText.Top + frcText.Bottom) - frcTextHeight) / 2f, frcText.Top);
                    frcText.Height = frcTextHeight;
                    return frcText;

                case Alrerel.Graph.Alignment.LeftJustifyBOTTOM:
                case Alrerel.Graph.Alignment.RightJustifyBOTTOM:
                case Alrerel.Graph.Alignment.CenterBOTTOM:
                    {
                        frcText.Y = Math.Max(frcText.Bottom - frcTextHeight, frcText.Top);
                        frcText.Height = frcTextHeight;
                        return frcText;
                    }
            }
            return frcText;
        }

        /// <summary>
        /// Same placement as the two-argument version, for an explicit text and with
        /// GetAlignmentStr formatting. DrawText calls this one when only text is drawn. Any
        /// alignment outside the MIDDLE and BOTTOM groups returns the full inner rectangle.
        /// </summary>
        internal RectangleF GetTextRectangle(Graphics grfx, RectangleF rcClip, string text)
        {
            RectangleF frcText = rcClip;
            float width = (this.m_textMargin.Width * this.RC.Width) / 100f;
            float height = (this.m_textMargin.Height * this.RC.Height) / 100f;
            frcText.Inflate(-width, -height);
            StringFormat formatStr = this.GetAlignmentStr(this.m_alignment);
            float frcTextHeight = grfx.MeasureString(text, this.m_font, frcText.Size, formatStr).Height;
            switch (this.m_alignment)
            {
                case Alrerel.Graph.Alignment.LeftJustifyBOTTOM:
                case Alrerel.Graph.Alignment.RightJustifyBOTTOM:
                case Alrerel.Graph.Alignment.CenterBOTTOM:
                    // Math.Max keeps the top inside the area: text taller than the inner rectangle
                    // starts at its top rather than above it.
                    frcText.Y = Math.Max(frcText.Bottom - frcTextHeight, frcText.Top);
                    frcText.Height = frcTextHeight;
                    return frcText;

                case Alrerel.Graph.Alignment.LeftJustifyMIDDLE:
                case Alrerel.Graph.Alignment.RightJustifyMIDDLE:
                case Alrerel.Graph.Alignment.CenterMIDDLE:
                    // Centers the measured height in the inner rectangle, again never above its
                    // top edge.
                    frcText.Y = Math.Max(((frcText.Top + frcText.Bottom) - frcTextHeight) / 2f, frcText.Top);
                    frcText.Height = frcTextHeight;
                    return frcText;
            }
            return frcText;
        }

        /// <summary>
        /// Returns true of the <see cref="Node"/> object hit tested, hit test is done with a specific point. 
        /// </summary>
        /// <param name="pt"><see cref="PointF"/> position to hit test</param>
        internal bool HitTest(PointF pt)
        {
            // Hit testing is left to the shape, tested against the current m_rc, so
            // non-rectangular outlines such as the default ellipse decide the result.
            return this.m_shape.HitTest(pt, this.m_rc);
        }

        private void Init()
        {
            // Sets every default for a new node: system colors, all flags permissive, CenterMIDDLE
            // alignment, no auto-size, RelativeToText images, an ellipse shape, draw width 1 with
            // a solid line, no image, an empty link list and no parent. Some fields are assigned
            // twice with the same value.
            this.m_font = Control.DefaultFont;
            this.m_fillColor = SystemColors.Window;
            this.m_drawColor = SystemColors.WindowText;
            this.m_textColor = SystemColors.WindowText;
            this.m_gradientColor = SystemColors.Control;
            this.m_gradientMode = LinearGradientMode.BackwardDiagonal;
            this.m_hidden = false;
            this.m_logical = true;
            this.m_selectable = true;
            this.m_ownerDraw = false;
            this.m_xMoveable = true;
            this.m_yMoveable = true;
            this.m_xSizeable = true;
            this.m_ySizeable = true;
            this.m_inLinkable = true;
            this.m_outLinkable = true;
            this.m_transparent = false;
            this.m_gradient = false;
            this.m_labelEdit = true;
            this.m_alignment = Alrerel.Graph.Alignment.CenterMIDDLE;
            this.m_autoSize = Alrerel.Graph.AutoSize.None;
            this.m_imagePosition = Alrerel.Graph.ImagePosition.RelativeToText;
            // The new shape is subscribed right away so that later edits reach the undo and
            // invalidation handlers.
            this.m_shape = new Shape(ShapeStyle.Ellipse, ShapeOrientation.so_0);
            this.m_shape.BeforeChange += new Shape.BeforeChangeEventHandler(this.shape_BeforeChange);
            this.m_shape.AfterChange += new Shape.AfterChangeEventHandler(this.shape_AfterChange);
            this.m_trimming = System.Drawing.StringTrimming.None;
            this.m_drawWidth = 1;
            this.m_dashStyle = DashStyle.Solid;
            this.m_backMode = Alrerel.Graph.BackMode.Transparent;
            this.m_textMargin = new Size(0, 0);
            // -1 is outside m_af.m_icImages, so no image is drawn until an index is set.
            this.m_imageIndex = -1;
            this.m_imageLocation = new PointF(0f, 0f);
            this.m_xCanMove = true;
            this.m_yCanMove = true;
            this.m_isEditing = false;
            this.m_postOrderNumber = 0;
            this.m_aLinks = new ArrayList();
            this.m_nTag = -1;
            this.m_nZOrder = -1;
            // -1 keeps the Parent element out of the serialized XML.
            this.m_nParentIndex = -1;

            this.Font = Control.DefaultFont;
            this.m_drawColor = SystemColors.WindowText;
            this.m_textColor = SystemColors.WindowText;
            this.m_hidden = false;
            this.m_logical = true;
            this.m_selectable = true;
            this.m_ownerDraw = false;
            this.m_bHighlightChildren = true;
            this.m_bRemoveChildren = true;
            // Shadow style None, so no shadow is drawn by default. Its offset is one eighth of the
            // system icon size; a 32x32 icon size gives 4x4.
            this.m_Shadow = new Shadow(ShadowStyle.None, SystemColors.GrayText, new Size(SystemInformation.IconSize.Width / 8, SystemInformation.IconSize.Height / 8));
            this.m_Shadow.BeforeChange += new Shadow.BeforeChangeEventHandler(this.shadow_BeforeChange);
            this.m_Shadow.AfterChange += new Shadow.AfterChangeEventHandler(this.shadow_AfterChange);
            this.m_drawWidth = 1;
            this.m_dashStyle = DashStyle.Solid;
            this.m_backMode = Alrerel.Graph.BackMode.Transparent;
            this.m_szAttachOffset = SizeF.Empty;
            this.m_nAttachSegment = 0;
            this.m_fiParent = null;
            this.m_asAttachmentStyle = Alrerel.Graph.AttachmentStyle.Item;
            // 0 keeps the normal horizontal text flow; GetAlignmentStr changes the layout only for
            // 1.
            this.m_nTextLayoutMode = 0;
        }

        /// <summary>
        /// Initialisation with node type
        /// </summary>
        /// <param name="defnode"></param>
        internal void InitWithDefNode(DefNode defnode)
        {
            // Copies the template's appearance and behavior flags and clones its shape and shadow,
            // then resets the runtime state (move gates, editing flag, link list, tag, z-order,
            // parent index, attachment offset and parent) just as Init does. With a null defnode
            // nothing is assigned at all.
            if (defnode != null)
            {
                this.m_font = defnode.m_font;
                this.m_fillColor = defnode.m_fillColor;
                this.m_drawColor = defnode.m_drawColor;
                this.m_textColor = defnode.m_textColor;
                this.m_gradientColor = defnode.m_gradientColor;
                this.m_gradientMode = defnode.m_gradientMode;
                this.m_hidden = defnode.m_hidden;
                this.m_logical = defnode.m_logical;
                this.m_selectable = defnode.m_selectable;
                this.m_ownerDraw = defnode.m_ownerDraw;
                this.m_xMoveable = defnode.m_xMoveable;
                this.m_yMoveable = defnode.m_yMoveable;
                this.m_xSizeable = defnode.m_xSizeable;
                this.m_ySizeable = defnode.m_ySizeable;
                this.m_inLinkable = defnode.m_inLinkable;
                this.m_outLinkable = defnode.m_outLinkable;
                this.m_transparent = defnode.m_transparent;
                this.m_gradient = defnode.m_gradient;
                this.m_backMode = defnode.m_backMode;
                this.m_labelEdit = defnode.m_labelEdit;
                this.m_alignment = defnode.m_alignment;
                this.m_autoSize = defnode.m_autoSize;
                this.m_imagePosition = defnode.m_imagePosition;
                // The template shape is cloned so that the node's edits do not change the shared
                // template, and only the clone is subscribed to this node's handlers.
                this.m_shape = (Shape)defnode.m_shape.Clone();
                this.m_shape.BeforeChange += new Shape.BeforeChangeEventHandler(this.shape_BeforeChange);
                this.m_shape.AfterChange += new Shape.AfterChangeEventHandler(this.shape_AfterChange);
                this.m_trimming = defnode.m_trimming;
                this.m_drawWidth = defnode.m_drawWidth;
                this.m_dashStyle = defnode.m_dashStyle;
                this.m_textMargin = defnode.m_textMargin;
                this.m_imageIndex = defnode.m_imageIndex;
                this.m_imageLocation = defnode.m_imageLocation;
                // The template's text and tooltip become this node's initial text and tooltip.
                this.m_text = defnode.m_text;
                this.m_tooltip = defnode.m_tooltip;
                this.m_xCanMove = true;
                this.m_yCanMove = true;
                this.m_isEditing = false;
                this.m_postOrderNumber = 0;
                // Each node gets its own empty list; links are never taken from the template.
                this.m_aLinks = new ArrayList();
                this.m_nTag = -1;
                this.m_nZOrder = -1;
                this.m_nParentIndex = -1;

                this.Font = defnode.m_font;
                this.m_drawColor = defnode.m_drawColor;
                this.m_textColor = defnode.m_textColor;
                this.m_hidden = defnode.m_hidden;
                this.m_logical = defnode.m_logical;
                this.m_selectable = defnode.m_selectable;
                this.m_ownerDraw = defnode.m_ownerDraw;
                this.m_bHighlightChildren = defnode.m_bHighlightChildren;
                this.m_bRemoveChildren = defnode.m_bRemoveChildren;
                // The shadow is cloned like the shape so that each node owns its shadow object and
                // handlers.
                this.m_Shadow = (Shadow)defnode.m_shadow.Clone();
                this.m_Shadow.BeforeChange += new Shadow.BeforeChangeEventHandler(this.shadow_BeforeChange);
                this.m_Shadow.AfterChange += new Shadow.AfterChangeEventHandler(this.shadow_AfterChange);
                this.m_drawWidth = defnode.m_drawWidth;
                this.m_dashStyle = defnode.m_dashStyle;
                this.m_backMode = defnode.BackMode;
                this.m_szAttachOffset = SizeF.Empty;
                this.m_nAttachSegment = 0;
                this.m_fiParent = null;
                this.m_dsDockStyle = defnode.m_dsDock;
                this.m_asAttachmentStyle = defnode.m_asAttachmentStyle;
                // The text layout mode is not taken from the template; it always starts at 0.
                this.m_nTextLayoutMode = 0;
            }
        }

        /// <summary>
        /// Invalidates the area covered by the node's selection handles
        /// </summary>
        internal override void InvalidateHandles()
        {
            // Repaints only when Existing is true, m_repaint is 0 and the node is selectable.
            // Non-selectable nodes have no handles to clear.
            if ((base.Existing && (this.m_af.m_repaint == 0)) && this.m_selectable)
            {
                Graphics gr = this.m_af.CreateGraphics();
                this.m_af.CoordinatesDeviceToWorld(gr);
                RectangleF rc = new RectangleF(RC.Location, RC.Size);
                rc = Misc.RectFWorldToDevice(gr, rc);
                // Inflating by the grab size plus 2 covers the handles drawn outside the node.
                // Example: a device rectangle (50,50,100,40) with a grab size of 6 becomes
                // (42,42,116,56).
                SizeF grabSize = new SizeF((float)(this.m_af.m_selGrabSize + 2), (float)(this.m_af.m_selGrabSize + 2));
                rc.Inflate(grabSize);
                this.m_af.Invalidate(Rectangle.Round(rc));
                gr.Dispose();
            }
        }

        /// <summary>
        /// Invalidate rectangles of links that are connected to the node and the selection handles
        /// </summary>
        internal override void InvalidateItem()
        {
            // Repaints each attached link and the node itself, only when Existing is true and
            // m_repaint is 0. Each rectangle is converted to device units and padded by the pen
            // width (0 counts as 1) and the grab size, so outlines and handles are included.
            if (base.Existing && (this.m_af.m_repaint == 0))
            {
                Graphics gr = this.m_af.CreateGraphics();
                this.m_af.CoordinatesDeviceToWorld(gr);
                // Link rectangles are taken as they are now, so calling this before and after a
                // change clears both the old and the new link areas.
                foreach (Link link in this.m_aLinks)
                {
                    RectangleF rc = new RectangleF(link.RC.Location, link.RC.Size);
                    rc = Misc.RectFWorldToDevice(gr, rc);
                    float nDrawWidth = (link.m_drawWidth == 0) ? 1f : ((float)link.m_drawWidth);
                    rc.Inflate(nDrawWidth, nDrawWidth);
                    rc.Inflate((float)this.m_af.m_selGrabSize, (float)this.m_af.m_selGrabSize);
                    this.m_af.Invalidate(Rectangle.Round(rc));
                }
                //
                //For node itself
                //
                RectangleF rcSelf = GetShadowRect();
                // The node's own area uses the shadow rectangle, so a shadow offset to any side is
                // repainted too.
                rcSelf = Misc.RectFWorldToDevice(gr, rcSelf);
                float nNodeDrawWidth = (this.m_drawWidth == 0) ? 1f : ((float)this.m_drawWidth);
                rcSelf.Inflate(nNodeDrawWidth, nNodeDrawWidth);
                rcSelf.Inflate((float)this.m_af.m_selGrabSize, (float)this.m_af.m_selGrabSize);
                this.m_af.Invalidate(Rectangle.Round(rcSelf));
                gr.Dispose();
            }
        }

        /// <summary>
        /// Returns true if node is destination of given node
        /// </summary>
        /// <param name="node">The node to test</param>
        /// <returns>True  if node is destination of given node</returns>
        internal bool IsDestinationOf(Node node)
        {
            // Scans the attached links for one whose origin is node and returns true at the first
            // match.
            foreach (Link link in this.m_aLinks)
            {
                if (link.m_org == node)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true if node is origin of given node
        /// </summary>
        /// <param name="node">The node to test</param>
        /// <returns>True  if node is origin of given node</returns>
        internal bool IsOriginOf(Node node)
        {
            // Scans the attached links for one whose destination is node and returns true at the
            // first match.
            foreach (Link link in this.m_aLinks)
            {
                if (link.m_dst == node)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Move node by the given offset
        /// </summary>
        /// <param name="offset"></param>
        internal void Move(PointF offset)
        {
            // Moves the node by offset and brings attached links along. Invalidating before and
            // after the change repaints both the old and the new areas. Links that are not being
            // dragged get their end points at this node shifted, while dragged links are shifted
            // whole, once. Afterwards AdjustNodeLinks recomputes all link geometry against the new
            // rectangle.
            this.InvalidateItem();
            this.InvalidateHandles();
            RectangleF rc = this.RC;
            // m_xCanMove and m_yCanMove gate horizontal and vertical motion; a cleared flag zeroes
            // that component of the offset.
            if (!this.m_xCanMove)
            {
                offset.X = 0f;
            }
            if (!this.m_yCanMove)
            {
                offset.Y = 0f;
            }
            // For each link, m_drag decides between shifting only the end points touching this
            // node and translating the whole link.
            foreach (Link link in this.m_aLinks)
            {
                if (!link.m_drag)
                {
                    if (this == link.m_dst)
                    {
                        if (link.m_adjustDst)
                        {
                            // Shifts the last point of the link when it ends here and m_adjustDst
                            // is set. Example: offset (5,3) moves (200,80) to (205,83) before
                            // AjustLinkEndPointToFrame runs.
                            link.m_aptf[link.m_aptf.Length - 1].X += offset.X;
                            link.m_aptf[link.m_aptf.Length - 1].Y += offset.Y;
                            link.AjustLinkEndPointToFrame();
                        }
                        // For the Database line style only the X of point 2 follows the
                        // destination; point 1 follows the origin below.
                        if (link.m_line.m_style == LineStyle.Database)
                        {
                            link.m_aptf[2].X += offset.X;
                        }
                    }
                    if (this == link.m_org)
                    {
                        if (link.m_adjustOrg)
                        {
                            link.m_aptf[0].X += offset.X;
                            link.m_aptf[0].Y += offset.Y;
                        }
                        if (link.m_line.m_style == LineStyle.Database)
                        {
                            link.m_aptf[1].X += offset.X;
                        }
                    }
                }
                else if (!link.m_flag)
                {
                    // A dragged link is shifted as a whole, every point by the offset.
                    for (int i = 0; i < link.m_aptf.Length; i++)
                    {
                        link.m_aptf[i].X += offset.X;
                        link.m_aptf[i].Y += offset.Y;
                    }
                    // The flag marks the link as already shifted, so a later Move call does not
                    // shift it a second time while the flag stays set.
                    link.m_flag = true;
                }
            }
            // The offset has already had any locked axis zeroed, so the node and its links move by
            // the same vector.
            rc.Offset(offset);
            this.RC = rc;
            this.AdjustNodeLinks();
            this.InvalidateItem();
            this.InvalidateHandles();
        }

        /// <summary>
        /// Removes the node from the graph. The links connected to the node are disposed also. If the graph does not own the node it returns without doing anything
        /// </summary>
        public void Remove()
        {
            // Removal goes through m_af.m_nodes; when Existing is false nothing happens.
            if (base.Existing)
            {
                this.m_af.m_nodes.Remove(this);
            }
        }

        /// <summary>
        /// Resets image location so that the image is drawn at node's upper left corner. Applies when <see cref="Node.ImagePosition"/> property is set to <see cref="Alrerel.Graph.ImagePosition.Custom"/>.
        /// </summary>
        /// <remarks>This method sets the <see cref="Node.ImageLocation"/> property to an empty <see cref="PointF"/>, that is Point(0,0)</remarks>
        public void ResetImageLocation()
        {
            // Assigns the field directly: no undo task, no repaint and no changed-counter
            // increment.
            this.m_imageLocation = new PointF(0f, 0f);
        }

        /// <summary>
        /// Sets a new <see cref="Alrerel.Graph.AutoSize"/> value
        /// </summary>
        /// <param name="newValue">New autosize value</param>
        internal void SetAutoSize2(Alrerel.Graph.AutoSize newValue)
        {
            // Applies a new auto-size mode without an undo task. The old area is repainted first;
            // then, for modes that change the rectangle, the node is resized, its links are
            // adjusted and it is repainted again. UpdateRect runs in every case, including None
            // and ImageToNode.
            this.m_autoSize = newValue;
            this.InvalidateItem();
            this.InvalidateHandles();
            // None and ImageToNode leave the rectangle untouched, so no resize or second repaint
            // is needed for them.
            if ((this.m_autoSize != Alrerel.Graph.AutoSize.None) && (this.m_autoSize != Alrerel.Graph.AutoSize.ImageToNode))
            {
                this.AdjustNodeSize();
                this.AdjustNodeLinks();
                this.InvalidateItem();
                this.InvalidateHandles();
            }
            // Runs even when no resize happened, so the graph rectangle is always recomputed after
            // a mode change.
            this.m_af.UpdateRect();
        }

        /// <summary>
        /// Sets a new <see cref="Node.DashStyle"/> value
        /// </summary>
        /// <param name="newValue">New dashstyle value</param>
        internal void SetDashStyle2(DashStyle newValue)
        {
            // The dash style does not change size, but auto-sizing is re-run for resizing modes,
            // and only then is the graph rectangle updated.
            this.m_dashStyle = newValue;
            this.InvalidateItem();
            this.InvalidateHandles();
            if ((this.m_autoSize != Alrerel.Graph.AutoSize.None) && (this.m_autoSize != Alrerel.Graph.AutoSize.ImageToNode))
            {
                this.AdjustNodeSize();
                this.AdjustNodeLinks();
                this.InvalidateItem();
                this.InvalidateHandles();
                this.m_af.UpdateRect();
            }
        }

        /// <summary>
        /// Sets a new <see cref="Node.DrawWidth"/> value
        /// </summary>
        /// <param name="newValue">New drawwidth value</param>
        internal void SetDrawWidth2(int newValue)
        {
            // Changing the pen width changes the offset the auto-size routines add, so a resizing
            // mode recomputes the rectangle, adjusts the links and updates the graph rectangle.
            this.m_drawWidth = newValue;
            this.InvalidateItem();
            this.InvalidateHandles();
            if ((this.m_autoSize != Alrerel.Graph.AutoSize.None) && (this.m_autoSize != Alrerel.Graph.AutoSize.ImageToNode))
            {
                this.AdjustNodeSize();
                this.AdjustNodeLinks();
                this.InvalidateItem();
                this.InvalidateHandles();
                this.m_af.UpdateRect();
            }
        }

        /// <summary>
        /// Sets a new <see cref="Node.Font"/> value
        /// </summary>
        /// <param name="newValue">New font value</param>
        internal void SetFont2(Font newValue)
        {
            // The old area is repainted before the font changes and the new one after it. Only
            // NodeToText resizes here; SetFontInt also handles the horizontal and vertical text
            // modes.
            this.InvalidateItem();
            this.InvalidateHandles();
            this.m_font = newValue;
            // Only NodeToText is handled here; NodeToTextHorz and NodeToTextVert keep their size.
            if (this.m_autoSize == Alrerel.Graph.AutoSize.NodeToText)
            {
                this.AdjustNodeSizeToText();
                this.AdjustNodeLinks();
                this.m_af.UpdateRect();
            }
            this.InvalidateItem();
            this.InvalidateHandles();
        }

        /// <summary>
        /// Sets the <see cref="Node.Location"/> property without submitting an undo task.
        /// </summary>
        /// <param name="location">New location value</param>
        internal void SetLocation2(PointF location)
        {
            // Moves the node without an undo task. dx and dy are taken before the move. Moving
            // right or down past the graph's right or bottom edge grows the graph through
            // UpdateRectByRect with the shadow rectangle. Moving left or up from a position that
            // had reached that edge triggers a full UpdateRect. Example: GraphRect.Right 500, node
            // right edge 480, dx = +30 gives 510 > 500 and growth; a node at 500 moved by dx = -20
            // gives 480 + 20 >= 500 and a recompute.
            this.InvalidateItem();
            this.InvalidateHandles();
            // The deltas must be read before RC is replaced, because they compare the old position
            // with the target.
            float dx = location.X - this.RC.Left;
            float dy = location.Y - this.RC.Top;
            RectangleF rc = this.RC;
            rc.Location = location;
            this.RC = rc;
            this.AdjustNodeSize();
            this.AdjustNodeLinks();
            this.InvalidateItem();
            this.InvalidateHandles();
            // Growing checks the new right and bottom edges against the current graph rectangle.
            if (((dx > 0f) && (this.RC.Right > this.m_af.GraphRect.Right)) ||
                ((dy > 0f) && (this.RC.Bottom > this.m_af.GraphRect.Bottom)))
            {
                this.m_af.UpdateRectByRect(this.GetShadowRect());
            }
            else if (((dx < 0f) && ((this.RC.Right - dx) >= this.m_af.GraphRect.Right)) || ((dy < 0f) && ((this.RC.Bottom - dy) >= this.m_af.GraphRect.Bottom)))
            {
                // Moving away from an edge the node had reached may leave the graph larger than
                // needed, so the graph rectangle is recomputed from scratch.
                this.m_af.UpdateRect();
            }
        }

        /// <summary>
        /// Sets the <see cref="Node.Rect"/> property without submitting an undo task.
        /// </summary>
        /// <param name="rc">New rect value</param>
        internal void SetRect2(RectangleF rc)
        {
            // Replaces the whole rectangle without an undo task, then re-runs auto-sizing and
            // adjusts the links. The graph rectangle grows when a movement or a growth pushes the
            // right or bottom edge past it, and is fully recomputed when a shrink or a move back
            // from an edge that had been reached might free space.
            this.InvalidateItem();
            this.InvalidateHandles();
            float dx = rc.Left - this.RC.Left;
            float dy = rc.Top - this.RC.Top;
            float dw = rc.Width - this.RC.Width;
            float dh = rc.Height - this.RC.Height;
            this.m_rc = rc;
            this.AdjustNodeSize();
            this.AdjustNodeLinks();
            this.InvalidateItem();
            this.InvalidateHandles();
            // Any positive change in position or size that leaves the node outside the right or
            // bottom graph edge grows the graph by the shadow rectangle.
            if ((((dx > 0f) && (this.RC.Right > this.m_af.GraphRect.Right)) ||
                ((dy > 0f) && (this.RC.Bottom > this.m_af.GraphRect.Bottom)))||
                 ((dw > 0f) && (this.RC.Right > this.m_af.GraphRect.Right)) ||
                ((dh > 0f) && (this.RC.Bottom > this.m_af.GraphRect.Bottom)))
            {
                this.m_af.UpdateRectByRect(this.GetShadowRect());
            }
            else if (((dx < 0f) && ((this.RC.Right - dx) >= this.m_af.GraphRect.Right)) ||
                ((dy < 0f) && ((this.RC.Bottom - dy) >= this.m_af.GraphRect.Bottom)) ||
                ((dw < 0f) && ((this.RC.Right - dw) >= this.m_af.GraphRect.Right)) ||
                ((dh < 0f) && ((this.RC.Bottom - dh) >= this.m_af.GraphRect.Bottom)))
            {
                this.m_af.UpdateRect();
            }
        }

        /// <summary>
        /// Sets a new <see cref="Node.Shape"/> value
        /// </summary>
        /// <param name="newValue">New shape value</param>
        internal void SetShape2(Shape newValue)
        {
            // A null shape is ignored. Otherwise the handlers move from the old shape to the new
            // one, and the links are adjusted because the outline they attach to has changed.
            if (newValue != null)
            {
                // The old shape's handlers are removed and the new shape is subscribed to.
                this.m_shape.BeforeChange -= new Shape.BeforeChangeEventHandler(this.shape_BeforeChange);
                this.m_shape.AfterChange -= new Shape.AfterChangeEventHandler(this.shape_AfterChange);
                this.m_shape = newValue;
                this.m_shape.BeforeChange += new Shape.BeforeChangeEventHandler(this.shape_BeforeChange);
                this.m_shape.AfterChange += new Shape.AfterChangeEventHandler(this.shape_AfterChange);
                this.AdjustNodeLinks();
                this.InvalidateItem();
            }
        }

        /// <summary>
        /// Sets the <see cref="Node.Size"/> property without submitting an undo task.
        /// </summary>
        /// <param name="size"></param>
        internal void SetSize2(SizeF size)
        {
            // Resizes the node without an undo task, keeping its location. Growing past the right
            // or bottom graph edge extends the graph; shrinking from an edge the node had reached
            // recomputes it. Auto-sizing runs after the new size is set and may override it.
            float dw = size.Width - this.RC.Width;
            float dh = size.Height - this.RC.Height;
            this.InvalidateItem();
            this.InvalidateHandles();
            RectangleF rc = this.RC;
            rc.Size = size;
            this.RC = rc;
            this.AdjustNodeSize();
            this.AdjustNodeLinks();
            this.InvalidateItem();
            this.InvalidateHandles();
            if (((dw > 0f) && (this.RC.Right > this.m_af.GraphRect.Right)) ||
                ((dh > 0f) && (this.RC.Bottom > this.m_af.GraphRect.Bottom)))
            {
                this.m_af.UpdateRectByRect(this.GetShadowRect());
            }
            else if (((dw < 0f) && ((this.RC.Right - dw) >= this.m_af.GraphRect.Right)) ||
                ((dh < 0f) && ((this.RC.Bottom - dh) >= this.m_af.GraphRect.Bottom)))
            {
                this.m_af.UpdateRect();
            }
        }

        /// <summary>
        /// Sets a new <see cref="Node.Text"/> value
        /// </summary>
        /// <param name="newValue">New text value</param>
        internal void SetText2(string newValue)
        {
            // Stores the text without an undo task and repaints. Only NodeToText resizes the node,
            // adjusts its links and repaints again; other modes keep the current size.
            this.m_text = newValue;
            this.InvalidateItem();
            // Horizontal and vertical text auto-size modes are not re-run when the text changes.
            if (this.m_autoSize == Alrerel.Graph.AutoSize.NodeToText)
            {
                this.AdjustNodeSizeToText();
                this.InvalidateItem();
                this.InvalidateHandles();
                this.AdjustNodeLinks();
            }
        }

        /// <summary>
        /// Sets a new <see cref="Node.TextMargin"/> value
        /// </summary>
        /// <param name="newValue">New textmargin value</param>
        internal void SetTextMargin2(Size newValue)
        {
            // Stores the margin without an undo task. Only NodeToText reapplies the margins to the
            // node size, because margins are part of the AdjustNodeSizeToText formula.
            this.m_textMargin = newValue;
            this.InvalidateItem();
            if (this.m_autoSize == Alrerel.Graph.AutoSize.NodeToText)
            {
                this.AdjustNodeSizeToText();
                this.InvalidateItem();
                this.InvalidateHandles();
                this.AdjustNodeLinks();
            }
        }

        private void shadow_AfterChange(object sender, EventArgs e)
        {
            // Runs after the shadow changed and relies on m_rcOldShadow captured in
            // shadow_BeforeChange. It repaints, raises the changed counter, and grows or
            // recomputes the graph rectangle from the difference between the old and new shadow
            // rectangles, using the same edge rules as SetRect2.
            if (this.m_af != null)
            {
                this.InvalidateItem();
                this.m_af.IncrementChangedFlag(1);
                RectangleF rc = this.GetShadowRect();
                // The deltas compare against the rectangle captured before the change; without the
                // BeforeChange handler they would compare against RectangleF.Empty.
                float dx = rc.Left - this.m_rcOldShadow.Left;
                float dy = rc.Top - this.m_rcOldShadow.Top;
                float dw = rc.Width - this.m_rcOldShadow.Width;
                float dh = rc.Height - this.m_rcOldShadow.Height;
                if (((dx > 0f) && (rc.Right > this.m_af.GraphRect.Right)) || ((dy > 0f) && (rc.Bottom > this.m_af.GraphRect.Bottom)) ||
                    ((dw > 0f) && (rc.Right > this.m_af.GraphRect.Right)) || ((dh > 0f) && (rc.Bottom > this.m_af.GraphRect.Bottom)))
                {
                    this.m_af.UpdateRectByRect(rc);
                }
                else if (((dx < 0f) && ((rc.Right - dx) >= this.m_af.GraphRect.Right)) || ((dy < 0f) && ((rc.Bottom - dy) >= this.m_af.GraphRect.Bottom)) ||
                    ((dw < 0f) && ((rc.Right - dw) >= this.m_af.GraphRect.Right)) || ((dh < 0f) && ((rc.Bottom - dh) >= this.m_af.GraphRect.Bottom)))
                {
                    this.m_af.UpdateRect();
                }
            }

        }

        private void shadow_BeforeChange(object sender, EventArgs e)
        {
            if (this.m_af != null)
            {
                // Captured before any undo task is submitted, so the AfterChange comparison always
                // has the pre-change extent.
                this.m_rcOldShadow = this.GetShadowRect();
                // An undo task is submitted only when undo is possible and not currently skipped.
                if (this.m_af.m_undo.CanUndoRedo && !this.m_af.m_undo.SkipUndo)
                {
                    this.m_af.m_undo.SubmitTask(new ItemShadowTask(this));
                }
            }
        }

        private void shape_AfterChange(object sender, EventArgs e)
        {
            if (this.m_af != null)
            {
                // A changed outline moves the points where links attach, so the links are adjusted
                // before the repaint.
                this.AdjustNodeLinks();
                this.InvalidateItem();
                this.m_af.IncrementChangedFlag(1);
            }
        }

        private void shape_BeforeChange(object sender, EventArgs e)
        {
            // Submits a NodeShapeTask before the shape changes, when m_af is set, undo is possible
            // and not skipped.
            if ((this.m_af != null) && (this.m_af.m_undo.CanUndoRedo && !this.m_af.m_undo.SkipUndo))
            {
                this.m_af.m_undo.SubmitTask(new NodeShapeTask(this));
            }
        }


        private void SetNodeAttr(XmlWriter xmlWriter)
        {
            // Attributes use XmlConvert, so the numbers are written in invariant format and
            // ReadXml can parse them with XmlConvert.ToSingle and ToInt32.
            xmlWriter.WriteAttributeString("Index", XmlConvert.ToString(base.m_nIndex));
            xmlWriter.WriteAttributeString("Left", XmlConvert.ToString(this.m_rc.Left));
            xmlWriter.WriteAttributeString("Top", XmlConvert.ToString(this.m_rc.Top));
            xmlWriter.WriteAttributeString("Width", XmlConvert.ToString(this.m_rc.Width));
            xmlWriter.WriteAttributeString("Height", XmlConvert.ToString(this.m_rc.Height));
        }

        /// <summary>
        /// Every property compares against this graph's default node, reached through FlowGraph
        /// or m_af. A file therefore only reloads correctly into a graph with the same defaults.
        /// </summary>
        public bool ShouldSerializeHidden()
        {
            return (this.Hidden != FlowGraph.DefNodeProp.Hidden);
        }

        public bool ShouldSerializeSelectable()
        {
            return (this.Selectable != FlowGraph.DefNodeProp.Selectable);
        }

        public bool ShouldSerializeLabelEdit()
        {
            return (this.m_labelEdit != FlowGraph.DefNodeProp.LabelEdit);
        }

        public bool ShouldSerializeLogical()
        {
            return (this.Logical != FlowGraph.DefNodeProp.Logical);
        }

        public bool ShouldSerializeOwnerDraw()
        {
            return (this.OwnerDraw != FlowGraph.DefNodeProp.OwnerDraw);
        }

        public bool ShouldSerializeGradient()
        {
            return (this.Gradient != FlowGraph.DefNodeProp.Gradient);
        }

        public bool ShouldSerializeTransparent()
        {
            // From here on the comparisons read m_af.m_defnode, so m_af must be set when these
            // methods are called.
            return (this.Transparent != this.m_af.m_defnode.Transparent);
        }

        public bool ShouldSerializeXMoveable()
        {
            return (this.m_xMoveable != this.m_af.m_defnode.m_xMoveable);
        }

        public bool ShouldSerializeXSizeable()
        {
            return (this.m_xSizeable != this.m_af.m_defnode.m_xSizeable);
        }

        public bool ShouldSerializeYMoveable()
        {
            return (this.m_yMoveable != this.m_af.m_defnode.m_yMoveable);
        }

        public bool ShouldSerializeYSizeable()
        {
            return (this.m_ySizeable != this.m_af.m_defnode.m_ySizeable);
        }

        public bool ShouldSerializeOutLinkable()
        {
            return (this.m_outLinkable != this.m_af.m_defnode.m_outLinkable);
        }

        public bool ShouldSerializeInLinkable()
        {
            return (this.m_inLinkable != this.m_af.m_defnode.m_inLinkable);
        }

        public bool ShouldSerializeHighlightChildren()
        {
            return (this.m_bHighlightChildren != this.m_af.m_defnode.m_bHighlightChildren);
        }

        public bool ShouldSerializeImageIndex()
        {
            return (this.ImageIndex != this.m_af.m_defnode.ImageIndex);
        }
        public bool ShouldSerializeImageLocation()
        {
            // The image location counts as changed if either coordinate differs from the default
            // node.
            return (this.m_imageLocation.X != this.m_af.m_defnode.m_imageLocation.X) || (this.m_imageLocation.Y != this.m_af.m_defnode.m_imageLocation.Y);
        }

        public bool ShouldSerializeRemoveChildren()
        {
            return (this.m_bRemoveChildren != this.m_af.m_defnode.m_bRemoveChildren);
        }

        public bool ShouldSerializeBackMode()
        {
            return (this.m_backMode != this.m_af.m_defnode.m_backMode);
        }

        public bool ShouldSerializeDrawColor()
        {
            return !this.m_drawColor.Equals(this.m_af.m_defnode.m_drawColor);
        }

        public bool ShouldSerializeTextColor()
        {
            return !this.m_textColor.Equals(this.m_af.m_defnode.m_textColor);
        }

        public bool ShouldSerializeShadow()
        {
            return !this.m_Shadow.Equals(this.m_af.m_defnode.m_shadow);
        }

        public bool ShouldSerializeShape()
        {
            return !this.m_shape.Equals(this.m_af.m_defnode.m_shape);
        }

        public bool ShouldSerializeAlignment()
        {
            return (this.m_alignment != FlowGraph.DefNodeProp.m_alignment);
        }

        public bool ShouldSerializeAutoSize()
        {
            return (this.m_autoSize != this.m_af.m_defnode.m_autoSize);
        }

        public bool ShouldSerializeImagePosition()
        {
            return (this.m_imagePosition != this.m_af.m_defnode.m_imagePosition);
        }

        public bool ShouldSerializeTrimming()
        {
            return (this.m_trimming != this.m_af.m_defnode.m_trimming);
        }

        public bool ShouldSerializeGradientColor()
        {
            return !this.m_gradientColor.Equals(this.m_af.m_defnode.m_gradientColor);
        }

        public bool ShouldSerializeGradientMode()
        {
            return (this.m_gradientMode != this.m_af.m_defnode.m_gradientMode);
        }

        public bool ShouldSerializeDashStyle()
        {
            return (this.m_dashStyle != this.m_af.m_defnode.m_dashStyle);
        }

        public bool ShouldSerializeAttachmentStyle()
        {
            return (this.m_asAttachmentStyle != this.m_af.m_defnode.m_asAttachmentStyle);
        }

        public bool ShouldSerializeDock()
        {
            return (this.m_dsDockStyle != this.m_af.m_defnode.m_dsDock);
        }

        public bool ShouldSerializeDrawWidth()
        {
            return (this.m_drawWidth != this.m_af.m_defnode.m_drawWidth);
        }

        public bool ShouldSerializeTextMargin()
        {
            // The text margin counts as changed if either the width or the height differs from the
            // default node.
            return (this.m_textMargin.Width != this.m_af.m_defnode.m_textMargin.Width) || (this.m_textMargin.Height != this.m_af.m_defnode.m_textMargin.Height);
        }

        public bool ShouldSerializeFillColor()
        {
            return !this.m_fillColor.Equals(this.m_af.m_defnode.m_fillColor);
        }

        public bool ShouldSerializeFont()
        {
            // Compared with Font.Equals, so a font with the same family, size and style as the
            // default node is not written.
            return !this.m_font.Equals(this.m_af.m_defnode.m_font);
        }

        public bool ShouldSerializeTextLayoutMode()
        {
            // The only check that compares with a fixed value instead of the default node: any
            // non-zero mode is written.
            return (this.m_nTextLayoutMode != 0);
        }

        private void SerializeNodeMessage(XmlWriter writer)
        {
            // Writes only the properties whose ShouldSerialize method reports a difference.
            // Booleans are written as True/False, enums by name, and colors as signed ARGB
            // integers (opaque white is -1). Text, tooltip and URL are written when not empty, the
            // image index only when it is 0 or above, and the parent index only when it is not -1.
            // m_af.WriteNodeExtraData closes the list.
            if (this.ShouldSerializeHidden())
            {
                // The literal True/False strings match the exact comparison in ReadXmlProperties;
                // any other spelling would read back as false.
                writer.WriteElementString("Hidden", this.m_hidden ? "True" : "False");
            }
            if (this.ShouldSerializeSelectable())
            {
                writer.WriteElementString("Selectable", this.m_selectable ? "True" : "False");
            }
            if (this.ShouldSerializeLogical())
            {
                writer.WriteElementString("Logical", this.m_logical ? "True" : "False");
            }
            if (this.ShouldSerializeOwnerDraw())
            {
                writer.WriteElementString("OwnerDraw", this.OwnerDraw ? "True" : "False");
            }
            if (this.ShouldSerializeTransparent())
            {
                writer.WriteElementString("Transparent", this.Transparent ? "True" : "False");
            }
            if (this.ShouldSerializeGradient())
            {
                writer.WriteElementString("Gradient", this.Gradient ? "True" : "False");
            }
            if (this.ShouldSerializeXMoveable())
            {
                writer.WriteElementString("XMoveable", this.XMoveable ? "True" : "False");
            }
            if (this.ShouldSerializeYMoveable())
            {
                writer.WriteElementString("YMoveable", this.YMoveable ? "True" : "False");
            }
            if (this.ShouldSerializeXSizeable())
            {
                writer.WriteElementString("XSizeable", this.XSizeable ? "True" : "False");
            }
            if (this.ShouldSerializeYSizeable())
            {
                writer.WriteElementString("YSizeable", this.YSizeable ? "True" : "False");
            }
            if (this.ShouldSerializeInLinkable())
            {
                writer.WriteElementString("InLinkable", this.InLinkable ? "True" : "False");
            }
            if (this.ShouldSerializeOutLinkable())
            {
                writer.WriteElementString("OutLinkable", this.OutLinkable ? "True" : "False");
            }
            if (this.ShouldSerializeLabelEdit())
            {
                writer.WriteElementString("LabelEdit", this.m_labelEdit ? "True" : "False");
            }
            if (this.ShouldSerializeHighlightChildren())
            {
                writer.WriteElementString("HighlightChildren", this.m_bHighlightChildren ? "True" : "False");
            }
            if (this.ShouldSerializeRemoveChildren())
            {
                writer.WriteElementString("RemoveChildren", this.m_bRemoveChildren ? "True" : "False");
            }
            // Shadow and shape write their own elements; ReadXmlProperties hands the Shadow and
            // Shape elements back to their ReadXml methods.
            if (this.ShouldSerializeShadow())
            {
                this.m_Shadow.WriteXml(writer);
            }
            if (this.ShouldSerializeShape())
            {
                this.Shape.WriteXml(writer);
            }
            if (this.ShouldSerializeBackMode())
            {
                // Enum names from ToString are read back by Enum.Parse with ignoreCase false, so
                // renaming an enum member would break reading older files.
                writer.WriteElementString("BackMode", this.m_backMode.ToString());
            }
            if (this.ShouldSerializeAutoSize())
            {
                writer.WriteElementString("AutoSize", this.m_autoSize.ToString());
            }
            if (this.ShouldSerializeAlignment())
            {
                writer.WriteElementString("Alignment", this.m_alignment.ToString());
            }
            if (this.ShouldSerializeImagePosition())
            {
                writer.WriteElementString("ImagePosition", this.m_imagePosition.ToString());
            }
            if (this.ShouldSerializeTrimming())
            {
                writer.WriteElementString("Trimming", this.m_trimming.ToString());
            }
            if (this.ShouldSerializeGradientMode())
            {
                writer.WriteElementString("GradientMode", this.m_gradientMode.ToString());
            }
            if (this.ShouldSerializeDashStyle())
            {
                writer.WriteElementString("DashStyle", this.m_dashStyle.ToString());
            }
            if (this.ShouldSerializeAttachmentStyle())
            {
                writer.WriteElementString("AttachmentStyle", this.m_asAttachmentStyle.ToString());
            }
            if (this.ShouldSerializeDock())
            {
                writer.WriteElementString("Dock", this.m_dsDockStyle.ToString());
            }
            if (this.ShouldSerializeDrawWidth())
            {
                writer.WriteElementString("DrawWidth", this.m_drawWidth.ToString());
            }
            if (this.ShouldSerializeTextMargin())
            {
                writer.WriteStartElement("TextMargin");
                writer.WriteAttributeString("Width", this.m_textMargin.Width.ToString());
                writer.WriteAttributeString("Height", this.m_textMargin.Height.ToString());
                writer.WriteEndElement();
            }
            if (this.ShouldSerializeFillColor())
            {
                // ToArgb packs alpha, red, green and blue into one signed integer; Color.FromArgb
                // restores it exactly.
                writer.WriteElementString("FillColor", this.m_fillColor.ToArgb().ToString());
            }
            if (this.ShouldSerializeDrawColor())
            {
                writer.WriteElementString("DrawColor", this.m_drawColor.ToArgb().ToString());
            }
            if (this.ShouldSerializeTextColor())
            {
                writer.WriteElementString("TextColor", this.m_textColor.ToArgb().ToString());
            }
            if (this.ShouldSerializeGradientColor())
            {
                writer.WriteElementString("GradientColor", this.m_gradientColor.ToArgb().ToString());
            }
            // Null and empty text are both skipped, so a reload keeps whatever text the reading
            // node already had.
            if ((this.m_text != null) && (this.m_text.Length > 0))
            {
                writer.WriteElementString("Text", this.m_text);
            }
            if ((this.m_tooltip != null) && (this.m_tooltip.Length > 0))
            {
                writer.WriteElementString("ToolTip", this.m_tooltip);
            }
            if ((this.m_sUrl != null) && (this.m_sUrl.Length > 0))
            {
                writer.WriteElementString("Url", this.m_sUrl);
            }
            if (ShouldSerializeFont())
            {
                QuadaRen.WriteXmlFont(writer, this.m_font);
            }
            // A negative image index is never written, even when the default node's index differs.
            if ((this.ImageIndex >= 0) && this.ShouldSerializeImageIndex())
            {
                writer.WriteElementString("ImageIndex", this.m_imageIndex.ToString());
            }
            if (this.ShouldSerializeImageLocation())
            {
                writer.WriteStartElement("ImageLocation");
                writer.WriteAttributeString("X", XmlConvert.ToString(this.ImageLocation.X));
                writer.WriteAttributeString("Y", XmlConvert.ToString(this.ImageLocation.Y));
                writer.WriteEndElement();
            }
            // The parent is stored by index, not by reference; -1 means no Parent element.
            if (m_nParentIndex != -1)
            {
                writer.WriteElementString("Parent", XmlConvert.ToString(m_nParentIndex));
            }
            if (this.ShouldSerializeTextLayoutMode())
            {
                writer.WriteElementString("TextLayoutMode", XmlConvert.ToString(m_nTextLayoutMode));
            }
            
            // Extra data comes last, after all the standard elements.
            this.m_af.WriteNodeExtraData(writer, this); 
        }

        /// <summary>
        /// Saves node data to a xml stream.
        /// </summary>
        /// <param name="writer"><see cref="XmlWriter"/> stream of the node</param>
        public void WriteXml(XmlWriter writer)
        {
            // Attributes have to be written before any child element, so SetNodeAttr runs between
            // the start element and the property elements.
            writer.WriteStartElement("Node");
            this.SetNodeAttr(writer);
            this.SerializeNodeMessage(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Sets the dock style and docks the children of the parent node again
        /// </summary>
        /// <param name="style">New dock style</param>
        internal void SetDockStyle(DockStyle style)
        {
            // Stores the dock style, then asks the parent to re-dock all of its children, but only
            // for Item attachment and a Node parent. For any other parent the new style waits for
            // the next DockChildren call.
            this.m_dsDockStyle = style;
            if ((this.m_asAttachmentStyle == Alrerel.Graph.AttachmentStyle.Item) && (this.m_fiParent is Node))
            {
                ((Node)this.m_fiParent).DockChildren();
            }
        }

        /// <summary>
        /// Sets the attachment style and docks the children of the parent node again
        /// </summary>
        /// <param name="style">New attachment style</param>
        internal void SetAttachmentStyle(Alrerel.Graph.AttachmentStyle style)
        {
            // Same re-docking rule as SetDockStyle: the parent re-docks only when the new style is
            // Item and the parent is a Node.
            this.m_asAttachmentStyle = style;
            if ((this.m_asAttachmentStyle == Alrerel.Graph.AttachmentStyle.Item) && (this.m_fiParent is Node))
            {
                ((Node)this.m_fiParent).DockChildren();
            }
        }

        /// <summary>
        /// Finds the link segment nearest to the node and keeps the offset of the node to it
        /// </summary>
        /// <param name="link">Parent link</param>
        internal void AttachToLink(Link link)
        {
            // Finds the link segment whose midpoint is closest to the node's center and records
            // its index and the center's offset from that midpoint. Example: points (0,0),
            // (100,0), (100,100) and center (90,40): the midpoints (50,0) and (100,50) lie at
            // about 56.6 and 14.1, so segment 1 wins with offset (-10,-10). A link with fewer than
            // two points leaves both fields unchanged.
            float minDistance = 0f;
            PointF center = Misc.CenterPoint(this.m_rc);
            for (int i = 0; i < link.m_aptf.Length - 1; i++)
            {
                PointF middle = Misc.MiddlePoint(link.m_aptf[i], link.m_aptf[i + 1]);
                float dx = center.X - middle.X;
                float dy = center.Y - middle.Y;
                // Euclidean distance from the node center to the segment midpoint.
                float distance = (float)Math.Sqrt((double)(dx * dx + dy * dy));
                // Zero doubles as the unset marker, so a midpoint exactly at the center does not
                // stop a later segment from replacing it.
                if ((minDistance == 0f) || (distance < minDistance))
                {
                    minDistance = distance;
                    this.m_nAttachSegment = i;
                    this.m_szAttachOffset = new SizeF(dx, dy);
                }
            }
        }

        /// <summary>
        /// Places the docked child nodes inside the node
        /// </summary>
        internal void DockChildren()
        {
            // Lays out the docked children inside the node, shrinking the free area as it goes.
            // The area is the node minus half a border on each side. Children are processed in
            // m_ccChildren order: Top and Bottom take the remaining width, Left and Right the
            // remaining height, and Fill takes what is left. Example: a 200x100 area with Top
            // (height 20), Left (width 50) and Fill gives 200x20, then 50x80, then 150x80 at
            // offset (50,20). Every child then docks its own children.
            float left = 0f;
            float right = 0f;
            float top = 0f;
            float bottom = 0f;
            float border = 0f;
            // The border is the device pen width in world units, unless m_nSizeExt overrides it.
            if (this.m_nSizeExt == 0)
            {
                Graphics gr = this.m_af.CreateGraphics();
                this.m_af.CoordinatesDeviceToWorld(gr);
                border = Misc.DistanceDeviceToWorld(gr, 1f);
                gr.Dispose();
            }
            else
            {
                border = this.m_nSizeExt;
            }
            // Inset by half the border so docked children sit inside the outline.
            float x = this.Location.X + border / 2f;
            float y = this.Location.Y + border / 2f;
            float width = this.Size.Width - border;
            float height = this.Size.Height - border;
            // Order matters: earlier siblings consume space first, so reordering m_ccChildren
            // changes the layout.
            foreach (Node child in this.m_ccChildren)
            {
                // Only Item-attached children with a dock style other than None are placed; the
                // others are left alone but still recurse.
                if ((child.m_asAttachmentStyle == Alrerel.Graph.AttachmentStyle.Item) && (child.m_dsDockStyle != DockStyle.None))
                {
                    float childWidth = child.Size.Width;
                    float childHeight = child.Size.Height;
                    switch (child.m_dsDockStyle)
                    {
                        // Size is set before location. SetSize2 and SetLocation2 submit no undo
                        // tasks, so docking itself is not recorded as separate undo steps.
                        case DockStyle.Top:
                            child.SetSize2(new SizeF(width - left - right, childHeight));
                            child.SetLocation2(new PointF(x + left, y + top));
                            top += childHeight;
                            break;
                        case DockStyle.Bottom:
                            child.SetSize2(new SizeF(width - left - right, childHeight));
                            child.SetLocation2(new PointF(x + left, y + height - bottom - childHeight));
                            bottom += childHeight;
                            break;
                        case DockStyle.Left:
                            child.SetSize2(new SizeF(childWidth, height - top - bottom));
                            child.SetLocation2(new PointF(x + left, y + top));
                            left += childWidth;
                            break;
                        case DockStyle.Right:
                            child.SetSize2(new SizeF(childWidth, height - top - bottom));
                            child.SetLocation2(new PointF(x + width - right - childWidth, y + top));
                            right += childWidth;
                            break;
                        // Fill does not advance any edge, so a docked sibling after it is laid out
                        // in the same remaining space.
                        case DockStyle.Fill:
                            child.SetSize2(new SizeF(width - left - right, height - top - bottom));
                            child.SetLocation2(new PointF(x + left, y + top));
                            break;
                    }
                }
                // Recursion keeps nested docking in step once the child has its new size.
                child.DockChildren();
            }
            this.InvalidateItem();
        }

        /// <summary>
        /// Sets the parent item without any submit to the undo list
        /// </summary>
        /// <param name="parent">New parent item</param>
        internal void SetParent(Item parent)
        {
            // Reparents without an undo task. The node leaves the old parent's m_ccChildren and
            // joins the new one's. A Link parent gets AttachToLink and no docking. Any other
            // parent is cast to Node and re-docks its children when this node uses Item
            // attachment. A null parent only detaches.
            if (this.m_fiParent != null)
            {
                this.m_fiParent.m_ccChildren.Remove(this);
            }
            this.m_fiParent = parent;
            if (this.m_fiParent != null)
            {
                this.m_fiParent.m_ccChildren.Add(this);
                // Link parents skip docking; the node keeps its offset from the nearest segment
                // instead.
                if (this.m_fiParent is Link)
                {
                    this.AttachToLink((Link)this.m_fiParent);
                    return;
                }
                // A parent that is not a Link is cast to Node here.
                if (this.m_asAttachmentStyle == Alrerel.Graph.AttachmentStyle.Item)
                {
                    ((Node)this.m_fiParent).DockChildren();
                }
            }
        }

        public XmlSchema GetSchema()
        {
            // Returns null as IXmlSerializable permits; the format is defined by WriteXml and
            // ReadXml.
            return null;
        }

        /// <summary>
        /// Loads the node propeties from the xml stream.
        /// </summary>
        /// <param name="reader"><see cref="XmlReader"/> stream of the node</param>
        public void ReadXmlProperties(XmlReader reader)
        {
            // Reads property elements until the reader stands on something other than an element,
            // usually the closing Node tag. Each known case consumes its element and continues. An
            // unknown name goes to m_af.ReadNodeExtraData, which has to consume it, otherwise the
            // loop meets the same element again.
            while (reader.NodeType == XmlNodeType.Element)
            {
                String sElementName = reader.Name;
                if (sElementName != null)
                {
                    switch (sElementName)
                    {
                        case "LabelEdit":
                            reader.ReadStartElement();
                            // Only the exact string True sets the flag; any other content,
                            // including true, gives false.
                            this.m_labelEdit = (reader.ReadString() == "True");
                            reader.ReadEndElement();
                            continue;
                        case "Hidden":
                            reader.ReadStartElement();
                            this.m_hidden = (reader.ReadString() == "True");
                            reader.ReadEndElement();
                            continue;
                        case "Transparent":
                            reader.ReadStartElement();
                            this.m_transparent = (reader.ReadString() == "True");
                            reader.ReadEndElement();
                            continue;
                        case "Gradient":
                            reader.ReadStartElement();
                            this.m_gradient = (reader.ReadString() == "True");
                            reader.ReadEndElement();
                            continue;
                        case "Logical":
                            reader.ReadStartElement();
                            this.m_logical = (reader.ReadString() == "True");
                            reader.ReadEndElement();
                            continue;
                        case "OwnerDraw":
                            reader.ReadStartElement();
                            this.m_ownerDraw = (reader.ReadString() == "True");
                            reader.ReadEndElement();
                            continue;
                        case "XMoveable":
                            reader.ReadStartElement();
                            this.m_xMoveable = (reader.ReadString() == "True");
                            reader.ReadEndElement();
                            continue;
                        case "YMoveable":
                            reader.ReadStartElement();
                            this.m_yMoveable = (reader.ReadString() == "True");
                            reader.ReadEndElement();
                            continue;
                        case "XSizeable":
                            reader.ReadStartElement();
                            this.m_xSizeable = (reader.ReadString() == "True");
                            reader.ReadEndElement();
                            continue;
                        case "YSizeable":
                            reader.ReadStartElement();
                            this.m_ySizeable = (reader.ReadString() == "True");
                            reader.ReadEndElement();
                            continue;
                        case "InLinkable":
                            reader.ReadStartElement();
                            this.m_inLinkable = (reader.ReadString() == "True");
                            reader.ReadEndElement();
                            continue;
                        case "OutLinkable":
                            reader.ReadStartElement();
                            this.m_outLinkable = (reader.ReadString() == "True");
                            reader.ReadEndElement();
                            continue;
                        case "Selectable":
                            reader.ReadStartElement();
                            this.m_selectable = (reader.ReadString() == "True");
                            reader.ReadEndElement();
                            continue;
                        case "HighlightChildren":
                            reader.ReadStartElement();
                            this.m_bHighlightChildren = (reader.ReadString() == "True");
                            reader.ReadEndElement();
                            continue;
                        case "RemoveChildren":
                            reader.ReadStartElement();
                            this.m_bRemoveChildren = (reader.ReadString() == "True");
                            reader.ReadEndElement();
                            continue;
                        // The shadow parses its own element into the existing shadow object, so
                        // the node's handlers stay attached.
                        case "Shadow":
                            this.m_Shadow.ReadXml(reader);
                            continue;
                        case "FillColor":
                            reader.ReadStartElement();
                            // Colors are read as the signed ARGB integers written by ToArgb; -1
                            // becomes opaque white.
                            this.m_fillColor = Color.FromArgb(XmlConvert.ToInt32(reader.ReadString()));
                            reader.ReadEndElement();
                            continue;
                        case "DrawColor":
                            reader.ReadStartElement();
                            this.m_drawColor = Color.FromArgb(XmlConvert.ToInt32(reader.ReadString()));
                            reader.ReadEndElement();
                            continue;
                        case "TextColor":
                            reader.ReadStartElement();
                            this.m_textColor = Color.FromArgb(XmlConvert.ToInt32(reader.ReadString()));
                            reader.ReadEndElement();
                            continue;
                        case "GradientColor":
                            reader.ReadStartElement();
                            this.m_gradientColor = Color.FromArgb(XmlConvert.ToInt32(reader.ReadString()));
                            reader.ReadEndElement();
                            continue;
                        case "Shape":
                            this.m_shape.ReadXml(reader);
                            continue;
                        case "BackMode":
                            reader.ReadStartElement();
                            // Case-sensitive parse of the enum name; an unknown name throws from
                            // Enum.Parse.
                            this.m_backMode = (BackMode)Enum.Parse(typeof(BackMode), reader.ReadString(), false);
                            reader.ReadEndElement();
                            continue;
                        case "AutoSize":
                            reader.ReadStartElement();
                            this.m_autoSize = (Alrerel.Graph.AutoSize)Enum.Parse(typeof(Alrerel.Graph.AutoSize), reader.ReadString(), false);
                            reader.ReadEndElement();
                            continue;
                        case "Alignment":
                            reader.ReadStartElement();
                            this.m_alignment = (Alrerel.Graph.Alignment)Enum.Parse(typeof(Alrerel.Graph.Alignment), reader.ReadString(), false);
                            reader.ReadEndElement();
                            continue;
                        case "ImagePosition":
                            reader.ReadStartElement();
                            this.m_imagePosition = (Alrerel.Graph.ImagePosition)Enum.Parse(typeof(Alrerel.Graph.ImagePosition), reader.ReadString(), false);
                            reader.ReadEndElement();
                            continue;
                        case "Trimming":
                            reader.ReadStartElement();
                            this.m_trimming = (StringTrimming)Enum.Parse(typeof(StringTrimming), reader.ReadString(), false);
                            reader.ReadEndElement();
                            continue;
                        case "GradientMode":
                            reader.ReadStartElement();
                            this.m_gradientMode = (LinearGradientMode)Enum.Parse(typeof(LinearGradientMode), reader.ReadString(), false);
                            reader.ReadEndElement();
                            continue;
                        case "DashStyle":
                            reader.ReadStartElement();
                            this.m_dashStyle = (DashStyle)Enum.Parse(typeof(DashStyle), reader.ReadString(), false);
                            reader.ReadEndElement();
                            continue;
                        case "AttachmentStyle":
                            reader.ReadStartElement();
                            this.m_asAttachmentStyle = (Alrerel.Graph.AttachmentStyle)Enum.Parse(typeof(Alrerel.Graph.AttachmentStyle), reader.ReadString(), false);
                            reader.ReadEndElement();
                            continue;
                        case "Dock":
                            reader.ReadStartElement();
                            this.m_dsDockStyle = (DockStyle)Enum.Parse(typeof(DockStyle), reader.ReadString(), false);
                            reader.ReadEndElement();
                            continue;
                        case "DrawWidth":
                            // ReadElementContentAsInt reads the value and moves past the end tag,
                            // so no separate ReadEndElement is needed.
                            this.m_drawWidth = reader.ReadElementContentAsInt();
                            continue;
                        case "ImageIndex":
                            this.m_imageIndex = reader.ReadElementContentAsInt();
                            continue;
                        case "ImageLocation":
                            // Attributes are read by position, so X must come before Y as
                            // SerializeNodeMessage writes them. Read then moves past the element,
                            // assumed empty.
                            this.m_imageLocation = new PointF(XmlConvert.ToSingle(reader.GetAttribute(0)), XmlConvert.ToSingle(reader.GetAttribute(1)));
                            reader.Read();
                            continue;
                        case "TextMargin":
                            // Width and Height are read by position in that order; the element is
                            // then skipped with one Read.
                            this.m_textMargin = new Size(XmlConvert.ToInt32(reader.GetAttribute(0)), XmlConvert.ToInt32(reader.GetAttribute(1)));
                            reader.Read();
                            continue;
                        case "Text":
                            this.m_text = reader.ReadElementContentAsString();
                            continue;
                        case "ToolTip":
                            this.m_tooltip = reader.ReadElementContentAsString();
                            continue;
                        case "Url":
                            this.m_sUrl = reader.ReadElementContentAsString();
                            continue;
                        // QuadaRen.ReadXmlFont builds the font, and Read then moves past the Font
                        // element.
                        case "Font":
                            this.m_font = QuadaRen.ReadXmlFont(reader);
                            reader.Read();
                            continue;
                        case "Parent":
                            m_nParentIndex = reader.ReadElementContentAsInt();
                            continue;
                        case "TextLayoutMode":
                            m_nTextLayoutMode = reader.ReadElementContentAsInt();
                            continue;
                    }
                }
                // Reached for element names without a case above; extension data is handled by
                // m_af.
                m_af.ReadNodeExtraData(reader, this);
            }
        }

        /// <summary>
        /// Loads node data from a xml stream.
        /// </summary>
        /// <seealso cref="Index"/>
        public void ReadXml(XmlReader reader)
        {
            //
            //Read attributes
            //
            string sValue = reader.GetAttribute("Index");
            // Index is optional; the four geometry attributes are read unconditionally.
            if (sValue != null)
                base.m_nIndex = XmlConvert.ToInt32(sValue);
            // The rectangle is read without the non-negative checks the constructors and Rect
            // setter apply.
            this.m_rc = new RectangleF(XmlConvert.ToSingle(reader.GetAttribute("Left")), XmlConvert.ToSingle(reader.GetAttribute("Top")),
                XmlConvert.ToSingle(reader.GetAttribute("Width")), XmlConvert.ToSingle(reader.GetAttribute("Height")));
            // An empty Node element has no properties, so the reader moves past it and the
            // defaults stay.
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }            
            // Enters the element so that ReadXmlProperties sees the first property element, and
            // the closing tag is consumed afterwards.
            reader.ReadStartElement();
            this.ReadXmlProperties(reader);          
            
            reader.ReadEndElement();
        }

        /// <summary>
        /// Gets the rectangle where node's shadow should be drawn
        /// </summary>
        /// <returns>Reactangle where the shadow should be drawn</returns>
        internal RectangleF GetShadowRect()
        {
            // Returns the node rectangle extended by the shadow size. The rectangle always grows
            // by the shadow's width and height; LeftBottom moves X left, RightTop moves Y up,
            // LeftTop moves both, and any other style keeps the top-left corner and extends right
            // and down. Example: (10,10,100,50) with a 4x4 LeftTop shadow gives (6,6,104,54).
            RectangleF rc = this.m_rc;
            if (this.m_Shadow.m_style != ShadowStyle.None)
            {
                rc.Width += this.m_Shadow.Size.Width;
                rc.Height += this.m_Shadow.Size.Height;
                // Styles without a case keep the top-left corner, so the extra size lies to the
                // right and below.
                switch (this.m_Shadow.m_style)
                {
                    case ShadowStyle.LeftBottom:
                        rc.X -= this.m_Shadow.Size.Width;
                        break;

                    case ShadowStyle.RightTop:
                        rc.Y -= this.m_Shadow.Size.Height;
                        break;

                    case ShadowStyle.LeftTop:
                        rc.X -= this.m_Shadow.Size.Width;
                        rc.Y -= this.m_Shadow.Size.Height;
                        break;
                }
            }
            return rc;
        }

        /// <summary>
        /// Sets the shadow
        /// </summary>
        /// <param name="newValue">New shadow value</param>
        internal override void SetShadowInt(Shadow newValue)
        {
            // Swaps the shadow without an undo task. The handlers move from the old shadow object
            // to the new one; the graph rectangle then grows or is recomputed from the difference
            // between the old and new shadow rectangles. A null value is ignored.
            if (newValue != null)
            {
                // Taken before the swap so the deltas compare the old shadow extent with the new
                // one.
                RectangleF rc = this.GetShadowRect();
                this.m_Shadow.BeforeChange -= new Shadow.BeforeChangeEventHandler(this.shadow_BeforeChange);
                this.m_Shadow.AfterChange -= new Shadow.AfterChangeEventHandler(this.shadow_AfterChange);
                this.m_Shadow = newValue;
                this.m_Shadow.BeforeChange += new Shadow.BeforeChangeEventHandler(this.shadow_BeforeChange);
                this.m_Shadow.AfterChange += new Shadow.AfterChangeEventHandler(this.shadow_AfterChange);
                this.InvalidateItem();
                RectangleF frc = this.GetShadowRect();
                float dx = frc.Left - rc.Left;
                float dy = frc.Top - rc.Top;
                float dw = frc.Width - rc.Width;
                float dh = frc.Height - rc.Height;
                // Growth past the right or bottom graph edge extends the graph; a shrink from an
                // edge that had been reached recomputes it.
                if (((dx > 0f) && (frc.Right > this.m_af.GraphRect.Right)) || ((dy > 0f) && (frc.Bottom > this.m_af.GraphRect.Bottom)) 
                    || ((dw > 0f) && (frc.Right > this.m_af.GraphRect.Right)) || ((dh > 0f) && (frc.Bottom > this.m_af.GraphRect.Bottom)))
                {
                    this.m_af.UpdateRectByRect(frc);
                }
                else if (((dx < 0f) && ((frc.Right - dx) >= this.m_af.GraphRect.Right)) || ((dy < 0f) && ((frc.Bottom - dy) >= this.m_af.GraphRect.Bottom))
                    || ((dw < 0f) && ((frc.Right - dw) >= this.m_af.GraphRect.Right)) || ((dh < 0f) && ((frc.Bottom - dh) >= this.m_af.GraphRect.Bottom)))
                {
                    this.m_af.UpdateRect();
                }
            }
        }


        ///<summary>
        /// 是否可以停靠
        ///</summary>
        ///<returns></returns>
        internal bool IfDockable()
        {
            // Dockable only with Item attachment, a parent set, and a dock style other than None.
            return ((this.m_asAttachmentStyle == Alrerel.Graph.AttachmentStyle.Item) && (this.Parent != null) && (this.m_dsDockStyle != DockStyle.None));
        }


        ///<summary>
        ///绘制矩形边框
        ///</summary>
        ///<param name="grfx"></param>
        internal void DrawBorder(Graphics grfx)
        {
            // The device rectangle is computed while the world transform is still active; the
            // transform is then switched for ControlPaint and back afterwards.
            Rectangle rect = Rectangle.Round(Misc.RectFWorldToDevice(grfx, m_rc));
            m_af.CoordinatesWorldToDevice(grfx);
            ControlPaint.DrawVisualStyleBorder(grfx, rect);
            m_af.CoordinatesDeviceToWorld(grfx);
        }

        internal override void SetDashStyleInt(DashStyle newValue)
        {
            // Same behavior as SetDashStyle2: repaint, and for resizing auto-size modes resize,
            // adjust links and update the graph rectangle.
            this.m_dashStyle = newValue;
            this.InvalidateItem();
            this.InvalidateHandles();
            if ((this.m_autoSize != Alrerel.Graph.AutoSize.None) && (this.m_autoSize != Alrerel.Graph.AutoSize.ImageToNode))
            {
                this.AdjustNodeSize();
                this.AdjustNodeLinks();
                this.InvalidateItem();
                this.InvalidateHandles();
                this.m_af.UpdateRect();
            }
        }

        internal override void SetFontInt(Font newValue)
        {
            // The old area is repainted before the font changes.
            this.InvalidateItem();
            this.InvalidateHandles();
            this.m_font = newValue;
            // Unlike SetFont2, all three text auto-size modes are re-run, each with its own
            // routine.
            if ((((this.m_autoSize == Alrerel.Graph.AutoSize.NodeToText) || (this.m_autoSize == Alrerel.Graph.AutoSize.NodeToTextHorz)) || (this.m_autoSize == Alrerel.Graph.AutoSize.NodeToTextVert)))
            {
                switch (this.m_autoSize)
                {
                    case Alrerel.Graph.AutoSize.NodeToTextHorz:
                        this.AdjustNodeToTextHorz();
                        break;
                    case Alrerel.Graph.AutoSize.NodeToText:
                        this.AdjustNodeSizeToText();
                        break;
                    case Alrerel.Graph.AutoSize.NodeToTextVert:
                        this.AdjustNodeToTextVert();
                        break;
                }

                this.AdjustNodeLinks();
                this.m_af.UpdateRect();
            }
            this.InvalidateItem();
            this.InvalidateHandles();
        }

        internal override void SetDrawWidthInt(int newValue)
        {
            // Stores the width and repaints; resizing modes other than ImageToNode re-run
            // auto-size, because the pen width feeds into the size offsets.
            this.m_drawWidth = newValue;
            this.InvalidateItem();
            this.InvalidateHandles();
            if (this.m_autoSize != Alrerel.Graph.AutoSize.None)
            {
                // ImageToNode keeps the node's size.
                if (this.m_autoSize != Alrerel.Graph.AutoSize.ImageToNode)
                {
                    this.AdjustNodeSize();
                    this.AdjustNodeLinks();
                    this.InvalidateItem();
                    this.InvalidateHandles();
                    this.m_af.UpdateRect();
                }
            }
        }
        public void MoveToSpecLoc(PointF ptNewPos)
        {
            // Converts an absolute target to an offset for Move, so locked axes stay put, links
            // follow and no undo task is submitted. Example: RC at (10,20) with target (50,20)
            // gives the offset (40,0).
            Move(new PointF(ptNewPos.X - this.RC.Left, ptNewPos.Y - this.RC.Top));
        }

        /// <summary>
         /// Gets or sets the parent object of the node. Also its recommended to use this property to access the parent.
         /// </summary>
         /// <exception cref="QuadaRenException">Thrown if owner didnt own this instance and graph isnt null</exception>
         /// <remarks>Parent object is not the same as the owner of the object. A node or link could be owned by the graph but its parent can be a node or link</remarks>
        public Item Parent
        {
            get
            {
                return m_fiParent;
            }
            set
            {
                // Reparenting requires Existing; otherwise an ItemMustBeInGraph exception is
                // thrown, even when the value equals the current parent.
                if (!Existing)
                    throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.ItemMustBeInGraph));
                // Assigning the current parent, compared by reference, does nothing and records no
                // undo step.
                if (!object.ReferenceEquals(value, m_fiParent))
                {
                    // The task is submitted before SetParent, while m_fiParent still holds the old
                    // parent.
                    if (m_af.UndoAllowed)
                        m_af.m_undo.SubmitTask(new SetNodeParentTask(this));
                    SetParent(value);
                    m_af.IncrementChangedFlag(1);
                }
            }
        }

        /// <summary>
        /// Gets or sets the node's label alignment;
        /// </summary>
        public Alrerel.Graph.Alignment Alignment
        {
            get
            {
                return this.m_alignment;
            }
            set
            {
                // Equal values are ignored. When Existing is true the change is recorded for undo
                // and repainted; auto-sizing is not re-run, even for text auto-size modes.
                if (m_alignment != value)
                {
                    if (!base.Existing)
                    {
                        this.m_alignment = value;
                    }
                    else
                    {
                        // The task is submitted before the assignment, so it is created while the
                        // old alignment is still in the field.
                        if (this.m_af.m_undo.CanUndoRedo && !this.m_af.m_undo.SkipUndo)
                        {
                            this.m_af.m_undo.SubmitTask(new NodeAlignmentTask(this));
                        }
                        this.m_alignment = value;
                        this.InvalidateItem();
                        this.m_af.IncrementChangedFlag(1);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the node's AutoSize property
        /// </summary>
        public Alrerel.Graph.AutoSize AutoSize
        {
            get
            {
                return this.m_autoSize;
            }
            set
            {
                // When Existing is true the change goes through SetAutoSize2, which may resize the
                // node at once; when it is false only the field changes.
                if (m_autoSize != value)
                {
                    if (!base.Existing)
                    {
                        m_autoSize = value;
                    }
                    else
                    {
                        if (this.m_af.m_undo.CanUndoRedo && !this.m_af.m_undo.SkipUndo)
                        {
                            this.m_af.m_undo.SubmitTask(new NodeAutoSizeTask(this));
                        }
                        this.SetAutoSize2(value);
                        this.m_af.IncrementChangedFlag(1);
                    }
                }
            }
        }

        ///<summary>
        ///返回该节点所连接的节点(双向链接不返回本身节点)
        /// </summary>
        public ItemsCollection ConnectedItems
        {
            get
            {
                // Returns null when Existing is false; otherwise m_af.m_connect.GetConnectedPart
                // computes the result on each call.
                if (!base.Existing)
                {
                    return null;
                }
                else
                {
                    return this.m_af.m_connect.GetConnectedPart(this);
                }
            }
        }


        /// <summary>
        /// Gets or sets the color used to fill the region of the node
        /// </summary>
        public Color FillColor
        {
            get
            {
                return this.m_fillColor;
            }
            set
            {
                // The common setter pattern: ignore equal values, store directly when Existing is
                // false, otherwise submit the undo task before changing, repaint, and raise the
                // changed counter by 1.
                if (m_fillColor != value)
                {
                    if (!base.Existing)
                    {
                        this.m_fillColor = value;
                    }
                    else
                    {
                        if (this.m_af.m_undo.CanUndoRedo && !this.m_af.m_undo.SkipUndo)
                        {
                            this.m_af.m_undo.SubmitTask(new NodeFillColorTask(this));
                        }
                        this.m_fillColor = value;
                        this.InvalidateItem();
                        this.m_af.IncrementChangedFlag(1);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets if the node is filled with a gradient
        /// </summary>
        public bool Gradient
        {
            get
            {
                return this.m_gradient;
            }
            set
            {
                if (m_gradient != value)
                {
                    if (!base.Existing)
                    {
                        m_gradient = value;
                    }
                    else
                    {
                        if (m_af.m_undo.CanUndoRedo && !this.m_af.m_undo.SkipUndo)
                        {
                            this.m_af.m_undo.SubmitTask(new NodeFlagTask(this, Action.Gradient));
                        }
                        m_gradient = value;
                        InvalidateItem();
                        m_af.IncrementChangedFlag(1);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the gradient color of the node
        /// </summary>
        public Color GradientColor
        {
            get
            {
                return m_gradientColor;
            }
            set
            {
                if (m_gradientColor != value)
                {
                    if (!base.Existing)
                    {
                        m_gradientColor = value;
                    }
                    else
                    {
                        if (m_af.m_undo.CanUndoRedo && !this.m_af.m_undo.SkipUndo)
                        {
                            this.m_af.m_undo.SubmitTask(new NodeGradientColorTask(this));
                        }
                        m_gradientColor = value;
                        InvalidateItem();
                        m_af.IncrementChangedFlag(1);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the gradient mode of the node
        /// </summary>
        public LinearGradientMode GradientMode
        {
            get
            {
                return m_gradientMode;
            }
            set
            {
                if (m_gradientMode != value)
                {
                    if (!base.Existing)
                    {
                        m_gradientMode = value;
                    }
                    else
                    {
                        if (m_af.m_undo.CanUndoRedo && !this.m_af.m_undo.SkipUndo)
                        {
                            this.m_af.m_undo.SubmitTask(new NodeGradientModeTask(this));
                        }
                        m_gradientMode = value;
                        InvalidateItem();
                        m_af.IncrementChangedFlag(1);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the index of the image to be drawn on the node
        /// </summary>
        public int ImageIndex
        {
            get
            {
                return m_imageIndex;
            }
            set
            {
                // Changing the image repaints the node and its handles, but does not re-run
                // NodeToImage auto-sizing.
                if (m_imageIndex != value)
                {
                    if (!base.Existing)
                    {
                        m_imageIndex = value;
                    }
                    else
                    {
                        if (m_af.m_undo.CanUndoRedo && !this.m_af.m_undo.SkipUndo)
                        {
                            this.m_af.m_undo.SubmitTask(new NodeImageIndexTask(this));
                        }
                        m_imageIndex = value;
                        InvalidateItem();
                        InvalidateHandles();
                        m_af.IncrementChangedFlag(1);
                    }
                }
            }
        }

        /// <summary>
        /// Returns or sets the specific image location. Use only when <see cref="Node.ImagePosition"/> property is set to <see cref="Alrerel.Graph.ImagePosition.Custom"/>.
        /// </summary>
        /// <seealso cref="Node.ImagePosition"/>
        /// <seealso cref="Alrerel.Graph.ImagePosition.Custom"/>
        public PointF ImageLocation
        {
            get
            {
                return m_imageLocation;
            }
            set
            {
                // The location matters only for the Custom image position, but it is stored and
                // repainted whatever the position is.
                if (m_imageLocation != value)
                {
                    if (!base.Existing)
                    {
                        m_imageLocation = value;
                    }
                    else
                    {
                        if (m_af.m_undo.CanUndoRedo && !this.m_af.m_undo.SkipUndo)
                        {
                            this.m_af.m_undo.SubmitTask(new NodeImageLocationTask(this));
                        }
                        m_imageLocation = value;
                        InvalidateItem();
                        InvalidateHandles();
                        m_af.IncrementChangedFlag(1);
                    }
                }
            }
        }

        /// <summary>
        /// Returns or sets the location of the image in the node
        /// </summary>
        public Alrerel.Graph.ImagePosition ImagePosition
        {
            get
            {
                return m_imagePosition;
            }
            set
            {
                if (m_imagePosition != value)
                {
                    if (!base.Existing)
                    {
                        m_imagePosition = value;
                    }
                    else
                    {
                        if (m_af.m_undo.CanUndoRedo && !this.m_af.m_undo.SkipUndo)
                        {
                            this.m_af.m_undo.SubmitTask(new NodeImagePositionTask(this));
                        }
                        m_imagePosition = value;
                        InvalidateItem();
                        m_af.IncrementChangedFlag(1);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the index of the node. Zero if object isnt in graph
        /// </summary>
        /// <seealso cref="ReadXml"/>
        /// <seealso cref="WriteXml"/>
        public int Index
        {
            get
            {
                // A node with Existing false reports 0, the same value as the first node of a
                // graph; otherwise its position in m_af.m_nodes.
                if (!base.Existing)
                {
                    return 0;
                }
                return m_af.m_nodes.IndexOf(this);
            }
        }

        /// <summary>
        /// Returns or sets def inlinkable property of the node
        /// </summary>
        public bool InLinkable
        {
            get
            {
                return m_inLinkable;
            }
            set
            {
                // Link permissions have no visual effect, so no repaint is requested; only undo
                // and the changed counter are involved.
                if (m_inLinkable != value)
                {
                    if (!base.Existing)
                    {
                        m_inLinkable = value;
                    }
                    else
                    {
                        if (m_af.m_undo.CanUndoRedo && !this.m_af.m_undo.SkipUndo)
                        {
                            this.m_af.m_undo.SubmitTask(new NodeFlagTask(this, Action.InLinkable));
                        }
                        m_inLinkable = value;
                        m_af.IncrementChangedFlag(1);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a <see cref="LinksCollection"/> object of in links of the node
        /// </summary>
        public LinksCollection InLinks
        {
            get
            {
                // Each call returns a new view over m_aLinks; it reflects later link changes
                // without being rebuilt.
                if (!base.Existing)
                {
                    return null;
                }
                return new LinksCollection(this, LinksCollection.Type.In);
            }
        }

        /// <summary>
        /// Returns true if the node is on in-place edition mode. Use the BeginEdit and EndEdit functions to control the in-place edition.      
        /// </summary>
        public bool IsEditing
        {
            get
            {
                // Read-only; BeginEdit and EndEdit go through m_af rather than this field.
                return m_isEditing;
            }
        }

        /// <summary>
        /// Returns or sets if in-place label edition is allowed for this node
        /// </summary>
        public bool LabelEdit
        {
            get
            {
                return m_labelEdit;
            }
            set
            {
                if (m_labelEdit != value)
                {
                    if (!base.Existing)
                    {
                        m_labelEdit = value;
                    }
                    else
                    {
                        if (m_af.m_undo.CanUndoRedo && !this.m_af.m_undo.SkipUndo)
                        {
                            this.m_af.m_undo.SubmitTask(new NodeFlagTask(this, Action.LabelEdit));
                        }
                        m_labelEdit = value;                        
                        m_af.IncrementChangedFlag(1);
                    }
                }
            }
        }

        /// <summary>
        /// Gets a <see cref="LinksCollection"/> object containing all the links on this node
        /// </summary>
        public LinksCollection Links
        {
            get
            {
                if (!base.Existing)
                {
                    return null;
                }
                return new LinksCollection(this, LinksCollection.Type.InOut);
            }
        }

        /// <summary>
        /// Returns or sets the location of the node
        /// </summary>
        /// <exception cref="QuadaRenException">Thrown if value passed has negative values</exception>
        public PointF Location
        {
            get
            {
                return RC.Location;
            }
            set
            {
                // Equal locations return before validation; when Existing is false the location is
                // stored through RC without auto-size or link adjustment.
                if (RC.Location != value)
                {
                    // Negative coordinates throw only when the location differs from the current
                    // one; assigning the current location returns early.
                    if (value.X < 0f || value.Y < 0f)
                    {
                        throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.OutOfAreaError));
                    }
                    if (!base.Existing)
                    {
                        RectangleF rc = this.RC;
                        rc.Location = value;
                        this.RC = rc;
                    }
                    else
                    {
                        // Recorded as a NodeMove action; SetLocation2 then moves the node, adjusts
                        // the links and updates the graph rectangle.
                        if (m_af.m_undo.CanUndoRedo && !this.m_af.m_undo.SkipUndo)
                        {
                            m_af.m_undo.SubmitTask(new NodePositionTask(this, Action.NodeMove));
                        }
                        SetLocation2(value);
                        m_af.IncrementChangedFlag(1);
                    }
                }
            }
        }

        /// <summary>
        /// Returns or sets out linkable property
        /// </summary>
        public bool OutLinkable
        {
            get
            {
                return m_outLinkable;
            }
            set
            {
                if (m_outLinkable != value)
                {
                    if (!Existing)
                    {
                        m_outLinkable = value;
                    }
                    else
                    {
                        if (m_af.m_undo.CanUndoRedo && !this.m_af.m_undo.SkipUndo)
                        {
                            this.m_af.m_undo.SubmitTask(new NodeFlagTask(this, Action.OutLinkable));
                        }
                        m_outLinkable = value;
                        m_af.IncrementChangedFlag(1);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a <see cref="LinksCollection"/> object of out links of the node
        /// </summary>
        public LinksCollection OutLinks
        {
            get
            {
                if (!Existing)
                {
                    return null;
                }
                return new LinksCollection(this, LinksCollection.Type.Out);
            }
        }

        /// <summary>
        /// Gets or sets the rectangle of the node
        /// </summary>
        /// <exception cref="QuadaRenException">Throws exception if value passed has negative values</exception>
        public RectangleF Rect
        {
            get
            {
                return m_rc;
            }
            set
            {
                // Compared with RectangleF.Equals, so only an actual change in location or size
                // goes further.
                if (!RC.Equals(value))
                {
                    if (value.Left < 0f || value.Top < 0f || value.Width < 0f || value.Height < 0f)
                    {
                        throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.OutOfAreaError));
                    }
                    // With Existing false, m_rc is assigned directly, without auto-sizing or link
                    // updates.
                    if (!base.Existing)
                    {
                        m_rc = value;
                    }
                    else
                    {
                        if (m_af.m_undo.CanUndoRedo && !this.m_af.m_undo.SkipUndo)
                        {
                            m_af.m_undo.SubmitTask(new NodePositionTask(this, Action.NodeMoveAndSize));
                        }
                        SetRect2(value);
                        m_af.IncrementChangedFlag(1);
                    }
                }
            }
        }

        /// <summary>
        /// Gets/sets if a shadow is drawn for the node
        /// </summary>
        [Category("Appearance"), Description("Returns/sets the Shadow object associated with the node")]
        public override Shadow Shadow
        {
            get
            {
                return m_Shadow;
            }
            set
            {
                // When Existing is true the swap goes through SetShadowInt, which moves the
                // handlers and updates the graph rectangle. When it is false the new shadow is
                // stored and subscribed here directly.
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
                    {
                        // Stored without repainting or updating the graph rectangle.
                        m_Shadow = value;
                        m_Shadow.BeforeChange += new Shadow.BeforeChangeEventHandler(this.shadow_BeforeChange);
                        m_Shadow.AfterChange += new Shadow.AfterChangeEventHandler(this.shadow_AfterChange);
                    }
                }
            }
        }

        /// <summary>
        /// Returns or sets the node's shape
        /// </summary>
        public Shape Shape
        {
            get
            {
                return m_shape;
            }
            set
            {
                // Compared with the shape's Equals, so an equal shape object is not swapped in.
                if (!m_shape.Equals(value))
                {
                    // With Existing false the new shape is stored and subscribed directly; when
                    // Existing is true SetShape2 does the swap and adjusts the links.
                    if (!Existing)
                    {
                        m_shape = value;
                        m_shape.BeforeChange += new Shape.BeforeChangeEventHandler(this.shape_BeforeChange);
                        m_shape.AfterChange += new Shape.AfterChangeEventHandler(this.shape_AfterChange);
                    }
                    else
                    {
                        if (m_af.m_undo.CanUndoRedo && !this.m_af.m_undo.SkipUndo)
                        {
                            this.m_af.m_undo.SubmitTask(new NodeShapeTask(this));
                        }
                        SetShape2(value);
                        m_af.IncrementChangedFlag(1);
                    }
                }
            }
        }

        /// <summary>
        /// Sets or gets the size of the node
        /// </summary>
        public SizeF Size
        {
            get
            {
                return RC.Size;
            }
            set
            {
                // Only the size is checked against negatives; the location is not validated here.
                if (RC.Size != value)
                {
                    // A negative width or height throws before the undo task is submitted, so
                    // nothing is recorded.
                    if (value.Width < 0f || value.Height < 0f)
                    {
                        throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.OutOfAreaError));
                    }
                    if (!Existing)
                    {
                        RectangleF rc = this.RC;
                        rc.Size = value;
                        this.RC = rc;
                    }
                    else
                    {
                        if (m_af.m_undo.CanUndoRedo && !this.m_af.m_undo.SkipUndo)
                        {
                            m_af.m_undo.SubmitTask(new NodePositionTask(this, Action.NodeResize));
                        }
                        SetSize2(value);
                        m_af.IncrementChangedFlag(1);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the node's text
        /// </summary>
        public override string Text
        {
            get
            {
                return this.m_text;
            }
            set
            {
                // String inequality compares contents, so assigning equal text does nothing.
                if (this.m_text != value)
                {
                    if (!base.Existing)
                    {
                        this.m_text = value;
                    }
                    else
                    {
                        if (this.m_af.m_undo.CanUndoRedo && !this.m_af.m_undo.SkipUndo)
                        {
                            this.m_af.m_undo.SubmitTask(new NodeTextTask(this));
                        }
                        this.SetText2(value);
                        this.m_af.IncrementChangedFlag(1);
                    }
                }
            }
        }

        /// <summary>
        /// Returs or sets the node's text margin. The maximum values are 50x50
        /// </summary>
        [Category("Appearance"), Description("Returns/sets the size of the margins for the text of the node")]
        public Size TextMargin
        {
            get
            {
                return m_textMargin;
            }
            set
            {
                // The range 0..50 is checked before the equality test, so an out-of-range value
                // throws even when Existing is false or the value is unchanged.
                if (value.Width < MinTextMargin || value.Width > MaxTextMargin || value.Height < MinTextMargin || value.Height > MaxTextMargin)
                    throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.TextMarginLimits));
                // Equal margins are ignored; otherwise SetTextMargin2 re-runs NodeToText sizing
                // when that mode is active.
                if (m_textMargin != value)
                {
                    if (!Existing)
                    {
                        m_textMargin = value;
                    }
                    else
                    {
                        if (m_af.m_undo.CanUndoRedo && !this.m_af.m_undo.SkipUndo)
                        {
                            this.m_af.m_undo.SubmitTask(new NodeTextMarginTask(this));
                        }
                        this.SetTextMargin2(value);
                        m_af.IncrementChangedFlag(1);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the tool tip text of the node
        /// </summary>
        public override string Tooltip
        {
            get
            {
                return m_tooltip;
            }
            set
            {
                // The tooltip has no visual effect on the node, so no repaint is requested.
                if (m_tooltip != value)
                {
                    if (!base.Existing)
                    {
                        m_tooltip = value;
                    }
                    else
                    {
                        if (m_af.m_undo.CanUndoRedo && !this.m_af.m_undo.SkipUndo)
                        {
                            this.m_af.m_undo.SubmitTask(new NodeTooltipTask(this));
                        }
                        m_tooltip = value;
                        m_af.IncrementChangedFlag(1);
                    }
                }
            }
        }

        /// <summary>
        /// Gets/sets transparent mode of the node. When true filling the node with color is disabled
        /// </summary>
        public bool Transparent
        {
            get
            {
                return m_transparent;
            }
            set
            {
                if (m_transparent != value)
                {
                    if (!Existing)
                    {
                        m_transparent = value;
                    }
                    else
                    {
                        if (m_af.m_undo.CanUndoRedo && !this.m_af.m_undo.SkipUndo)
                        {
                            this.m_af.m_undo.SubmitTask(new NodeFlagTask(this, Action.Transparent));
                        }
                        m_transparent = value;
                        InvalidateItem();
                        m_af.IncrementChangedFlag(1);
                    }
                }
            }
        }

        /// <summary>
        /// Gets/sets the text trimming
        /// </summary>
        public StringTrimming Trimming
        {
            get
            {
                return m_trimming;
            }
            set
            {
                if (m_trimming != value)
                {
                    if (!Existing)
                    {
                        m_trimming = value;
                    }
                    else
                    {
                        if (m_af.m_undo.CanUndoRedo && !this.m_af.m_undo.SkipUndo)
                        {
                            this.m_af.m_undo.SubmitTask(new NodeTrimmingTask(this));
                        }
                        m_trimming = value;
                        InvalidateItem();
                        m_af.IncrementChangedFlag(1);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets horizontal moveable property
        /// </summary>
        public bool XMoveable
        {
            get
            {
                return m_xMoveable;
            }
            set
            {
                if (m_xMoveable != value)
                {
                    if (!Existing)
                    {
                        m_xMoveable = value;
                    }
                    else
                    {
                        if (m_af.m_undo.CanUndoRedo && !this.m_af.m_undo.SkipUndo)
                        {
                            this.m_af.m_undo.SubmitTask(new NodeFlagTask(this, Action.XMoveable));
                        }
                        m_xMoveable = value;
                        m_af.IncrementChangedFlag(1);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets horizontal sizeable property
        /// </summary>
        public bool XSizeable
        {
            get
            {
                return m_xSizeable;
            }
            set
            {
                // Sizeability changes which handles apply, so only the handles are repainted.
                if (m_xSizeable != value)
                {
                    if (!Existing)
                    {
                        m_xSizeable = value;
                    }
                    else
                    {
                        if (m_af.m_undo.CanUndoRedo && !this.m_af.m_undo.SkipUndo)
                        {
                            this.m_af.m_undo.SubmitTask(new NodeFlagTask(this, Action.XSizeable));
                        }
                        m_xSizeable = value;
                        InvalidateHandles();
                        m_af.IncrementChangedFlag(1);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets vertical moveable property
        /// </summary>
        public bool YMoveable
        {
            get
            {
                return m_yMoveable;
            }
            set
            {
                if (m_yMoveable != value)
                {
                    if (!Existing)
                    {
                        m_yMoveable = value;
                    }
                    else
                    {
                        if (m_af.m_undo.CanUndoRedo && !this.m_af.m_undo.SkipUndo)
                        {
                            this.m_af.m_undo.SubmitTask(new NodeFlagTask(this, Action.YMoveable));
                        }
                        m_yMoveable = value;
                        m_af.IncrementChangedFlag(1);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets vertical sizeable property
        /// </summary>
        public bool YSizeable
        {
            get
            {
                return m_ySizeable;
            }
            set
            {
                if (m_ySizeable != value)
                {
                    if (!Existing)
                    {
                        m_ySizeable = value;
                    }
                    else
                    {
                        if (m_af.m_undo.CanUndoRedo && !this.m_af.m_undo.SkipUndo)
                        {
                            this.m_af.m_undo.SubmitTask(new NodeFlagTask(this, Action.YSizeable));
                        }
                        m_ySizeable = value;
                        InvalidateHandles();
                        m_af.IncrementChangedFlag(1);
                    }
                }
            }
        }

        /// <summary>
        /// Gets / sites 节点为标签时的附着样式
        /// </summary>
        [Category("Appearance"), Description("Returns/sets the AttachmentStyle of the node when used as a label.")]
        public Alrerel.Graph.AttachmentStyle AttachmentStyle
        {
            get
            {
                return m_asAttachmentStyle;
            }
            set
            {
                if (m_asAttachmentStyle != value)
                {
                    // Unlike most setters, this one opens its own undo group when none is current,
                    // because SetAttachmentStyle may re-dock siblings in the same step.
                    if (Existing)
                    {
                        // Remembers whether a group was already open, so that only a group opened
                        // here is closed below.
                        Boolean bInGroup = false;
                        if (m_af.UndoAllowed)
                        {
                            bInGroup = m_af.m_undo.IsCurrentActionGroup();
                            if (!bInGroup)
                                m_af.m_undo.BeginActionInternal(Alrerel.Graph.Action.AttachmentStyle);
                            // The task is submitted before SetAttachmentStyle changes the field.
                            m_af.m_undo.SubmitTask(new ItemAtachmentTask(this, Alrerel.Graph.Action.AttachmentStyle));
                        }
                        SetAttachmentStyle(value);
                        // Closed only when this setter opened the group; an outer group stays open
                        // for its owner.
                        if (m_af.IfUndoAllowed() && !bInGroup)
                            m_af.m_undo.EndActionInternal();
                        m_af.IncrementChangedFlag(1);
                    }
                    else
                        m_asAttachmentStyle = value;
                }
            }
        }

        /// <summary>
        /// Gets/sites the node's dock style
        /// </summary>
        [Description("Returns/sets the dock style of the node"),Category("Appearance")]
        public DockStyle Dock
        {
            get
            {
                return m_dsDockStyle;
            }
            set
            {
                // When Existing is true the undo task is recorded and SetDockStyle re-docks the
                // parent's children; when it is false only the field changes.
                if (m_dsDockStyle != value)
                {
                    if (Existing)
                    {
                        // Submitted before SetDockStyle changes the field.
                        if (m_af.UndoAllowed)
                            m_af.m_undo.SubmitTask(new ItemDockStyleTask(this, Action.Dock));
                        SetDockStyle(value);
                        m_af.IncrementChangedFlag(1);
                    }
                    else
                        m_dsDockStyle = value;
                }
            }
        }


        /// <summary>
        /// DashStyle
        /// </summary>
        [Category("Appearance"), Description("Returns/sets the DashStyle of the pen width used to draw the node")]
        public override DashStyle DashStyle
        {
            get
            {
                return m_dashStyle;
            }
            set
            {
                // DashStyle.Custom is ignored silently, like an unchanged value; no exception is
                // raised.
                if (m_dashStyle != value && value != DashStyle.Custom)
                {
                    if (!Existing)
                    {
                        m_dashStyle = value;
                    }
                    else
                    {
                        if (m_af.UndoAllowed)
                            m_af.m_undo.SubmitTask(new ItemDashStyleTask(this));
                        SetDashStyleInt(value);
                        m_af.IncrementChangedFlag(1);
                    }
                }
            }
        }

        /// <summary>
        /// DrawWidth
        /// </summary>
        [Category("Appearance"), Description("Returns/sets the pen width used to draw the node")]
        public override int DrawWidth
        {
            get
            {
                return m_drawWidth;
            }
            set
            {
                // Negative widths throw DrawWidthCannotBeNegative. Zero is allowed, and drawing
                // then uses the one-unit offset from QuadaRen.GetPicOffset.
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

        ///<summary>
        /// Gets\sets 文本布局模式
        /// </summary>
        [Category("Appearance"), Description("Returns/sets the Text Layout Mode used to draw the node")]
        public Int32 TextLayOutMode
        {
            get
            {
                return m_nTextLayoutMode;
            }
            set
            {
                // No undo task and no range check: any integer is stored, though only 1 changes
                // the layout.
                if (m_nTextLayoutMode != value)
                {
                    if (!Existing)
                    {
                        m_nTextLayoutMode = value;
                    }
                    else
                    {
                        // Repaints so the new text direction is drawn; auto-sizing is not re-run.
                        m_nTextLayoutMode = value;
                        this.InvalidateItem();
                        m_af.IncrementChangedFlag(1);
                    }
                }
            }
        }

        #region Public Class LinksCollection

        /// <summary>
        /// Links collection class
        /// </summary>
        public class LinksCollection : System.Collections.ICollection
        {
            /// <summary>
            /// The private parameterless constructor ensures every collection is created with a
            /// node and a Type.
            /// </summary>
            private LinksCollection()
            {
            }

            /// <summary>
            /// Stores only the node and the direction; the collection has no storage of its own and
            /// reads m_node.m_aLinks on each access.
            /// </summary>
            internal LinksCollection(Node node, Type lct)
            {
                m_node = node;
                m_type = lct;
            }

            /// <summary>
            /// Creates a new <see cref="Link"/> object and adds it to the owner node in this object's list
            /// </summary>
            /// <param name="node">The input/output node of the link being added, depending on type parameter.</param>
            /// <returns>The link that was added</returns>
            public Link Add(Node node)
            {
                // The new link uses the template from m_node.m_af.m_deflink. For In, the given
                // node is the origin and the owner the destination; Out and InOut both make the
                // owner the origin.
                Link link = new Link(m_node.m_af.m_deflink);
                switch (m_type)
                {
                    // AddUnownedLink receives the origin first and the destination second.
                    case LinksCollection.Type.In: m_node.m_af.AddUnownedLink(link, node, m_node); break;
                    case LinksCollection.Type.Out: m_node.m_af.AddUnownedLink(link, m_node, node); break;
                    case LinksCollection.Type.InOut: m_node.m_af.AddUnownedLink(link, m_node, node); break;
                }
                return link;
            }

            /// <summary>
            /// Adds an already existing <see cref="Link"/> object to the owner node in this object's list
            /// </summary>
            /// <param name="link">The link to be added</param>
            /// <param name="node">The input/output node of the link being added, depending on type parameter.</param>
            /// <remarks>The link object should not belong to a graph and must be constructed by the user</remarks>
            /// <exception cref="QuadaRenException">
            /// Thrown when the link belongs to a graph already
            /// </exception>
            public void Add(Link link, Node node)
            {
                // A link for which Existing is true is refused with ItemAlreadyOwned; otherwise it
                // is linked with the same direction rules as Add(Node).
                if (link.Existing)
                {
                    throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.ItemAlreadyOwned));
                }
                else
                {
                    switch (m_type)
                    {
                        case LinksCollection.Type.In: m_node.m_af.AddUnownedLink(link, node, m_node); break;
                        case LinksCollection.Type.Out: m_node.m_af.AddUnownedLink(link, m_node, node); break;
                        case LinksCollection.Type.InOut: m_node.m_af.AddUnownedLink(link, m_node, node); break;
                    }
                }
            }

            /// <summary>
            /// Creates a new <see cref="Link"/> object having the parameter text and adds it to the owner node in this object's list
            /// </summary>
            /// <param name="node">The input/output node of the link being added, depending on type parameter.</param>
            /// <param name="text">The text of the link being added</param>
            /// <returns>The link that was added</returns>
            public Link Add(Node node, string text)
            {
                Link link = new Link(text, m_node.m_af.m_deflink);
                switch (m_type)
                {
                    case LinksCollection.Type.In: m_node.m_af.AddUnownedLink(link, node, m_node); break;
                    case LinksCollection.Type.Out: m_node.m_af.AddUnownedLink(link, m_node, node); break;
                    case LinksCollection.Type.InOut: m_node.m_af.AddUnownedLink(link, m_node, node); break;
                }
                return link;
            }

            /// <summary>
            /// Removes all the links from this collection
            /// </summary>
            /// <remarks>It tells to the owner node to remove all the links from this collection of the owner node. It is relative to whether the collection is In, Out or InOut</remarks>
            public void Clear()
            {
                // Delegates to DeleteLinks with this collection's direction, so undo grouping and
                // reflexive-link handling happen there.
                m_node.DeleteLinks(m_type);
            }

            /// <summary>
            /// Copies <see cref="Link"/> objects to an array
            /// </summary>
            /// <param name="array">The array where the links will be copied to</param>
            /// <param name="arrayIndex">Start position in the array</param>
            public void CopyTo(Array array, int arrayIndex)
            {
                // In and Out collect matching links into a temporary list before copying. InOut
                // copies m_aLinks as it stands, including consecutive duplicate entries.
                switch (m_type)
                {
                    case LinksCollection.Type.In:
                        {
                            ArrayList al = new ArrayList();
                            foreach (Link link in m_node.m_aLinks)
                            {
                                if (link.m_dst == m_node)
                                    al.Add(link);
                            }
                            al.CopyTo(array, arrayIndex);
                            break;
                        }
                    case LinksCollection.Type.Out:
                        {
                            ArrayList al = new ArrayList();
                            foreach (Link link in m_node.m_aLinks)
                            {
                                if (link.m_org == m_node)
                                    al.Add(link);
                            }
                            al.CopyTo(array, arrayIndex);
                            break;
                        }
                    case LinksCollection.Type.InOut:
                        {
                            // A direct copy of the underlying list, starting at arrayIndex.
                            m_node.m_aLinks.CopyTo(array, arrayIndex);
                            break;
                        }
                }
            }

            /// <summary>
            /// Gets the enumerator of this collection
            /// </summary>
            /// <returns>The enumerator of this collection</returns>
            public System.Collections.IEnumerator GetEnumerator()
            {
                // Enumeration is handed to LinkEnumerator with the same node and direction.
                return new LinkEnumerator(m_node, m_type);
            }

            /// <summary>
            /// Removes the given link object and all the links that it links (via its child links) from this collection owned by the <see cref="Node"/> object and refreshes the graph. 
            /// </summary>
            /// <param name="link">The link to be removed</param>
            /// <seealso cref="Alrerel.Graph.Item.Remove"/>
            public void Remove(Link link)
            {
                // The link is removed through m_af without checking that it belongs to this
                // collection, and the graph rectangle is then recomputed.
                m_node.m_af.RemoveLink(link);
                m_node.m_af.UpdateRect();
            }

            /// <summary>
            /// Returns the count of links in this collection
            /// </summary>
            public int Count
            {
                get
                {
                    // Counted afresh on each call. In and Out count links whose destination or
                    // origin is the owner. InOut folds a reflexive link stored at two consecutive
                    // positions into one.
                    int c = 0;
                    switch (m_type)
                    {
                        case LinksCollection.Type.In:
                            {
                                foreach (Link link in m_node.m_aLinks)
                                {
                                    if (link.m_dst == m_node)
                                        c++;
                                }
                                break;
                            }
                        case LinksCollection.Type.Out:
                            {
                                foreach (Link link in m_node.m_aLinks)
                                {
                                    if (link.m_org == m_node)
                                        c++;
                                }
                                break;
                            }
                        case LinksCollection.Type.InOut:
                            {
                                for (int i = 0; i < m_node.m_aLinks.Count; i++)
                                {
                                    Link lk = (Link)m_node.m_aLinks[i];
                                    // A reflexive link is skipped when the next entry is the same
                                    // link, so only the last of the pair counts. Example: [A, R,
                                    // R, B] with R reflexive gives 3.
                                    if (!lk.Reflexive || i >= m_node.m_aLinks.Count - 1 || (Link)m_node.m_aLinks[i + 1] != lk)
                                        c++;
                                }
                                break;
                            }
                    }
                    return c;
                }
            }
            /// <summary>
            /// Gets a value indicating whether the collection has a fixed size.
            /// </summary>
            /// <value></value>
            public bool IsFixedSize
            {
                get { return false; }
            }

            /// <summary>
            /// Gets a value indicating whether the collection is read-only.
            /// </summary>
            /// <value></value>
            public bool IsReadOnly
            {
                get { return false; }
            }

            /// <summary>
            /// Gets a value indicating whether access to the collection is synchronized (thread-safe).
            /// </summary>
            /// <value></value>
            public bool IsSynchronized
            {
                // Synchronization is delegated to the underlying ArrayList.
                get { return m_node.m_aLinks.IsSynchronized; }
            }

            public Link this[int index]
            {
                get
                {
                    // Walks m_aLinks, skipping the first of two consecutive entries of a reflexive
                    // link and filtering by direction, until the counted position equals index. An
                    // index past the end returns the last link visited instead of throwing, and an
                    // empty list returns null.
                    int pos = 0;
                    Link lk = null;
                    switch (m_type)
                    {
                        case LinksCollection.Type.In:
                            {
                                for (int i = 0; i < m_node.m_aLinks.Count; i++)
                                {
                                    lk = (Link)m_node.m_aLinks[i];
                                    // Same duplicate skip as Count, so index positions line up
                                    // with the count reported there.
                                    if (!lk.Reflexive || i >= m_node.m_aLinks.Count - 1 || (Link)m_node.m_aLinks[i + 1] != lk)
                                    {
                                        if (lk.m_dst == m_node)
                                        {
                                            if (pos == index)
                                                return lk;
                                            else
                                                pos++;
                                        }
                                    }
                                }
                                break;
                            }
                        case LinksCollection.Type.Out:
                            {
                                for (int i = 0; i < m_node.m_aLinks.Count; i++)
                                {
                                    lk = (Link)m_node.m_aLinks[i];
                                    if (!lk.Reflexive || i >= m_node.m_aLinks.Count - 1 || (Link)m_node.m_aLinks[i + 1] != lk)
                                    {
                                        if (lk.m_org == m_node)
                                        {
                                            if (pos == index)
                                                return lk;
                                            else
                                                pos++;
                                        }
                                    }
                                }
                                break;
                            }
                        case LinksCollection.Type.InOut:
                            {
                                for (int i = 0; i < m_node.m_aLinks.Count; i++)
                                {
                                    lk = (Link)m_node.m_aLinks[i];
                                    if (!lk.Reflexive || i >= m_node.m_aLinks.Count - 1 || (Link)m_node.m_aLinks[i + 1] != lk)
                                    {
                                        if (pos == index)
                                            return lk;
                                        else
                                            pos++;
                                    }
                                }
                                break;
                            }
                    }
                    // Reached only when index was not found; lk then holds the last link examined,
                    // or null if there were none.
                    return lk;
                }
            }

            /// <summary>
            /// Gets an object that can be used to synchronize access to the collection.
            /// </summary>
            /// <value></value>
            public object SyncRoot
            {
                // The sync root of the underlying ArrayList, so locking it also guards m_aLinks.
                get { return m_node.m_aLinks.SyncRoot; }
            }

            /// <summary>
            /// The owning node whose m_aLinks every member reads.
            /// </summary>
            private Node m_node;
            /// <summary>
            /// The direction filter applied by Count, the indexer, CopyTo, Add and Clear.
            /// </summary>
            private Type m_type;

            /// <summary>
            /// Direction filter: In covers links ending at the owner, Out links starting at it,
            /// InOut all attached links.
            /// </summary>
            internal enum Type
            {
                In,
                Out,
                InOut
            }
        }

        #endregion //of Public Class LinksCollection

        
    }
}
