using System;
using System.IO;
using System.Linq;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Shared.CustomControls;
using VelvoLio.Shared.Pages;
using VelvoLio.Shared.ViewModels.DataManagement;
using Xamarin.Forms;
using Xunit;

namespace VelvoLio.Tests
{
    /// <summary>Recorded data — list, search, view, delete, transfer (on the CSV the import made).</summary>
    public class RecordedDataTests
    {
        private const string BinName = "EXO_19A054320_241213_100000.bin";

        private const string CopyName = "EXO_19A054320_241214_100000.bin";

        /// <summary>The sonde's file (of this many samples) imported, with a copy of it under CopyName if withCopy (a
        /// second file put on the phone), then Manage Recorded Data.</summary>
        private static AppDriver Recorded(int samples = 10, bool withCopy = false)
        {
            var app = AppDriver.StartConnected();
            app.Sonde.Relog(samples);
            Assert.Contains("Download complete", ImportTests.Download(app, ImportTests.OpenImport(app)));
            if (withCopy)
            {
                var folder = Path.Combine(app.Storage, "Data Management");
                File.Copy(Path.Combine(folder, BinName), Path.Combine(folder, CopyName));
                File.Copy(Path.Combine(folder, BinName + ".csv"), Path.Combine(folder, CopyName + ".csv"));
            }
            app.TapMenu("Data Management", "Manage Recorded Data");
            Assert.True(app.RunUntil(() => (app.CurrentPage.BindingContext as RecordedDataPageViewModel)?.ListDeviceFileData?.Count == (withCopy ? 2 : 1)));
            return app;
        }

        [Fact]
        public void ALongPressedFileIsSelectedAndDeletedAndTheOtherKept()
        {
            var app = Recorded(withCopy: true);
            var page = app.CurrentPage;
            var recorded = (RecordedDataPageViewModel)page.BindingContext;
            var file = recorded.ListDeviceFileData.Single(f => f.FileName == BinName);
            Assert.Equal((10, "North Bank", "12/13/2024  10:00:00 AM", "12/13/2024  12:15:00 PM"), (file.DataSetNumber, file.SiteName, file.StartTime, file.EndTime));

            app.Press(page, recorded.ListDeviceFileData.IndexOf(file), longPress: true);
            Assert.True(app.RunUntil(() => recorded.SelectedCount == 1));
            Assert.Equal((true, true), (recorded.IsSelectionVisible, file.IsSelected));
            app.Invoke(page, "SelectedTopBar_DeleteEvent", null, EventArgs.Empty);

            Assert.True(app.RunUntil(() => recorded.ListDeviceFileData.Count == 1));
            Assert.Contains("alert: ALERT | Do you want to delete these files -> Yes", app.Printed);
            Assert.Equal(new[] { CopyName, CopyName + ".csv" }, Directory.GetFiles(Path.Combine(app.Storage, "Data Management")).Select(Path.GetFileName).Order());
            Assert.Null(DBController.Instance.GetExoFile(BinName));
            Assert.Null(DBController.Instance.GetBinDataHeader(BinName));
            Assert.NotNull(DBController.Instance.GetExoFile(CopyName));
            Assert.False(recorded.IsSelectionVisible);
        }

        [Fact]
        public void SearchFindsTheFileByNameSiteInstrumentAndDatesAndSaysWhenNothingMatches()
        {
            var app = Recorded();
            app.Invoke(app.CurrentPage, "Search_Clicked", null, EventArgs.Empty);
            Assert.True(app.RunUntil(() => app.CurrentPage is SearchRecordedPage));
            var search = (SearchRecordedViewModel)app.CurrentPage.BindingContext;
            // No filter at all is refused.
            search.StartDate = search.EndDate = string.Empty;
            app.Invoke(app.CurrentPage, "Apply_Clicked", null, EventArgs.Empty);
            Assert.True(app.RunUntil(() => app.Printed.Any(line => line.Contains("Please select any filter options"))));
            Assert.IsType<SearchRecordedPage>(app.CurrentPage);

            search.FileName = "241213";
            search.SiteName = "North";
            search.InstrumentSerialNumber = "19C054322";
            search.InstrumentName = "MySonde";
            search.StartDate = "12-13-2024";
            search.EndDate = "12-31-2024";
            app.Invoke(app.CurrentPage, "Apply_Clicked", null, EventArgs.Empty);
            Assert.True(app.RunUntil(() => app.CurrentPage is SearchResultPage));
            var results = (SearchResultPageViewModel)app.CurrentPage.BindingContext;
            Assert.Equal(BinName, Assert.Single(results.ExoFileResultData).FileName);
            Assert.Equal("File name \"241213\"and/ or Site name \"North\"and/ or Instrument serial number \"19C054322\"and/ or Instrument name \"MySonde\"and/ or Start date \"12-13-2024\"and/ or End date \"12-31-2024\"",
                string.Concat(results.FormattedSearchMessage.Spans.Select(span => span.Text)));

            // A new search from the results: the default dates (the last month) hold no file.
            app.Invoke(app.CurrentPage, "Search_Clicked", null, EventArgs.Empty);
            Assert.True(app.RunUntil(() => app.CurrentPage is SearchRecordedPage));
            ((SearchRecordedViewModel)app.CurrentPage.BindingContext).SiteName = "North Bank";
            app.Invoke(app.CurrentPage, "Apply_Clicked", null, EventArgs.Empty);
            Assert.True(app.RunUntil(() => app.CurrentPage is SearchResultPage));
            results = (SearchResultPageViewModel)app.CurrentPage.BindingContext;
            Assert.Equal(0, results.FileCount);
            Assert.Empty(results.ExoFileResultData);
        }

