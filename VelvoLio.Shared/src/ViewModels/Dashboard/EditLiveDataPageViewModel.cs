/*
 * Lets the user review the live data parameters stored in the database and choose a display unit
 * for each one, then saves their visibility order. The constructor loads the editable parameters
 * and keeps only those marked visible. ShowUnits records the tapped row's index and opens a unit
 * menu for it. Setting PickerSelection applies the chosen unit to that same row, passes it to
 * LiveDataController and closes the menu, so ShowUnits must run before a selection is made.
 * OnSaveClick renumbers the rows on a background task and writes them back through DBController.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using VelvoLio.Common;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Models.DatabaseModels;
using VelvoLio.Models.RequestModels;
using VelvoLio.Shared.ViewModels.DataModels;
using Xamarin.Forms;

namespace VelvoLio.Shared.ViewModels.Dashboard
{
    public class EditLiveDataPageViewModel : VMBase
    {
        private ObservableCollection<ParametersModel> editListLiveData;
        public ObservableCollection<ParametersModel> EditListLiveData
        {
            get { return editListLiveData; }
            set
            {
                editListLiveData = value;
                OnPropertyChanged("EditListLiveData");
            }
        }

        List<string> unitsPickerList;

        public List<string> UnitsPickerList
        {
            get { return unitsPickerList; }
            set
            {
                unitsPickerList = value;
                OnPropertyChanged("UnitsPickerList");
            }
        }

        /// <summary>
        /// Row index shared between ShowUnits, which sets it, and the PickerSelection setter, which
        /// reads it. It is 0 until ShowUnits is first called.
        /// </summary>
        int selectedIndex;

        bool isBusy;
        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            set
            {
                this.isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        ParametersModel selectedLiveDataItem;
        public ParametersModel SelectedLiveDataItem
        {
            get => selectedLiveDataItem;
            set
            {
                selectedLiveDataItem = value;
                OnPropertyChanged(nameof(SelectedLiveDataItem));

            }
        }

        /// <summary>
        /// Besides storing the value, the setter changes the row at selectedIndex and the unit held
        /// by LiveDataController immediately, without waiting for OnSaveClick. It hides the menu
        /// even when that row is null.
        /// </summary>
        string pickerSelection;
        public string PickerSelection
        {
            get => pickerSelection;
            set
            {
                pickerSelection = value;
                OnPropertyChanged(nameof(PickerSelection));
                if (EditListLiveData[selectedIndex] != null)
                {
                    EditListLiveData[selectedIndex].SelectedUnit = value;
                    LiveDataController.Instance.UpdateSelectedUnit(EditListLiveData[selectedIndex].ParameterCode, EditListLiveData[selectedIndex].SelectedUnit);
                }
                IsMenuVisible = false;
            }
        }

        bool isMenuVisible;
        public bool IsMenuVisible
        {
            get => isMenuVisible;
            set
            {
                isMenuVisible = value;
                OnPropertyChanged(nameof(IsMenuVisible));
            }
        }

        public bool IsSave { get; set; }

        public EditLiveDataPageViewModel()
        {
            IsBusy = true;
            // Parameters not visible at load are dropped here, so they never reach the list
            // written by OnSaveClick.
            EditListLiveData = new ObservableCollection<ParametersModel>(DBController.Instance.GetParamsForEdit());
            ObservableCollection < ParametersModel > filterCollection = new ObservableCollection<ParametersModel>();
            foreach (var item in EditListLiveData)
            {
                if (item.IsVisible)
                    filterCollection.Add(item);
            }

            if (filterCollection != null)
            {
                EditListLiveData = filterCollection;
            }
            IsBusy = false;
            IsMenuVisible = false;
            filterCollection = null;
        }

        void OnBackButtonClick(object obj)
        {
        }

        /// <summary>
        /// The picker list is cleared first, so a null row leaves no previous row's units showing.
        /// In that case the menu visibility is not changed.
        /// </summary>
        public void ShowUnits(int index)
        {
            selectedIndex = index;
            UnitsPickerList = null;
            if (EditListLiveData[selectedIndex] == null)
            {
                return;
            }
            UnitsPickerList = EditListLiveData[selectedIndex].AvailableUnits;
            IsMenuVisible = true;
        }

        /// <summary>
        /// The work runs on a background task that is not awaited, so the method returns before the
        /// database write finishes.
        /// </summary>
        public void OnSaveClick()
        {
            Task.Run(() =>
            {
                if (EditListLiveData == null)
                    return;

                // Visible rows are numbered consecutively in list order, and hidden rows are
                // pushed to 100001. For example, rows visible, hidden, visible get orders 1,
                // 100001, 2.
                int order = 1;
                for (int i = 0; i < EditListLiveData.Count; i++)
                {
                    if (EditListLiveData[i].IsVisible)
                    {
                        EditListLiveData[i].VisibilityOrder = order;
                        ++order;
                    }
                    else
                    {
                        EditListLiveData[i].VisibilityOrder = 100001;
                        EditListLiveData[i].IsVisible = false;
                    }
                }
                // Each row is copied into a ParameterListModel with its ID, code, name, unit,
                // visibility, order and editable flag, and the whole list is saved in a single
                // call.
                List<ParameterListModel>  parameterLists = EditListLiveData.Select(data => new ParameterListModel()
                {
                    ID = data.ID,
                    IsVisible = data.IsVisible,
                    ParameterCode = data.ParameterCode,
                    ParameterName = data.ParameterName,
                    SelectedUnit = data.SelectedUnit,
                    VisibilityOrder = data.VisibilityOrder,
                    IsEditable = data.IsEditable
                }).ToList();

                DBController.Instance.SaveAllParameterList(parameterLists);
            });
        }
    }
}
