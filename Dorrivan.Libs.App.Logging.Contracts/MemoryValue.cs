/*
 * Holds an immutable byte count with subtraction, ratio division, equality by byte count and
 * readable formatting. The parameterless ToString lets GetMagnitude pick B, KB or MB from the
 * size. The string overload maps a format code to a 1024-based factor, and the private ToString
 * divides by it. A plain long converts implicitly wherever a MemoryValue is expected.
 */
using System;

namespace Dorrivan.Libs.App.Logging.Contracts
{
    public class MemoryValue
    {

        public MemoryValue(long bytes)
        {

            Bytes = bytes;
        }

        public long Bytes { get; }

        /// <summary>
        /// Yields a unitless ratio, e.g. 512 / 1024 gives 0.5; a zero divisor follows double rules
        /// and gives infinity or NaN.
        /// </summary>
        public static double operator /(MemoryValue dividend, MemoryValue divisor)
        {
            return (double)dividend.Bytes / (double)divisor.Bytes;
        }

        public static implicit operator MemoryValue(long bytes)
        {
            return new MemoryValue(bytes);
        }

        public static MemoryValue operator -(MemoryValue minuend, MemoryValue subtrahend)
        {
            return new MemoryValue(minuend.Bytes - subtrahend.Bytes);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The exact type match means a derived instance never equals a base instance with the
            // same Bytes.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((MemoryValue)obj);
        }

        public override int GetHashCode()
        {

            return Bytes.GetHashCode();
        }

        public override string ToString()
        {
            return ToString(GetMagnitude());
        }

        public string ToString(string formatString)
        {
            switch (formatString)
            {
                case "G":
                    return ToString(GetMagnitude());
                case "B":
                    return ToString(1, "B");
                case "KB":
                    return ToString(1024, formatString);
                // Lowercase codes scale like uppercase but omit the unit, e.g. 1536 bytes gives
                // "1.5" for "kb" and "1.5 KB" for "KB".
                case "kb":
                    return ToString(1024);
                case "MB":
                    return ToString(1024 * 1024, formatString);
                case "mb":
                    return ToString(1024 * 1024);
                default:
                    throw new FormatException($"Format string {formatString} is not supported.");
            }
        }

        protected bool Equals(MemoryValue other)
        {
            return Bytes == other.Bytes;
        }

        private string GetMagnitude()
        {
            // Negative counts fall here as "B"; anything from 1048576 up stays "MB".
            if (Bytes < 1024)
            {
                return "B";
            }

            if (Bytes < 1024 * 1024)
            {
                return "KB";
            }

            return "MB";
        }

        private string ToString(int factor, string unit = "")
        {
            // The "0.##" pattern drops trailing zeros, so 2048 with factor 1024 prints "2", using
            // the current culture's decimal separator.
            string formatted = $"{(float)Bytes / (float)factor:0.##}";
            if (unit != string.Empty)
            {
                formatted += " " + unit;
            }

            return formatted;
        }
    }
}
