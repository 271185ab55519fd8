/*
 * Static helpers for unit conversion. Binary sizes are converted with powers of 1024 taken from a
 * lookup table, lengths by factors of 1000, and angles through π.
 */
using System;

namespace Microsoft.UltraCam.Core.Managed.Units
{
	//--------------------------------------------------------------------
	/// Converter base
	//--------------------------------------------------------------------
	public class Converter
	{
		public static double Convert(double value, UnitBinary fromUnit, UnitBinary toUnit)
		{
			// Row fromUnit and column toUnit give the exponent. For example, 2 MB to KB reads
			// exponent 1 and returns 2 × 1024 = 2048. Enum values outside 0..5 throw
			// IndexOutOfRangeException.
			return value * Math.Pow(1024, (double)BinaryUnitConversionMatrix[(int)fromUnit, (int)toUnit]);
		}

        public static double MillimeterToMeter(double value)
        {
            return (value * 0.001);
        }

        public static double MeterToMillimeter(double value)
        {
            return (value * 1000);
        }

        public static double DegreeToRadian(double value)
        {
            return  value * (Math.PI / 180.0);
        }

        public static double RadianToDegree(double value)
        {
            return value * (180.0 / Math.PI);
        }

        public static double RadianToGradian(double value)
        {
            // A full circle is 400 gradians, so π radians give 200.
            return value * (200.0 / Math.PI);
        }

		/// <summary>
		/// Each entry equals the row index minus the column index.
		/// </summary>
		private static int[,] BinaryUnitConversionMatrix = 

             //                           Bits     Bytes      KB      MB      GB      TB
             {  /* Bits  =       */{  0  ,  -1  ,  -2  ,  -3  ,  -4  ,  -5  },

                /* Bytes =       */{  1  ,   0  ,  -1  ,  -2  ,  -3  ,  -4  },

                /* KB =          */{  2  ,   1  ,   0  ,  -1  ,  -2  ,  -3  },

                /* MB =          */{  3  ,   2  ,   1  ,   0  ,  -1  ,  -2  },

                /* GB =          */{  4  ,   3  ,   2  ,   1  ,   0  ,  -1  },

                /* TB =          */{  5  ,   4  ,   3  ,   2  ,   1  ,   0  }
             };
 	}
}
