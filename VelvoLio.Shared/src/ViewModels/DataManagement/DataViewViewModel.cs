/*
 * Loads one or more CSV exports into a paged data grid and converts each parameter column into the
 * unit chosen for that parameter before it is shown. The constructor reads the raw rows.
 * ApplyAppSettings then drops columns whose parameter code is unknown and rewrites values in
 * FilteredParameterList. PopulateGrid slices ten rows at a time into LimitedParameterList and
 * wraps them as DynamicModel rows, which bind through Columns. The paging commands recompute the
 * slice on a background task and marshal the grid rebuild to the main thread. Column order and
 * page index are kept in Utility.Instance: SaveNewColumnOrder writes them there, and a newly built
 * view model reads them back to restore the order and the page.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.DataGrid;
using System.Collections.ObjectModel;
using VelvoLio.Common;
using VelvoLio.Interface;
using VelvoLio.Models;
using VelvoLio.Models.DatabaseModels;
using System.Threading.Tasks;
using VelvoLio.Shared.Helpers;
using VelvoLio.Controllers.Functionality;

namespace VelvoLio.Shared.ViewModels.DataManagement
{
    public class DataViewViewModel : VMBase
    {
        /// <summary>
        /// Pagination Variables
        /// </summary>
        int currentPageNumber;
        /// <summary>
        /// Page size. The one-page check at load, every slice and the page arithmetic in
        /// GeneratePageData all use it.
        /// </summary>
        readonly int itemsPerPage = 10;
        /// <summary>
        /// Index of the first row of the current page within the filtered rows. It starts at 0, so
        /// the first PopulateGrid call shows rows 0 to 9.
        /// </summary>
        int startItem;
        int totalItems;
        /// <summary>
        /// itemsRemaining and lastPageNumber are set only by GeneratePageData and read by
        /// ToggleButtons, so ToggleButtons gives meaningful results only after a GeneratePageData
        /// call.
        /// </summary>
        int itemsRemaining;
        int lastPageNumber;


        ObservableCollection<DynamicModel> _gridViewCollection;

        public ObservableCollection<DynamicModel> GridViewCollection
        {
            get
            {
                return _gridViewCollection;
            }
            set
            {
                _gridViewCollection = value;
                OnPropertyChanged(nameof(GridViewCollection));
            }
        }

        /// <summary>
        /// Rows of the current page only, as dictionaries keyed by CSV column header. PopulateData
        /// turns these into grid rows.
        /// </summary>
        List<Dictionary<string, object>> _limitedParameterList;

        public List<Dictionary<string, object>> LimitedParameterList
        {
            get
            {
                return _limitedParameterList;
            }
            set
            {
                _limitedParameterList = value;
                OnPropertyChanged(nameof(LimitedParameterList));
            }
        }

        /// <summary>
        /// One dictionary per CSV row, in the same order as AllMergedCSVJsonList, with
        /// unknown-parameter columns removed and values converted to display units.
        /// ApplyAppSettings relies on this index match.
        /// </summary>
        List<Dictionary<string, object>> _filteredParameterList;

        public List<Dictionary<string, object>> FilteredParameterList
        {
            get
            {
                return _filteredParameterList;
            }
            set
            {
                _filteredParameterList = value;
                OnPropertyChanged(nameof(FilteredParameterList));
            }
        }
        /// <summary>
        /// Raw rows as read from the CSV files. Nothing here rewrites them, so a conversion that
        /// needs the original reading, such as resistivity, takes it from this list.
        /// </summary>
        public List<Dictionary<string, object>> AllMergedCSVJsonList { get; private set; }
        bool _previousButtonVisibilityState;
        public ColumnCollection Columns { get; set; }

        public List<string> FileName { get; set; }
        public List<string> FilePath { get; set; }

        public bool PreviousButtonVisibilityState
        {
            get
            {
                return _previousButtonVisibilityState;
            }
            set
            {
                _previousButtonVisibilityState = value;
                OnPropertyChanged(nameof(PreviousButtonVisibilityState));
            }
        }

        bool _nextButtonVisibilityState;

        public bool NextButtonVisibilityState
        {
            get
            {
                return _nextButtonVisibilityState;
            }
            set
            {
                _nextButtonVisibilityState = value;
                OnPropertyChanged(nameof(NextButtonVisibilityState));
            }
        }

        bool isGridVisible = false;

        public bool IsGridVisible
        {
            get
            {
                return isGridVisible;
            }
            set
            {
                isGridVisible = value;
                OnPropertyChanged(nameof(IsGridVisible));

            }
        }

        bool _isPopupVisible;

        public bool IsPopupVisible
        {
            get
            {
                return _isPopupVisible;
            }
            set
            {
                _isPopupVisible = value;
                OnPropertyChanged(nameof(IsPopupVisible));
            }
        }
        bool _isRefreshing;

        public bool IsRefreshing
        {
            get
            {
                return _isRefreshing;
            }
            set
            {
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }
        /// <summary>
        /// Parameter definitions, loaded once in the constructor. GetParameter searches them by
        /// code.
        /// </summary>
        List<ParametersModel> paramDetails;
        /// <summary>
        /// Headers whose parameter code matched no definition. RemoveBadParametersFromCollection
        /// leaves these keys out of every filtered row.
        /// </summary>
        readonly HashSet<string> KeysToBeFiltered;

        public ICommand PreviousButtonCommand { private set; get; }
        public ICommand NextButtonCommand { private set; get; }
        public ICommand CancelOrder { private set; get; }
        public ICommand ReOrder { private set; get; }
        ObservableCollection<ParameterListModelDataView> editListLiveData;
        List<string> unitsPickerList;
        int selectedIndex;
        bool isBusy;
        ParametersModel selectedLiveDataItem;
        string pickerSelection;
        bool isMenuVisible;

        public DataViewViewModel(List<string> filePath, List<string> fileName)
        {
            LiveDataController.Instance.IsBusy = true;
            FilteredParameterList = new List<Dictionary<string, object>>();
            LimitedParameterList = new List<Dictionary<string, object>>();
            GridViewCollection = new ObservableCollection<DynamicModel>();
            KeysToBeFiltered = new HashSet<string>();
            FileName = fileName;
            FilePath = filePath;
            // Next starts visible. ReadAndDisplayCSVData hides it when all rows fit on one page.
            NextButtonVisibilityState = true;
            paramDetails = DBController.Instance.GetParameterDetails();
            // CancelOrder returns to the grid with the popup closed, while ReOrder hides both the
            // grid and the popup.
            CancelOrder = new Command(
            () =>
            {
                IsGridVisible = true;
                IsPopupVisible = false;
            }
            );
            PreviousButtonCommand = new Command(OnPreviousButtonClicked);
            NextButtonCommand = new Command(OnNextButtonClicked);
            ReOrder = new Command(
            () =>
            {
                IsGridVisible = false;
                IsPopupVisible = false;
            }
            );
            IsGridVisible = true;
            // Runs last because it needs paramDetails and the empty collections created above.
            ReadAndDisplayCSVData(filePath);
        }

        void ReadAndDisplayCSVData(List<string> filePath)
        {
            // A fresh, empty ColumnCollection is what makes PopulateGrid build the headers, since
            // it adds columns only when Columns is empty.
            Columns = new ColumnCollection();
            AllMergedCSVJsonList = Utils.Instance.GetCsvData(filePath);

            // With ten rows or fewer there is no second page. For example, 8 rows hide Next and 11
            // rows keep it.
            if (AllMergedCSVJsonList.Count <= itemsPerPage)
            {
                NextButtonVisibilityState = false;
            }
            // Filtering and unit conversion must finish before the first grid fill, because that
            // fill reads FilteredParameterList.
            ApplyAppSettings();

            PopulateGrid(startItem, itemsPerPage);
            // A page index saved by SaveNewColumnOrder is restored here. Page 0 needs no second
            // load because the line above already showed it.
            if (Utility.Instance.currentPageIndex > 0)
            {
                IsRefreshing = true;
                try
                {
                    currentPageNumber = Utility.Instance.currentPageIndex;
                    GeneratePageData(currentPageNumber);
                    ToggleButtons();
                }
                finally
                {
                    if (IsRefreshing) { IsRefreshing = false; }

                }
            }
        }

        void ApplyAppSettings()
        {
            // Collects every header across all rows. Distinct ignores case, so headers that differ
            // only by case are checked once.
            IEnumerable<string> allParametersInCsv = from d in AllMergedCSVJsonList
                                                     from k in d.Keys
                                                     select k;
            IEnumerable<string> distinctKeys = allParametersInCsv.Distinct(StringComparer.OrdinalIgnoreCase);
            foreach (string key in distinctKeys)
            {
                if (key == "Date (MM/DD/YYYY)" || key == "Time (hh:mm:ss tt)")
                {
                    continue;
                }

                string rootUnit;
                // Only headers with a parenthesised unit are parameter columns. They are dropped
                // when the number before "(" matches no known code; a non-numeric prefix leaves
                // TryParse at 0, and 0 is looked up as the code.
                if (key.Contains("(") && GetParameter(key, out rootUnit) == null)
                {
                    KeysToBeFiltered.Add(key);
                }
            }
            RemoveBadParametersFromCollection();

            // i walks AllMergedCSVJsonList in step with FilteredParameterList, which holds one row
            // per raw row in the same order.
            int i = 0;
            foreach (Dictionary<string, object> d in FilteredParameterList.ToList())
            {
                // Snapshot of the keys, so the loop can assign d[key] without enumerating the
                // dictionary it is changing.
                List<string> all_Keys = d.Keys.ToList();

                foreach (string key in all_Keys)
                {
                    // Date and time columns are text and keep their CSV values.
                    if (key == "Date (MM/DD/YYYY)" || key == "Time (hh:mm:ss tt)" || key == "Time (Fract. Sec)" || key == "Time (Fract Sec)")
                    {
                        continue;
                    }

                    if (key.Contains("("))
                    {
                        String temp = String.Empty;
                        string rootUnit = string.Empty;
                        // Headers whose code had no match were removed before this loop, so the
                        // lookup here finds a parameter.
                        ParametersModel param = GetParameter(key, out rootUnit);
                        // The sensor serial is the text after the first line break of the header.
                        // With no line break, IndexOf gives -1 and the whole header is used. For
                        // example, "18 ( X )" followed by a newline and "A1" gives "A1".
                        string sensorSerialNo = key.Substring(key.IndexOf(Environment.NewLine, StringComparison.Ordinal) + 1);
                        string unit = param.SelectedUnit;
                        object trnOrRDGvaluesFromCsv;
                        d.TryGetValue(key, out trnOrRDGvaluesFromCsv);

                        //if parameter is Resistivity
                        if (param.ParameterCode == 93)
                        {
                            // Resistivity is computed from the conductivity reading of the same
                            // sensor: the header that starts with "18" and ends with the same
                            // serial.
                            string conductivityKey = all_Keys.FirstOrDefault(c => c.StartsWith("18", StringComparison.Ordinal)
                                                                                  && c.EndsWith(sensorSerialNo, StringComparison.Ordinal));
                            object rdgvaluesfromCsv = string.Empty;
                            // The reading comes from the raw row, not from d. d's conductivity
                            // entry may already hold a converted display string if that key came
                            // earlier in the loop.
                            if (conductivityKey != null && AllMergedCSVJsonList[i].ContainsKey(conductivityKey))
                            {
                                rdgvaluesfromCsv = AllMergedCSVJsonList[i][conductivityKey];
                            }

                            // When no matching conductivity value is found, the resistivity cell
                            // keeps its CSV value.
                            if (!string.IsNullOrEmpty(rdgvaluesfromCsv.ToString()))
                            {
                                // A value that is not numeric makes float.Parse throw. It is
                                // parsed with the invariant culture the export writes.
                                float resistivityValue = UnitConversionUtility.Instance.ConvertResistivity
                                    (float.Parse(rdgvaluesfromCsv.ToString(), CultureInfo.InvariantCulture), param.SelectedUnit);

                                // A conversion that yields NaN or infinity blanks the cell instead
                                // of showing it, and continue moves on to the next header.
                                if (float.IsNaN(resistivityValue) || float.IsInfinity(resistivityValue))
                                {
                                    d[key] = string.Empty;
                                    continue;
                                }

                                // The value is rounded to the number of decimals chosen for this
                                // parameter code, unit and value.
                                temp = Utility.Instance.GetRoundedFloatValue(resistivityValue,
                                    UnitConversionUtility.Instance.GetNumberOfDecimalsPointForSensorParameter(param.ParameterCode, resistivityValue, param.SelectedUnit));

                                d[key] = temp;
                            }
                        }
                        else if (param.ParameterCode == 97 || param.ParameterCode == 98)
                        {
                            // Codes 97 and 98 are only rounded, with no unit conversion. A null or
                            // empty cell stays as it is, and NaN or infinity blanks the cell.
                            if (trnOrRDGvaluesFromCsv != null && !string.IsNullOrEmpty(trnOrRDGvaluesFromCsv.ToString()))
                            {
                                if (float.IsNaN(float.Parse(trnOrRDGvaluesFromCsv.ToString(), CultureInfo.InvariantCulture)) || float.IsInfinity(float.Parse(trnOrRDGvaluesFromCsv.ToString(), CultureInfo.InvariantCulture)))
                                {
                                    d[key] = string.Empty;
                                    continue;
                                }

                                temp = Utility.Instance.GetRoundedFloatValue(float.Parse(trnOrRDGvaluesFromCsv.ToString(), CultureInfo.InvariantCulture),
                                                            UnitConversionUtility.Instance.GetNumberOfDecimalsPointForSensorParameter(param.ParameterCode, float.Parse(trnOrRDGvaluesFromCsv.ToString(), CultureInfo.InvariantCulture), param.SelectedUnit));

                                d[key] = temp;
                            }
                        }
                        else if (trnOrRDGvaluesFromCsv != null && !string.IsNullOrEmpty(trnOrRDGvaluesFromCsv.ToString()))
                        {
                            // Every other parameter is converted from the unit written in its
                            // header (rootUnit) to the selected unit. Null and empty cells are
                            // left untouched.
                            temp = Utility.Instance.GetConvertedParameterValue(param.ParameterCode, rootUnit, unit, float.Parse(trnOrRDGvaluesFromCsv.ToString(), CultureInfo.InvariantCulture));
                            d[key] = temp;

                        }
                    }
                }
                i++;
            }
        }

        ParametersModel GetParameter(string param, out string rootUnit)
        {
            // Splits a header of the form "code ( unit )": the trimmed text before the first "("
            // is the code, and the text up to the next ")" is the root unit. For example, "18 ( X
            // )" gives code 18 and rootUnit "X". With no ")" after the "(", the Substring length
            // turns negative and Substring throws.
            int.TryParse(param.Substring(0, param.IndexOf("(", StringComparison.Ordinal)).Trim(), out int paramCode);
            int unitStartIndex = param.IndexOf("(", StringComparison.Ordinal) + 1;
            int unitEndIndex = param.IndexOf(")", unitStartIndex, StringComparison.Ordinal);
            rootUnit = param.Substring(unitStartIndex, (unitEndIndex - unitStartIndex)).Trim();
            // Returns null when no parameter definition has that code.
            return paramDetails.Find(a => a.ParameterCode == paramCode);
        }

        void PopulateGrid(int StartItem, int MaxItem)
        {
            // Each filtered row becomes a list of key/value pairs so it can be reordered.
            List<List<KeyValuePair<string, object>>> MyValues = FilteredParameterList
                                                .Select(x => x.ToList()).ToList();
            List<List<KeyValuePair<string, object>>> tempStoreList = new List<List<KeyValuePair<string, object>>>();
            // With a saved column order, each row is rebuilt as the date, all time columns, the
            // site, then the parameter columns in ReorderData order. Columns that none of these
            // pick up are left out of the grid.
            if (Utility.Instance.ReorderData != null && Utility.Instance.ReorderData.Count > 0)
            {
                for (int i = 0; i < MyValues.Count; i++)
                {
                    List<KeyValuePair<string, object>> tempList = new List<KeyValuePair<string, object>>();
                    // FirstOrDefault yields a pair with a null key when no header matches. The Key
                    // != null filter below drops such placeholders.
                    KeyValuePair<string, object> MyValuesDate = MyValues[i].FirstOrDefault(x => !string.IsNullOrEmpty(x.Key) && x.Key.ToLower().Contains("date"));
                    tempList.Add(MyValuesDate);
                    List<KeyValuePair<string, object>> MyValuesTime = MyValues[i].Where(x => !string.IsNullOrEmpty(x.Key) && x.Key.ToLower().Contains("time")).ToList();
                    tempList.AddRange(MyValuesTime);
                    KeyValuePair<string, object> MyValuesSite = MyValues[i].FirstOrDefault(x => !string.IsNullOrEmpty(x.Key) && x.Key.ToLower().Contains("site"));
                    tempList.Add(MyValuesSite);
                    foreach (ParameterListModelDataView data in Utility.Instance.ReorderData)
                    {
                        // A column matches an entry when its header contains "code ( convertedUnit
                        // )" and also the entry's serial number. Only the first match per entry is
                        // kept.
                        KeyValuePair<string, object> val = MyValues[i].FirstOrDefault(x =>
                        {
                            if (!string.IsNullOrEmpty(x.Key))
                            {
                                if (x.Key.Contains(data.ParameterCode.ToString() + " ( " + data.ConvertedUnit + " )"))
                                {
                                    return x.Key.Contains(Convert.ToString(data.SerialNumber));
                                }
                            }
                            return false;
                        });
                        if (val.Key != null)
                        {
                            tempList.Add(val);
                        }
                    }

                    if (tempList != null)
                    {
                        tempStoreList.Add(tempList);
                    }
                }
            }
            else
            {
                // Without a saved order, rows keep the CSV column order.
                tempStoreList = MyValues;
            }
            GridViewCollection.Clear();
            OnPropertyChanged(nameof(Columns));
            OnPropertyChanged(nameof(GridViewCollection));


            // Page slice: skip StartItem rows and take MaxItem. For example, StartItem 20 and
            // MaxItem 5 on 25 rows gives rows 20 to 24.
            LimitedParameterList = tempStoreList.Select(x => x.Where(q => q.Key != null)
                        .ToDictionary(pair => pair.Key, pair => pair.Value)).Skip(StartItem).Take(MaxItem).ToList();

            // Headers are built only while Columns is still the empty collection created in
            // ReadAndDisplayCSVData, and later page changes reuse them. They come from all rows,
            // not only the current page.
            if (Columns?.Count == 0)
            {
                IEnumerable<string> Headers = tempStoreList.SelectMany(x => x.Where(q => q.Key != null && q.Key != "Time (Fract Sec)")).Select(u => u.Key);
                IEnumerable<string> distinctHeaders = Headers.Distinct();
                foreach (string header in distinctHeaders)
                {
                    string heading = string.Empty;
                    if (header == "Date (MM/DD/YYYY)")
                    {
                        heading = "Date";
                        // Each column binds to the row dictionary through the indexer path
                        // Values[header], so the exact CSV header is the lookup key.
                        Columns.Add(new DataGridColumn
                        {
                            Title = heading,
                            PropertyName = "Values[" + header + "]",

                        });


                    }
                    else if (header == "Time (hh:mm:ss tt)")
                    {
                        heading = "Time";
                        Columns.Add(new DataGridColumn
                        {
                            Title = heading,
                            PropertyName = "Values[" + header + "]",
                        });
                    }
                    else if (header.Contains("("))
                    {
                        string rootUnit = string.Empty;
                        ParametersModel param = GetParameter(header, out rootUnit);
                        // A parameter header whose code is unknown gets no column.
                        if (param != null)
                        {
                            string selectedUnit = param.SelectedUnit;
                            // The title shows the parameter name and selected unit, followed by
                            // the serial part of the header when it has a line break.
                            heading = param.ParameterName + " ( " + selectedUnit + " )";
                            if (header.Contains(Environment.NewLine))
                            {
                                heading += header.Substring(header.IndexOf(Environment.NewLine, StringComparison.Ordinal));
                            }
                            Columns.Add(new DataGridColumn
                            {
                                Title = heading,
                                PropertyName = "Values[" + header + "]",
                            });
                        }

                    }
                    else
                    {
                        // Headers without a "(" keep their CSV text as the title.
                        Columns.Add(new DataGridColumn
                        {
                            Title = header,
                            PropertyName = "Values[" + header + "]",
                        });
                    }
                }
            }
            GridViewCollection = PopulateData();
            // The edit list is filled from ReorderData only while it is still null, so later
            // refreshes keep the existing list and any edits made to it.
            EditListLiveData = EditListLiveData ?? (new ObservableCollection<ParameterListModelDataView>(Utility.Instance.ReorderData));

        }
        /// <summary>
        /// Builds a new dictionary per raw row without the filtered keys, so rewriting these copies
        /// leaves AllMergedCSVJsonList untouched. It appends, so it needs FilteredParameterList
        /// empty beforehand, as the constructor leaves it.
        /// </summary>
        void RemoveBadParametersFromCollection()
        {
            foreach (Dictionary<string, object> d in AllMergedCSVJsonList)
            {
                Dictionary<string, object> temp = d.Where(p => !KeysToBeFiltered.Contains(p.Key))
                                                   .ToDictionary(p => p.Key, p => p.Value);
                FilteredParameterList.Add(temp);
            }
        }

        /// <summary>
        /// Wraps each page dictionary in a DynamicModel whose Values is that dictionary. The column
        /// bindings read from Values.
        /// </summary>
        ObservableCollection<DynamicModel> PopulateData()
        {
            ObservableCollection<DynamicModel> finalClass = new ObservableCollection<DynamicModel>();
            foreach (Dictionary<string, object> item in LimitedParameterList)
            {
                DynamicModel newClass = new DynamicModel
                {
                    Values = item
                };
                finalClass.Add(newClass);
            }

            return finalClass;
        }

        /// <summary>
        /// Passes key to every row in GridViewCollection, which holds only the current page.
        /// </summary>
        public void RefreshGroup(string key)
        {
            foreach (DynamicModel value in GridViewCollection)
            {
                value.RefreshGroupProperty(key);
            }
        }

        /// <summary>
        /// currentPage is zero-based. For example, 25 rows give itemsRemaining 5 and lastPageNumber
        /// 2, so page 2 starts at row 20 and shows 5 rows. 30 rows give 0 and 3, and page 3 loads
        /// nothing.
        /// </summary>
        void GeneratePageData(int currentPage)
        {
            startItem = currentPage * itemsPerPage;

            totalItems = AllMergedCSVJsonList.Count;
            itemsRemaining = totalItems % itemsPerPage;
            lastPageNumber = totalItems / itemsPerPage;

            // The grid is rebuilt on the main thread after the loader starts and a 500 ms delay.
            // GeneratePageData itself returns as soon as the task is started.
            Task.Run(async () =>
            {
                await Utils.Instance.StartLoader("Loading");
                await Task.Delay(500);
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        if (GridViewCollection != null)
                        {
                            if (currentPage != lastPageNumber)
                            {
                                PopulateGrid(startItem, itemsPerPage);
                            }
                            else if (currentPage == lastPageNumber && itemsRemaining > 0)
                            {
                                PopulateGrid(startItem, itemsRemaining);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Errors from the rebuild are shown as a toast instead of escaping the
                        // queued action.
                        DependencyService.Get<IMessage>().ShowToastMessage(e.Message);
                    }
                });
                await Utils.Instance.StopLoader();
            });
        }

        void OnNextButtonClicked(object obj)
        {
            // IsRefreshing covers the page change and the scheduling of the load, not the grid
            // rebuild itself.
            IsRefreshing = true;
            try
            {
                // There is no bound check here. ToggleButtons sets NextButtonVisibilityState to
                // false on the final page.
                currentPageNumber++;
                GeneratePageData(currentPageNumber);
                ToggleButtons();
            }
            finally
            {
                if (IsRefreshing) { IsRefreshing = false;
                }

            }
        }

        void OnPreviousButtonClicked(object obj)
        {
            IsRefreshing = true;
            try
            {
                currentPageNumber--;
                GeneratePageData(currentPageNumber);
                ToggleButtons();
            }
            finally
            {
                if (IsRefreshing) { IsRefreshing = false;
                }

            }
        }
        /// <summary>
        /// Uses lastPageNumber and itemsRemaining from the latest GeneratePageData call. With 30
        /// rows (3 and 0), page 2 is the final page and shows Previous only. With 25 rows, page 2
        /// equals lastPageNumber and falls to the last branch, also showing Previous only.
        /// </summary>
        void ToggleButtons()
        {
            // This branch is tested first, so a row count that is an exact multiple of ten ends on
            // page lastPageNumber - 1.
            if (((currentPageNumber == lastPageNumber - 1) && (itemsRemaining == 0)))
            {
                PreviousButtonVisibilityState = true;
                NextButtonVisibilityState = false;
            }
            else if (currentPageNumber == 0)
            {
                PreviousButtonVisibilityState = false;
                NextButtonVisibilityState = true;
            }
            else if ((currentPageNumber > 0 && (currentPageNumber) < lastPageNumber))
            {
                PreviousButtonVisibilityState = true;
                NextButtonVisibilityState = true;
            }
            else
            {
                PreviousButtonVisibilityState = true;
                NextButtonVisibilityState = false;
            }
        }

        #region EditList 
        public ObservableCollection<ParameterListModelDataView> EditListLiveData
        {
            get
            {
                return editListLiveData;
            }

            set
            {
                editListLiveData = value;
                OnPropertyChanged(nameof(EditListLiveData));
            }
        }

        public List<string> UnitsPickerList
        {
            get
            {
                return unitsPickerList;
            }
            set
            {
                unitsPickerList = value;
                OnPropertyChanged(nameof(UnitsPickerList));
            }
        }

        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            set
            {
                isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }
        public ParametersModel SelectedLiveDataItem
        {
            get
            {
                return selectedLiveDataItem;
            }

            set
            {
                selectedLiveDataItem = value;
                OnPropertyChanged(nameof(SelectedLiveDataItem));
            }
        }

        public string PickerSelection
        {
            get
            {
                return pickerSelection;
            }

            set
            {
                pickerSelection = value;
                OnPropertyChanged(nameof(PickerSelection));
                // Writes the unit to the edit list entry at selectedIndex, stores it through
                // LiveDataController, and then closes the menu.
                if (EditListLiveData[selectedIndex] != null)
                {
                    EditListLiveData[selectedIndex].SelectedUnit = value;
                    LiveDataController.Instance.UpdateSelectedUnit(EditListLiveData[selectedIndex].ParameterCode, EditListLiveData[selectedIndex].SelectedUnit);
                }
                IsMenuVisible = false;
            }
        }

        public bool IsMenuVisible
        {
            get
            {
                return isMenuVisible;
            }

            set
            {
                isMenuVisible = value;
                OnPropertyChanged(nameof(IsMenuVisible));
            }
        }
        #endregion
        public bool IsSave { get; set; }

        /// <summary>
        /// Runs on a background task. It numbers visible entries 1, 2, 3 in list order, gives
        /// hidden entries 100001, and copies the list into Utility.Instance.ReorderData, which
        /// PopulateGrid uses for column order.
        /// </summary>
        public void SaveNewColumnOrder(object obj)
        {
            IsRefreshing = true;
            Task.Run(() =>
            {
                if (EditListLiveData != null)
                {
                    int visOrder = 1;
                    for (int i = 0; i < EditListLiveData.Count; i++)
                    {
                        if (EditListLiveData[i].IsVisible)
                        {
                            EditListLiveData[i].VisibilityOrder = visOrder;
                            visOrder++;
                        }
                        else
                        {
                            EditListLiveData[i].VisibilityOrder = 100001;
                            EditListLiveData[i].IsVisible = false;
                        }
                    }

                    // New objects are created, so later edits to EditListLiveData entries do not
                    // change the saved order.
                    Utility.Instance.ReorderData = EditListLiveData.Select(data => new ParameterListModelDataView()
                    {
                        ID = data.ID,
                        IsVisible = data.IsVisible,
                        ParameterCode = data.ParameterCode,
                        ParameterName = data.ParameterName,
                        SelectedUnit = data.SelectedUnit,
                        ConvertedUnit = data.ConvertedUnit,
                        VisibilityOrder = data.VisibilityOrder,
                        IsEditable = data.IsEditable,
                        SerialNumber = data.SerialNumber,

                    }).ToList();
                    IsRefreshing = true;
                    // Stores the page index so a view model built later reopens on the same page
                    // through ReadAndDisplayCSVData.
                    Utility.Instance.currentPageIndex = currentPageNumber;
                    ToggleButtons();
                }
            });


        }
    }
}
