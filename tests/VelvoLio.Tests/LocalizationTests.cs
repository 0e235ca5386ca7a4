using System.Globalization;
using VelvoLio.Localization;
using VelvoLio.Localization.Resx;
using Xunit;

namespace VelvoLio.Tests
{
    public class LocalizationTests
    {
        // CreateSiteViewModel.ExecuteUpoadPictureCommand shows these keys in an action sheet and then
        // matches the chosen text against "Cancel", "Remove Picture", "Camera" and "Gallery".
        [Fact]
        public void TranslateHelper_GivesTheActionSheetTextsTheSiteViewModelMatches()
        {
            BralevoResources.Culture = CultureInfo.CreateSpecificCulture("en");

            Assert.Equal("Cancel", TranslateHelper.Instance.GetLocalizedString("Misc_CANCEL"));
            Assert.Equal("Remove Picture", TranslateHelper.Instance.GetLocalizedString("Site_REMOVEPICTURE"));
            Assert.Equal("Camera", TranslateHelper.Instance.GetLocalizedString("Misc_CAMERA"));
            Assert.Equal("Gallery", TranslateHelper.Instance.GetLocalizedString("Misc_GALLERY"));
        }
    }
}
