/*
 * Holds a file path and its sessions, with Sessions starting as an empty list.
 */
using System.Collections.Generic;

namespace VelvoLio.Models.BinaryFile
{
    public class BinaryFileInfo
    {
        public string FileFullPath { get; set; }
        public IList<Session> Sessions { get; set; }
        public BinaryFileInfo()
        {
           Sessions = new List<Session>();
        }
    }
}
