/*
 * Adds a ulong view of an enum bit field for enums with at most 64 values, built the same way as
 * the 32-bit variant.
 */
using System;

namespace Microsoft.UltraCam.Core.Managed
   {
   public class EnumBitField64<EnumType> : EnumBitField<EnumType>
      {
      #region Constructors
      public EnumBitField64() : base(false)
         {
         // The value count is checked only after the base constructor has built the map; a count
         // above 64 then throws.
         if (Enum.GetValues(typeof(EnumType)).Length > 64)
            throw new ArgumentException("number of enum type values exceed maximum of 64 values");
         }

      public EnumBitField64(bool enumTypeDefinesBitPos ) : base(enumTypeDefinesBitPos)
         {
         if (Enum.GetValues(typeof(EnumType)).Length > 64)
            throw new ArgumentException("number of enum type values exceed maximum of 64 values");
         }

      public EnumBitField64(EnumBitField<EnumType> enumBitField) : base(enumBitField)
         {
         if (Enum.GetValues(typeof(EnumType)).Length > 64)
            throw new ArgumentException("number of enum type values exceed maximum of 64 values");
         }
      #endregion

      public ulong Value
         {
         get
         {
         ulong val = 0;
         for (int bit = 0; bit < m_BitArray.Length; ++bit)
         {
            if (m_BitArray[bit])
               val += Convert.ToUInt64(Math.Pow(2, bit));
         }
         return val;
         }
         set
         {
         ulong val = 1;
         for (int bit = 0; bit < m_BitArray.Length; ++bit)
         {
            // Bit n of the array takes bit n of the number, e.g. 5 sets bits 0 and 2 and clears
            // every other bit.
            m_BitArray[bit] = ((value & val) == val);
            val = val << 1;
         }
         }
         }

      public static new EnumBitField64<EnumType> GetDifferences(EnumBitField64<EnumType> bitField1, EnumBitField64<EnumType> bitField2)
         {
         // The result keeps the left operand's mode and is copied into a new 64-bit field by enum
         // value.
         return new EnumBitField64<EnumType>(bitField1 ^ bitField2);
         }
      }
   }
