using System;
using VIManager.CameraManufacturer;
using VIManager.CameraManufacturer.Onvif;
using VIManager.Common;
using ViManager.utilities;
using Xunit;

namespace ViManager.Tests
{
    public class RulesTests
    {
        [Theory]
        [InlineData(24, "255.255.255.0")]
        [InlineData(20, "255.255.240.0")]
        [InlineData(16, "255.255.0.0")]
        [InlineData(8, "255.0.0.0")]
        [InlineData(30, "255.255.255.252")]
        public void PrefixLengthAndSubnetMask_ConvertBothWays(int prefix, string mask)
        {
            var manufacturer = new OnvifManufacturer(ManufactureType.Onvif);

            Assert.Equal(mask, manufacturer.getSubnetAddressFromIPNetMask(prefix));
            Assert.Equal(prefix, manufacturer.getPrefixLengthFromSubnet(mask));
        }

        [Fact]
        public void PrefixLengthFromSubnet_IsZeroForText()
        {
            Assert.Equal(0, new OnvifManufacturer(ManufactureType.Onvif).getPrefixLengthFromSubnet("mask"));
        }

        [Fact]
        public void GetDigitsAndGetFwVersion_ReadNumbersOutOfText()
        {
            Assert.Equal(5, Common.GetDigits("PT5S"));
            Assert.Equal(0, Common.GetDigits("OK"));
            Assert.Equal(new Version(2, 1, 0), Common.GetFwVersion("V2.1.0"));
            Assert.Equal(new Version(5, 0), Common.GetFwVersion("5"));
            Assert.Equal(new Version(0, 0, 0), Common.GetFwVersion("none"));
        }

        [Fact]
        public void GenerateIPAddresses_ListsTheRangeInOrderUnlessStopped()
        {
            var methods = new CommonNWMethods();

            Assert.Equal(new[] { "127.0.0.254", "127.0.0.255", "127.0.1.0", "127.0.1.1" },
                methods.GenerateIPAddresses("127.0.0.254", "127.0.1.1", false));
            Assert.Empty(methods.GenerateIPAddresses("127.0.0.1", "127.0.0.9", true));
        }

        [Fact]
        public void EndPoint_EqualityIgnoresVersionAndHostSetsIt()
        {
            var first = new EndPoint(false, "::1", 80);
            var second = new EndPoint(false, "::1", 80) { Version = IPAddressExtensions.IPVersion.IPv4 };

            Assert.Equal(IPAddressExtensions.IPVersion.IPv6, first.Version);
            Assert.Equal(IPAddressExtensions.IPVersion.IPv4, new EndPoint(false, "camera.local", 80).Version);
            Assert.True(first == second);
            Assert.Equal(first.GetHashCode(), second.GetHashCode());
            Assert.True(first != new EndPoint(true, "::1", 80));
            Assert.False(first == null);
            Assert.True((EndPoint)null == null);
        }

        [Fact]
        public void PasswordDigest_IsSha1OfNonceCreatedAndPassword()
        {
            // The worked example of the ONVIF application programmer's guide.
            Assert.Equal("tuOSpGlFlIXsozq4HFNeeGeFLEI=", PasswordDigestBehavior.GetPasswordDigest(
                Convert.FromBase64String("LKqI6G/AikKCQrN0zqZFlg=="), "2010-09-16T07:50:45Z", "userpassword"));
        }
    }
}
