/*
 * Line holds the drawing settings for a link: a style and three on/off flags. The public setters
 * raise BeforeChange and then AfterChange, but only when the value actually changes. The ToString
 * text can be parsed back by the string constructor, while WriteXml and ReadXml round-trip all
 * four settings. The internal read-only properties sort the current style into groups that other
 * code can query.
 */
using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;

namespace Alrerel.Graph
{
	[Serializable]
	[TypeConverter( typeof( Alrerel.Graph.LineConverter ) )]
	public class Line: ICloneable
	{
		internal bool m_orthogonalDynamic;
		internal bool m_roundedCorner;
		internal LineStyle m_style;

		#region Event Definition

		internal delegate void AfterChangeEventHandler( object sender, EventArgs e );

		internal event AfterChangeEventHandler AfterChange;

		/// <summary>
		/// Each public setter raises this after its field has been written, so handlers see the new
		/// value.
		/// </summary>
		internal virtual void OnAfterChange( EventArgs e )
		{
			if ( AfterChange != null )
				AfterChange( this, e );
		}

		internal delegate void BeforeChangeEventHandler( object sender, EventArgs e );

		internal event BeforeChangeEventHandler BeforeChange;

		/// <summary>
		/// Raised before the field is written, so handlers can still read the old value.
		/// </summary>
		internal virtual void OnBeforeChange( EventArgs e )
		{
			if ( BeforeChange != null )
				BeforeChange( this, e );
		}

		#endregion

		/// <summary>
		/// Reset leaves Polyline with all flags false, the one state for which IsDefault returns
		/// true.
		/// </summary>
		public Line( )
		{
			Reset( );
		}

		/// <summary>
		/// m_bDoubleLine is not assigned here, so it keeps the field default of false.
		/// </summary>
		public Line( LineStyle style )
		{
			m_style = style;
			m_orthogonalDynamic = false;
			m_roundedCorner = false;
		}

        /// <summary>
        /// Parses the ToString layout: "Bezier; OrthogonalDynamic = True; RoundedCorner = False"
        /// splits on ';' into three items. Items 1 and 2 split on '=' give " True" and " False",
        /// which trim to the flags. The style name is matched case-sensitively. Fewer than three
        /// items or a missing '=' throws IndexOutOfRangeException. DoubleLine stays false.
        /// </summary>
        public Line( string format )
        {
            char [] separator = new char [ ] { ';' };
            string [] items = format.Split( separator );
            m_style = ( LineStyle ) Enum.Parse( typeof( LineStyle ), items [ 0 ].Trim( ), false );
            separator = new char [ ] { '=' };
            string [] attributes = items [ 1 ].Split( separator );
            m_orthogonalDynamic = attributes [ 1 ].Trim( ) == "True";
            attributes = items [ 2 ].Split( separator );
            m_roundedCorner = attributes [ 1 ].Trim( ) == "True";
        }
		
		public Line( LineStyle style, bool orthogonalDynamic, bool roundedCorner )
		{
			m_style = style;
			m_orthogonalDynamic = orthogonalDynamic;
			m_roundedCorner = roundedCorner;
		}

		#region Function

		/// <summary>
		/// The copy is a new object, so it carries all four settings but none of the event
		/// subscribers.
		/// </summary>
		public object Clone( )
		{
			Line line = new Line( m_style, m_orthogonalDynamic, m_roundedCorner );
			line.m_bDoubleLine = m_bDoubleLine;
			return line;
		}

		/// <summary>
		/// Returns true only when all four settings match; null or a non-Line object gives false.
		/// </summary>
		internal bool Equals( object obj )
		{
			if ( obj is Line )
			{
				Line line = (Line)obj;
				if ( m_style == line.m_style && 
					m_orthogonalDynamic == line.m_orthogonalDynamic && 
					m_roundedCorner == line.m_roundedCorner &&
					m_bDoubleLine == line.m_bDoubleLine )
					return true;
			}
			return false;
		}
		
		internal bool IsDefault( )
		{
			return ( m_style == LineStyle.Polyline && 
					!m_orthogonalDynamic && 
					!m_roundedCorner &&
					!m_bDoubleLine );
		}

		internal void Reset( )
		{
			m_style = LineStyle.Polyline;
			m_orthogonalDynamic = false;
			m_roundedCorner = false;
			m_bDoubleLine = false;
		}

