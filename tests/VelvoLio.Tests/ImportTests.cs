using System;
using System.IO;
using System.Linq;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Shared;
using VelvoLio.Shared.Pages;
using VelvoLio.Shared.ViewModels.DataManagement;
using Xamarin.Forms;
using Xunit;

namespace VelvoLio.Tests
{
    /// <summary>Import sonde data and transfer .bin files.</summary>
    public class ImportTests
    {
        private const string BinName = "EXO_19A054320_241213_100000.bin";

        /// <summary>Data Management › Import Sonde Data on a connected app, once the sonde's files are listed.</summary>
        internal static ImportFileListViewModel OpenImport(AppDriver app)
        {
            app.TapMenu("Data Management", "Import Sonde Data");
            Assert.True(app.RunUntil(() => app.CurrentPage is ImportFileListView));
            var import = (ImportFileListViewModel)app.CurrentPage.BindingContext;
            Assert.True(app.RunUntil(() => import.ImportedFiles?.Count > 0 && !import.IsProgressVisible, 20), string.Join("\n", app.Printed));
            return import;
        }

        /// <summary>The user taps the sonde's file in the list; returns the alert that ends the download.</summary>
        internal static string Download(AppDriver app, ImportFileListViewModel import)
        {
            int before = app.Printed.Count;
            app.Invoke(app.CurrentPage, "lstExoData_ItemTapped", null, new ItemTappedEventArgs(null, import.ImportedFiles[0], 0));
            Assert.True(app.RunUntil(() => app.Printed.Skip(before).Any(line => line.StartsWith("alert:")), 30), string.Join("\n", app.Printed));
            return app.Printed.Skip(before).First(line => line.StartsWith("alert:"));
        }

        [Fact]
        public void ImportSondeDataDownloadsTheBinFileAndConvertsItIntoRecordedData()
        {
            var app = AppDriver.StartConnected();
            var import = OpenImport(app);
            var listed = Assert.Single(import.ImportedFiles);
            Assert.Equal((BinName, 1590, false), (listed.FileName, listed.FileSize, listed.IsImported));

            Assert.Contains("Download complete", Download(app, import));

            var folder = Path.Combine(app.Storage, "Data Management");
            Assert.Equal(1590, new FileInfo(Path.Combine(folder, BinName)).Length);
            var rows = File.ReadAllLines(Path.Combine(folder, BinName + ".csv")).Skip(8).Where(line => line.Length > 0).ToList();
            Assert.Equal(10, rows.Count);
            Assert.StartsWith("12/13/2024,10:00:00 AM,00:00:01,North Bank,760,", rows[0], StringComparison.Ordinal);
            Assert.True(listed.IsImported);
            Assert.True(DBController.Instance.GetBinDataHeader(BinName).IsImported);
            // A second tap does not download it again.
            Assert.Contains("File already downloaded", Download(app, import));

            app.TapMenu("Data Management", "Manage Recorded Data");
            Assert.True(app.RunUntil(() => (app.CurrentPage.BindingContext as RecordedDataPageViewModel)?.ListDeviceFileData?.Count > 0));
            var recorded = Assert.Single(((RecordedDataPageViewModel)app.CurrentPage.BindingContext).ListDeviceFileData);
            Assert.Equal((BinName, 10, "North Bank", "12/13/2024  10:00:00 AM", "12/13/2024  12:15:00 PM", "MySonde"),
                (recorded.FileName, recorded.DataSetNumber, recorded.SiteName, recorded.StartTime, recorded.EndTime, recorded.InstrumentName));
            Assert.NotNull(DBController.Instance.GetExoFile(BinName));
            Assert.True(DBController.Instance.IsInstrumentSerialNoExists("19C054322", Path.GetFileNameWithoutExtension(BinName)));
        }

        [Fact]
        public void TransferBinFileListsTheStoredBinFilesAndEmailsTheSelectedOnes()
        {
            var app = AppDriver.StartConnected();
            app.TapMenu("Data Management", "Transfer .bin file");
            Assert.True(app.RunUntil(() => app.Printed.Contains("alert: ALERT | No imported files available at this time. -> OK")));
            Download(app, OpenImport(app));
            int before = app.Printed.Count;

            app.TapMenu("Data Management", "Transfer .bin file");
            Assert.True(app.RunUntil(() => app.CurrentPage is TransferBinPage));
            var page = app.CurrentPage;
            var transferBin = (TransferBinPageViewModel)page.BindingContext;
            var file = Assert.Single(transferBin.DownloadedBinFiles);
            Assert.DoesNotContain(app.Printed.Skip(before), line => line.StartsWith("alert:"));
            Assert.Equal((BinName, 1590), (file.FileName, file.FileSize));
            app.Press(page, 0, longPress: true);
            Assert.True(app.RunUntil(() => (transferBin.IsSelectAll, transferBin.SelectedCount) == (true, 1)));
            app.Invoke(page, "SelectedTopBar_TransferEvent", null, EventArgs.Empty);
            Assert.True(app.RunUntil(() => app.CurrentPage is TransferPage));

            var transfer = (TransferPageViewModel)app.CurrentPage.BindingContext;
            transfer.Email = "lab@example.org";
            transfer.Subject = "Logged data";
            transfer.TransferCommand.Execute(null);

            var mail = File.ReadAllText(Path.Combine(app.AppData, "outbox", "message-1.txt"));
            Assert.Contains("To: lab@example.org", mail);
            Assert.Contains("Attachment: " + Path.Combine(app.Storage, "Data Management", BinName), mail);
        }

        [Fact]
        public void AFileWithNoDataSetsIsReportedAndDeleted()
        {
            var app = AppDriver.StartConnected();
            app.Sonde.Relog(0);

            Assert.Contains("There are no datasets in the file : " + BinName, Download(app, OpenImport(app)));

            Assert.Empty(Directory.GetFiles(Path.Combine(app.Storage, "Data Management")));
            Assert.Null(DBController.Instance.GetBinDataHeader(BinName));
        }

        [Fact]
        public void LowBatteryOrNoRoomStopsTheDownloadWithItsMessage()
        {
            var app = AppDriver.StartConnected();
            var import = OpenImport(app);

            Environment.SetEnvironmentVariable("VELVOLIO_BATTERY", "0.09");
            Assert.Contains("Low battery. Unable to download.", Download(app, import));
            Environment.SetEnvironmentVariable("VELVOLIO_BATTERY", "0.1");
            Environment.SetEnvironmentVariable("VELVOLIO_FREE_SPACE", "1590");
            Assert.Contains("Low memory. Unable to download.", Download(app, import));

            Assert.False(Directory.Exists(Path.Combine(app.Storage, "Data Management")) && Directory.GetFiles(Path.Combine(app.Storage, "Data Management")).Any());
            Assert.False(import.ImportedFiles[0].IsImported);
        }
    }
}
