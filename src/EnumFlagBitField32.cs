/*
 * Enum bit field in position mode with a fixed width of 32 bits, so each enum value is its own bit
 * index and Value round-trips all 32 bits.
 */
namespace Microsoft.UltraCam.Core.Managed
   {
   public class EnumFlagBitField32<EnumType> : EnumBitField32<EnumType>
      {
#region Constructors
      public EnumFlagBitField32() : base(true)
         {
         }

   	  public EnumFlagBitField32(uint value) : base(true)
      {
      Value = value;
      }

      public EnumFlagBitField32(EnumFlagBitField32<EnumType> bitField) : base(bitField)
         {
         }
      #endregion

      protected override int NrOfBits
         {
         get
            {
            return 32;
            }
         }
      }
   }