		/// <summary>
		/// Produces the exact text the string constructor parses. DoubleLine is not part of this
		/// text.
		/// </summary>
		public override string ToString( )
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder( "" );
			sb.Append( m_style.ToString( ) + "; " );
			sb.Append( "OrthogonalDynamic = " + m_orthogonalDynamic + "; " );
			sb.Append( "RoundedCorner = " + m_roundedCorner );
			return sb.ToString( );
		}
		
		/// <summary>
		/// Writes one Line element with four attributes, with the booleans spelled "True" or
		/// "False" to match ReadXml.
		/// </summary>
		public void WriteXml(System.Xml.XmlWriter writer)
		{
			writer.WriteStartElement("Line");
            writer.WriteAttributeString("Style", this.m_style.ToString());
            writer.WriteAttributeString("OrthogonalDynamic", this.m_orthogonalDynamic ? "True" : "False");
            writer.WriteAttributeString("RoundedCorner", this.m_roundedCorner ? "True" : "False");
			writer.WriteAttributeString("DoubleLine", this.m_bDoubleLine ? "True" : "False");
			writer.WriteEndElement();
		}

		/// <summary>
		/// Expects the reader to be positioned on a Line element. A missing Style attribute makes
		/// Enum.Parse throw, and any flag value other than exactly "True", including a missing one,
		/// reads as false. The final Read moves the reader past the element.
		/// </summary>
		public void ReadXml(System.Xml.XmlReader reader)
		{
			this.m_style = (LineStyle)Enum.Parse(typeof(LineStyle), reader.GetAttribute("Style"), false);
			this.m_orthogonalDynamic = reader.GetAttribute("OrthogonalDynamic")=="True";
			this.m_roundedCorner = reader.GetAttribute("RoundedCorner")=="True";
			this.m_bDoubleLine = reader.GetAttribute("DoubleLine")=="True";
			reader.Read();
		}

		#endregion

		#region Properties

		internal bool CurveStyle
		{
			get { return m_style == LineStyle.Bezier || m_style == LineStyle.Spline; }
		}

		/// <summary>
		/// True for every style other than these four, that is, the styles whose segments run
		/// horizontally and vertically.
		/// </summary>
		internal bool HVStyle
		{
			get 
			{
				return m_style != LineStyle.Spline && 
					m_style != LineStyle.Bezier && 
					m_style != LineStyle.Database && 
					m_style != LineStyle.Polyline;
			}
		}

		internal bool NewPointsAllowed
		{
			get { return m_style == LineStyle.Polyline || m_style == LineStyle.Spline; }
		}

		[ NotifyParentProperty( true ),
		  Description( "Determines whether the link segments are orthogonal." ),
		  DefaultValue( false ) ]
		public bool OrthogonalDynamic
		{
			get { return m_orthogonalDynamic; }
			set
			{
				if ( m_orthogonalDynamic != value )
				{
					OnBeforeChange( EventArgs.Empty );
					m_orthogonalDynamic = value;
					OnAfterChange( EventArgs.Empty );
				}
			}
		}

		/// <summary>
		/// Broader than NewPointsAllowed: Database and the other non-curve styles also count as
		/// polylines here.
		/// </summary>
		internal bool Polyline
		{
			get { return m_style != LineStyle.Bezier && m_style != LineStyle.Spline; }
		}

		[ NotifyParentProperty( true ),
		  Description( "Determines whether there is a rounded corner at the intersection point ." ),
		  DefaultValue( false ) ]
		public bool RoundedCorner
		{
			get { return m_roundedCorner; }
			set
			{
				if ( m_roundedCorner != value )
				{
					OnBeforeChange( EventArgs.Empty );
					m_roundedCorner = value;
					OnAfterChange( EventArgs.Empty );
				}
			}
		}

		[ NotifyParentProperty( true ),
		  Description( "Returns/sets the style of the line." ),
		  DefaultValue( LineStyle.Polyline ) ]
		public LineStyle Style
		{
			get { return m_style; }
			// Same pattern as the other setters: no events fire when the value is unchanged.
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
		  Description( "Determines whether the link is drawn with a double line." ),
		  DefaultValue( false ) ]
		public bool DoubleLine
		{
			get { return m_bDoubleLine; }
			set
			{
				if ( m_bDoubleLine != value )
				{
					OnBeforeChange( EventArgs.Empty );
					m_bDoubleLine = value;
					OnAfterChange( EventArgs.Empty );
				}
			}
		}
		
		/// <summary>
		/// Like the other settings, this is compared in Equals, copied in Clone and stored in XML.
		/// </summary>
		internal bool m_bDoubleLine;
		#endregion
	}
}
