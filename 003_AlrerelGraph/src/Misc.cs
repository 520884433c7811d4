using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Alrerel.Graph
{
	/// <summary>
	/// Geometry helpers shared by items: points and rectangles, distances, crossings with node
	/// outlines, and conversions between world and device coordinates through a Graphics.
	/// </summary>
	internal static class Misc
	{
		/// <summary>
		/// Returns the centre of the rectangle.
		/// </summary>
		internal static PointF CenterPoint(RectangleF rc)
		{
			return new PointF(rc.Left + rc.Width / 2, rc.Top + rc.Height / 2);
		}

		/// <summary>
		/// Returns the middle point of the segment pt1-pt2.
		/// </summary>
		internal static PointF MiddlePoint(PointF pt1, PointF pt2)
		{
			return new PointF((pt1.X + pt2.X) / 2, (pt1.Y + pt2.Y) / 2);
		}

		/// <summary>
		/// Returns the normalized rectangle that spans the two points, so its width and height are
		/// never negative.
		/// </summary>
		internal static RectangleF Rect(PointF pt1, PointF pt2)
		{
			return RectangleF.FromLTRB(Math.Min(pt1.X, pt2.X), Math.Min(pt1.Y, pt2.Y),
				Math.Max(pt1.X, pt2.X), Math.Max(pt1.Y, pt2.Y));
		}

		/// <summary>
		/// Returns the distance from pt to the segment a-b: to the nearest point of the segment,
		/// which is an end when the foot of the perpendicular falls outside it.
		/// </summary>
		internal static float GetSegDist(PointF a, PointF b, PointF pt)
		{
			double dx = b.X - a.X;
			double dy = b.Y - a.Y;
			double len2 = dx * dx + dy * dy;
			// t is the position of the foot of the perpendicular along a-b, 0 at a and 1 at b. A
			// segment of length 0 is the point a.
			double t = 0;
			if (len2 > 0)
				t = Math.Max(0, Math.Min(1, ((pt.X - a.X) * dx + (pt.Y - a.Y) * dy) / len2));
			double ex = a.X + t * dx - pt.X;
			double ey = a.Y + t * dy - pt.Y;
			return (float)Math.Sqrt(ex * ex + ey * ey);
		}

		/// <summary>
		/// Tells whether the segments p1-p2 and p3-p4 have a point in common, ends included.
		/// </summary>
		internal static bool InterSeg(PointF p1, PointF p2, PointF p3, PointF p4)
		{
			double d1 = Cross(p3, p4, p1);
			double d2 = Cross(p3, p4, p2);
			double d3 = Cross(p1, p2, p3);
			double d4 = Cross(p1, p2, p4);
			// Each segment has its ends on both sides of the other's line.
			if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) &&
				((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0)))
				return true;
			// An end lying on the other segment.
			if (d1 == 0 && OnSegment(p3, p4, p1))
				return true;
			if (d2 == 0 && OnSegment(p3, p4, p2))
				return true;
			if (d3 == 0 && OnSegment(p1, p2, p3))
				return true;
			if (d4 == 0 && OnSegment(p1, p2, p4))
				return true;
			return false;
		}

		/// <summary>
		/// Tells whether p1, p2 and p3 run straight on: p2 lies on the line p1-p3 and the run does
		/// not turn back at p2, so the segments p1-p2 and p2-p3 can be merged into p1-p3.
		/// </summary>
		internal static bool IsStraightRun(PointF p1, PointF p2, PointF p3)
		{
			double ux = p2.X - p1.X;
			double uy = p2.Y - p1.Y;
			double vx = p3.X - p2.X;
			double vy = p3.Y - p2.Y;
			// The cross product is compared with the lengths, so the test does not depend on the
			// scale; a turn of less than about 0.06 degree counts as straight.
			double cross = ux * vy - uy * vx;
			double lengths = Math.Sqrt((ux * ux + uy * uy) * (vx * vx + vy * vy));
			return Math.Abs(cross) <= 0.001 * lengths && ux * vx + uy * vy >= 0;
		}

		/// <summary>
		/// Returns where the line through from and toward crosses the outline of the polygon made
		/// of the first count points of poly (closed from the last point back to the first). Of
		/// all the crossings, the one nearest from is returned. When the line does not cross the
		/// outline, toward is returned.
		/// </summary>
		internal static PointF GetPolyNearestPt(PointF[] poly, int count, PointF from, PointF toward)
		{
			double dx = toward.X - from.X;
			double dy = toward.Y - from.Y;
			PointF ptNearest = toward;
			double tNearest = double.MaxValue;
			for (int i = 0; i < count; i++)
			{
				PointF p = poly[i];
				PointF q = poly[(i + 1) % count];
				double ex = q.X - p.X;
				double ey = q.Y - p.Y;
				// from + t*(toward-from) = p + s*(q-p); a zero denominator means the edge is
				// parallel to the line.
				double denom = dx * ey - dy * ex;
				if (denom == 0)
					continue;
				double wx = p.X - from.X;
				double wy = p.Y - from.Y;
				double s = (wx * dy - wy * dx) / denom;
				if (s < 0 || s > 1)
					continue;
				double t = (wx * ey - wy * ex) / denom;
				if (Math.Abs(t) < tNearest)
				{
					tNearest = Math.Abs(t);
					ptNearest = new PointF((float)(from.X + t * dx), (float)(from.Y + t * dy));
				}
			}
			return ptNearest;
		}

		/// <summary>
		/// Returns where the line through from and toward crosses the ellipse inscribed in rc,
		/// taking the crossing nearest from. When the line misses the ellipse, toward is returned.
		/// </summary>
		internal static PointF GetEllipseNearestPt(RectangleF rc, PointF from, PointF toward)
		{
			PointF center = CenterPoint(rc);
			double rx = rc.Width / 2;
			double ry = rc.Height / 2;
			// In coordinates scaled by the radii the ellipse is the unit circle:
			// |u + t*v|^2 = 1, solved for t.
			double ux = (from.X - center.X) / rx;
			double uy = (from.Y - center.Y) / ry;
			double vx = (toward.X - from.X) / rx;
			double vy = (toward.Y - from.Y) / ry;
			double qa = vx * vx + vy * vy;
			double qb = 2 * (ux * vx + uy * vy);
			double qc = ux * ux + uy * uy - 1;
			double disc = qb * qb - 4 * qa * qc;
			if (qa == 0 || disc < 0)
				return toward;
			double root = Math.Sqrt(disc);
			double t1 = (-qb - root) / (2 * qa);
			double t2 = (-qb + root) / (2 * qa);
			double t = (Math.Abs(t1) <= Math.Abs(t2)) ? t1 : t2;
			return new PointF((float)(from.X + t * (toward.X - from.X)), (float)(from.Y + t * (toward.Y - from.Y)));
		}

		/// <summary>
		/// Maps a rectangle from world coordinates to device pixels with the current transform and
		/// page scale of g. The top-left and bottom-right corners are mapped, so a
		/// rectangle given with a negative width or height keeps its orientation.
		/// </summary>
		internal static RectangleF RectFWorldToDevice(Graphics g, RectangleF rc)
		{
			PointF[] pts = new PointF[] { new PointF(rc.Left, rc.Top), new PointF(rc.Right, rc.Bottom) };
			GetWorldToDevice(g).TransformPoints(pts);
			return RectangleF.FromLTRB(pts[0].X, pts[0].Y, pts[1].X, pts[1].Y);
		}

		/// <summary>
		/// Maps a point from world coordinates to device pixels through g.
		/// </summary>
		internal static PointF PointWorldToDevice(Graphics g, PointF pt)
		{
			PointF[] pts = new PointF[] { pt };
			GetWorldToDevice(g).TransformPoints(pts);
			return pts[0];
		}

		/// <summary>
		/// Returns the world length of a horizontal distance of the given number of device pixels.
		/// </summary>
		internal static float DistanceDeviceToWorld(Graphics g, float distance)
		{
			Matrix mx = GetWorldToDevice(g);
			mx.Invert();
			PointF[] pts = new PointF[] { new PointF(distance, 0) };
			mx.TransformVectors(pts);
			return (float)Math.Sqrt(pts[0].X * pts[0].X + pts[0].Y * pts[0].Y);
		}

		/// <summary>
		/// Returns the world size of a size given in device pixels.
		/// </summary>
		internal static SizeF SizeDeviceToWorld(Graphics g, SizeF size)
		{
			Matrix mx = GetWorldToDevice(g);
			mx.Invert();
			PointF[] pts = new PointF[] { new PointF(size.Width, size.Height) };
			mx.TransformVectors(pts);
			return new SizeF(Math.Abs(pts[0].X), Math.Abs(pts[0].Y));
		}

		/// <summary>
		/// Returns the page size (before the world transform) of a size given in device pixels.
		/// </summary>
		internal static SizeF SizeDeviceToPage(Graphics g, SizeF size)
		{
			return new SizeF(size.Width / g.PageScale, size.Height / g.PageScale);
		}

		/// <summary>
		/// Returns the matrix that maps world coordinates to device pixels: g's world transform
		/// followed by the page transform, which is the page scale alone because the control sets
		/// its Graphics to pixel units. It is built here because Graphics.TransformPoints is not
		/// implemented by the libgdiplus that Mono uses (it leaves the points unchanged).
		/// </summary>
		private static Matrix GetWorldToDevice(Graphics g)
		{
			Matrix mx = g.Transform;
			mx.Scale(g.PageScale, g.PageScale, MatrixOrder.Append);
			return mx;
		}

		/// <summary>
		/// The cross product (b-a) x (c-a): positive or negative by the side of the line a-b on
		/// which c lies, 0 on the line.
		/// </summary>
		private static double Cross(PointF a, PointF b, PointF c)
		{
			return ((double)b.X - a.X) * ((double)c.Y - a.Y) - ((double)b.Y - a.Y) * ((double)c.X - a.X);
		}

		/// <summary>
		/// Tells whether c, known to lie on the line a-b, lies within the segment's extent.
		/// </summary>
		private static bool OnSegment(PointF a, PointF b, PointF c)
		{
			return Math.Min(a.X, b.X) <= c.X && c.X <= Math.Max(a.X, b.X) &&
				Math.Min(a.Y, b.Y) <= c.Y && c.Y <= Math.Max(a.Y, b.Y);
		}
	}
}
