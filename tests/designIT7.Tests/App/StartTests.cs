/*
 * Starts the app the way its host does, on a new temporary data folder each time, and checks which
 * page shows first. On a desktop the root menu page opens with its licence panel visible. On a
 * phone the first page is the country picker when no country was set beforehand, or the licence
 * page when one was.
 */
using designIT7.Helpers;
using designIT7.Host;
using designIT7.Views;
using designIT7.Views.MenuPages;
using Microsoft.Maui.Controls;
using Stubs;
using Xunit;

namespace designIT7.Tests.App
{
    /// <summary>
    /// The app started as the host starts it: the licence agreement comes first.
    /// </summary>
    [Collection("App")]
    public class StartTests
    {
        static Page StartAndShow(bool phone, string country)
        {
            string data = Path.Combine(Path.GetTempPath(), "designIT7-tests", Guid.NewGuid().ToString("N"));
            Page page = null;
            PlatformStandIn.Run(() =>
            {
                // A null country skips installing the folder, so the app starts as on first use;
                // otherwise the folder is installed and the country stored before Start runs.
                if (country != null)
                {
                    PlatformStandIn.Install(data, phone);
                    DITSettings.Country = country;
                }
                page = AppHost.ShowingPage(AppHost.Start(data, phone));
                return Task.CompletedTask;
            });
            return page;
        }

        [Fact]
        public void DesktopOpensTheMenuWithTheLicenceAgreementShowing()
        {
            Page page = StartAndShow(false, null);

            Assert.IsType<FullVersionRootPage>(page);
            Assert.True(page.FindByName<View>("absLicence").IsVisible);
        }

        [Theory]
        [InlineData(null, typeof(SelectCountryPage))]
        [InlineData("Australia", typeof(DITLicencePage))]
        public void PhoneAsksForTheCountryOrTheAgreement(string country, Type expected)
        {
            Assert.IsType(expected, StartAndShow(true, country));
        }
    }
}
