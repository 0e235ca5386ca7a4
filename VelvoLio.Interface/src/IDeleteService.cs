namespace VelvoLio.Interfaces
{
    public interface IDeleteService
    {
        bool DeleteFileFromDownload(string fileName, string folderName);
    }
}