        [Fact]
        public void AFileIsViewedAsAPagedListReorderedAndAsAPagedGrid()
        {
            var app = Recorded(samples: 12);
            app.Press(app.CurrentPage, 0);
            Assert.True(app.RunUntil(() => app.CurrentPage is DataListViewPage));
            var page = app.CurrentPage;
            var list = (DataListViewModel)page.BindingContext;
            Assert.Equal(("Data Set No. 1 Of 12", "Dataset 100000", "12/13/2024", "10:00:00 AM"), (list.RecordNumber, list.RecordSet, list.Date, list.Time));
            list.NextButtonCommand.Execute(null);
            Assert.Equal(("Data Set No. 2 Of 12", "10:15:00 AM"), (list.RecordNumber, list.Time));
            Assert.Equal("Barometer ( mmhg )\n19A054320", list.SelectedDataSet.Keys.First().Replace("\r", string.Empty));
            Assert.Equal("760.8", list.SelectedDataSet.Values.First());

            // The user drags Barometer below Temperature and Conductivity, and saves the order.
            list.ReOrder.Execute(null);
            AppDriver.Find<DraggableListView>(page).MoveItem(0, 3);
            app.Invoke(page, "OnSaveClick", null, EventArgs.Empty);
            Assert.True(app.RunUntil(() => list.IsGridVisible && app.CurrentPage == page && list.SelectedDataSet.Keys.ElementAt(3).StartsWith("Barometer")));
            Assert.Equal(new[] { "Battery", "Temperature", "Conductivity" }, list.SelectedDataSet.Keys.Take(3).Select(key => key.Split(' ')[0]));
            Assert.Equal("Data Set No. 2 Of 12", list.RecordNumber);

            app.Invoke(page, "GridIcon_Clicked", null, EventArgs.Empty);
            Assert.True(app.RunUntil(() => app.CurrentPage is VelvoLio.Shared.Views.DataViewPage));
            var grid = (DataViewViewModel)app.CurrentPage.BindingContext;
            Assert.Equal(new[] { "Date", "Time", "Site Name", "Battery ( Volts )" }, grid.Columns.Take(4).Select(column => column.Title.Split('\n')[0]));
            Assert.Equal(10, grid.GridViewCollection.Count);
            Assert.Equal((false, true), (grid.PreviousButtonVisibilityState, grid.NextButtonVisibilityState));
            grid.NextButtonCommand.Execute(null);
            Assert.True(app.RunUntil(() => grid.GridViewCollection.Count == 2 && app.CurrentPage is VelvoLio.Shared.Views.DataViewPage));
            Assert.Equal("12:30:00 PM", grid.GridViewCollection[0].Values["Time (hh:mm:ss tt)"]);
            Assert.Equal((true, false), (grid.PreviousButtonVisibilityState, grid.NextButtonVisibilityState));
        }

        [Fact]
        public void TheSelectedFilesAreEmailedWithThemAttached()
        {
            var app = Recorded();
            app.Press(app.CurrentPage, 0, longPress: true);
            app.Invoke(app.CurrentPage, "SelectedTopBar_TransferEvent", null, EventArgs.Empty);
            Assert.True(app.RunUntil(() => app.CurrentPage is TransferPage));
            var transfer = (TransferPageViewModel)app.CurrentPage.BindingContext;
            Assert.Equal(BinName, transfer.AttachedFileNames);

            transfer.TransferCommand.Execute(null);
            Assert.True(app.RunUntil(() => app.Printed.Any(line => line.Contains("Please enter an email id"))));
            transfer.Email = " lab@example.org ";
            transfer.Subject = "North Bank";
            transfer.Message = "December's readings";
            transfer.TransferCommand.Execute(null);

            var mail = File.ReadAllLines(Path.Combine(app.AppData, "outbox", "message-1.txt"));
            Assert.Equal(new[] { "To: lab@example.org", "Subject: North Bank", "Attachment: " + Path.Combine(app.Storage, "Data Management", BinName), string.Empty, "December's readings" }, mail.Take(5));
        }
    }
}
