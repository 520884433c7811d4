using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;

namespace Alrerel.Graph
{
    /// <summary>
    /// Lets the designer edit a Shadow as a string or as expandable sub-properties, and write it
    /// out as a call to the Shadow constructor that takes a style, a colour and a size.
    /// </summary>
    internal class ShadowConverter : ExpandableObjectConverter
    {
        public ShadowConverter()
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
            // Any error Shadow raises while parsing the text ("Style; ColorName; {Width=W,
            // Height=H}") is replaced by a QuadaRenException with the invalid-arguments text.
            if (value is string)
            {
                string text = (string)value;
                try
                {
                    return new Shadow(text);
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
            if (value is Shadow)
            {
                Shadow shadow = (Shadow)value;
                if (destinationType == typeof(string))
                {
                    return shadow.ToString();
                }
                if (destinationType == typeof(InstanceDescriptor))
                {
                    object[] args = new object[] { shadow.Style, shadow.Color, shadow.Size };
                    Type[] argTypes = new Type[] { typeof(ShadowStyle), typeof(Color), typeof(Size) };
                    // Needs a public Shadow constructor with exactly these parameter types. If
                    // none exists, GetConstructor returns null.
                    System.Reflection.ConstructorInfo constructor = typeof(Shadow).GetConstructor(argTypes);
                    return new InstanceDescriptor(constructor, args);
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Expects the dictionary to hold "Style", "Color" and "Size" with those exact types. A
        /// missing key or a wrong type makes the cast fail.
        /// </summary>
        public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
        {
            return new Shadow((ShadowStyle)propertyValues["Style"], (Color)propertyValues["Color"], (Size)propertyValues["Size"]);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
