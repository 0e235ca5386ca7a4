using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace VelvoLio.Interfaces
{
    /// <summary>
    /// Platform file service; folders are named relative to the storage root.
    /// </summary>
    public interface IExport
    {
        string RootFilePath(string folderName);
        byte[] ReadAllBytes(string path);
        void WriteFileToDownload(byte[] data, string fileName);
        Task<List<string>> GetBinFilesFromDownload();
        void ExportToCSV(StringBuilder data, string fileName);
        void WriteCalibrationRecord(List<string> lines, string fileName);
        string ReadCalibrationRecord();
        void Log(string message);
    }
}
