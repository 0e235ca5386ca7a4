/*
 * Names a parameter code and its primary unit for display.
 */
namespace VelvoLio.Models.PresentationModels
{
    public class ParameterInfo
    {
        public int ParameterCode { get; set; }
        public string ParamterName { get; set; }
        public string PrimaryUnit { get; set; }
    }
}
