using System;
using DevExpress.UserSkins;
using Obnevex.LibCDT.WPF.Enums;
using Obnevex.LibCDT.WPF.Models;
using Xunit;

namespace SmallLibraries.Tests
{
    public class SkinAndEnumTests
    {
        [Fact]
        public void SkinListNamesEachSkinAndGivesEveryCallerItsOwnArray()
        {
            var skins = new RaltaLor();
            Assert.Equal(new[] { "BS_Seven", "bs_seven." }, skins.SkinInfo1);
            Assert.Equal(new[] { "BS_Blue", "bs_blue." }, skins.SkinInfo2);
            Assert.Equal(new[] { "BS_Black", "bs_black." }, skins.SkinInfo3);
            skins.SkinInfo1[0] = "changed";
            Assert.Equal("BS_Seven", skins.SkinInfo1[0]);
        }

        [Fact]
        public void EnumHelperListsEveryValueAndDegreesConvertToRadians()
        {
            Assert.Equal(Enum.GetNames(typeof(CdtLayer)).Length, EnumHelper.GetValues<CdtLayer>().Length);
            Assert.Equal(Math.PI / 2, 90.0.DegreesToRadians(), 12);
            Assert.Equal(-Math.PI, (-180.0).DegreesToRadians(), 12);
        }
    }
}
