// Stand-in for ScottGarland's BigInteger library: an immutable reference type over
// System.Numerics.BigInteger. Being a class, an unset field is null, as the engine's serializer
// leaves it; == and != are null-safe (null == null holds, null == a value does not). Arithmetic
// and ordering on null throw, as the library's own operators do.
using System;
using System.Globalization;
using Num = System.Numerics.BigInteger;

namespace ScottGarland
{
    public class BigInteger : IEquatable<BigInteger>
    {
        private readonly Num _value;

        public BigInteger(long value) { _value = value; }
        public BigInteger(ulong value) { _value = value; }

        /// <summary>Parses decimal digits with an optional leading sign, e.g. "-1234".</summary>
        public BigInteger(string digits)
        {
            _value = Num.Parse(digits.Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
        }

        private BigInteger(Num value) { _value = value; }

        public static implicit operator BigInteger(int value) => new BigInteger((long)value);
        public static implicit operator BigInteger(long value) => new BigInteger(value);
        public static implicit operator BigInteger(ulong value) => new BigInteger(value);

        public static BigInteger operator +(BigInteger a, BigInteger b) => new BigInteger(a._value + b._value);
        public static BigInteger operator -(BigInteger a, BigInteger b) => new BigInteger(a._value - b._value);
        public static BigInteger operator *(BigInteger a, BigInteger b) => new BigInteger(a._value * b._value);
        public static BigInteger operator /(BigInteger a, BigInteger b) => new BigInteger(a._value / b._value);
        public static BigInteger operator %(BigInteger a, BigInteger b) => new BigInteger(a._value % b._value);

        public static bool operator ==(BigInteger a, BigInteger b) =>
            ReferenceEquals(a, b) || (!(a is null) && !(b is null) && a._value == b._value);
        public static bool operator !=(BigInteger a, BigInteger b) => !(a == b);
        public static bool operator <(BigInteger a, BigInteger b) => a._value < b._value;
        public static bool operator >(BigInteger a, BigInteger b) => a._value > b._value;
        public static bool operator <=(BigInteger a, BigInteger b) => a._value <= b._value;
        public static bool operator >=(BigInteger a, BigInteger b) => a._value >= b._value;

        /// <summary>b raised to exp, e.g. Pow(10, 3) gives 1000.</summary>
        public static BigInteger Pow(BigInteger b, BigInteger exp) => new BigInteger(Num.Pow(b._value, (int)exp._value));

        /// <summary>This number raised to exp.</summary>
        public BigInteger Pow(BigInteger exp) => Pow(this, exp);

        public bool Equals(BigInteger other) => this == other;
        public override bool Equals(object obj) => obj is BigInteger other && this == other;
        public override int GetHashCode() => _value.GetHashCode();

        /// <summary>The decimal digits, with a leading "-" when negative.</summary>
        public override string ToString() => _value.ToString(CultureInfo.InvariantCulture);
    }
}
