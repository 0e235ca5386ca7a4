using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using VelvoLio.Interfaces;

namespace VelvoLio.Droid
{
    /// <summary>
    /// Files under the device's storage root: downloads and exports in "Data Management",
    /// calibration records in "Calibration", the calibration log in "Log".
    /// </summary>
    public class ExportService : IExport
    {
        public string RootFilePath(string folderName)
        {
            var path = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, folderName);
            Directory.CreateDirectory(path);
            return path;
        }

        public byte[] ReadAllBytes(string path)
        {
            return File.ReadAllBytes(path);
        }

        public void WriteFileToDownload(byte[] data, string fileName)
        {
            File.WriteAllBytes(Path.Combine(RootFilePath("Data Management"), fileName), data);
        }

        /// <summary>
        /// Done when it returns: TransferBinPage checks the list as soon as it appears.
        /// </summary>
        public Task<List<string>> GetBinFilesFromDownload()
        {
            return Task.FromResult(Directory.GetFiles(RootFilePath("Data Management"), "*.bin").Select(Path.GetFileName).ToList());
        }

        public void ExportToCSV(StringBuilder data, string fileName)
        {
            File.WriteAllText(Path.Combine(RootFilePath("Data Management"), fileName), data.ToString());
        }

        /// <summary>
        /// Each line carries its own line break.
        /// </summary>
        public void WriteCalibrationRecord(List<string> lines, string fileName)
        {
            File.WriteAllText(Path.Combine(RootFilePath("Calibration"), fileName), string.Concat(lines));
        }

        /// <summary>
        /// The latest calibration record, or an empty text when there is none.
        /// </summary>
        public string ReadCalibrationRecord()
        {
            var latest = new DirectoryInfo(RootFilePath("Calibration")).GetFiles().OrderBy(f => f.LastWriteTimeUtc).LastOrDefault();
            return latest == null ? string.Empty : File.ReadAllText(latest.FullName);
        }

        public void Log(string message)
        {
            File.AppendAllText(Path.Combine(RootFilePath("Log"), "Log.txt"), message + System.Environment.NewLine);
        }
    }
}
