using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace Alrerel.Graph
{
    /// <summary>
    /// Lets the designer edit a Zoom as a string or as expandable sub-properties, and write it out
    /// as a call to the Zoom constructor that takes the two factors.
    /// </summary>
    internal class ZoomConverter : ExpandableObjectConverter
    {
        public ZoomConverter()
        {
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context,
            System.Globalization.CultureInfo info, Object value)
        {
            // Any error Zoom raises while parsing the text ("X; Y") is replaced by a
            // QuadaRenException with the invalid-arguments text.
            if (value is string)
            {
                string text = (string)value;
                try
                {
                    return new Zoom(text);
                }
                catch
                {
                    throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.ArgumentsNotValid));
                }
            }
            return base.ConvertFrom(context, info, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value, Type destinationType)
        {
            if (value is Zoom)
            {
                Zoom zoom = (Zoom)value;
                if (destinationType == typeof(string))
                {
                    return zoom.ToString();
                }
                if (destinationType == typeof(InstanceDescriptor))
                {
                    object[] args = new object[] { zoom.X, zoom.Y };
                    Type[] argTypes = new Type[] { typeof(float), typeof(float) };
                    // Needs a public Zoom constructor with exactly these parameter types. If none
                    // exists, GetConstructor returns null.
                    System.Reflection.ConstructorInfo constructor = typeof(Zoom).GetConstructor(argTypes);
                    return new InstanceDescriptor(constructor, args);
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Expects the dictionary to hold "X" and "Y" with those exact types. A missing key or a
        /// wrong type makes the cast fail.
        /// </summary>
        public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
        {
            return new Zoom((float)propertyValues["X"], (float)propertyValues["Y"]);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
