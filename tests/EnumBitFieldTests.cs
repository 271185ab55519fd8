/*
 * EnumBitField32 and EnumBitField64 give each enum member the bit of its place in the declaration
 * (Red 0, Green 1, Blue 2), while the EnumFlagBitField types use the member's value as its bit
 * position. The tests combine fields with the | and & operators and GetDifferences, count bits,
 * widen from 32 to 64 bits and check the limits on the number of members and on undefined members.
 */
using System;
using System.Collections.Generic;
using Microsoft.UltraCam.Core.Managed;
using Xunit;

namespace ManagedCore.Tests
{
    public class EnumBitFieldTests
    {
        public enum Color { Red, Green, Blue }

        public enum Pin { Low = 0, Mid = 7, High = 31 }

        public enum WidePin { Low = 0, Top = 63 }

        public enum Flag { A = 1, B = 2, C = 4, D = 8 }

        public enum Many
        {
            V0, V1, V2, V3, V4, V5, V6, V7, V8, V9, V10, V11, V12, V13, V14, V15, V16,
            V17, V18, V19, V20, V21, V22, V23, V24, V25, V26, V27, V28, V29, V30, V31, V32
        }

        [Fact]
        public void OrderedFieldsCombineAndGiveTheirValue()
        {
            var first = new EnumBitField32<Color>();
            first[Color.Green] = true;
            var second = new EnumBitField32<Color>();
            // 6 sets bits 1 and 2, which are Green and Blue.
            second.Value = 6;
            Assert.True(second[Color.Blue]);

            // first holds Green (2) and second holds 6: OR gives 6, AND gives 2, and the
            // difference is 4, Blue, set only in second.
            Assert.Equal(6u, new EnumBitField32<Color>(first | second).Value);
            Assert.Equal(2u, new EnumBitField32<Color>(first & second).Value);
            Assert.Equal(4u, EnumBitField32<Color>.GetDifferences(first, second).Value);
            Assert.Equal(2, second.GetNumberBitsSet());
            // A 32-bit field equals an EnumBitField built from it.
            Assert.True(first.Equals(new EnumBitField<Color>(first)));

            var wide = new EnumBitField64<Color>(second);
            Assert.Equal(6ul, wide.Value);
        }

        [Fact]
        public void FlagFieldsUseTheEnumValueAsBitPosition()
        {
            // 0x80000080 sets bits 7 and 31, which are Mid and High by value.
            var field = new EnumFlagBitField32<Pin>(0x80000080u);
            Assert.False(field[Pin.Low]);
            Assert.True(field[Pin.Mid]);
            Assert.True(field[Pin.High]);
            field[Pin.Low] = true;
            Assert.Equal(0x80000081u, field.Value);

            var wide = new EnumFlagBitField64<WidePin>();
            wide[WidePin.Top] = true;
            // Top's value 63 is the highest bit of the 64-bit field.
            Assert.Equal(1ul << 63, wide.Value);
            Assert.Equal(1ul << 63, EnumBitField64<WidePin>.GetDifferences(wide, new EnumFlagBitField64<WidePin>()).Value);

            var first = new EnumFlagBitField32<Flag>();
            first[Flag.A] = true;
            var second = new EnumFlagBitField32<Flag>();
            second[Flag.D] = true;
            // A is 1 and D is 8, used as positions: bits 1 and 8 give 2 + 256 = 258.
            Assert.Equal(258u, new EnumBitField32<Flag>(first | second).Value);
            Assert.False((first & second).AnyBitSet());
            // The fields share no bit, so their difference is all of both, 258 again.
            Assert.Equal(258u, EnumBitField32<Flag>.GetDifferences(first, second).Value);
        }

        [Fact]
        public void TooManyValuesOrUndefinedMemberThrow()
        {
            // Many has 33 members, one more than 32 bits hold, so only the 64-bit field accepts
            // it.
            Assert.Throws<ArgumentException>(() => new EnumBitField32<Many>());
            Assert.Equal(0ul, new EnumBitField64<Many>().Value);
            var field = new EnumBitField32<Color>();
            // 7 is not a member of Color, so reading its bit throws.
            Assert.Throws<KeyNotFoundException>(() => field[(Color)7]);
        }
    }
}
