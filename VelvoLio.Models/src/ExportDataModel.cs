/*
 * Bundles live data readings for export with the selected lake, an optional capture time and a
 * time fraction text.
 */
using System;
using System.Collections.Generic;    

namespace VelvoLio.Models
{
    public class ExportDataModel
    {
        public List<LiveDataModel> LiveDataModels { get; set; }
        public string SelectedLake { get; set; }
        public DateTime? CapturedLiveDataDateTime { get; set; }
        public string TimeFraction { get; set; }
    }
}
