using System;
using System.IO;
using System.Linq;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Models;
using VelvoLio.Shared;
using VelvoLio.Shared.Pages;
using VelvoLio.Shared.ViewModels.DataManagement;
using Xamarin.Forms;
using Xunit;
using Xunit.Abstractions;

namespace VelvoLio.Tests
{
    public class RecordedDataTests
    {
        private readonly ITestOutputHelper output;
        public RecordedDataTests(ITestOutputHelper output) { this.output = output; }

        private AppDriver Imported()
        {
            var app = AppDriver.StartConnected();
            app.TapMenu("Data Management", "Import Sonde Data");
            Assert.True(app.RunUntil(() => app.CurrentPage is ImportFileListView));
            var vm = (ImportFileListViewModel)app.CurrentPage.BindingContext;
            Assert.True(app.RunUntil(() => vm.ImportedFiles?.Count > 0, 20));
            app.Invoke(app.CurrentPage, "lstExoData_ItemTapped", null, new ItemTappedEventArgs(null, vm.ImportedFiles[0], 0));
            Assert.True(app.RunUntil(() => app.Printed.Any(l => l.Contains("Download complete")), 30));
            app.TapMenu("Data Management", "Manage Recorded Data");
            Assert.True(app.RunUntil(() => app.CurrentPage is RecordedDataPage && ((RecordedDataPageViewModel)app.CurrentPage.BindingContext).ListDeviceFileData?.Count > 0, 10));
            return app;
        }

        [Fact]
        public void Search()
        {
            var app = Imported();
            app.Invoke(app.CurrentPage, "Search_Clicked", null, EventArgs.Empty);
            Assert.True(app.RunUntil(() => app.CurrentPage is SearchRecordedPage));
            var svm = (SearchRecordedViewModel)app.CurrentPage.BindingContext;
            svm.SiteName = "North";
            svm.InstrumentSerialNumber = "19C05";
            svm.StartDate = "12-01-2024";
            svm.EndDate = "12-31-2024";
            app.Invoke(app.CurrentPage, "Apply_Clicked", null, EventArgs.Empty);
            bool ok = app.RunUntil(() => app.CurrentPage is SearchResultPage);
            output.WriteLine(string.Join("\n", app.Printed));
            Assert.True(ok);
            var rvm = (SearchResultPageViewModel)app.CurrentPage.BindingContext;
            output.WriteLine(rvm.FileCount + " " + string.Join("", rvm.FormattedSearchMessage.Spans.Select(s => s.Text)));
            foreach (var f in rvm.ExoFileResultData) output.WriteLine(f.ID + " " + f.FileName);
            foreach (var f in DBController.Instance.GetAllExoFileList()) output.WriteLine("db " + f.ID + " " + f.FileName);
            // grid
            rvm.LongPressedCommand.Execute(rvm.ExoFileResultData[0]);
            app.Invoke(app.CurrentPage, "SelectedTopBar_ViewEvent", null, EventArgs.Empty);
            ok = app.RunUntil(() => app.CurrentPage is DataListViewPage, 10);
            output.WriteLine(string.Join("\n", app.Printed));
            Assert.True(ok);
            var dl = (DataListViewModel)app.CurrentPage.BindingContext;
            dl.NextButtonCommand.Execute(null);
            output.WriteLine(dl.RecordNumber + " " + dl.Time);
            dl.ReOrder.Execute(null);
            var first = dl.EditListLiveData[0];
            dl.EditListLiveData.Move(0, 3);
            app.Invoke(app.CurrentPage, "OnSaveClick", null, EventArgs.Empty);
            ok = app.RunUntil(() => dl.IsGridVisible && app.CurrentPage is DataListViewPage, 10);
            output.WriteLine(string.Join("\n", app.Printed));
            output.WriteLine(dl.RecordNumber + " " + dl.Time + " " + string.Join(";", dl.SelectedDataSet.Keys.Take(5)).Replace("\n","|"));
            Assert.True(ok);
            app.Invoke(app.CurrentPage, "GridIcon_Clicked", null, EventArgs.Empty);
            ok = app.RunUntil(() => app.CurrentPage is VelvoLio.Shared.Views.DataViewPage, 10);
            output.WriteLine(string.Join("\n", app.Printed));
            Assert.True(ok);
            var gv = (DataViewViewModel)app.CurrentPage.BindingContext;
            output.WriteLine(gv.GridViewCollection.Count + " cols " + string.Join(";", gv.Columns.Select(c => c.Title)).Replace("\n","|") + " next " + gv.NextButtonVisibilityState);
            app.Invoke(app.CurrentPage, "Transfer_Clicked", null, EventArgs.Empty);
            ok = app.RunUntil(() => app.CurrentPage is TransferPage, 10);
            output.WriteLine(string.Join("\n", app.Printed));
            Assert.True(ok);
            var tvm = (TransferPageViewModel)app.CurrentPage.BindingContext;
            tvm.Email = "a@b.c"; tvm.Subject = "S"; tvm.Message = "M";
            tvm.TransferCommand.Execute(null);
            app.RunFor(1);
            output.WriteLine(string.Join("\n", app.Printed));
        }

        [Fact]
        public void Delete()
        {
            var app = Imported();
            var rvm = (RecordedDataPageViewModel)app.CurrentPage.BindingContext;
            rvm.LongPressedCommand.Execute(rvm.ListDeviceFileData[0]);
            rvm.SelectAllCommand.Execute(null);
            app.Invoke(app.CurrentPage, "CheckChanged", null, EventArgs.Empty);
            output.WriteLine(rvm.SelectedCount + " " + rvm.IsSelectAll);
            app.Invoke(app.CurrentPage, "SelectedTopBar_DeleteEvent", null, EventArgs.Empty);
            app.RunFor(1);
            output.WriteLine(string.Join("\n", app.Printed));
            output.WriteLine(rvm.ListDeviceFileData.Count + " " + DBController.Instance.GetAllExoFileList().Count);
            foreach (var f in Directory.GetFiles(Path.Combine(app.Storage, "Data Management"))) output.WriteLine(f);
        }
    }
}
