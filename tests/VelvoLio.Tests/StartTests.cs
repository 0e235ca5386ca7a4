using System;
using System.IO;
using System.Linq;
using SQLite;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Shared.Pages.Login;
using VelvoLio.Shared.Pages.Menu;
using Xamarin.Forms;
using Xunit;

namespace VelvoLio.Tests
{
    /// <summary>The app starts as Android starts it.</summary>
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsSignUpPage()
        {
            var app = AppDriver.Start();

            Assert.True(app.RunUntil(() => app.Printed.Contains("page: SignUpPage")), string.Join("\n", app.Printed));
            Assert.IsType<SignUpPage>(app.CurrentPage);
        }

        [Fact]
        public void LaterStartShowsBluetoothConnectionPageInTheMasterDetailPage()
        {
            var first = AppDriver.Start();
            Assert.True(first.RunUntil(() => first.CurrentPage is SignUpPage));

            var app = AppDriver.Start(keepFolders: true);

            Assert.True(app.RunUntil(() => app.Printed.Contains("page: BralevoMasterDetailPage > BluetoothConnectionPage")), string.Join("\n", app.Printed));
            Assert.IsType<BralevoMasterDetailPage>(Application.Current.MainPage);
            Assert.IsType<BluetoothConnectionPage>(app.CurrentPage);
        }

        [Fact]
        public void FirstStartCopiesTheDatabaseAssetAndTheParameterListReadsFromIt()
        {
            var app = AppDriver.Start();
            Assert.True(app.RunUntil(() => app.CurrentPage is SignUpPage));
            var database = Path.Combine(app.AppData, "Documents", "BralevoMobileAppDataBase.sqlite");

            var parameters = DBController.Instance.GetParameterDetails();

            Assert.True(File.Exists(database));
            using (var asset = new SQLiteConnection(Path.Combine(AppContext.BaseDirectory, "Assets", "BralevoMobileAppDataBase.sqlite"), SQLiteOpenFlags.ReadOnly))
            {
                var rows = asset.QueryScalars<string>("select ParameterCode || ' ' || ParameterName from ParameterListModel where IsVisible = 1 order by VisibilityOrder");
                Assert.NotEmpty(rows);
                Assert.Equal(rows, parameters.Select(p => p.ParameterCode + " " + p.ParameterName));
            }
        }
    }
}
