/*
 * Adds a uint view of an enum bit field for enums with at most 32 values, where bit n of the
 * number is bit n of the array.
 */
using System;

namespace Microsoft.UltraCam.Core.Managed
   {
   public class EnumBitField32<EnumType> : EnumBitField<EnumType>
      {
      #region Constructors
      public EnumBitField32() : base(false)
         {
         if (Enum.GetValues(typeof(EnumType)).Length > 32)
            throw new ArgumentException("number of enum type values exceed maximum of 32 values");
         }

      public EnumBitField32(bool enumTypeDefinesBitPos ) : base(enumTypeDefinesBitPos)
         {
         if (Enum.GetValues(typeof(EnumType)).Length > 32)
            throw new ArgumentException("number of enum type values exceed maximum of 32 values");
         }

      public EnumBitField32(EnumBitField<EnumType> enumBitField) : base(enumBitField)
         {
         if (Enum.GetValues(typeof(EnumType)).Length > 32)
            throw new ArgumentException("number of enum type values exceed maximum of 32 values");
         }
      #endregion

      public uint Value
         {
         get
         {
         uint val = 0;
         // Sums 2 to the power of each set index, e.g. bits 0 and 3 set give 1 + 8 = 9. In
         // sequential mode these indexes are list positions, not enum values.
         for (int bit = 0; bit < m_BitArray.Length; ++bit)
         {
            if (m_BitArray[bit])
               val += Convert.ToUInt32(Math.Pow(2, bit));
         }
         return val;
         }
         set
         {
         uint val = 1;
         for (int bit = 0; bit < m_BitArray.Length; ++bit)
         {
            // A one-bit mask walks up the array, so any bits of the number beyond the array length
            // are ignored.
            m_BitArray[bit] = ((value & val) == val);
            val = val << 1;
         }
         }
         }

      public static new EnumBitField32<EnumType> GetDifferences(EnumBitField32<EnumType> bitField1, EnumBitField32<EnumType> bitField2)
         {
         // XOR yields a base field, which the copy constructor rewraps by enum value in the left
         // operand's mode.
         return new EnumBitField32<EnumType>(bitField1 ^ bitField2);
         }
      }
   }
