/*
 * Reinterprets bits between integer and floating-point types of the same size, and maps a value
 * linearly from one range to another with a fallback default. The reinterpreting methods copy raw
 * bytes through BitConverter rather than converting numerically, so a value and its counterpart
 * share one bit pattern.
 */
using System;
using System.Linq;
using System.Text;

namespace PellaRel.ZALSAREL.CoreLibrary.Util
{
    public static class DataTypeConversion
    {
        // convert float to int
        public static int Float2Hex(float fVal)
        {
            byte[] temp = BitConverter.GetBytes(fVal);
            // Example: 1.0f has the IEEE 754 bit pattern 0x3F800000, so this returns 1065353216,
            // and Hex2Float turns that back into 1.0f.
            int newInt = BitConverter.ToInt32(temp, 0);
            return newInt;
        }

        // convert int to float
        public static float Hex2Float(int uVal)
        {
            byte[] temp = BitConverter.GetBytes(uVal);
            float newFloat = BitConverter.ToSingle(temp, 0);
            return newFloat;
        }

        public static int Hex2Int(int uVal)
        {
            byte[] temp = BitConverter.GetBytes(uVal);
            // The bits are read as a float and then truncated toward zero: 0x3FC00000 is 1.5f and
            // gives 1; checked throws OverflowException when the float is NaN or outside the int
            // range.
            Int32 newInt = checked((int)BitConverter.ToSingle(temp, 0));
            return newInt;
        }

        // Convert int to Uint
        public static uint IntToUInt(int uVal)
        {
            byte[] temp = BitConverter.GetBytes(uVal);
            // Same bits, unsigned view: -1 becomes 4294967295.
            UInt32 newUInt = BitConverter.ToUInt32(temp, 0);
            return newUInt;
        }

        // convert long to double
        public static double Hex2Double(Int64 uVal)
        {
            byte[] temp = BitConverter.GetBytes(uVal);
            Double newDouble = BitConverter.ToDouble(temp, 0);
            return newDouble;
        }

        // convert double to long
        public static Int64 Double2Hex(double uVal)
        {
            byte[] temp = BitConverter.GetBytes(uVal);
            Int64 newInt = BitConverter.ToInt64(temp, 0);
            return newInt;
        }

        // Linear converting from range to range
        public static double ConvertRanges(double inputValue, double oldMin, double oldMax, double oldDefault, double newMin, double newMax, double newDefault)
        {
            try
            {
                // Figure out how 'wide' each range is
                double OldRange = oldMax - oldMin;
                double NewRange = newMax - newMin;
                // Example: 50 in 0..100 mapped to 0..10 gives 50*10/100+0 = 5. A zero-width old
                // range makes this infinity or NaN, which fails InRange, so newDefault is
                // returned.
                double NewValue = (inputValue - oldMin) * NewRange / OldRange + newMin;
                if (InRange(NewValue, newMin, newMax))
                {
                    return NewValue;
                }
            }
            catch (Exception ex)
            {
                return newDefault;
            }
            return newDefault;
        }
        static bool InRange(double value, double min, double max)
        {
            return (value <= max) && (value >= min);
        }


    }
}
