/*
 * Holds a site record's id, sonde, user, site and template names and its averaging mode.
 */
using VelvoLio.Models.Domain.Common;

namespace VelvoLio.Models.BinaryFile
{
    public class SiteInfo
    {
       public byte Id { get; set; }
       public string SondeId { get; set; }
       public string UserId { get; set; }
       public string SiteName { get; set; }
       public string TemplateName { get; set; }
       public AveragingMode AveragingMode { get; set; }
    }
}
