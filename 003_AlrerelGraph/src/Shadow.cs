namespace Alrerel.Graph
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Xml;
	using System.Windows.Forms;
	/// <summary>
	/// Represents the node shadow.
	/// </summary>
	[Serializable(), System.ComponentModel.TypeConverter(typeof(ShadowConverter))]
	public class Shadow: ICloneable
	{
		/// <summary>
		/// <see cref="Shadow"/> object that does not have shadow, style is shadow None.
		/// </summary>
		public static readonly Shadow None = new Shadow();

		/// <summary>
		/// Creates a new <see cref="Shadow"/> object.
		/// </summary>
		public Shadow()
		{
			this.Reset();
		}

		/// <summary>
		/// Creates a new <see cref="Shadow"/> object with the specified format.
		/// </summary>
		public Shadow(string format)
		{
			// Expects "Style; Color; {Width=W, Height=H}", the text ToString writes, the colour
			// as its name or as "A, R, G, B". For example, "RightBottom; GrayText; {Width=4,
			// Height=4}" gives a 4×4 offset.
			char[] tch = { ';' };
			string[] parts = format.Split(tch);
			string sizeText = parts[2].Trim();
			// Strips the braces that Size.ToString puts around "Width=W, Height=H".
			sizeText = sizeText.Substring(1, sizeText.Length-2);
			char[] tchs = { ',' };
			string[] sizeParts = sizeText.Split(tchs);
			tch[0] = '=';
			string[] widthParts = sizeParts[0].Trim().Split(tch);
			string[] heightParts = sizeParts[1].Trim().Split(tch);
			Size sz = new Size(Convert.ToInt32(widthParts[1].Trim()), Convert.ToInt32(heightParts[1].Trim()));
			if(sz.Width < 0 || sz.Height < 0)
				throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.ShadowSizeCannotBeNegative));
			m_size = sz;
			// Style names are matched case-sensitively.
			m_style = (ShadowStyle) Enum.Parse(typeof(ShadowStyle), parts[0].Trim(), false);
			string[] argb = parts[1].Split(tchs);
			if(argb.Length == 4)
				m_color = Color.FromArgb(Convert.ToInt32(argb[0]), Convert.ToInt32(argb[1]), Convert.ToInt32(argb[2]), Convert.ToInt32(argb[3]));
			else
				m_color = Color.FromName(parts[1].Trim());
		}

		/// <summary>
		/// Creates a shadow and initializes its value.
		/// </summary>
		public Shadow(ShadowStyle style, Color color, Size size)
		{
			// Offsets must not be negative because the direction comes from the style, not from
			// the sign.
			if(size.Width < 0 || size.Height < 0)
				throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.ShadowSizeCannotBeNegative));
			m_style = style;
			m_color = color;
			m_size = size;
		}

		/// <summary>
		/// Creates a new <see cref="Shadow"/> object that is a copy of the current instance.
		/// </summary>
		public object Clone()
		{
			return new Shadow(m_style, m_color, m_size);
		}
		/// <summary>
		/// Draws the shadow with the specified <see cref="Graphics"/> and <see cref="GraphicsPath"/> objects.
		/// </summary>
		internal void Draw(Graphics grfx, GraphicsPath path) 
		{
			if(path == null)
				return;
			// The caller's path is moved in place by the offset, painted, then moved back by the
			// opposite offset. Each case in the second switch must undo its case in the first. A
			// style not listed leaves the matrix as identity, so the path is painted where it is.
			Matrix m = new Matrix();
			switch(m_style)
			{
				case ShadowStyle.RightBottom:
					// With Size 4×3, the path moves 4 right and 3 down, since y grows downward in
					// GDI+.
					m.Translate(m_size.Width, m_size.Height);
					break;
				case ShadowStyle.RightTop:
					m.Translate(m_size.Width, -m_size.Height);
					break;
				case ShadowStyle.LeftTop:
					m.Translate(-m_size.Width, -m_size.Height);
					break;
				case ShadowStyle.LeftBottom:
					m.Translate(-m_size.Width, m_size.Height);
					break;
			}
			path.Transform(m);
			Brush br = new SolidBrush(m_color);
			grfx.FillPath(br, path);
			br.Dispose();
			// Returns the matrix to identity so the inverse translation does not stack on the
			// forward one.
			m.Reset();
			switch(m_style)
			{
				case ShadowStyle.RightBottom:
					m.Translate(-m_size.Width, -m_size.Height);
					break;
				case ShadowStyle.RightTop:
					m.Translate(-m_size.Width, m_size.Height);
					break;
				case ShadowStyle.LeftTop:
					m.Translate(m_size.Width, m_size.Height);
					break;
				case ShadowStyle.LeftBottom:
					m.Translate(m_size.Width, -m_size.Height);
					break;
			}
			path.Transform(m);
			m.Dispose();
		}
		/// <summary>
		/// Draws the shadow with the specified <see cref="Graphics"/> and <see cref="GraphicsPath"/> objects.
		/// </summary>
		internal void Draw(Graphics grfx, GraphicsPath path, bool fill, float penWidth)
		{
			if(path == null)
				return;
			// Same shift-paint-restore order as the other overload. When fill is false, the
			// outline is drawn with penWidth instead.
			Matrix m = new Matrix();
			switch(m_style)
			{
				case ShadowStyle.RightBottom:
					m.Translate(m_size.Width, m_size.Height);
					break;
				case ShadowStyle.LeftTop:
					m.Translate(-m_size.Width, -m_size.Height);
					break;
				case ShadowStyle.RightTop:
					m.Translate(m_size.Width, -m_size.Height);
					break;
				case ShadowStyle.LeftBottom:
					m.Translate(-m_size.Width, m_size.Height);
					break;
			}
			path.Transform(m);
			Brush br = new SolidBrush(m_color);
			if(fill)
				grfx.FillPath(br, path);
			else
			{
				Pen pen = new Pen(br);
				pen.Width = penWidth;
				grfx.DrawPath(pen, path);
				pen.Dispose();
			}
			br.Dispose();
			m.Reset();
			// These cases are in a different order but still undo their matching offsets.
			switch(m_style)
			{
				case ShadowStyle.RightTop:
					m.Translate(-m_size.Width, m_size.Height);
					break;
				case ShadowStyle.LeftBottom:
					m.Translate(m_size.Width, -m_size.Height);
					break;
				case ShadowStyle.LeftTop:
					m.Translate(m_size.Width, m_size.Height);
					break;
				case ShadowStyle.RightBottom:
					m.Translate(-m_size.Width, -m_size.Height);
					break;
			}
			path.Transform(m);
			m.Dispose();
		}
		/// <summary>
		/// Determines whether the specified object represents the same type and value as this instance. 
		/// </summary>
		internal bool Equals(Object obj)
		{
			if (obj is Shadow) 
			{
				Shadow other = (Shadow)obj;
				// Color equality in System.Drawing also compares how the colour was named. A named
				// colour therefore differs from an unnamed colour with the same ARGB value.
				return (m_style == other.m_style &&
						m_color == other.m_color &&
						m_size.Width == other.m_size.Width &&
						m_size.Height == other.m_size.Height);		
			}
			else 
			{
				return false;
			}
		}
		/// <summary>
		/// Resets to the default state.
		/// </summary>
		internal void Reset() 
		{
			// Reset gives no shadow, GrayText, and an offset of an eighth of the system icon size.
			// For example, 32×32 icons give 4×4 under integer division.
			m_style = ShadowStyle.None;
			m_color = SystemColors.GrayText;
			m_size = new Size(SystemInformation.IconSize.Width/8, SystemInformation.IconSize.Height/8);
		}
		/// <summary>
		/// Resets <see cref="Color"/> to the initial value: SystemColors.GrayText.
		/// </summary>
		public void ResetColor() 
		{
			m_color = SystemColors.GrayText;
		}
		/// <summary>
		/// Resets <see cref="Size"/> to (SystemInformation.IconSize.Width/8, SystemInformation.IconSize.Height/8).
		/// </summary>
		public void ResetSize() 
		{
			// Uses an eighth of the icon size, as Reset does, so 32×32 icons give 4×4.
			m_size = new Size(SystemInformation.IconSize.Width/8, SystemInformation.IconSize.Height/8);
		}

		/// <summary>
		/// Tests whether <see cref="Color"/> should be serialized.
		/// </summary>
		public bool ShouldSerializeColor() 
		{
			// The designer writes Color only when it differs from GrayText.
			return m_color != SystemColors.GrayText;
		}

		/// <summary>
		/// Tests whether <see cref="Size"/> should be serialized.
		/// </summary>
		public bool ShouldSerializeSize() 
		{
			// Compares against the eighth size that ResetSize sets, so the designer omits a size
			// equal to that.
			return !(m_size.Width == SystemInformation.IconSize.Width/8 &&
				   m_size.Height == SystemInformation.IconSize.Height/8);  
		}

		/// <summary>
		/// Writes XML element that represents this Shadow object.
		/// </summary>
		public void WriteXml(XmlWriter writer) 
		{
			writer.WriteStartElement("Shadow");
			writer.WriteAttributeString("Style", m_style.ToString());
			// The colour is stored as an ARGB integer, so a colour's name is not kept. ReadXml
			// restores it with FromArgb.
			writer.WriteAttributeString("Color", m_color.ToArgb().ToString());
			writer.WriteAttributeString("Width", m_size.Width.ToString());
			writer.WriteAttributeString("Height", m_size.Height.ToString());
			writer.WriteEndElement();
		}
		
		/// <summary>
		/// Reads XML element and return the corresponding Shadow object.
		/// </summary>
		public void ReadXml(XmlReader reader) 
		{	
			// Fields are assigned directly, so neither BeforeChange nor AfterChange is raised. A
			// missing Style attribute makes Enum.Parse throw.
			m_style = (ShadowStyle) Enum.Parse(typeof(ShadowStyle), reader.GetAttribute("Style"), false);
			m_color = Color.FromArgb(XmlConvert.ToInt32(reader.GetAttribute("Color")));
			m_size = new Size(XmlConvert.ToInt32(reader.GetAttribute("Width")), XmlConvert.ToInt32(reader.GetAttribute("Height")));
			// WriteXml writes an element with no content, so one Read moves past it.
			reader.Read();
		}

		/// <summary>
		/// Returns a string that represents a <see cref="Shadow"/> object.
		/// </summary>
		public override string ToString() 
		{ 
			System.Text.StringBuilder sb = new System.Text.StringBuilder("");
			sb.Append(m_style.ToString() + "; ");
			string s;
			// Named colours are written by name and others as "A, R, G, B". The size follows as
			// "{Width=W, Height=H}".
			if(m_color.IsNamedColor)
				s = m_color.Name;
			else
				s = "" + m_color.A + ", " + m_color.R + ", " + m_color.G + ", " + m_color.B;
			sb.Append(s + "; ");
			sb.Append(m_size.ToString());
			return sb.ToString();
		}
		/// <summary>
		/// Indicates whether this instance is in initial state.
		/// </summary>
		public bool IsDefault() 
		{
			// Compares against the eighth-of-icon offset that Reset sets.
			return (m_style == ShadowStyle.None &&
					m_color == SystemColors.GrayText &&
					m_size.Width == SystemInformation.IconSize.Width/8 &&
					m_size.Height == SystemInformation.IconSize.Height/8);
		}
		internal delegate void AfterChangeEventHandler(object sender, EventArgs e);
		private event AfterChangeEventHandler m_aehAfterChange;
		internal event AfterChangeEventHandler AfterChange
		{
			// Synchronized on an instance accessor locks the instance, so concurrent adds and
			// removes do not lose handlers.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { m_aehAfterChange += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { m_aehAfterChange -= value; }
		}

		internal delegate void BeforeChangeEventHandler(object sender, EventArgs e);
		private event BeforeChangeEventHandler m_aehBeforeChange;

		internal event BeforeChangeEventHandler BeforeChange 
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { m_aehBeforeChange += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { m_aehBeforeChange -= value; }
		}

		/// <summary>
		/// Raises the <see cref="BeforeChange"/> event.
		/// </summary>
		internal virtual void OnBeforeChange(EventArgs e) 
		{
			if (m_aehBeforeChange != null) 
				m_aehBeforeChange(this, e);
		}

		/// <summary>
		/// Raises the <see cref="AfterChange"/> event.
		/// </summary>
		internal virtual void OnAfterChange(EventArgs e) 
		{
			if (m_aehAfterChange != null) 
				m_aehAfterChange(this, e);
		}

		/// <summary>
		/// Code in this assembly that writes these fields directly skips validation and change
		/// events.
		/// </summary>
		internal Color m_color;
		/// <summary>
		/// Returns/sets the shadow color.
		/// </summary>
		/// <remarks>
		/// The color is represented by a <see cref="Color"/> structure. The initial value is <see cref="SystemColors.GrayText"/>.
		/// </remarks>
		[System.ComponentModel.Description("Returns/sets the shadow color."), System.ComponentModel.NotifyParentProperty(true)]
		public Color Color 
		{
			get { return m_color; }
			set
			{
				// BeforeChange runs while the old value is still in place and AfterChange runs
				// after the assignment. Neither fires when the value is unchanged.
				if (m_color != value) 
				{
					OnBeforeChange(EventArgs.Empty);
					m_color = value; 
					OnAfterChange(EventArgs.Empty);
				}
			}
		}

		internal Size m_size;
		/// <summary>
		/// Returns/sets the horizontal and vertical shadow offset.
		/// </summary>
		/// <remarks>
		/// The size is represented by a <see cref="Size"/> structure.
		/// </remarks>
		[System.ComponentModel.Description("Returns/sets the horizontal and vertical shadow offset."), System.ComponentModel.NotifyParentProperty(true)]
		public Size Size 
		{
			get { return m_size; }
			set
			{
				// A negative offset throws before any event is raised.
				if(value.Width < 0 || value.Height < 0)
					throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.ShadowSizeCannotBeNegative));
				if (m_size != value) 
				{
					OnBeforeChange(EventArgs.Empty);
					m_size = value; 
					OnAfterChange(EventArgs.Empty);
				}
			}
		}
		internal ShadowStyle m_style;
		/// <summary>
		/// Returns/sets the shadow style.
		/// </summary>
		[System.ComponentModel.Description("Returns/sets the shadow style."), System.ComponentModel.NotifyParentProperty(true), System.ComponentModel.DefaultValue(ShadowStyle.None)]
		public ShadowStyle Style
		{
			get { return m_style; }
			set 
			{
				if(m_style != value) 
				{
					OnBeforeChange(EventArgs.Empty);
					m_style = value;
					OnAfterChange(EventArgs.Empty);
				}
			}
		}
	}
}
