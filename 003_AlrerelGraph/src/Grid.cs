/*
 * Holds the settings of a drawing grid (whether it is shown, whether points snap to it, its style,
 * colour and cell size) and paints it with GDI+. Adjust rounds a point to the nearest grid
 * crossing. DrawPageGrid paints lines or dots across a rectangle, starting from a multiple of the
 * cell size. ToString writes the settings as semicolon-separated text that the string constructor
 * reads back, while the ShouldSerialize and Reset methods let the designer persist only values
 * that differ from the defaults. Among the setters, only Color raises the Change event.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.ComponentModel;

namespace Alrerel.Graph
{
    [Serializable]
    [TypeConverter(typeof(GridConverter))]
    public class Grid : ICloneable
    {
        /// <summary>
        /// A shared instance with default settings; it is mutable through its setters, so a change
        /// made through any reference is seen by every user of None.
        /// </summary>
        public static readonly Grid None = new Grid();
        private const int DefXGrid = 15;
        private const int DefYGrid = 15;
        /// <summary>
        /// Handlers added through the internal Change event; null while none are attached.
        /// </summary>
        private ChangeEventHandler m_change;
        internal Color m_color;
        internal bool m_draw;
        internal Size m_size;
        internal bool m_snap;
        internal GridStyle m_style;

        internal event ChangeEventHandler Change
        {
            add { m_change += value; }
            remove { m_change -= value; }
        }

        public Grid()
        {
            this.Reset();
        }

        /// <summary>
        /// Expects the five parts in the order ToString writes them, e.g. "Draw = True; Snap =
        /// False; Lines; Red; {Width=20, Height=10}" gives a visible, non-snapping red Lines grid
        /// of 20 by 10. Fewer parts throw IndexOutOfRangeException, and bad numbers throw
        /// FormatException.
        /// </summary>
        public Grid(string format)
        {
            var parts = format.Split(new[] { ';' });
            var sizeText = parts[4].Trim();
            // Drops the surrounding braces of the size text, then splits "Width=20, Height=10"
            // into its two "name=value" halves.
            var sizeParts = sizeText.Substring(1, sizeText.Length - 2).Split(new[] { ',' });
            var widthParts = sizeParts[0].Trim().Split(new[] { '=' });
            var heightParts = sizeParts[1].Trim().Split(new[] { '=' });
            var size = new Size(
                Convert.ToInt32(widthParts[1].Trim()),
                Convert.ToInt32(heightParts[1].Trim()));
            // The size is checked before any field is assigned.
            if (size.Width < 0 || size.Height < 0)
            {
                throw new QuadaRenException(
                    QuadaRen.GetExceptionText(
                        QuadaRen.ExceptionType.GridSizeCannotBeNegative));
            }
            this.m_size = size;
            // The comparison with "True" is case-sensitive, so "true" reads as false; the style
            // name is also matched case-sensitively.
            this.m_draw = (parts[0].Split(new[] { '=' })[1].Trim() ==
                           bool.TrueString);
            this.m_snap = (parts[1].Split(new[] { '=' })[1].Trim() ==
                           bool.TrueString);
            this.m_style = (GridStyle)
                           Enum.Parse(typeof(GridStyle), parts[2].Trim(), false);
            // ToString writes a colour with no name as "[R,G,B]".
            var colorText = parts[3].Trim();
            // The bracket form carries no alpha, so FromArgb gives an opaque colour and any
            // transparency is lost in a round trip.
            if (colorText.StartsWith("["))
            {
                var rgb = colorText.Substring(1, colorText.Length - 2).Split(new[] { ',' });
                this.m_color = Color.FromArgb(Convert.ToInt32(rgb[0]), Convert.ToInt32(rgb[1]), Convert.ToInt32(rgb[2]));
            }
            else
                this.m_color = Color.FromName(colorText);
        }

        /// <summary>
        /// Zero is allowed on either axis: Adjust then leaves that coordinate unsnapped, and
        /// DrawPageGrid draws nothing.
        /// </summary>
        public Grid(bool draw, bool snap, GridStyle style,
                    Color color, Size size)
        {
            if (size.Width < 0 || size.Height < 0)
            {
                throw new QuadaRenException(
                    QuadaRen.GetExceptionText(
                        QuadaRen.ExceptionType.GridSizeCannotBeNegative));
            }
            this.m_draw = draw;
            this.m_snap = snap;
            this.m_style = style;
            this.m_color = color;
            this.m_size = size;
        }

        /// <summary>
        /// Truncates to whole units first, then rounds each axis to the nearest multiple of the
        /// cell size, with ties going up. With width 15 the half point is 15/2 = 7, so x = 22.7
        /// becomes 22, remainder 7, and moves to 30, while x = 21 (remainder 6) moves to 15.
        /// </summary>
        internal PointF Adjust(PointF pt)
        {
            Point point = new Point((int)pt.X, (int)pt.Y);
            // Skipping a zero dimension avoids a modulo by zero. For negative coordinates the
            // remainder is negative, which is always below the half point, so -10 becomes 0.
            if (m_size.Width > 0)
            {
                int remX = point.X%m_size.Width;
                if (remX >= (m_size.Width/2))
                {
                    point.X += (m_size.Width - remX);
                }
                else
                {
                    point.X -= remX;
                }
            }
            if (m_size.Height > 0)
            {
                int remY = point.Y%m_size.Height;
                if (remY >= (m_size.Height/2))
                {
                    point.Y += (m_size.Height - remY);
                }
                else
                {
                    point.Y -= remY;
                }
            }
            return new PointF((float)point.X, (float)point.Y);
        }

        /// <summary>
        /// Built through the validating constructor; handlers attached to Change are not carried
        /// over to the copy.
        /// </summary>
        public object Clone()
        {
            return new Grid(m_draw, m_snap, m_style, m_color, m_size);
        }

        /// <summary>
        /// Returns false for null or any non-Grid object; otherwise compares all five settings,
        /// with the size compared by width and height.
        /// </summary>
        internal bool Equals(object obj)
        {
            bool equal = false;
            if (obj is Grid)
            {
                Grid grid = (Grid)obj;
                if (((((m_draw == grid.m_draw) && (m_snap == grid.m_snap)) &&
                      ((m_style == grid.m_style) && (m_color == grid.m_color))) &&
                     (m_size.Width == grid.m_size.Width)) &&
                    (m_size.Height == grid.m_size.Height))
                {
                    equal = true;
                }
            }
            return equal;
        }

        /// <summary>
        /// True only when every field holds the value Reset assigns.
        /// </summary>
        internal bool IsDefault()
        {
            bool isDefault = false;
            if (((((!m_draw && !m_snap) && (m_style == GridStyle.DottedLines)) &&
                  (m_color == SystemColors.GrayText)) && (m_size.Width == DefXGrid)) &&
                (m_size.Height == DefYGrid))
            {
                isDefault = true;
            }
            return isDefault;
        }

        /// <summary>
        /// Passes this grid as the sender to every attached handler.
        /// </summary>
        internal virtual void OnChange(EventArgs e)
        {
            if (m_change != null)
            {
                m_change(this, e);
            }
        }

        /// <summary>
        /// Restores the defaults directly into the fields, so no Change event is raised.
        /// </summary>
        internal void Reset()
        {
            m_draw = false;
            m_snap = false;
            m_style = GridStyle.DottedLines;
            m_color = SystemColors.GrayText;
            m_size = new Size(DefXGrid, DefYGrid);
        }

        public void ResetColor()
        {
            m_color = SystemColors.GrayText;
        }

        /// <summary>
        /// Writes the components of the size field in place, bypassing the Size setter's check.
        /// </summary>
        public void ResetSize()
        {
            m_size.Width = DefXGrid;
            m_size.Height = DefYGrid;
        }

        /// <summary>
        /// Color and Size have no DefaultValue attribute, so the designer calls these methods to
        /// decide whether to persist them.
        /// </summary>
        public bool ShouldSerializeColor()
        {
            return (m_color != SystemColors.GrayText);
        }

        public bool ShouldSerializeSize()
        {
            return (m_size.Width != DefXGrid || m_size.Height != DefYGrid);
        }

        /// <summary>
        /// Default settings give "Draw = False; Snap = False; DottedLines; GrayText; {Width=15,
        /// Height=15}", which the string constructor accepts.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder("");
            builder.Append("Draw = " + m_draw + "; ");
            builder.Append("Snap = " + m_snap + "; ");
            builder.Append(m_style.ToString() + "; ");
            string str = m_color.IsNamedColor ? m_color.Name
                                              : (string.Concat("[",
                                                               m_color.R + "," + m_color.G + "," + m_color.B + "]"));
            builder.Append(str + "; ");
            builder.Append(m_size.ToString());
            return builder.ToString();
        }

        /// <summary>
        /// Draws nothing unless both dimensions are non-zero.
        /// </summary>
        internal void DrawPageGrid(Graphics gGraph, Rectangle rcRect)
        {
            if (m_size.Width != 0 && m_size.Height != 0)
            {
                Size size = m_size;
                Pen pen = new Pen(this.m_color);
                // Integer division moves the start back to a multiple of the cell size, e.g. Left
                // 37 with width 15 starts at 30, so lines align with the page grid rather than
                // with the rectangle's edge.
                float left = (rcRect.Left/size.Width)*size.Width;
                float top = (rcRect.Top/size.Height)*size.Height;
                float right = rcRect.Right;
                float bottom = rcRect.Bottom;
                switch (this.m_style)
                {
                    // Only vertical lines are drawn in this style; the dash pattern turns each one
                    // into dots.
                    case GridStyle.Pixels:
                        {
                            // One unit on and Height-1 units off along each vertical line leaves a
                            // single dot per cell, which gives dots at the grid points. With a
                            // height of 1 every point is a grid point, and the line stays solid.
                            if (size.Height > 1)
                                pen.DashPattern = new[]
                                                      {
                                                          1f, size.Height - 1f
                                                      };
                            for (float i = left;
                                 i <= right;
                                 i += size.Width)
                            {
                                gGraph.DrawLine(pen, i, top,
                                                i, bottom);
                            }
                            break;
                        }
                    case GridStyle.DottedLines:
                        // A one-unit dotted pen; vertical lines are drawn first, then horizontal
                        // ones, over the same bounds.
                        pen.Width = 1f;
                        pen.DashStyle = DashStyle.Dot;
                        for (float i = left;
                             i <= right;
                             i += size.Width)
                        {
                            gGraph.DrawLine(pen, i, top,
                                            i, bottom);
                        }
                        for (float j = top;
                             j <= bottom;
                             j += size.Height)
                        {
                            gGraph.DrawLine(pen, left, j,
                                            right, j);
                        }
                        break;
                    case GridStyle.Lines:
                        // A zero-width pen draws one device pixel wide whatever the Graphics
                        // transform is.
                        pen.Width = 0;
                        for (float i = left;
                             i <= right;
                             i += size.Width)
                        {
                            gGraph.DrawLine(pen, i, top,
                                            i, bottom);
                        }
                        for (float j = top;
                             j <= bottom;
                             j += size.Height)
                        {
                            gGraph.DrawLine(pen, left, j,
                                            right, j);
                        }
                        break;
                }
                pen.Dispose();
            }
        }

        /// <summary>
        /// NotifyParentProperty lets the designer refresh the owning property when this value
        /// changes.
        /// </summary>
        [Description("Returns/sets the grid color."),
         NotifyParentProperty(true)]
        public Color Color
        {
            get { return m_color; }
            set
            {
                // Change fires only when the colour actually differs, so assigning the same value
                // raises nothing.
                if (m_color != value)
                {
                    this.m_color = value;
                    this.OnChange(EventArgs.Empty);
                }
            }
        }

        [DefaultValue(false), NotifyParentProperty(true),
         Description("Determines whether the grid is displayed or not.")]
        public bool Draw
        {
            get { return m_draw; }
            // Sets the field without raising Change.
            set { m_draw = value; }
        }

        [NotifyParentProperty(true),
         Description("Returns/sets the horizontal and vertical grid size."
             )]
        public Size Size
        {
            get { return m_size; }
            set
            {
                // Same rule as the constructors: negative sizes throw, zero is accepted, and no
                // Change event follows.
                if (value.Width < 0 || value.Height < 0)
                {
                    throw new QuadaRenException(
                        QuadaRen.GetExceptionText(
                            QuadaRen.ExceptionType.GridSizeCannotBeNegative));
                }
                this.m_size = value;
            }
        }

        [Description("Determines whether nodes are aligned on the grid."),
         DefaultValue(false), NotifyParentProperty(true)]
        public bool Snap
        {
            get { return m_snap; }
            // Sets the field without raising Change; Adjust itself does not read this flag.
            set { m_snap = value; }
        }

        [NotifyParentProperty(true),
         DefaultValue((int) GridStyle.DottedLines),
         Description("Returns/sets the grid style.")]
        public GridStyle Style
        {
            get { return this.m_style; }
            // Sets the field without raising Change.
            set { this.m_style = value; }
        }

        /// <summary>
        /// Signature used by the Change event and its m_change field.
        /// </summary>
        internal delegate void ChangeEventHandler(object sender, EventArgs e);
    }
}
