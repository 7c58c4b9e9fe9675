using UnityEngine;
using System;
using System.Globalization;

namespace SollaVik.Utils
{
    public class VectorUtils
    {
        public VectorUtils() { }

        /// <summary>
        /// Plain-field Vector3 copy for serializers, with a string form "[x,y,z]".
        /// </summary>
        [Serializable]
        public struct SerializableVector3
        {
            /// <summary>
            /// x component
            /// </summary>
            public float x;

            /// <summary>
            /// y component
            /// </summary>
            public float y;

            /// <summary>
            /// z component
            /// </summary>
            public float z;

            ///-----------------------------------------------------------------

            /// <summary>
            /// Constructor
            /// </summary>
            public SerializableVector3(float rX, float rY, float rZ)
            {
                x = rX;
                y = rY;
                z = rZ;
            }

            ///-----------------------------------------------------------------

            /// <summary>
            /// Returns a nicely formatted string for this vector.
            /// </summary>
            public override string ToString()
            {
                // The invariant culture keeps "." as the decimal mark, so the string operator can
                // split this text back on its commas.
                return String.Format(CultureInfo.InvariantCulture, "[{0},{1},{2}]", x, y, z);
            }

            public string ToString(int floatPrecision)
            {
                // Math.Round works on doubles here, and the float values are widened first.
                return String.Format(CultureInfo.InvariantCulture, "[{0},{1},{2}]", Math.Round(x, floatPrecision), Math.Round(y, floatPrecision), Math.Round(z, floatPrecision));
            }

            public void Round(int floatPrecision)
            {
                x = (float)Math.Round(x, floatPrecision);
                y = (float)Math.Round(y, floatPrecision);
                z = (float)Math.Round(z, floatPrecision);
            }

            public static implicit operator Vector3(SerializableVector3 rValue)
            {
                return new Vector3(rValue.x, rValue.y, rValue.z);
            }

            public static implicit operator SerializableVector3(Vector3 rValue)
            {
                return new SerializableVector3(rValue.x, rValue.y, rValue.z);
            }

            public static explicit operator SerializableVector3(string rValue)
            {
                // Accepts the ToString form with or without spaces and brackets, such as
                // "[1,2,3]".
                rValue = rValue.Replace("[", string.Empty).Replace("]", string.Empty).Replace(" ", string.Empty);
                string[] values = rValue.Split(',');

                // float.Parse reads the invariant culture, as ToString writes; fewer than three
                // parts throw an index error.
                float x = float.Parse(values[0], CultureInfo.InvariantCulture);
                float y = float.Parse(values[1], CultureInfo.InvariantCulture);
                float z = float.Parse(values[2], CultureInfo.InvariantCulture);

                return (SerializableVector3)new Vector3(x, y, z);
            }
        }

    }
}
