using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace Alrerel.Graph
{
    /// <summary>
    /// Lets the designer edit a Shape as a string or as expandable sub-properties, and write it out
    /// as a call to the Shape constructor that takes a style and an orientation.
    /// </summary>
    internal class ShapeConverter : ExpandableObjectConverter
    {
        public ShapeConverter()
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
            // Any error Shape raises while parsing the text ("Style; Orientation") is replaced by
            // a QuadaRenException with the invalid-arguments text.
            if (value is string)
            {
                string text = (string)value;
                try
                {
                    return new Shape(text);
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
            if (value is Shape)
            {
                Shape shape = (Shape)value;
                if (destinationType == typeof(string))
                {
                    return shape.ToString();
                }
                if (destinationType == typeof(InstanceDescriptor))
                {
                    object[] args = new object[] { shape.Style, shape.Orientation };
                    Type[] argTypes = new Type[] { typeof(ShapeStyle), typeof(ShapeOrientation) };
                    // Needs a public Shape constructor with exactly these parameter types. If none
                    // exists, GetConstructor returns null.
                    System.Reflection.ConstructorInfo constructor = typeof(Shape).GetConstructor(argTypes);
                    return new InstanceDescriptor(constructor, args);
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Expects the dictionary to hold "Style" and "Orientation" with those exact types. A
        /// missing key or a wrong type makes the cast fail.
        /// </summary>
        public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
        {
            return new Shape((ShapeStyle)propertyValues["Style"], (ShapeOrientation)propertyValues["Orientation"]);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
