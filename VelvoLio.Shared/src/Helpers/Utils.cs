/*
 * Shared singleton helpers for the UI. They map battery level, free-memory text, deployment state
 * and QC value to icon file names, show and hide one loader popup guarded by an instance flag, and
 * read logged CSV files into row dictionaries. StartLoader and StopLoader work as a pair, because
 * the flag set by the first is cleared only by the second.
 */
using CsvHelper;
using CsvHelper.Configuration;
using VelvoLio.Common;
using VelvoLio.Interface;
using VelvoLio.Models.Domain.Enums;
using VelvoLio.Shared.Pages;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using VelvoLio.Shared.ViewModels.DataModels;

namespace VelvoLio.Shared.Helpers
{
    public class Utils
    {
        private IMessage _messageLoader;
        /// <summary>
        /// True between a completed StartLoader push and the StopLoader pop; it keeps a second
        /// loader from being stacked.
        /// </summary>
        private bool _isLoading;

        private static Utils instance;

        private Utils()
        {
            _messageLoader = DependencyService.Get<IMessage>();
        }

        public static Utils Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Utils();
                }
                return instance;
            }
        }

        /// <summary>
        /// Buckets a percentage by upper bound; for example, 45 falls in (40, 60] and gives
        /// battery60.png. Values that match no branch, such as negatives, values above 100 or
        /// values between 99 and 100, keep the battery0 default.
        /// </summary>
        public string GetBatteryIcon(float batteryCapacity)
        {
            var batteryIcon = "battery0.png";

            if (batteryCapacity == 0)
            {
                batteryIcon = "battery0.png";
            }
            else if (batteryCapacity > 0 && batteryCapacity <= 20)
            {
                batteryIcon = "battery20.png";
            }
            else if (batteryCapacity > 20 && batteryCapacity <= 40)
            {
                batteryIcon = "battery40.png";
            }
            else if (batteryCapacity > 40 && batteryCapacity <= 60)
            {
                batteryIcon = "battery60.png";
            }
            else if (batteryCapacity > 60 && batteryCapacity <= 80)
            {
                batteryIcon = "battery80.png";
            }
            else if (batteryCapacity > 80 && batteryCapacity <= 99)
            {
                batteryIcon = "battery90.png";
            }
            else if (batteryCapacity == 100)
            {
                batteryIcon = "battery100.png";
            }
            return batteryIcon;
        }

        public string GetMemoryIcon(string memoryStatus)
        {
            var memoryIcon = "sdgrey.png";
            byte[] deviceArray;

            // The memory icon changes only when a status string exists, a device network is known
            // and AddressUtil reports the sonde as available on that network; otherwise the grey
            // icon stays.
            if (memoryStatus != null && ApplicationState.Instance.DeviceNetwork != null 
                && AddressUtil.IsSondeAvailableInExoNetwork(ApplicationState.Instance.DeviceNetwork, out deviceArray))
            {
                float freeMemory = 0;
                // Text that fails to parse, or a value below 0 or above 100, keeps the grey
                // default. For example, "30" falls in (25, 50] and gives SD50.png.
                if (float.TryParse(memoryStatus, out freeMemory))
                {
                    if (freeMemory == 0)
                    {
                        memoryIcon = "SD0.png";
                    }
                    else if (freeMemory > 0 && freeMemory <= 25)
                    {
                        memoryIcon = "SD25.png";
                    }
                    else if (freeMemory > 25 && freeMemory <= 50)
                    {
                        memoryIcon = "SD50.png";
                    }
                    else if (freeMemory > 50 && freeMemory <= 75)
                    {
                        memoryIcon = "SD75.png";
                    }
                    else if (freeMemory > 75 && freeMemory <= 100)
                    {
                        memoryIcon = "SD100.png";
                    }
                }
            }
            else
            {
                //no icon change for list grid view
                memoryIcon = "sdgrey.png";
            }
            return memoryIcon;
        }

        public string GetDeployedIcon(SondeDeploymentStatus sondeDeploymentStatus) 
        {
            // Only Deployed gets its own icon; every other value shares the idle icon. These names
            // carry no file extension, unlike the other icon methods.
            switch (sondeDeploymentStatus)
            {
                case SondeDeploymentStatus.NotDeployed:
                    return "icon_deployment_idle_unknown";
                case SondeDeploymentStatus.Deployed:
                    return "icon_deployment_deployed";
                case SondeDeploymentStatus.Unknown:
                    return "icon_deployment_idle_unknown";
                default:
                    return "icon_deployment_idle_unknown";
            }
        }

        public string GetQcScoreIcon(QCValue qcValue)
        {
            var qcScoreIcon = "SmartQCUnknown.png";

            // Unknown and any value outside the named cases fall back to the SmartQCUnknown icon.
            switch (qcValue)
            {
                case QCValue.Error:
                    return "SmartQCError.png";
                case QCValue.Warning:
                    return "SmartQCWarning.png";
                case QCValue.OK:
                    return "SmartQCOK.png";
                case QCValue.Unknown:
                    return qcScoreIcon;
                default:
                    return qcScoreIcon;
            }
        }

        public async Task StartLoader(string message = "", Action cancelAction = null, string cancelText = "")
        {
            // A call made while the flag is set returns without pushing another popup; the flag is
            // set only after the animated push completes.
            if (_isLoading) return;

            await Application.Current.MainPage.Navigation.PushPopupAsync(new LoaderPage(message, cancelText, cancelAction), true);
            _isLoading = true;
        }

        public async Task StopLoader()
        {
            if (_isLoading)
            {
                // The top popup is popped only when the stack holds one, and the flag is cleared
                // only after that pop.
                if (PopupNavigation.Instance.PopupStack?.Any() == true)
                {
                    await Application.Current.MainPage.Navigation.PopPopupAsync(true);
                    _isLoading = false;
                }
            }
        }

        public string GetAppDirectory()
        {
            return FileSystem.AppDataDirectory;
        }

        /// <summary>
        /// Reads each logged CSV, turns its rows into JSON arrays, joins their rows into one list and
        /// returns one dictionary per row.
        /// </summary>
        public List<Dictionary<string, object>> GetCsvData(List<string> filePaths)
        {
            var allRows = new List<Dictionary<string, object>>();
            // These headers are used unchanged; every other header gets its sub-header appended.
            HashSet<string> keysToBeFiltered = new HashSet<string>
            {
                "Date (MM/DD/YYYY)","Time (hh:mm:ss tt)","Time (Fract Sec)","Site Name"
            };
            foreach (var filePath in filePaths)
            {
                using (var reader = new StreamReader(filePath))
                using (var csv = new CsvReader(reader))
                {
                    var subHeaderList = new List<string>();
                    // Reads the first five rows and collects the fields of the fifth by index
                    // until TryGetField fails, giving one sub-header per column.
                    for (int i = 0; i < 5; i++)
                    {
                        csv.Read();
                        if (i == 4)
                        {
                            int index = 0;
                            string subHeader;
                            while (csv.TryGetField<string>(index, out subHeader))
                            {
                                subHeaderList.Add(subHeader);
                                index += 1;
                            }
                        }
                    }

                    // Every header passes through here with its column index. Dots are removed
                    // and, unless the result is in keysToBeFiltered, a newline and the sub-header
                    // at the same index are appended; for example, "Temp." with sub-header "C"
                    // becomes "Temp", a newline, then "C". A header whose index has no sub-header
                    // makes the list lookup throw.
                    csv.Configuration.PrepareHeaderForMatch = (string header, int index) =>
                    {
                        var headerText = header.Replace(".", "");
                        if (!keysToBeFiltered.Contains(headerText))
                        {
                            return headerText+ Environment.NewLine + subHeaderList[index];
                        }
                        else
                        {
                            return headerText;
                        }
                    };

                    // GetRecords is lazy, so the JSON serialization enumerates the rows inside the
                    // using block while the reader is still open; the round trip turns each
                    // dynamic row into a plain dictionary.
                    var records = csv.GetRecords<dynamic>();
                    // Each file's rows are parsed on their own and added to the merged list.
                    allRows.AddRange(JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(JsonConvert.SerializeObject(records)));
                }
            }
            // Rows follow the order of the input paths; an empty path list gives an empty list.
            return allRows;

        }
    }
}
