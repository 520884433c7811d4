namespace Alrerel.Graph
{
	using System;

	/// <summary>
	/// Represents the zooming.
	/// </summary>
	[Serializable(), System.ComponentModel.TypeConverter(typeof(ZoomConverter))]
	public class Zoom: ICloneable
	{
		/// <summary>
		/// Creates a new <see cref="Zoom"/> object.
		/// </summary>
		public Zoom()
		{
			this.Reset();
		}

		/// <summary>
		/// Creates a new <see cref="Zoom"/> object with the specified format.
		/// </summary>
		public Zoom(string format)
		{
			// Expects the "X; Y" text that ToString writes, e.g. "1.5; 2" gives X = 1.5 and Y = 2.
			// Each part is converted with the current culture, and text with no ';' throws
			// IndexOutOfRangeException.
			char[] tch = { ';' };
			string[] parts = format.Split(tch);
			float fX = Convert.ToSingle(parts[0]);
			float fY = Convert.ToSingle(parts[1]);
			// Both factors are checked before either field is set, so a zero or negative factor
			// leaves no half-built object.
			if(fX <= 0 || fY<= 0)
				throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.ZoomMustBePositive));
			m_X = fX;
			m_Y = fY;
		}

		/// <summary>
		/// Creates a new <see cref="Zoom"/> object with the specified horizontal and vertical zooming factor. 
		/// </summary>
		public Zoom(float X, float Y)
		{
			// The same positivity rule as the X and Y setters. Zero would collapse the view and a
			// negative factor would mirror it.
			if(X <= 0 || Y <= 0)
				throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.ZoomMustBePositive));
			m_X = X;
			m_Y = Y;
		}

		/// <summary>
		/// Creates a new <see cref="Zoom"/> object that is a copy of the current instance.
		/// </summary>
		public object Clone()
		{
			return new Zoom(m_X, m_Y);
		}

		/// <summary>
		/// Returns whether object <paramref name="obj"/> equals this instance.
		/// </summary>
		public override bool Equals(object obj)
		{
			// Factors are compared with exact float equality, so 0.1f + 0.2f is not equal to 0.3f.
			if(obj is Zoom)
			{
				Zoom zm = (Zoom)obj;
				return m_X == zm.m_X && m_Y == zm.m_Y;
			}
			else
				return false;
		}

		/// <summary>
		/// Equal zooms give equal hash codes, as Equals compares the factors.
		/// </summary>
		public override int GetHashCode()
		{
			return m_X.GetHashCode() ^ m_Y.GetHashCode();
		}

		/// <summary>
		/// Returns whether the object is in the default state.
		/// </summary>
		internal bool IsDefault() 
		{
			// One in both directions is the unscaled state that Reset sets and DefaultValue(1)
			// declares.
			return m_X == 1 && m_Y == 1;
		}
		internal delegate void ChangeEventHandler(object sender, EventArgs e);
		internal event ChangeEventHandler Change;

		/// <summary>
		/// Raises the <see cref="Change"/> event.
		/// </summary>
		internal virtual void OnChange(EventArgs e)
		{
			if(Change != null)
				Change(this, e);
		}

		/// <summary>
		/// Resets to the default state.
		/// </summary>
		internal void Reset() 
		{
			m_X = m_Y = 1;
		}

		/// <summary>
		/// Converts this object to a string.
		/// </summary>
		public override string ToString() 
		{ 	
			System.Text.StringBuilder zs = new System.Text.StringBuilder("");
			// The output is "X; Y", e.g. "1.5; 2", which the string constructor parses back under
			// the same culture.
			zs.Append(m_X + "; " + m_Y);
			return zs.ToString();
		}

		float m_X, m_Y;
		/// <summary>
		/// Returns/sets the horizontal zooming factor.
		/// </summary>
		/// <remarks>
		/// Returns/sets a positive <see cref="float"/> value.
		/// The default is <b>1</b> which means no zooming.
		/// </remarks>
		[System.ComponentModel.NotifyParentProperty(true), System.ComponentModel.DefaultValue(1)]
		public float X
		{
			get { return m_X; }
			set
			{
				// Validation comes before the comparison, and Change fires only when the factor
				// actually changes.
				if(value <= 0)
					throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.ZoomMustBePositive));
				if(m_X != value)
				{
					m_X = value;
					OnChange(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Returns/sets the vertical zooming factor.
		/// </summary>
		/// <remarks>
		/// Returns/sets a positive <see cref="float"/> value.
		/// The default is <b>1</b> which means no zooming.
		/// </remarks>
		[System.ComponentModel.NotifyParentProperty(true), System.ComponentModel.DefaultValue(1)]
		public float Y
		{
			get { return m_Y; }
			set
			{
				if(value <= 0)
					throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.ZoomMustBePositive));
				if(m_Y != value)
				{
					m_Y = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
	}
}
