/*
 * Joins the three version parts with dots, so "1", "2", "3" gives "1.2.3", and a null part shows
 * as empty, as in "1..3".
 */
namespace VelvoLio.Models.Domain.Common
{
     public class SoftwareInfo
    {
        public string Major { get; set; }
        public string Minor { get; set; } 
        public string SubMinor { get; set; }

        public override string ToString()
        {
            return $"{Major}.{Minor}.{SubMinor}";
        }
    }
}
