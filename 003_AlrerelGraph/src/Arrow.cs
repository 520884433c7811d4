using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Alrerel.Graph
{
	/// <summary>
	/// Represents the head drawn at the start, at the end or in the middle of the segments of a
	/// link: its style, its size, its angle and whether it is filled.
	/// </summary>
	[Serializable]
	[TypeConverter( typeof( Alrerel.Graph.ArrowConverter ) )]
	public class Arrow: ICloneable
	{
		internal ArrowStyle m_style;
		internal ArrowSize m_size;
		internal ArrowAngle m_angle;
		internal bool m_bFilled;

		#region Event Definition

		internal delegate void AfterChangeEventHandler( object sender, EventArgs e );

		internal event AfterChangeEventHandler AfterChange;

		internal virtual void OnAfterChange( EventArgs e )
		{
			if ( AfterChange != null )
				AfterChange( this, e );
		}

		internal delegate void BeforeChangeEventHandler( object sender, EventArgs e );

		internal event BeforeChangeEventHandler BeforeChange;

		internal virtual void OnBeforeChange( EventArgs e )
		{
			if ( BeforeChange != null )
				BeforeChange( this, e );
		}

		#endregion

		/// <summary>
		/// Creates an arrow in the default state: no arrow, small, 15 degrees, not filled.
		/// </summary>
		public Arrow( )
		{
			Reset( );
		}

		/// <summary>
		/// Parses the text produced by ToString, for example "Arrow; Size = Large; Angle = deg15;
		/// Filled = True". It throws if there are fewer than four ';' items or an item lacks '='.
		/// The names must match case-sensitively, and any flag text other than "True" reads as
		/// false.
		/// </summary>
		public Arrow( string format )
		{
			char [] separator = new char [ ] { ';' };
			string [] items = format.Split( separator );
			m_style = ( ArrowStyle ) Enum.Parse( typeof( ArrowStyle ), items [ 0 ].Trim( ), false );
			separator = new char [ ] { '=' };
			string [] attributes = items [ 1 ].Split( separator );
			m_size = ( ArrowSize ) Enum.Parse( typeof( ArrowSize ), attributes [ 1 ].Trim( ), false );
			attributes = items [ 2 ].Split( separator );
			m_angle = ( ArrowAngle ) Enum.Parse( typeof( ArrowAngle ), attributes [ 1 ].Trim( ), false );
			attributes = items [ 3 ].Split( separator );
			m_bFilled = attributes [ 1 ].Trim( ) == "True";
		}

		/// <summary>
		/// Creates an arrow with the given values. The designer's code calls this constructor
		/// through ArrowConverter, so it must stay public.
		/// </summary>
		public Arrow( ArrowStyle style, ArrowSize size, ArrowAngle angle, bool filled )
		{
			m_style = style;
			m_size = size;
			m_angle = angle;
			m_bFilled = filled;
		}

		#region Function

		/// <summary>
		/// Returns a copy with the same values and no event subscribers.
		/// </summary>
		public object Clone( )
		{
			return new Arrow( m_style, m_size, m_angle, m_bFilled );
		}

		internal bool Equals( object obj )
		{
			if ( obj is Arrow )
			{
				Arrow arrow = (Arrow)obj;
				if ( m_style == arrow.m_style &&
					m_size == arrow.m_size &&
					m_angle == arrow.m_angle &&
					m_bFilled == arrow.m_bFilled )
					return true;
			}
			return false;
		}

		/// <summary>
		/// True exactly for the state that Reset sets.
		/// </summary>
		internal bool IsDefault( )
		{
			return ( m_style == ArrowStyle.None &&
					m_size == ArrowSize.Small &&
					m_angle == ArrowAngle.deg15 &&
					!m_bFilled );
		}

		/// <summary>
		/// True exactly for the state that ResetDst sets, the default of a link's destination arrow.
		/// </summary>
		internal bool IsDefaultDst( )
		{
			return ( m_style == ArrowStyle.Arrow &&
					m_size == ArrowSize.Small &&
					m_angle == ArrowAngle.deg15 &&
					!m_bFilled );
		}

		internal void Reset( )
		{
			m_style = ArrowStyle.None;
			m_size = ArrowSize.Small;
			m_angle = ArrowAngle.deg15;
			m_bFilled = false;
		}

		internal void ResetDst( )
		{
			m_style = ArrowStyle.Arrow;
			m_size = ArrowSize.Small;
			m_angle = ArrowAngle.deg15;
			m_bFilled = false;
		}

		/// <summary>
		/// Returns the closed outline of the head: its tip is at tip and it points along the
		/// direction from -> tip. The length along that direction is given by Size in device
		/// pixels and converted to world units through g, so the head keeps its size on the
		/// screen at any zoom; the angle between each side and the axis is given by Angle.
		/// </summary>
		internal GraphicsPath GetPath( PointF from, PointF tip, Graphics g )
		{
			float fPixels = 0;
			switch ( m_size )
			{
				case ArrowSize.Small:
					fPixels = 10;
					break;
				case ArrowSize.Large:
					fPixels = 16;
					break;
			}
			double dHalfAngle = 0;
			switch ( m_angle )
			{
				case ArrowAngle.deg15:
					dHalfAngle = 15;
					break;
			}
			double dLength = Misc.DistanceDeviceToWorld( g, fPixels );
			double dHalfWidth = dLength * Math.Tan( dHalfAngle * Math.PI / 180 );
			// Unit vector along from -> tip. Atan2 gives a direction even when the two points
			// coincide.
			double dDirection = Math.Atan2( tip.Y - from.Y, tip.X - from.X );
			double ux = Math.Cos( dDirection );
			double uy = Math.Sin( dDirection );
			// The base centre lies dLength behind the tip; the two corners lie dHalfWidth on
			// either side of it, across the axis.
			double bx = tip.X - dLength * ux;
			double by = tip.Y - dLength * uy;
			PointF [] aptf = new PointF [ ] {
				tip,
				new PointF( (float)( bx - dHalfWidth * uy ), (float)( by + dHalfWidth * ux ) ),
				new PointF( (float)( bx + dHalfWidth * uy ), (float)( by - dHalfWidth * ux ) ) };
			GraphicsPath path = new GraphicsPath( );
			path.AddPolygon( aptf );
			return path;
		}

		public override string ToString( )
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder( "" );
			sb.Append( m_style.ToString( ) + "; " );
			sb.Append( "Size = " + m_size.ToString( ) + "; " );
			sb.Append( "Angle = " + m_angle.ToString( ) + "; " );
			// Concatenating a bool gives "True" or "False", the spelling the string constructor
			// checks for.
			sb.Append( "Filled = " + m_bFilled );
			return sb.ToString( );
		}

		/// <summary>
		/// Writes the values as attributes of the element the caller has opened (ArrowDst,
		/// ArrowOrg or ArrowMid); the caller closes it.
		/// </summary>
		public void WriteXml(System.Xml.XmlWriter writer)
		{
			writer.WriteAttributeString("Style", this.m_style.ToString());
			writer.WriteAttributeString("Size", this.m_size.ToString());
			writer.WriteAttributeString("Angle", this.m_angle.ToString());
			// Written as the literal "True" or "False" so that ReadXml's exact comparison matches.
			writer.WriteAttributeString("Filled", this.m_bFilled ? "True" : "False");
		}

		/// <summary>
		/// Reads the attributes of the element the reader is on, then moves past it with Read(),
		/// since WriteXml leaves the element without content. A missing Filled attribute reads
		/// as false, a missing name makes Enum.Parse throw. No event is raised.
		/// </summary>
		public void ReadXml(System.Xml.XmlReader reader)
		{
			this.m_style = (ArrowStyle)Enum.Parse(typeof(ArrowStyle), reader.GetAttribute("Style"), false);
			this.m_size = (ArrowSize)Enum.Parse(typeof(ArrowSize), reader.GetAttribute("Size"), false);
			this.m_angle = (ArrowAngle)Enum.Parse(typeof(ArrowAngle), reader.GetAttribute("Angle"), false);
			this.m_bFilled = reader.GetAttribute("Filled")=="True";
			reader.Read();
		}

		#endregion

		#region Properties

		[ NotifyParentProperty( true ),
		  Description( "Returns/sets the style of the arrow." ) ]
		public ArrowStyle Style
		{
			get { return m_style; }
			// Events fire only on a real change. BeforeChange listeners still see the old value,
			// and AfterChange listeners see the new one.
			set
			{
				if ( m_style != value )
				{
					OnBeforeChange( EventArgs.Empty );
					m_style = value;
					OnAfterChange( EventArgs.Empty );
				}
			}
		}

		[ NotifyParentProperty( true ),
		  Description( "Returns/sets the size of the arrow." ),
		  DefaultValue( ArrowSize.Small ) ]
		public ArrowSize Size
		{
			get { return m_size; }
			set
			{
				if ( m_size != value )
				{
					OnBeforeChange( EventArgs.Empty );
					m_size = value;
					OnAfterChange( EventArgs.Empty );
				}
			}
		}

		[ NotifyParentProperty( true ),
		  Description( "Returns/sets the angle of the arrow." ),
		  DefaultValue( ArrowAngle.deg15 ) ]
		public ArrowAngle Angle
		{
			get { return m_angle; }
			set
			{
				if ( m_angle != value )
				{
					OnBeforeChange( EventArgs.Empty );
					m_angle = value;
					OnAfterChange( EventArgs.Empty );
				}
			}
		}

		[ NotifyParentProperty( true ),
		  Description( "Determines whether the arrow is filled with the link's colour." ),
		  DefaultValue( false ) ]
		public bool Filled
		{
			get { return m_bFilled; }
			set
			{
				if ( m_bFilled != value )
				{
					OnBeforeChange( EventArgs.Empty );
					m_bFilled = value;
					OnAfterChange( EventArgs.Empty );
				}
			}
		}

		#endregion
	}
}
