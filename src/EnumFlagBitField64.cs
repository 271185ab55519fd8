/*
 * 64-bit counterpart with a fixed width of 64 bits. Its copy constructor accepts any 64-bit field
 * and takes that field's mode.
 */
namespace Microsoft.UltraCam.Core.Managed
   {
   public class EnumFlagBitField64<EnumType> : EnumBitField64<EnumType>
      {
#region Constructors
      public EnumFlagBitField64() : base(true)
         {
         }

      public EnumFlagBitField64(EnumBitField64<EnumType> bitField) : base(bitField)
         {
         }
      #endregion

      protected override int NrOfBits
         {
         get
            {
            return 64;
            }
         }
      }
   }
