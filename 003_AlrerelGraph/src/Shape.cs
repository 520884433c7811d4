/*
 * Describes a node outline as a style plus a quarter-turn orientation, with an optional custom
 * GraphicsPath that is used when the style is Custom. GetPathOfShape takes an outline in the unit
 * square, either from GetPredefinedPath or the normalised custom path. It rotates the outline
 * about the centre of its box, then scales and shifts it onto a target rectangle; HitTest builds
 * that path for every query. Style and orientation round-trip through the "Style; Orientation"
 * text of ToString and the string constructor, and through a Shape XML element. Property setters
 * raise BeforeChange before writing a field and AfterChange after it, so listeners see the old
 * state and then the new one.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace Alrerel.Graph
{
	/// <summary>
	/// The Shape class defines its outline and its orientation. The two main properties are Style, which defines the outline
	/// and Orientation, which defines how that outline is rotated
	/// </summary>
	/// <completionlist cref="Alrerel.Graph.Shape"/>
	
	[Serializable()]
	[TypeConverter(typeof (ShapeConverter))]
	public class Shape : ICloneable 
	{
		/// <summary>
		/// Defines the orientation of the shape
		/// </summary>
		internal ShapeOrientation m_orientation;
		
		
		/// <summary>
		/// Defines the outline of the shape
		/// </summary>
		internal ShapeStyle m_style;
		
		/// <summary>
		/// Both delegates use the plain EventArgs signature; the setters in this class always pass
		/// EventArgs.Empty.
		/// </summary>
		internal delegate void AfterChangeEventHandler(object sender, System.EventArgs e);

		internal delegate void BeforeChangeEventHandler(object sender, System.EventArgs e);

        /// <summary>
        /// Defines the path information of the shape
        /// </summary>
        internal GraphicsPath m_customGraphicsPath;

        internal event AfterChangeEventHandler AfterChange;

		internal event BeforeChangeEventHandler BeforeChange;

		/// <summary>
		/// Raises AfterChange only when at least one handler is attached; the setters call it after
		/// the field is written, so handlers read the new value.
		/// </summary>
		internal virtual void OnAfterChange(System.EventArgs e)
		{
			if (AfterChange != null)
			{
				AfterChange(this, e);
			}
		}

		/// <summary>
		/// Counterpart of OnAfterChange, called by the setters before the field is written, so
		/// handlers still read the old style, orientation or path.
		/// </summary>
		internal virtual void OnBeforeChange(System.EventArgs e)
		{
			if (BeforeChange != null)
			{
				BeforeChange(this, e);
			}
		}
		

		/// <summary>
		/// 0.707 approximates the square root of two over two, the cosine and sine of 45 degrees;
		/// SummingJunction uses them to put the ends of its diagonals on the ellipse.
		/// </summary>
		private const float COS_45 = (float) 0.707;
		private const float SIN_45 = (float) 0.707;

        /// <summary>
        /// The default state is an ellipse at so_0 with no custom path, the same state that Reset
        /// restores and IsDefault tests for.
        /// </summary>
        public Shape()
		{
			m_style = ShapeStyle.Ellipse;
			m_orientation = ShapeOrientation.so_0;
            m_customGraphicsPath = null;
		}


		/// <summary>
		/// Parses the form written by ToString, such as "Ellipse; so_0". The text is split on ';',
		/// and each part is trimmed and parsed case-sensitively as an enum name. At least one
		/// semicolon is needed, and any parts after the second are ignored.
		/// </summary>
		public Shape(string format)
		{
			char[] chSemiColon = {';'};
			string[] s = format.Split(chSemiColon);
			m_style = ((ShapeStyle) System.Enum.Parse(typeof (ShapeStyle), s[0].Trim(), false));
			m_orientation = ((ShapeOrientation) System.Enum.Parse(typeof (ShapeOrientation), s[1].Trim(), false));
            m_customGraphicsPath = null;
		}


		public Shape(ShapeStyle style, ShapeOrientation orientation)
		{
			m_style = style;
			m_orientation = orientation;
            m_customGraphicsPath = null;
		}


		/// <summary> 
		/// Creates a copy of the shape.
		/// </summary>
		public System.Object Clone()
		{
			// The copy starts with no event handlers, and a custom path is cloned rather than
			// shared, so editing one shape's path leaves the other untouched.
			Shape shape = new Shape(m_style, m_orientation);
			if (m_customGraphicsPath != null)
			{
				shape.m_customGraphicsPath = ((GraphicsPath) (m_customGraphicsPath.Clone()));
				return shape;
			}
			
			shape.m_customGraphicsPath = null;
			return shape;
		}
		
        /// <summary> 
		/// Returns if the shape is identical to the argument obj 
		/// </summary>
		internal bool Equals(object obj)
		{
			// Only style and orientation are compared, so two Custom shapes with different paths
			// count as equal.
			if (obj is Shape)
			{
				Shape r = (Shape) obj;
				if ((m_style == r.m_style))
				{
					return (m_orientation == r.m_orientation);
				}
			}
			return false;
		}
		
		
		/// <summary> 
		/// Returns the path information of the shape, where rc is the rectangle delimiting the
		/// shape's outline. 
		/// </summary>
		internal GraphicsPath GetPathOfShape(RectangleF rc)
		{
			// The returned path is a new object that the caller owns and disposes, as HitTest
			// does.
			GraphicsPath gp = null;
			Matrix mx = new Matrix();
			
			// A custom path is scaled by 1/Right and 1/Bottom so its far edges land on 1. For
			// bounds with right 200 and bottom 100 the factors are 0.005 and 0.01, and a left edge
			// at 50 ends up at 0.25. Without a custom path the outline falls back to the unit
			// square.
			if (m_style == ShapeStyle.Custom)
			{
				if (m_customGraphicsPath != null)
				{
					gp = ((GraphicsPath) (m_customGraphicsPath.Clone()));
					RectangleF r = gp.GetBounds();
					mx.Scale(1/r.Right, 1/r.Bottom);
					gp.Transform(mx);
					mx.Reset();
				}
				else
				{
					gp = new GraphicsPath();
					gp.AddRectangle(new RectangleF(0, 0, 1, 1));
				}
			}
			else
				gp = GetPredefinedPath(m_style);
			
			if (gp == null)
				return gp;
			
			RectangleF boundaries;
			switch (m_style)
			{
				
				case ShapeStyle.PunchedTape: 
				case ShapeStyle.Document: 
				case ShapeStyle.Preparation: 
				case ShapeStyle.Hexagon: 
				case ShapeStyle.MultiDocument: 
				case ShapeStyle.Pentagon: 
				case ShapeStyle.OrGate: 
					// Some of these styles use Bezier curves whose control points lie outside the
					// drawn outline, so the bounds are taken from a flattened copy; bounds of the
					// unflattened path would include the control points and shrink the shape when
					// scaled.
					GraphicsPath gp2 = ((GraphicsPath) (gp.Clone()));
					Matrix mxFlat = new Matrix();
					gp2.Flatten(mxFlat, 0.05F);
					boundaries = gp2.GetBounds();
					mxFlat.Dispose();
					gp2.Dispose();
					break;
				
				default: 
					boundaries = gp.GetBounds();
					break;
				
			}
				
			// The box is stretched to run from the origin to the outline's far corner, so a
			// unit-square outline gives (0,0,1,1) with centre (0.5,0.5). The box only supplies the
			// rotation centre below.
			boundaries.Width = boundaries.Right;
			boundaries.Height = boundaries.Bottom;
			boundaries.X = 0;
			boundaries.Y = 0;
			
			switch (m_orientation)
			{
				
				// Each case turns the outline counter-clockwise on screen around the centre of the
				// normalised box. so_0, and any other value, leaves the matrix as the identity.
				case ShapeOrientation.so_90: 
					mx.RotateAt((float) - 90, Misc.CenterPoint(boundaries));
					break;
				
				case ShapeOrientation.so_180: 
					mx.RotateAt((float) - 180, Misc.CenterPoint(boundaries));
					break;
				
				case ShapeOrientation.so_270: 
					mx.RotateAt((float) - 270, Misc.CenterPoint(boundaries));
					break;
				
			}
			
			// Rotation happens in unit space, before scaling. A 1x1 box rotated about its centre
			// stays inside the unit square. Rotating after scaling onto a non-square rc, such as
			// 200 by 100, would produce a 100 by 200 outline that no longer fits rc.
			gp.Transform(mx);
			mx.Reset();
			
			// Matrix calls prepend by default, so the scale applies first and the translate
			// second. A unit point (x,y) lands at (rc.Left + x*rc.Width, rc.Top + y*rc.Height);
			// for example, (0.5,1) on rc (10,20,200,100) becomes (110,120).
			mx.Translate(rc.Left, rc.Top);
			mx.Scale(rc.Width, rc.Height);
			gp.Transform(mx);
			mx.Dispose();
			return gp;
		}
		
		/// <summary>
		/// Returns the vertices of the straight-edged styles inside rc, or null for a style it has
		/// no case for. GetPredefinedPath passes the unit square, so the offsets below are
		/// fractions of the width and height.
		/// </summary>
		private static PointF[] GetPolyPoint(ShapeStyle style, RectangleF rc)
		{
			float DegToRad, D;
			int i;
			switch (style)
			{
				
				// A rectangle with its top-left corner cut diagonally, from 1/6 along the top edge
				// to 1/6 down the left edge.
				case ShapeStyle.Card: 
					PointF[] p = new PointF[5];
					p[0].X = rc.Left + rc.Width / 6;
					p[0].Y = rc.Top;
					p[1].X = rc.Left + rc.Width;
					p[1].Y = rc.Top;
					p[2].X = rc.Left + rc.Width;
					p[2].Y = rc.Top + rc.Height;
					p[3].X = rc.Left;
					p[3].Y = rc.Top + rc.Height;
					p[4].X = rc.Left;
					p[4].Y = rc.Top + rc.Height / 6;
					return p;
				
				
				// The vertices cross from top-right to bottom-left, so the closed outline forms
				// two triangles meeting at the centre, an hourglass.
				case ShapeStyle.Collate: 
					PointF[] p1 = new PointF[5];
					p1[0].X = rc.Left;
					p1[0].Y = rc.Top;
					p1[1].X = rc.Left + rc.Width;
					p1[1].Y = rc.Top;
					p1[2].X = rc.Left;
					p1[2].Y = rc.Top + rc.Height;
					p1[3].X = rc.Left + rc.Width;
					p1[3].Y = rc.Top + rc.Height;
					p1[4].X = rc.Left;
					p1[4].Y = rc.Top;
					return p1;
				
				
				// A parallelogram whose top edge is shifted right by a quarter of the width.
				case ShapeStyle.Data: 
					PointF[] p2 = new PointF[4];
					p2[0].X = rc.Left + rc.Width / 4;
					p2[0].Y = rc.Top;
					p2[1].X = rc.Left + rc.Width;
					p2[1].Y = rc.Top;
					p2[2].X = rc.Left + rc.Width - rc.Width / 4;
					p2[2].Y = rc.Top + rc.Height;
					p2[3].X = rc.Left;
					p2[3].Y = rc.Top + rc.Height;
					return p2;
				
				
				case ShapeStyle.Decision: 
				case ShapeStyle.Hexagon: 
				case ShapeStyle.Losange: 
				case ShapeStyle.Octogon: 
				case ShapeStyle.Pentagon: 
				case ShapeStyle.Preparation: 
				case ShapeStyle.Sort: 
					float Start = 0;
					int Nb = 0;
					switch (style)
					{
						
						case ShapeStyle.Decision: 
						case ShapeStyle.Losange: 
							Nb = 4;
							Start = 0;
							break;
						
						
						// Starting at 90 puts a vertex at the right centre. The hexagon gets
						// points at the right and left with flat top and bottom edges, and the
						// pentagon points right.
						case ShapeStyle.Hexagon: 
						case ShapeStyle.Preparation: 
							Nb = 6;
							Start = 90;
							break;
						
						
						case ShapeStyle.Octogon: 
							Nb = 8;
							Start = 0;
							break;
						
						
						case ShapeStyle.Pentagon: 
							Nb = 5;
							Start = 90;
							break;
						
						
						case ShapeStyle.Sort: 
							Nb = 4;
							Start = 0;
							break;
						
					}
					PointF[] Poly = new PointF[Nb];

					// 3.1416/180 approximates pi/180. AngleAdd uses integer division, which is
					// exact for the counts 4, 5, 6 and 8.
					DegToRad = (float) 3.1416/180;
					int AngleAdd = 360 / Nb;
					// Vertex i sits at angle Start + i*AngleAdd on the ellipse of rc; the sine
					// gives X and the cosine gives Y, so angle 0 is the bottom centre and 90 the
					// right centre. For Nb 4 and Start 0 the vertices are (0.5,1), (1,0.5),
					// (0.5,0) and (0,0.5) in the unit square.
					for (i = 0; i <= Nb - 1; i++)
					{
                        D = Start * DegToRad;

                        Poly[i].X = rc.Left + rc.Width / 2 + rc.Width / 2 * (float)Math.Sin(D);
                        Poly[i].Y = rc.Top + rc.Height / 2 + rc.Height / 2 * (float)Math.Cos(D);
                        Start = Start + AngleAdd;
					}
					return Poly;
				
				
				// A quadrilateral whose top edge slopes from one fifth down on the left up to the
				// top-right corner.
				case ShapeStyle.ManualInput: 
					PointF[] p3 = new PointF[4];
					p3[0].X = rc.Left;
					p3[0].Y = rc.Top + rc.Height / 5;
					p3[1].X = rc.Left + rc.Width;
					p3[1].Y = rc.Top;
					p3[2].X = rc.Left + rc.Width;
					p3[2].Y = rc.Top + rc.Height;
					p3[3].X = rc.Left;
					p3[3].Y = rc.Top + rc.Height;
					return p3;
				
				
				// A trapezoid narrowing to the right, with the right edge running from 1/5 to 4/5
				// of the height.
				case ShapeStyle.ManualOperation: 
					PointF[] p4 = new PointF[4];
					p4[0].X = rc.Left;
					p4[0].Y = rc.Top;
					p4[1].X = rc.Left + rc.Width;
					p4[1].Y = rc.Top + rc.Height / 5;
					p4[2].X = rc.Left + rc.Width;
					p4[2].Y = rc.Top + rc.Height - rc.Height / 5;
					p4[3].X = rc.Left;
					p4[3].Y = rc.Top + rc.Height;
					return p4;
				
				
				// A pentagon pointing right, with its tip at the right centre and its slanted
				// edges starting at half the width.
				case ShapeStyle.OffPageConnection: 
					PointF[] p5 = new PointF[5];
					p5[0].X = rc.Left + rc.Width;
					p5[0].Y = rc.Top + rc.Height / 2;
					p5[1].X = rc.Left + rc.Width / 2;
					p5[1].Y = rc.Top + rc.Height;
					p5[2].X = rc.Left;
					p5[2].Y = rc.Top + rc.Height;
					p5[3].X = rc.Left;
					p5[3].Y = rc.Top;
					p5[4].X = rc.Left + rc.Width / 2;
					p5[4].Y = rc.Top;
					return p5;
				
				
				// A chevron pointing right, with a notch a quarter of the width deep at the left
				// centre.
				case ShapeStyle.ProcessIso9000: 
					PointF[] p6 = new PointF[6];
					p6[0].X = rc.Left + rc.Width;
					p6[0].Y = rc.Top + rc.Height / 2;
					p6[1].X = rc.Left + rc.Width - rc.Width / 4;
					p6[1].Y = rc.Top + rc.Height;
					p6[2].X = rc.Left;
					p6[2].Y = rc.Top + rc.Height;
					p6[3].X = rc.Left + rc.Width / 4;
					p6[3].Y = rc.Top + rc.Height / 2;
					p6[4].X = rc.Left;
					p6[4].Y = rc.Top;
					p6[5].X = rc.Left + rc.Width - rc.Width / 4;
					p6[5].Y = rc.Top;
					return p6;
				
				
				// A circle with a tail. Points 0 to 21 go from -45 to 270 degrees in 15-degree
				// steps (-45 + 21*15 = 270). Y subtracts the sine, so the arc turns
				// counter-clockwise on screen and ends at the bottom centre.
				case ShapeStyle.SequentialAccessStorage: 
					Start = - 45;
					PointF[] poly = new PointF[24];
					DegToRad = (float) (3.1416/180);
					for (i = 0; i <= 21; i++)
					{
						D = Start * DegToRad;
                        poly[i].X = rc.Left + rc.Width / 2 + rc.Width / 2 * (float)Math.Cos(D);
                        poly[i].Y = rc.Top + rc.Height / 2 - rc.Height / 2 * (float)Math.Sin(D);
						Start = Start + 15;
					}
					// The two extra points run the tail along the bottom to the right edge. They
					// then rise to the height of the first arc point, 0.5 + 0.5*0.707, about 0.854
					// of the height, before the figure closes.
					poly[22].X = rc.Left + rc.Width;
					poly[22].Y = poly[21].Y;
					poly[23].X = rc.Left + rc.Width;
					poly[23].Y = poly[0].Y;
					return poly;
				
				
				default: 
					break;
				
			}
			return null;
		}
		
		/// <summary>
		/// Adds one closed outline with a size.Width by size.Height arc at each corner, starting at
		/// the top-right and going clockwise. The straight sides are the joins between the arcs.
		/// Nothing is added for an empty rc.
		/// </summary>
		private static void RoundedRectangle(GraphicsPath path, RectangleF rc, SizeF size)
		{
			if (rc.Width > 0 && rc.Height > 0)
			{
				path.AddArc(rc.Right - size.Width, rc.Top, size.Width, size.Height, 270, 90);
				path.AddArc(rc.Right - size.Width, rc.Bottom - size.Height, size.Width, size.Height, 0, 90);
				path.AddArc(rc.Left, rc.Bottom - size.Height, size.Width, size.Height, 90, 90);
				path.AddArc(rc.Left, rc.Top, size.Width, size.Height, 180, 90);
				path.CloseFigure();
			}
		}
		
		/// <summary> 
		/// Returns the predefined graphics path of the given shape style.
		/// </summary>
		internal static GraphicsPath GetPredefinedPath(ShapeStyle style)
		{
			// Every outline is built in the unit square (0,0,1,1), and GetPathOfShape later
			// rotates and scales it, so every size below is a fraction of the final rectangle.
			GraphicsPath gp = new GraphicsPath();
			RectangleF rc = new RectangleF(0, 0, 1, 1);
			switch (style)
			{
				
				case ShapeStyle.AlternateProcess: 
				case ShapeStyle.RoundRect: 
					// The rounded rectangle is drawn on a 16x16 box with 2x2 corner ellipses and
					// then scaled by 1/16, which gives corners one eighth of the width and height.
					rc.Width = rc.Width * 16;
					rc.Height = rc.Height * 16;
					RoundedRectangle(gp, rc, new SizeF(2, 2));
					Matrix mx = new Matrix();
					if (rc.Width != 0 && rc.Height != 0)
						mx.Scale(1 / rc.Width, 1 / rc.Height);
					gp.Transform(mx);
					return gp;
				
				
				case ShapeStyle.Connector: 
				case ShapeStyle.Ellipse: 
				case ShapeStyle.Or: 
				case ShapeStyle.SummingJunction: 
					gp.AddEllipse(rc);
					// Or adds a vertical and a horizontal diameter. SummingJunction adds two
					// diagonals ending on the ellipse at 45 degrees, 0.5*0.707 from the centre
					// each way. CloseFigure keeps each line a separate figure, so the lines are
					// not joined to each other.
					if (style == ShapeStyle.Or)
					{
						PointF m = Misc.CenterPoint(rc);
						gp.AddLine(m.X, rc.Top, m.X, rc.Bottom);
						gp.CloseFigure();
						gp.AddLine(rc.Left, m.Y, rc.Right, m.Y);
					}
					else if (style == ShapeStyle.SummingJunction)
					{
						PointF m = Misc.CenterPoint(rc);
						float wx = rc.Width / 2 * COS_45, wy = rc.Height / 2 * SIN_45;
						gp.AddLine(m.X - wx, m.Y - wy, m.X + wx, m.Y + wy);
						gp.CloseFigure();
						gp.AddLine(m.X + wx, m.Y - wy, m.X - wx, m.Y + wy);
					}
					
					
					return gp;
				
				
				// A half-rectangle on the left joined to the right half of an ellipse, which
				// sweeps 180 degrees starting at the top.
				case ShapeStyle.Delay: 
					if (rc.Width > 0 && rc.Height > 0)
					{
						gp.AddLine(rc.Left + rc.Width / 2, rc.Bottom, rc.Left, rc.Bottom);
						gp.AddLine(rc.Left, rc.Bottom, rc.Left, rc.Top);
						gp.AddLine(rc.Left, rc.Top, rc.Left + rc.Width / 2, rc.Top);
						gp.AddArc(rc.Left, rc.Top, rc.Width, rc.Height, 270, 180);
					}
					return gp;
				
				
				// A cylinder lying on its side: a quarter-width ellipse for the left end, top and
				// bottom lines, and a right half-ellipse. The end ellipse overlaps the body, and
				// the path uses Winding fill.
				case ShapeStyle.DirectAccessStorage: 
					if (rc.Width > 0 && rc.Height > 0)
					{
						RectangleF r1 = new RectangleF(rc.Location, rc.Size);
						r1.Width = rc.Width / 4;
						gp.AddEllipse(r1);
						gp.AddLine(rc.Left + rc.Width / 8, rc.Top, rc.Right - rc.Width / 4, rc.Top);
						gp.AddArc(rc.Right - rc.Width / 4, rc.Top, rc.Width / 4, rc.Height, - 90, 180);
						gp.AddLine(rc.Right - rc.Width / 4, rc.Bottom, rc.Left + rc.Width / 8, rc.Bottom);
						gp.FillMode = FillMode.Winding;
					}
					return gp;
				
				
				// A pointed left end at mid-height, straight top and bottom edges, and a right
				// half-ellipse half the width wide.
				case ShapeStyle.Display: 
					if (rc.Width > 0 && rc.Height > 0)
					{
						gp.AddLine(rc.Right - rc.Width / 4, rc.Bottom, rc.Left + rc.Width / 4, rc.Bottom);
						gp.AddLine(rc.Left + rc.Width / 4, rc.Bottom, rc.Left, rc.Top + rc.Height / 2);
						gp.AddLine(rc.Left, rc.Top + rc.Height / 2, rc.Left + rc.Width / 4, rc.Top);
						gp.AddLine(rc.Left + rc.Width / 4, rc.Top, rc.Right - rc.Width / 4, rc.Top);
						gp.AddArc(rc.Right - rc.Width / 2, rc.Top, rc.Width / 2, rc.Height, 270, 180);
					}
					return gp;
				
				
				case ShapeStyle.Document: 
					MakeDocumentPath(gp, rc);
					return gp;
				
				
				// A triangle with its base on the bottom edge and its apex at the top centre;
				// Merge is the same shape upside down.
				case ShapeStyle.Extract: 
				case ShapeStyle.Triangle: 
					gp.AddLine(rc.Left, rc.Bottom, rc.Right, rc.Bottom);
					gp.AddLine(rc.Right, rc.Bottom, rc.Left + rc.Width / 2, rc.Top);
					gp.CloseFigure();
					return gp;
				
				
				case ShapeStyle.InternalStorage: 
				case ShapeStyle.PredefinedProcess: 
				case ShapeStyle.Process: 
				case ShapeStyle.Rectangle: 
				case ShapeStyle.RectEdgeBump: 
				case ShapeStyle.RectEdgeEtched: 
				case ShapeStyle.RectEdgeRaised: 
				case ShapeStyle.RectEdgeSunken:
					gp.AddRectangle(rc);
					if (style == ShapeStyle.PredefinedProcess)
					{
						gp.FillMode = FillMode.Winding;
						gp.AddRectangle(rc);
						gp.AddLine(rc.Left + rc.Width / 8, rc.Top, rc.Left + rc.Width / 8, rc.Bottom);
						gp.CloseFigure();
						gp.AddLine(rc.Right - rc.Width / 8, rc.Top, rc.Right - rc.Width / 8, rc.Bottom);
					}
					else if (style == ShapeStyle.InternalStorage)
					{
						gp.FillMode = FillMode.Winding;
						gp.AddRectangle(rc);
						gp.AddLine(rc.Left + rc.Width / 8, rc.Top, rc.Left + rc.Width / 8, rc.Bottom);
						gp.CloseFigure();
						gp.AddLine(rc.Left, rc.Top + rc.Height / 8, rc.Right, rc.Top + rc.Height / 8);
					}
					return gp;
				
				
				// An upright cylinder: a quarter-height ellipse for the top, straight sides, and
				// the lower half of an ellipse for the bottom, again with Winding fill for the
				// overlap.
				case ShapeStyle.MagneticDisk: 
					if (rc.Width > 0 && rc.Height > 0)
					{
						RectangleF r2 = new RectangleF(rc.Location, rc.Size);
						r2.Height = rc.Height / 4;
						gp.AddEllipse(r2);
						gp.AddLine(rc.Right, rc.Top + rc.Height / 8, rc.Right, rc.Bottom - rc.Height / 4);
						gp.AddArc(rc.Left, rc.Bottom - rc.Height / 4, rc.Width, rc.Height / 4, 0, 180);
						gp.AddLine(rc.Left, rc.Bottom - rc.Height / 4, rc.Left, rc.Top + rc.Height / 8);
						gp.FillMode = FillMode.Winding;
					}
					return gp;
				
				
				case ShapeStyle.Merge: 
					gp.AddLine(rc.Left, rc.Top, rc.Right, rc.Top);
					gp.AddLine(rc.Right, rc.Top, rc.Left + rc.Width / 2, rc.Bottom);
					gp.CloseFigure();
					return gp;
				
				
				case ShapeStyle.MultiDocument: 
					MakeMultiDocumentPath(gp, rc);
					return gp;
				
				
				case ShapeStyle.OrGate: 
					MakeOrGatePath(gp, rc);
					return gp;
				
				
				case ShapeStyle.PunchedTape: 
					MakePunchedTapePath(gp, rc);
					return gp;
				
				
				// The left arc's box starts a quarter of the width left of rc and is swept -180
				// degrees from the bottom, so only its right half is drawn and the left side
				// curves inward.
				case ShapeStyle.StoredData: 
					if (rc.Width > 0 && rc.Height > 0)
					{
						gp.AddLine(rc.Left, rc.Top, rc.Right - rc.Width / 4, rc.Top);
						gp.AddArc(rc.Right - rc.Width / 2, rc.Top, rc.Width / 2, rc.Height, 270, 180);
						gp.AddLine(rc.Right - rc.Width / 4, rc.Bottom, rc.Left, rc.Bottom);
						gp.AddArc(rc.Left - rc.Width / 4, rc.Top, rc.Width / 2, rc.Height, 90, - 180);
					}
					return gp;
				
				
				case ShapeStyle.Sort: 
					PointF[] poly = GetPolyPoint(style, rc);
					gp.AddLines(poly);
					// Sort is the four-point losange with a horizontal line added between its left
					// and right vertices, poly[1] and poly[3].
					gp.AddLine(poly[1], poly[3]);
					gp.CloseFigure();
					return gp;
				
				
				// Two half-ellipses, each half the width, form a stadium with rounded left and
				// right ends.
				case ShapeStyle.Termination: 
					if (rc.Width > 0 && rc.Height > 0)
					{
						gp.AddArc(rc.Left + rc.Width / 2, rc.Top, rc.Width / 2, rc.Height, - 90, 180);
						gp.AddArc(rc.Left, rc.Top, rc.Width / 2, rc.Height, 90, 180);
						gp.CloseFigure();
					}
					return gp;
				
				
				case ShapeStyle.Transport: 
					MakeTransportPath(gp, rc);
					return gp;
				
				
				// A right triangle with its right angle at the bottom-left corner; CloseFigure
				// draws the hypotenuse.
				case ShapeStyle.TriangleRectangle: 
					gp.AddLine(rc.Left, rc.Top, rc.Left, rc.Bottom);
					gp.AddLine(rc.Left, rc.Bottom, rc.Right, rc.Bottom);
					gp.CloseFigure();
					return gp;
				
				
				default: 
					// Every other style takes its vertices from GetPolyPoint.
					gp.AddLines(GetPolyPoint(style, rc));
					gp.CloseFigure();
					return gp;
				
			}
		}

		/// <summary> 
		/// Returns true if the point is inside the shape, computed from the bounding rectangle rc. 
		/// </summary>
		internal bool HitTest(PointF pt, RectangleF rc)
		{	
			bool bResult = false;
			// Points outside rc are rejected before any path is built, so no part of an outline
			// lying outside rc can be hit.
			if (rc.Contains(pt))
			{
				// A Custom shape without a path counts as the full rectangle, matching the
				// unit-square fallback in GetPathOfShape.
				if (m_style == ShapeStyle.Custom && m_customGraphicsPath == null)
				{
					return true;
				}

				// A new path is built for every call and disposed after the test.
				GraphicsPath gp = GetPathOfShape(rc);

				if (gp.IsVisible(pt))
				{
					bResult = true;
				}
				gp.Dispose();
			}
			return bResult;
		}


		/// <summary> 
		/// Returns true if the shape is set to this module default settings (circle, 0 deg)
		/// </summary>
		internal bool IsDefault()
		{
			// True only for the state set by the default constructor and by Reset.
			return (m_style == ShapeStyle.Ellipse && m_orientation == ShapeOrientation.so_0 && m_customGraphicsPath == null);
		}

		/// <summary>
		/// Straight left, top and right edges, then a wavy bottom. The Bezier starts and ends 1/16
		/// above the bottom, with one control point a quarter above the bottom edge and the other
		/// an eighth below it.
		/// </summary>
		private static void MakeDocumentPath(GraphicsPath path, RectangleF rc)
		{
			path.AddLine(rc.Left, rc.Bottom - rc.Height / 16, rc.Left, rc.Top);
			path.AddLine(rc.Left, rc.Top, rc.Right, rc.Top);
			path.AddLine(rc.Right, rc.Top, rc.Right, rc.Bottom - rc.Height / 16);
			var A = new PointF(rc.Right, rc.Bottom - rc.Height / 16);
			var B = new PointF(rc.Right - rc.Width / 4, rc.Bottom - rc.Height / 4);
			var C = new PointF(rc.Left + rc.Width / 4, rc.Bottom + rc.Height / 8);
			var D = new PointF(rc.Left, rc.Bottom - rc.Height / 16);
			path.AddBezier(A, B, C, D);
			path.CloseFigure();
		}



		/// <summary>
		/// Three pages, each stacked W/8 right and H/8 up from the one in front. p[0] to p[11]
		/// trace the combined outline: the front page's left edge, the stepped top-left corners and
		/// the back pages' right edges. A Bezier from p[11] to p[14] gives the front page its wavy
		/// bottom.
		/// </summary>
		private static void MakeMultiDocumentPath(GraphicsPath path, RectangleF rc)
		{
			PointF[] p = new PointF[15];
			p[0].X = rc.Left;
			p[0].Y = rc.Bottom - rc.Height / 16;
			p[1].X = rc.Left;
			p[1].Y = rc.Top + rc.Height / 4;
			p[2].X = rc.Left + rc.Width / 8;
			p[2].Y = rc.Top + rc.Height / 4;
			p[3].X = rc.Left + rc.Width / 8;
			p[3].Y = rc.Top + rc.Height / 4 - rc.Height / 8;
			p[4].X = rc.Left + rc.Width / 4;
			p[4].Y = rc.Top + rc.Height / 4 - rc.Height / 8;
			p[5].X = rc.Left + rc.Width / 4;
			p[5].Y = rc.Top;
			p[6].X = rc.Right;
			p[6].Y = rc.Top;
			p[7].X = rc.Right;
			p[7].Y = rc.Bottom - rc.Height / 4;
			p[8].X = rc.Right - rc.Width / 8;
			p[8].Y = rc.Bottom - rc.Height / 4;
			p[9].X = rc.Right - rc.Width / 8;
			p[9].Y = rc.Bottom - rc.Height / 8;
			p[10].X = rc.Right - rc.Width / 4;
			p[10].Y = rc.Bottom - rc.Height / 8;
			p[11].X = rc.Right - rc.Width / 4;
			p[11].Y = rc.Bottom - 3 * rc.Height / 64;
			p[12].X = rc.Right - rc.Width / 4 - 3 * rc.Width / 16;
			p[12].Y = rc.Bottom - 3 * rc.Height / 32;
			p[13].X = rc.Left + 3 * rc.Width / 16;
			p[13].Y = rc.Bottom;
			p[14].X = rc.Left;
			p[14].Y = rc.Bottom - 3 * rc.Height / 64;			
			
			//设置合适的点
			p[12].Y -= 3 * rc.Height / 32;
			// After this shift the Bezier control points sit at Bottom - 3H/16 and Bottom + 3H/32,
			// one above the bottom edge and one below it.
			p[13].Y += 3 * rc.Height / 32;
			
            PointF[] pl = new PointF[12];
			Array.Copy(p, pl, 12);

			path.AddLines(pl);
			path.AddBezier(p[11], p[12], p[13], p[14]);
			path.CloseFigure();
			// Each pair of lines draws the top and right edges of a lower page inside the outline.
			// The first pair is for the front page (top at H/4, right at R - W/4), the second for
			// the middle page (top at H/8, right at R - W/8). CloseFigure keeps every line
			// separate.
			path.AddLine(p[2].X, p[2].Y, p[10].X, p[2].Y);
			path.CloseFigure();
			path.AddLine(p[10].X, p[2].Y, p[10].X, p[10].Y);
			path.CloseFigure();
			path.AddLine(p[4].X, p[4].Y, p[8].X, p[4].Y);
			path.CloseFigure();
			path.AddLine(p[8].X, p[4].Y, p[8].X, p[8].Y);
			path.CloseFigure();
		}

		/// <summary>
		/// The first Bezier bows right from top-left to bottom-left, with control points at 4/3 of
		/// the width, and reaches x = 1 at its middle. The second returns with control points at
		/// 8/15 of the width, which gives a concave back.
		/// </summary>
		private static void MakeOrGatePath(GraphicsPath path, RectangleF rc)
		{
			PointF p1, p2, p3, p4, p5, p6;
			
			p1 = new PointF(rc.Left, rc.Top);
			p2 = new PointF(rc.Left + rc.Width + rc.Width / 3, rc.Top);
			p3 = new PointF(rc.Left + rc.Width + rc.Width / 3, rc.Top + rc.Height);
			p4 = new PointF(rc.Left, rc.Top + rc.Height);
			p5 = new PointF(rc.Left + 8 * rc.Width / 15, rc.Top + rc.Height - rc.Height / 6);
			p6 = new PointF(rc.Left + 8 * rc.Width / 15, rc.Top + rc.Height / 6);
			
			path.AddBezier(p1, p2, p3, p4);
			path.AddBezier(p4, p5, p6, p1);
			
			path.CloseFigure();
		}
		
		/// <summary>
		/// Straight left and right sides joined by two wavy edges. Each Bezier has one control
		/// point inside rc and one outside it, at Top - H/8 and Bottom + H/8. Both edges dip on the
		/// left and rise on the right, so they wave in parallel.
		/// </summary>
		private static void MakePunchedTapePath(GraphicsPath path, RectangleF rc)
		{
			var p1 = new PointF(rc.Left, rc.Top + rc.Height / 16);
			var p2 = new PointF(rc.Left + rc.Width / 4, rc.Top + rc.Height / 4);
			var p3 = new PointF(rc.Right - rc.Width / 4, rc.Top - rc.Height / 8);
			var p4 = new PointF(rc.Right, rc.Top + rc.Height / 16);
			var p5 = new PointF(rc.Right, rc.Bottom - rc.Height / 16);
			var p6 = new PointF(rc.Right - rc.Width / 4, rc.Bottom - rc.Height / 4);
			var p7 = new PointF(rc.Left + rc.Width / 4, rc.Bottom + rc.Height / 8);
			var p8 = new PointF(rc.Left, rc.Bottom - rc.Height / 16);

			path.AddLine(rc.Left, rc.Bottom - rc.Height / 16, rc.Left, rc.Top + rc.Height / 16);
			path.AddBezier(p1, p2, p3, p4);
			path.AddLine(rc.Right, rc.Top + rc.Height / 16, rc.Right, rc.Bottom - rc.Height / 16);
			path.AddBezier(p5, p6, p7, p8);
		}

		/// <summary>
		/// A double-headed arrow with points at the left and right centres, heads a quarter of the
		/// width long, and a shaft from H/4 to 3H/4.
		/// </summary>
		private static void MakeTransportPath(GraphicsPath path, RectangleF rc)
		{
			PointF[] p = new PointF[10];
			p[0].X = rc.Left;
			p[0].Y = rc.Top + rc.Height / 2;
			p[1].X = rc.Left + rc.Width / 4;
			p[1].Y = rc.Top;
			p[2].X = rc.Left + rc.Width / 4;
			p[2].Y = rc.Top + rc.Height / 4;
			p[3].X = rc.Right - rc.Width / 4;
			p[3].Y = rc.Top + rc.Height / 4;
			p[4].X = rc.Right - rc.Width / 4;
			p[4].Y = rc.Top;
			p[5].X = rc.Right;
			p[5].Y = rc.Top + rc.Height / 2;
			p[6].X = rc.Right - rc.Width / 4;
			p[6].Y = rc.Bottom;
			p[7].X = rc.Right - rc.Width / 4;
			p[7].Y = rc.Bottom - rc.Height / 4;
			p[8].X = rc.Left + rc.Width / 4;
			p[8].Y = rc.Bottom - rc.Height / 4;
			p[9].X = rc.Left + rc.Width / 4;
			p[9].Y = rc.Bottom;
			path.AddLines(p);
			path.CloseFigure();
		}


		/// <summary> 
		/// Resets the state of the Shape object to Default
		/// </summary>
		internal void Reset()
		{
			
			// Sets the same values as the default constructor; no change events are raised.
			m_style = ShapeStyle.Ellipse;
			m_orientation = ShapeOrientation.so_0;
			m_customGraphicsPath = null;
		}


		/// <summary> 
		/// Write this instance to XML format.
		/// </summary>
		public void WriteXml(System.Xml.XmlWriter writer)
		{
			// Writes an empty Shape element with the enum names as attributes; the custom path is
			// not written.
			writer.WriteStartElement("Shape");
			writer.WriteAttributeString("Style", m_style.ToString());
			writer.WriteAttributeString("Orientation", m_orientation.ToString());
			writer.WriteEndElement();
		}


		/// <summary> 
		/// Read XML format string and update this instance with these informations .
		/// </summary>
		public void ReadXml(System.Xml.XmlReader reader)
		{
			// Attributes are read by position, so Style must be the first attribute and
			// Orientation the second, the order WriteXml uses. Read then moves the reader past the
			// element.
			m_style = ((ShapeStyle) System.Enum.Parse(typeof (ShapeStyle), reader.GetAttribute(0), false));
			m_orientation = ((ShapeOrientation) System.Enum.Parse(typeof (ShapeOrientation), reader.GetAttribute(1), false));
			reader.Read();
		}


		/// <summary> 
		/// Returns a string representation for this object.
		/// </summary>
		public override string ToString()
		{
			// Produces "Style; Orientation", for example "Ellipse; so_0", which is the form the
			// string constructor parses back.
			System.Text.StringBuilder builder = new System.Text.StringBuilder("");
			builder.Append(m_style + "; " + m_orientation);
			return builder.ToString();
		}


		/// <summary> 
		/// Returns/sets the path information which defines how the outline of the shape is drawn.
		/// </summary>
		[ Browsable(false), NotifyParentProperty(true), DefaultValue((string) null), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), 
        Description("Returns/sets the path information which defines how the outline of the shape is drawn.") ]
        public GraphicsPath GraphicsPath
		{
			get
			{
				// For Custom the stored path itself is returned, which may be null; for any other
				// style a new unit-square path is built on each call.
				if (m_style == ShapeStyle.Custom)
				{
					return m_customGraphicsPath;
				}
				
				return GetPredefinedPath(m_style);
			}
			
			// Setting a path does not change Style, so the path only takes effect when Style is
			// Custom. Both events fire even when the same path is assigned again.
			set
			{
				OnBeforeChange(System.EventArgs.Empty);
				m_customGraphicsPath = value;
				OnAfterChange(System.EventArgs.Empty);
			}
		}

		/// <summary>
		/// Returns/sets the orientation of the Shape object.
		/// </summary>
		[ NotifyParentProperty(true), DefaultValue((int) ShapeOrientation.so_0), 
		Description("Returns/sets the shadow orientation of the Shape object.") ]
		public ShapeOrientation Orientation
		{
			get
			{
				return m_orientation;
			}
			
			set
			{	
				// Assigning the current value returns early without raising either event.
				if (m_orientation == value)
					return ;
				OnBeforeChange(System.EventArgs.Empty);
				m_orientation = value;
				OnAfterChange(System.EventArgs.Empty);
			}
		}

		/// <summary>
		/// Returns/sets the style of the Shape object.
		/// </summary>
		[ NotifyParentProperty(true), DefaultValue((int) ShapeStyle.Ellipse), 
		Description("Returns/sets the style of the Shape object.") ]
		public ShapeStyle Style
		{
			get
			{
				return m_style;
			}
			set
			{
				// Changing Style away from Custom keeps m_customGraphicsPath, so switching back to
				// Custom brings the earlier custom outline back.
				if (m_style == value)
					return ;
				OnBeforeChange(System.EventArgs.Empty);
				m_style = value;
				OnAfterChange(System.EventArgs.Empty);
			}
		}
	}
}
