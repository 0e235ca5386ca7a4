namespace VelvoLio.Models
{
    /// <summary>
    /// One live reading: DataIndex points into the reading list of the live data reply, and
    /// derived readings reuse the index of the reading they come from.
    /// </summary>
    public class LiveDataModel
    {
        public int ParamCode { get; set; }
        public int DataIndex { get; set; }
        public string SerialNumber { get; set; }
        public string ParamName { get; set; }
        public string Unit { get; set; }
        public string PrimaryUnit { get; set; }
        public int VisibilityOrder { get; set; }
        public bool IsVisible { get; set; }
        public float RawValue { get; set; }
        public float ParamValue { get; set; }
        public string ParamDisplayValue { get; set; }
    }
}
