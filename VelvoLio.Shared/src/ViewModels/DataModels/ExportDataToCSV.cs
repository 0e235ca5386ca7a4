/*
 * Turns lists of ExportDataModel records into comma-separated text. ExportData and
 * GetHeaderAndDataAsText both go through GetTextFromDataRecord. That method writes a title, the
 * creation time, a mean row, the instrument name, a sensor serial row, a column header and then
 * one row per record. GetTextFromDataPoints writes only the per-record rows. In every case the
 * parameter columns follow the order of each record's LiveDataModels.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using VelvoLio.Controller;
using VelvoLio.Models;
using Xamarin.Forms;

namespace VelvoLio.Shared.ViewModels.DataModels
{
    /// <summary>
    /// Export data to CSV class.
    /// </summary>
    public class ExportDataToCSV
    {
        /// <summary>
        /// Nothing is awaited here, so the builder is produced synchronously and returned in an
        /// already completed task.
        /// </summary>
        public async Task<StringBuilder> ExportData(List<ExportDataModel> liveData, bool isSinglePointSave = false)
        {
            var builder = GetTextFromDataRecord(liveData, isSinglePointSave);
            return builder;
        }

        public string GetHeaderAndDataAsText(List<ExportDataModel> liveData)
        {
            var builder = GetTextFromDataRecord(liveData, false);
            // TrimEnd drops every trailing CR and LF character, so the text does not end with a
            // line break.
            return builder.ToString().TrimEnd(Environment.NewLine.ToCharArray());
        }

        public string GetTextFromDataPoints(List<ExportDataModel> dataPoints)
        {
            // A null list returns null, while an empty list returns an empty string.
            if (dataPoints == null)
            {
                return null;
            }

            StringBuilder fileData = new StringBuilder();
            foreach (var eachData in dataPoints)
            {
                // Unlike GetTextFromDataRecord, this does not check for a missing timestamp. A
                // record whose CapturedLiveDataDateTime is null makes Value throw.
                string data = eachData.CapturedLiveDataDateTime.Value.ToString("MM/dd/yyyy") + "," +
                            eachData.CapturedLiveDataDateTime.Value.ToString("hh:mm:ss tt") + "," + eachData.TimeFraction
                            + "," + eachData.SelectedLake;
                foreach (var eachLiveData in eachData.LiveDataModels)
                {
                    // Using the invariant culture keeps the decimal point as '.', so commas act
                    // only as column separators.
                    data = data + "," + eachLiveData.RawValue.ToString(CultureInfo.InvariantCulture);
                }

                fileData.AppendLine(data);
            }

            return fileData.ToString().TrimEnd(Environment.NewLine.ToCharArray());
        }
        /// <summary>
        /// Geting the text from data record.
        /// </summary>
        /// <returns>The text from data record.</returns>
        /// <param name="liveData">Live data.</param>
        private StringBuilder GetTextFromDataRecord(List<ExportDataModel> liveData, bool isSinglePointSave)
        {
            var builder = new StringBuilder();
            builder.AppendLine("Bralevo MEASUREMENT DATA FILE EXPORT");
            // The timestamp uses the current culture's default format and local time.
            builder.AppendLine(string.Format("FILE CREATED:,{0}", DateTime.Now.ToString()));
            builder.AppendLine(string.Empty);

            //Checking whether there is data in list or not.
            if (liveData != null && liveData.Count > 0)
            {
                //By default we are adding the external parameter list and it will be same for all the Recycler/Sensors.
                var header = "Date (MM/DD/YYYY),Time (hh:mm:ss tt),Time (Fract. Sec),Site Name";
                var meanValueRow = string.Empty;
                var sdValueRow = string.Empty;

                // Header, mean and SD columns are built only from the first record's parameters.
                // Later records are expected to list the same parameters in the same order.
                if (liveData[0].LiveDataModels != null)
                {
                    foreach (var eachParam in liveData[0].LiveDataModels)
                    {
                        //Adding the data into the header field.
                        header = header + string.Format(",{0} ( {1} )", eachParam.ParamCode, eachParam.PrimaryUnit);

                        //Will calculate the Mean and SD value if the save is for stop session file export
                        if (!isSinglePointSave)
                        {
                            //Calculating the mean value from the live data models.
                            double sum = 0;
                            // A record whose LiveDataModels is null yields a null entry here,
                            // which the loops below skip.
                            var allData =
                                liveData.Select(x => x.LiveDataModels?.Where(t => t.ParamCode == eachParam.ParamCode)
                                    .ToList()).ToList();

                            foreach (var item in allData)
                            {
                                if (item != null && item.Any())
                                {
                                    // Only the first entry matching the parameter code in each
                                    // record is summed.
                                    sum += item[0].ParamValue;
                                }
                            }

                            // The divisor is the total record count, including records with no
                            // match. For example, values 2, 4 and 6 give 12 / 3 = 4.0000.
                            double mean = sum / allData.Count;
                            meanValueRow = meanValueRow + "," + mean.ToString("0.0000", CultureInfo.InvariantCulture);

                            //Calculating the SD
                            double sumOfSquaresOfDifferences = 0;

                            foreach (var item in allData)
                            {
                                if (item != null && item.Any())
                                {
                                    sumOfSquaresOfDifferences += (mean - item[0].ParamValue) *
                                                                 (mean - item[0].ParamValue);
                                }
                            }

                            // Continuing the example, the squared differences 4 + 0 + 4 = 8 are
                            // divided by 3 - 1 to give 4.0000. With a single record this is 0 / 0,
                            // which for a double yields NaN rather than throwing.
                            double sd = sumOfSquaresOfDifferences / (allData.Count - 1);
                            // No culture is passed here, so the current culture's decimal
                            // separator is used, unlike the mean row.
                            sdValueRow = sdValueRow + "," + sd.ToString("0.0000");
                        }
                        else
                        {
                            // For a single-point save the mean column shows the first record's
                            // ParamValue, and the SD column is a fixed 0.
                            meanValueRow = meanValueRow + "," + eachParam.ParamValue.ToString(CultureInfo.InvariantCulture);
                            sdValueRow += ",0";
                        }
                    }
                }

                //Adding the mean into the file data.

                builder.AppendLine(string.Format(",,,MEAN VALUE:{0}", meanValueRow));
                builder.AppendLine();

                //Serial Number of device
                builder.AppendLine(string.Format(",,,INSTRUMENT NAME:,{0}", ApplicationState.Instance.RootDeviceInstrumentId()));
                var serialNumbers = ",,,SENSOR SERIAL NUMBER:";
                // The break makes this loop handle only the first record, so the serial numbers
                // line up with the header columns.
                foreach (var item in liveData)
                {
                    if (item.LiveDataModels != null)
                    {
                        foreach (var data in item.LiveDataModels)
                        {
                            serialNumbers = serialNumbers + "," + data.SerialNumber;
                        }
                    }

                    builder.AppendLine(serialNumbers);
                    break;
                }

                //Adding the header into the file data.
                builder.AppendLine(header);

                foreach (var eachData in liveData)
                {
                    var data = string.Empty;
                    // When the timestamp is missing, three empty columns keep the site name in the
                    // fourth column.
                    if (eachData.CapturedLiveDataDateTime != null)
                    {
                        data = eachData.CapturedLiveDataDateTime.Value.ToString("MM/dd/yyyy") + "," +
                               eachData.CapturedLiveDataDateTime.Value.ToString("hh:mm:ss tt") + "," +
                               eachData.TimeFraction
                               + "," + eachData.SelectedLake;
                    }
                    else
                    {
                        data = ",,," + eachData.SelectedLake;
                    }

                    if (eachData.LiveDataModels != null)
                    {
                        foreach (var eachLiveData in eachData.LiveDataModels)
                        {
                            // Data rows hold RawValue, while the mean and SD above are computed
                            // from ParamValue.
                            data = data + "," + eachLiveData.RawValue.ToString(CultureInfo.InvariantCulture);
                        }
                    }

                    builder.AppendLine(data);
                }
            }

            // For a null or empty list, only the title, creation line and blank line are returned.
            return builder;
        }
    }
}
