/*
 * Checks Converter's binary size conversion up and down between units, and its length and angle
 * conversions to 12 decimal places.
 */
using System;
using Microsoft.UltraCam.Core.Managed.Units;
using Xunit;

namespace ManagedCore.Tests
{
    public class ConverterTests
    {
        [Fact]
        public void ConvertsBinarySizesUpAndDown()
        {
            Assert.Equal(2048, Converter.Convert(2, UnitBinary.KB, UnitBinary.Byte));
            // Each step between units is a factor of 1024: 3072 MB divided by 1024 is 3 GB.
            Assert.Equal(3, Converter.Convert(3072, UnitBinary.MB, UnitBinary.GB));
            Assert.Equal(Math.Pow(1024, 5), Converter.Convert(1, UnitBinary.PB, UnitBinary.Byte));
            // Converting to a larger unit gives a fraction, not a rounded whole number: 512 bytes
            // is 0.5 KB.
            Assert.Equal(0.5, Converter.Convert(512, UnitBinary.Byte, UnitBinary.KB));
        }

        [Fact]
        public void ConvertsLengthsAndAngles()
        {
            Assert.Equal(1.5, Converter.MillimeterToMeter(1500), 12);
            Assert.Equal(250, Converter.MeterToMillimeter(0.25), 12);
            Assert.Equal(Math.PI / 2, Converter.DegreeToRadian(90), 12);
            Assert.Equal(90, Converter.RadianToDegree(Converter.DegreeToRadian(90)), 12);
            // π radians is a half turn, which is 200 gradians.
            Assert.Equal(200, Converter.RadianToGradian(Math.PI), 12);
        }
    }
}
