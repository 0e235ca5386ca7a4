/*
 * Holds the state shared by data-management screens: a plain list of recorded CSV files and three
 * bindable properties. The setters of those three properties store the value and then raise
 * OnPropertyChanged from VMBase.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using VelvoLio.Models;

namespace VelvoLio.Shared.ViewModels.DataManagement
{
    public class BaseDataManagementViewModel : VMBase
    {
        /// <summary>
        /// This property raises no change notification, so assigning a new list does not refresh
        /// bound views. Only this class and its subclasses can assign it.
        /// </summary>
        public List<CSVRecordedDataModel> ListRecordedFiles { get; protected set; }
        bool isProgressVisible;

        public bool IsProgressVisible
        {
            get
            {
                return isProgressVisible;
            }
            set
            {
                isProgressVisible = value;
                // The notification is raised on every set, even when the value is unchanged.
                OnPropertyChanged(nameof(IsProgressVisible));
            }
        }


        bool isRecordPresent;

        public bool IsRecordPresent
        {
            get
            {
                return isRecordPresent;
            }
            set
            {
                isRecordPresent = value;
                OnPropertyChanged(nameof(IsRecordPresent));
            }
        }


        ObservableCollection<ExoFileModel> listDeviceFileData;

        public ObservableCollection<ExoFileModel> ListDeviceFileData
        {
            get
            {
                return listDeviceFileData;
            }
            set
            {
                listDeviceFileData = value;
                // This only signals that the whole collection was replaced. Adds and removes
                // inside the collection are reported by ObservableCollection's own events.
                OnPropertyChanged(nameof(ListDeviceFileData));
            }
        }
    }
}
