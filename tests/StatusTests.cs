/*
 * Checks that Status_t packs a component code and an error code into one ushort, converts back
 * from a raw ushort, and compares, hashes and formats as text.
 */
using BraviNor;
using Xunit;

namespace BraviNor.Tests
{
    public class StatusTests
    {
        [Fact]
        public void ComposesConvertsAndCompares()
        {
            Status_t oStatus = new Status_t(Error_CompCode.HAL, Error_Param.INVALID_PARAMETER);
            // HAL puts 0x02 in the high byte and INVALID_PARAMETER 0x21 in the low byte, giving
            // 0x0221.
            Assert.Equal((ushort)0x0221, (ushort)oStatus);
            Assert.Equal((ushort)0xE204, (ushort)new Status_t(Error_CompCode.KEYSTORE, Error_Comm.BUFFER_OVERFLOW));
            Assert.Equal((ushort)0x02B1, (ushort)new Status_t(Error_CompCode.HAL, BraviNor.Hal.Error.ISO3_ERR_IIR_FILTER_OVERFLOW));
            Assert.Equal((ushort)0, (ushort)new Status_t());

            Status_t oFromNative = (ushort)0x0221;
            Assert.True(oFromNative == oStatus);
            // Comparing with a bare error value checks only the low byte, as 0x0571 matching
            // SUCCESS_CHAINING shows.
            Assert.True(oFromNative.Equals(Error_Param.INVALID_PARAMETER));
            Assert.False(oFromNative.Equals(Error_Gen.SUCCESS));
            Assert.Equal((Error_Gen)0x21, oFromNative.Error);
            Assert.True(new Status_t(0x0571).Equals(Error_Gen.SUCCESS_CHAINING));
            Assert.True(new Status_t() != oStatus);
            Assert.Equal(new Status_t(0x0221).GetHashCode(), oStatus.GetHashCode());

            Assert.Equal("HAL: INVALID_PARAMETER (0x0221)", oStatus.ToString());
            // Codes with no known names fall back to hex for both parts.
            Assert.Equal("0x99: 0xB1 (0x99B1)", new Status_t(0x99B1).ToString());
        }
    }
}
