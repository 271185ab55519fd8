/*
 * Round-trips sorted uint lists through the range text format, where consecutive runs collapse to
 * first-last and every entry ends with a semicolon. Also checks that malformed ranges fail in the
 * same way across Parse, TryParse and GetNumberOfItems.
 */
using System;
using System.Collections.Generic;
using Microsoft.UltraCam.Core.Managed;
using Xunit;

namespace ManagedCore.Tests
{
    public class NumberRangeStringTests
    {
        /// <summary>
        /// For { 0, 2, 3, 4, 9 } the runs are 0, 2 to 4 and 9, written "0;2-4;9;" and counted as 5
        /// items.
        /// </summary>
        [Theory]
        [InlineData(new uint[] { 1, 2, 3, 5 }, "1-3;5;")]
        [InlineData(new uint[] { 0, 1, 2 }, "0-2;")]
        [InlineData(new uint[] { 0, 2, 3, 4, 9 }, "0;2-4;9;")]
        public void ListsRoundTripThroughRangeStrings(uint[] numbers, string text)
        {
            Assert.Equal(text, NumberRangeString.ToString(new List<uint>(numbers)));
            Assert.Equal(numbers, NumberRangeString.Parse(text));
            Assert.Equal(numbers.Length, NumberRangeString.GetNumberOfItems(text));
        }

        /// <summary>
        /// A descending range, a non-numeric bound and a range with two dashes are all invalid:
        /// Parse throws, TryParse returns false and GetNumberOfItems reports 0 rather than
        /// throwing.
        /// </summary>
        [Theory]
        [InlineData("5-3;")]
        [InlineData("1-x;")]
        [InlineData("1-2-3;")]
        public void MalformedRangesThrowOrAreFalse(string text)
        {
            Assert.ThrowsAny<Exception>(() => NumberRangeString.Parse(text));
            List<uint> items;
            Assert.False(NumberRangeString.TryParse(text, out items));
            Assert.Equal(0, NumberRangeString.GetNumberOfItems(text));
        }
    }
}
