using System;
using System.ComponentModel;
using System.Globalization;

namespace Foundation.Common
{
    /// <summary>
    /// A boolean held by reference, so it can be used where a class is required
    /// (for example as a reference that can be missing, or with <see cref="System.Threading.Interlocked"/>).
    /// </summary>
    [TypeConverter(typeof(BoolConverter))]
    public sealed class Bool : IEquatable<Bool>
    {
        /// <summary>
        /// The shared <c>true</c> instance.
        /// </summary>
        public static readonly Bool True = new Bool(true);

        /// <summary>
        /// The shared <c>false</c> instance.
        /// </summary>
        public static readonly Bool False = new Bool(false);

        private readonly bool _value;

        /// <summary>
        /// Initializes a new instance of the <see cref="Bool"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        public Bool(bool value)
        {
            _value = value;
        }

        public static implicit operator bool(Bool value)
        {
            if (value is null)
                throw new InvalidCastException("A missing Bool has no boolean value.");

            return value._value;
        }

        public static implicit operator bool?(Bool? value) => value?._value;

        public static implicit operator Bool(bool value) => value ? True : False;

        public static bool operator ==(Bool? left, Bool? right) => Equals(left, right);

        public static bool operator !=(Bool? left, Bool? right) => !Equals(left, right);

        public bool Equals(Bool? other) => !(other is null) && other._value == _value;

        public override bool Equals(object? obj) => obj is Bool other && Equals(other);

        public override int GetHashCode() => _value.GetHashCode();

        public override string ToString() => _value.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// Converts a <see cref="Bool"/> to and from its text ("True"/"False").
        /// </summary>
        private sealed class BoolConverter : TypeConverter
        {
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) =>
                sourceType == typeof(string) || sourceType == typeof(bool) || base.CanConvertFrom(context, sourceType);

            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) =>
                destinationType == typeof(string) || destinationType == typeof(bool) || base.CanConvertTo(context, destinationType);

            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                switch (value)
                {
                    case string text:
                        return (Bool)bool.Parse(text.Trim());
                    case bool flag:
                        return (Bool)flag;
                    default:
                        return base.ConvertFrom(context, culture, value);
                }
            }

            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                if (value is Bool flag)
                {
                    if (destinationType == typeof(string))
                        return flag.ToString();
                    if (destinationType == typeof(bool))
                        return flag._value;
                }

                return base.ConvertTo(context, culture, value, destinationType);
            }
        }
    }
}
