/*
 * Supplies the app's SQLite connection through the Xamarin.Forms DependencyService. On first use
 * it copies the database bundled in the app assets into the personal folder, then opens that copy.
 * An existing copy is never overwritten, so changes to the bundled asset do not reach installed
 * data.
 */
using System;
using SQLite;
using VelvoLio.Interface;
using System.IO;
using Android.App;
using Android.Content;
using VelvoLio.AndroidBluetoothFramework.Database;
[assembly: Xamarin.Forms.Dependency(typeof(AndroidDatabaseService))]
namespace VelvoLio.AndroidBluetoothFramework.Database
{
    public class AndroidDatabaseService : IDBConnection
    { 
      
        public SQLiteConnection CreateConnection()
        {
            var dbFileName = "BralevoMobileAppDataBase.sqlite";
            var folderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var dbFilePath = Path.Combine(folderPath, dbFileName);
            if (!File.Exists(dbFilePath))
            {
                // The asset is opened before the target file is created, so a missing asset throws
                // without leaving an empty file.
                using (BinaryReader reader = new BinaryReader(Application.Context.Assets.Open(dbFileName)))
                {

                    using (BinaryWriter writer = new BinaryWriter(new FileStream(dbFilePath, FileMode.Create)))
                    {
                        byte[] buffer = new byte[2048];
                        int length = 0;
                        while ((length = reader.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            writer.Write(buffer, 0, length);
                        }
                    }
                }
            }

            // The second argument makes sqlite-net store DateTime values as ticks.
            return new SQLiteConnection(dbFilePath, true);

        }
        /// <summary>
        /// Copies in 256-byte chunks until Read returns 0, then closes both streams, so callers
        /// must not use them afterwards.
        /// </summary>
        public void ReadWriteStream(Stream readStream, Stream writeStream)
        {
            int Length = 256;
            Byte[] buffer = new Byte[Length];
            int bytesRead = readStream.Read(buffer, 0, Length);
            // write the required bytes
            while (bytesRead > 0)
            {
                writeStream.Write(buffer, 0, bytesRead);
                bytesRead = readStream.Read(buffer, 0, Length);
            }
            readStream.Close();
            writeStream.Close();
        }

    }
}
