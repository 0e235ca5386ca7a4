/*
 * Loads one or more exported CSV logs into rows of header-to-value dictionaries, sorts them by
 * date, and lets the view page through them one record at a time. The constructor reads the files
 * and then takes one of two paths: PopulateData builds the display rows directly, or, when a saved
 * column order exists in Utility.Instance.ReorderData, SaveNewColumnOrder first rearranges each
 * raw row and then calls PopulateData. PopulateData drops headers with no known parameter, renames
 * the rest to "name ( unit )" form and converts their values into each parameter's selected unit.
 * DynamicCollection keeps the raw rows and FinalCollection the converted ones, index for index,
 * and the 1-based Position picks the row shown. The saved column order and the current page index
 * live on Utility.Instance, so code outside this class shares them.
 */
using VelvoLio.CalibrationInterface;
using VelvoLio.Common;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Models.DatabaseModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace VelvoLio.Shared.ViewModels.DataManagement
{
    public class DataListViewModel : VMBase
    {
        /// <summary>
        /// Raw CSV header names that PopulateData leaves out of the display rows: "Site Name" and
        /// any header whose code has no entry in paramDetails. It is filled but never cleared, so
        /// keys excluded by earlier calls stay excluded.
        /// </summary>
        private readonly HashSet<string> KeysToBeFiltered;
        /// <summary>
        /// Parameter definitions read once from the database in the constructor; GetParameter
        /// searches them by parameter code.
        /// </summary>
        private List<ParametersModel> paramDetails;
        /// <summary>
        /// Column descriptors gathered by PopulateData, one per distinct parameter and sensor
        /// combination; on first load they seed Utility.Instance.ReorderData.
        /// </summary>
        private List<ParameterListModelDataView> columnForReorder;

        /// <summary>
        /// Raw CSV rows, sorted by date. PopulateData reads these dictionaries but never changes
        /// them. Their keys therefore stay in the original header form that SaveNewColumnOrder
        /// matches against, and UpdateItemsSource reads Date and Time from them.
        /// </summary>
        private List<Dictionary<string, object>> _dynamicCollection;
        public List<Dictionary<string, object>> DynamicCollection
        {
            set
            {
                _dynamicCollection = value;
                OnPropertyChanged("DynamicCollection");
            }
            get
            {
                return _dynamicCollection;
            }
        }

        /// <summary>
        /// Copies of the raw rows without excluded headers; PopulateData then renames keys and
        /// converts values in these copies in place. RemoveBadParametersFromCollection appends to
        /// this list, so it must be cleared before PopulateData runs again.
        /// </summary>
        private List<Dictionary<string, object>> _filteredCollection;
        public List<Dictionary<string, object>> FilteredCollection
        {
            set
            {
                _filteredCollection = value;
                OnPropertyChanged("FilteredCollection");
            }
            get
            {
                return _filteredCollection;
            }
        }

        /// <summary>
        /// After PopulateData this is the same list instance as FilteredCollection, so clearing
        /// FilteredCollection also empties it.
        /// </summary>
        private List<Dictionary<string, object>> _finalCollection;
        public List<Dictionary<string, object>> FinalCollection
        {
            set
            {
                _finalCollection = value;
                OnPropertyChanged("FinalCollection");
            }
            get
            {
                return _finalCollection;
            }
        }


        /// <summary>
        /// 1-based index of the shown record; the setter goes through UpdatePosition, which clamps
        /// the value and refreshes the shown data.
        /// </summary>
        private int _position;
        public int Position
        {
            set
            {
                UpdatePosition(value);
            }
            get
            {
                return _position;
            }
        }

        /// <summary>
        /// Number of loaded rows, used as the upper bound by the Next command and in RecordNumber.
        /// </summary>
        private int _maxRecordNo;
        public int MaxRecordNo
        {
            set
            {
                _maxRecordNo = value;
                OnPropertyChanged("MaxRecordNo");
            }
            get
            {
                return _maxRecordNo;
            }
        }

        private int _minRecordNo;
        public int MinRecordNo
        {
            set
            {
                _minRecordNo = value;
                OnPropertyChanged("MinRecordNo");
            }
            get
            {
                return _minRecordNo;
            }
        }

        private string _date;
        public string Date
        {
            set
            {
                _date = value;
                OnPropertyChanged("Date");
            }
            get
            {
                return _date;
            }
        }

        private string _time;
        public string Time
        {
            set
            {
                _time = value;
                OnPropertyChanged("Time");
            }
            get
            {
                return _time;
            }
        }

        private bool _isPopupVisible;
        public bool IsPopupVisible
        {
            set
            {
                _isPopupVisible = value;
                OnPropertyChanged("IsPopupVisible");
            }
            get
            {
                return _isPopupVisible;
            }
        }

        private string _recordSet;
        public string RecordSet
        {
            set
            {
                _recordSet = value;
                OnPropertyChanged("RecordSet");
            }
            get
            {
                return _recordSet;
            }
        }

        private string _recordNumber;
        public string RecordNumber
        {
            set
            {
                _recordNumber = value;
                OnPropertyChanged("RecordNumber");
            }
            get
            {
                return _recordNumber;
            }
        }

        private Dictionary<string, object> _selectedDataSet;
        public Dictionary<string, object> SelectedDataSet
        {
            set
            {
                _selectedDataSet = value;
                OnPropertyChanged("SelectedDataSet");
            }
            get
            {
                return _selectedDataSet;
            }
        }
        /// <summary>
        /// Supplies the dataset label built in RecordSet.
        /// </summary>
        public List<string> FileName { get; set; }

        /// <summary>
        /// The paths the constructor reads the CSV data from.
        /// </summary>
        public List<string> FilePath { get; set; }
        

        private ICommand _previousButtonCommand;
        public ICommand PreviousButtonCommand
        {
            get
            {
                return _previousButtonCommand ??
                    (_previousButtonCommand = new Command(() => ExecutePreviousButtonCommandAsync()));
            }
        }

        /// <summary>
        /// Moves back one record, stopping at 1. It runs synchronously.
        /// </summary>
        private void ExecutePreviousButtonCommandAsync()
        {
            if (Position > 1)
            {
                Position--;
            }
        }

        public ICommand CancelOrder { get; private set; }
        public ICommand ReOrder { get; private set; }

        private ICommand _nextButtonCommand;
        public ICommand NextButtonCommand
        {
            get
            {
                return _nextButtonCommand ??
                    (_nextButtonCommand = new Command(() => ExecuteNextButtonCommandAsync()));
            }
        }

        /// <summary>
        /// Moves forward one record, stopping at MaxRecordNo, the count of loaded rows.
        /// </summary>
        private void ExecuteNextButtonCommandAsync()
        {
            if (Position < MaxRecordNo)
            {
                Position++;
            }
        }
        public DataListViewModel(List<string> FileName, List<string> FilePath)
        {
            // ReOrder hides the grid so the column order can be edited, and CancelOrder shows it
            // again; both close the popup.
            ReOrder = new Command(() =>
            {
                IsGridVisible = false;
                IsPopupVisible = false;
            });

            CancelOrder = new Command(() =>
            {
                IsGridVisible = true;
                IsPopupVisible = false;
            });

            IsGridVisible = true;
            LiveDataController.Instance.IsBusy = true;
            FilteredCollection = new List<Dictionary<string, object>>();
            FinalCollection = new List<Dictionary<string, object>>();
            KeysToBeFiltered = new HashSet<string>();
            paramDetails = DBController.Instance.GetParameterDetails();
            string[] formats = { "MM-dd-yyyy", "MM/dd/yyyy" };
            // ParseExact accepts only the two listed patterns in the invariant culture and throws
            // FormatException for any other date text, so one bad row stops the load. Sorting is
            // by date only, and OrderBy is stable, so rows sharing a date keep their order from
            // the file.
            var csvDat = VelvoLio.Shared.Helpers.Utils.Instance.GetCsvData(FilePath);
            DynamicCollection = csvDat.OrderBy(x => DateTime.ParseExact(x["Date (MM/DD/YYYY)"].ToString(), formats, CultureInfo.InvariantCulture, DateTimeStyles.None)).ToList();
            // The parameters share names with the properties, so "this." is needed to set the
            // properties.
            this.FileName = FileName;
            this.FilePath = FilePath;
            MaxRecordNo = DynamicCollection.Count;
            MinRecordNo = 0;
            
            // With a saved order, SaveNewColumnOrder is started without being awaited. It
            // rearranges the rows and runs PopulateData on a worker thread, then moves to
            // Utility.Instance.currentPageIndex itself when done. Until then FinalCollection stays
            // empty.
            if(Utility.Instance.ReorderData != null && Utility.Instance.ReorderData.Count > 0)
            {
                UpdateReorderItemsSource();
                SaveNewColumnOrder();
            }
            else
            {
                // Without a saved order, the columns found by PopulateData become the saved order.
                PopulateData();

                // First Time Reorder Data
                Utility.Instance.ReorderData = columnForReorder.Select(data =>
                         new ParameterListModelDataView
                         {
                             ID = data.ID,
                             IsVisible = data.IsVisible,
                             ParameterCode = data.ParameterCode,
                             ParameterName = data.ParameterName,
                             SerialNumber = data.SerialNumber,
                             SelectedUnit = data.SelectedUnit,
                             ConvertedUnit = data.ConvertedUnit,
                             VisibilityOrder = data.VisibilityOrder,
                             IsEditable = data.IsEditable
                         }).ToList();
            }
            // Refills EditListLiveData from ReorderData, which is set by now whichever branch ran.
            UpdateReorderItemsSource();

            // Setting Position runs UpdatePosition, which fills RecordNumber, Date, Time and
            // SelectedDataSet for the first row. It returns early while FinalCollection is still
            // empty.
            Position = 1;
        }

        /// <summary>
        /// Copies each ReorderData entry into the list the reorder view edits, so edits leave the
        /// saved list alone until SaveNewColumnOrder copies them back. Every copy starts visible
        /// and not editable, whatever the saved entry held.
        /// </summary>
        private void UpdateReorderItemsSource()
        {
            EditListLiveData = new ObservableCollection<ParameterListModelDataView>(Utility.Instance.ReorderData.Select(x => new ParameterListModelDataView
            {
                ID = x.ID,
                IsEditable = false,
                IsVisible=true,
                ParameterCode = x.ParameterCode,
                ParameterName = x.ParameterName,
                SelectedUnit = x.SelectedUnit,
                ConvertedUnit = x.ConvertedUnit,
                VisibilityOrder = x.VisibilityOrder,
                SerialNumber = x.SerialNumber,
            }).ToList());
        }

        /// <summary>
        /// Rebuilds RecordSet, KeysToBeFiltered, FilteredCollection, columnForReorder and
        /// FinalCollection from DynamicCollection. It must run with FilteredCollection empty,
        /// because rows are appended to it.
        /// </summary>
        private void PopulateData()
        {
            int dynamicUnitIndex;
            RecordSet = string.Empty;
            foreach (var file in FileName)
            {
                string fileName = Path.GetFileNameWithoutExtension(file);
                // Takes the last six characters of each file name without extension; a name
                // shorter than six characters throws ArgumentOutOfRangeException. Example:
                // "log_123456.csv" and "log_654321.csv" give "Dataset 123456 & Dataset 654321".
                RecordSet = RecordSet + "Dataset " + fileName.Substring(fileName.Length - 6);
                // The separator follows every name but the last. IndexOf finds the first match, so
                // with a repeated name it goes by that name's first position.
                if (FileName.Count > 1 && FileName.IndexOf(file) != FileName.Count - 1)
                {
                    RecordSet += " & ";
                }
            }


            // get distinct keys in record set
            foreach (var key in DynamicCollection.SelectMany(d => d.Keys).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                // Headers are gathered from all rows, with duplicates removed ignoring case; "Site
                // Name" is excluded by name.
                if(key == "Site Name")
                {
                    KeysToBeFiltered.Add(key);
                    continue;
                }    
                    
                // Date and time headers have no number before "(", so GetParameter yields code 0
                // and they are excluded unless paramDetails holds code 0. A header without "("
                // makes GetParameter throw.
                var paramDetail = GetParameter(key, out string rootUnit);
                if (paramDetail == null)
                {
                    KeysToBeFiltered.Add(key);
                }
            }

            RemoveBadParametersFromCollection();

            dynamicUnitIndex = 0;
            columnForReorder = new List<ParameterListModelDataView>();
            
            // Iterates a copy of the list, but each dictionary is the live row and changes in
            // place.
            foreach (var collection in FilteredCollection.ToList())
            {
                // The keys are copied because the loop removes and adds keys on the same
                // dictionary it would otherwise be enumerating.
                var collectionKeys = collection.Keys.ToList();
                foreach (var param in collectionKeys)
                {
                    var unitType = string.Empty;
                    // gets parameter detail from param object
                    var userSelectedUnitParam = GetParameter(param, out string rootUnit);
                    // The serial is the text after the first newline. Without a newline IndexOf
                    // gives -1, so the whole key is used.
                    var sensorSerialNo = param.Substring(param.IndexOf(Environment.NewLine, StringComparison.Ordinal) + 1);
                    var unit = userSelectedUnitParam.SelectedUnit;
                    var newKey = userSelectedUnitParam.ParameterName + " ( " + unit + " )";
                    // Example: header "12 ( U )", then a newline and "S1", with parameter name N
                    // and selected unit V, becomes "N ( V )" followed by the same newline and
                    // "S1".
                    newKey = param.Contains(Environment.NewLine) ? newKey + param.Substring(param.IndexOf(Environment.NewLine, StringComparison.Ordinal)) : newKey;

                    // The old key is always removed, but the new key is written only when a value
                    // is produced, so empty cells disappear from the row.
                    collection.TryGetValue(param, out var value);
                    collection.Remove(param);

                    // For code 93 the cell's own value is not used. The value comes from the raw
                    // row's column whose key starts with "18" and ends with the same serial,
                    // converted into the selected unit by ConvertResistivity. dynamicUnitIndex
                    // points at the matching raw row, since FilteredCollection holds one row per
                    // DynamicCollection row in the same order.
                    if (userSelectedUnitParam.ParameterCode == 93)
                    {
                        var dynamicResistivityKey = collectionKeys.FirstOrDefault(c => c.StartsWith("18", StringComparison.Ordinal) 
                        && c.EndsWith(sensorSerialNo, StringComparison.Ordinal));
                        object resValue = string.Empty;
                        if (dynamicResistivityKey != null && DynamicCollection[dynamicUnitIndex].ContainsKey(dynamicResistivityKey))
                        {
                            resValue = DynamicCollection[dynamicUnitIndex][dynamicResistivityKey];
                        }
                        if (!string.IsNullOrEmpty(resValue.ToString()))
                        {
                            // float.Parse uses the invariant culture the export writes. A reading
                            // that is not a number throws FormatException.
                            var convertedValue = UnitConversionUtility.Instance.ConvertResistivity(float.Parse(resValue.ToString(), CultureInfo.InvariantCulture), userSelectedUnitParam.SelectedUnit);

                            // A NaN or infinite result is stored as an empty string rather than
                            // dropped.
                            if (float.IsNaN(convertedValue) || float.IsInfinity(convertedValue))
                            {
                                collection[newKey] = unitType;
                            }
                            else
                            {
                                unitType = Utility.Instance.GetRoundedFloatValue(convertedValue, UnitConversionUtility.Instance.GetNumberOfDecimalsPointForSensorParameter(userSelectedUnitParam.ParameterCode, convertedValue, userSelectedUnitParam.SelectedUnit));
                                collection[newKey] = unitType;
                            }
                        }
                    }
                    else if(userSelectedUnitParam.ParameterCode == 97 || 
                        userSelectedUnitParam.ParameterCode == 98)
                    {
                        if (value != null && !string.IsNullOrEmpty(value.ToString()))
                        {
                            if (float.IsNaN(float.Parse(value.ToString(), CultureInfo.InvariantCulture)) || float.IsInfinity(float.Parse(value.ToString(), CultureInfo.InvariantCulture)))
                            {
                                collection[newKey] = unitType;
                            }
                            else
                            {
                                unitType = Utility.Instance.GetRoundedFloatValue(float.Parse(value.ToString(), CultureInfo.InvariantCulture), UnitConversionUtility.Instance.GetNumberOfDecimalsPointForSensorParameter(userSelectedUnitParam.ParameterCode, float.Parse(value.ToString(), CultureInfo.InvariantCulture), userSelectedUnitParam.SelectedUnit));
                                collection[newKey] = unitType;
                            }
                        }
                    }
                    else if (value != null && !string.IsNullOrEmpty(value.ToString()))
                    {
                        unitType = Utility.Instance.GetConvertedParameterValue(userSelectedUnitParam.ParameterCode, rootUnit, unit, float.Parse(value.ToString(), CultureInfo.InvariantCulture));
                        collection[newKey] = unitType;
                    }

                    // Adds a descriptor only for a new combination, so a column present in every
                    // row is added once. ParameterName here carries the serial, as in "N ( S1 ) ".
                    if (columnForReorder.Where(p => p.SelectedUnit == unit && p.ConvertedUnit == rootUnit && p.ParameterName == userSelectedUnitParam.ParameterName + " ( " + sensorSerialNo + " ) " && p.ParameterCode == userSelectedUnitParam.ParameterCode && p.VisibilityOrder == userSelectedUnitParam.VisibilityOrder && p.SerialNumber == sensorSerialNo).FirstOrDefault() == null)
                    {
                        columnForReorder.Add(new ParameterListModelDataView
                        {
                            SelectedUnit = unit,
                            ConvertedUnit = rootUnit,
                            ParameterName = userSelectedUnitParam.ParameterName + " ( " + sensorSerialNo + " ) ",
                            ParameterCode = userSelectedUnitParam.ParameterCode,
                            VisibilityOrder = userSelectedUnitParam.VisibilityOrder,
                            SerialNumber = sensorSerialNo
                        });
                    }
                }
                // dynamicUnitIndex advances once per row, so it stays the row index.
                dynamicUnitIndex++;
            }
            // Shares the instance rather than copying it.
            FinalCollection = FilteredCollection;
        }

        /// <summary>
        /// Reads the parameter code from the text before the first "(" and the unit from between
        /// that and the next ")", both trimmed; "12 ( U )" gives code 12 and unit "U". Non-numeric
        /// code text leaves code 0. A missing "(" or ")" makes Substring throw
        /// ArgumentOutOfRangeException. Returns null when no parameter has that code.
        /// </summary>
        private ParametersModel GetParameter(string param, out string rootUnit)
        {
            // assumed format firstPartText(secondPartText) of key coming from csv headers
            int.TryParse(param.Substring(0, param.IndexOf("(", StringComparison.Ordinal)).Trim(), out int paramCode);
            var startIdx = param.IndexOf("(", StringComparison.Ordinal) + 1;
            var endIdx = param.IndexOf(")", startIdx, StringComparison.Ordinal);
           rootUnit = param.Substring(startIdx, endIdx - startIdx).Trim();
            var paramDetail = paramDetails.Find(a => a.ParameterCode == paramCode);
            return paramDetail;
        }

        private void PositionValueChanged()
        {
            // Position 3 with MaxRecordNo 10 gives "Data Set No. 3 Of 10". The "#" format would
            // print nothing for 0, but UpdatePosition keeps Position at 1 or more.
            RecordNumber = string.Format("Data Set No. {0:#} Of {1}", Position, MaxRecordNo);
            UpdateItemsSource();
        }

        /// <summary>
        /// Position is 1-based and must not exceed the row count, or the indexers throw. Date and
        /// Time come from the raw row and the values from the converted row at the same index.
        /// currentPageIndex records the page so SaveNewColumnOrder can return to it.
        /// </summary>
        private void UpdateItemsSource()
        {
            if (FinalCollection.Count < 1 || Position < 1)
            {
                // No element present in Data Set , Return For Now
                return;
            }
            var index = Position;
            Date = DynamicCollection[index - 1]["Date (MM/DD/YYYY)"].ToString();
            Time = DynamicCollection[index - 1]["Time (hh:mm:ss tt)"].ToString();
            SelectedDataSet = FinalCollection[index - 1];
            Utility.Instance.currentPageIndex = index;
        }

        /// <summary>
        /// Values of zero or below become 1. The page refreshes only when it changes, unless
        /// isReordered forces a refresh after the rows were rebuilt. PropertyChanged always fires,
        /// so a bound control shows the clamped value: setting 0 while on page 1 refreshes nothing
        /// but still reports 1.
        /// </summary>
        private void UpdatePosition(int value,bool isReordered = false)
        {
            var pos = value <= 0 ? 1 : value;
            if (pos != _position || isReordered)
            {
                _position = pos;
                PositionValueChanged();
            }

            OnPropertyChanged("Position");
        }

        /// <summary>
        /// Creates one new dictionary per raw row, in order, leaving the raw rows untouched and
        /// aligned by index.
        /// </summary>
        private void RemoveBadParametersFromCollection()
        {
            foreach (var firstCollection in DynamicCollection)
            {
                Dictionary<string, object> dict = new Dictionary<string, object>(firstCollection
                    .Where(p => !KeysToBeFiltered.Contains(p.Key)).ToDictionary(pair => pair.Key,
                        pair => pair.Value));

                FilteredCollection.Add(dict);
            }
        }

        #region Reorder Data

        /// <summary>
        /// Editable copy of the column order shown in the reorder view.
        /// </summary>
        private ObservableCollection<ParameterListModelDataView> editListLiveData;

        public ObservableCollection<ParameterListModelDataView> EditListLiveData
        {
            get => editListLiveData;
            set
            {
                editListLiveData = value;
                OnPropertyChanged(nameof(EditListLiveData));
            }
        }

        private bool isGridVisible = false;
        public bool IsGridVisible
        {
            get => isGridVisible;
            set
            {
                isGridVisible = value;
                OnPropertyChanged(nameof(IsGridVisible));
            }
        }

        private List<string> unitsPickerList;
        public List<string> UnitsPickerList
        {
            get
            {
                return unitsPickerList;
            }
            set
            {
                unitsPickerList = value;
                OnPropertyChanged("UnitsPickerList");
            }
        }

        /// <summary>
        /// Index into EditListLiveData that PickerSelection updates.
        /// </summary>
        private int selectedIndex;
        private bool isBusy;

        private ParametersModel selectedLiveDataItem;
        public ParametersModel SelectedLiveDataItem
        {
            get
            {
                return selectedLiveDataItem;
            }
            set
            {
                selectedLiveDataItem = value;
                OnPropertyChanged("SelectedLiveDataItem");
            }
        }

        /// <summary>
        /// Property For Units
        /// </summary>
        private string pickerSelection = "";
        public string PickerSelection
        {
            get
            {
                return pickerSelection;
            }
            // Writes the chosen unit to the entry at selectedIndex in EditListLiveData and passes
            // it to LiveDataController, then closes the menu.
            set
            {
                pickerSelection = value;
                OnPropertyChanged("PickerSelection");
                if (EditListLiveData[selectedIndex] != null)
                {
                    EditListLiveData[selectedIndex].SelectedUnit = value;
                    LiveDataController.Instance.UpdateSelectedUnit(EditListLiveData[selectedIndex].ParameterCode, EditListLiveData[selectedIndex].SelectedUnit);
                }
                IsMenuVisible = false;
            }
        }

        private bool isMenuVisible;
        public bool IsMenuVisible
        {
            get
            {
                return isMenuVisible;
            }
            set
            {
                isMenuVisible = value;
                OnPropertyChanged("IsMenuVisible");
            }
        }


        public bool IsSave { get; set; }

        /// <summary>
        /// Runs on a worker thread and does nothing when EditListLiveData is null. It numbers the
        /// visible columns and copies the list to ReorderData. It then rebuilds every raw row in
        /// that order and reruns PopulateData. Finally it redisplays the saved page and stops the
        /// loader.
        /// </summary>
        public async Task SaveNewColumnOrder()
        {
            await Task.Run(async () =>
            {
                if (EditListLiveData != null)
                {
                    // Visible entries are numbered 1, 2, 3 in list order, and hidden ones get
                    // 100001; visible, hidden, visible gives 1, 100001, 2.
                    var j = 1;
                    for (int i = 0; i < EditListLiveData.Count(); i++)
                    {
                        if (EditListLiveData[i].IsVisible)
                        {
                            EditListLiveData[i].VisibilityOrder = j;
                            j++;
                        }
                        else
                        {
                            EditListLiveData[i].VisibilityOrder = 100001;
                            EditListLiveData[i].IsVisible = false;
                        }
                    }
                    Utility.Instance.ReorderData = EditListLiveData.Select(data =>
                            new ParameterListModelDataView
                            {
                                ID = data.ID,
                                IsVisible = data.IsVisible,
                                ParameterCode = data.ParameterCode,
                                ParameterName = data.ParameterName,
                                SelectedUnit = data.SelectedUnit,
                                ConvertedUnit = data.ConvertedUnit,
                                VisibilityOrder = data.VisibilityOrder,
                                IsEditable = data.IsEditable,
                                SerialNumber = data.SerialNumber
                            }).ToList();
                    // Works from the raw rows, whose keys are still in the original header form.
                    var dynamicCollection = DynamicCollection.Select(x => x.ToList()).ToList();
                    var columnList = new List<List<KeyValuePair<string, object>>>();
                    if (Utility.Instance.ReorderData != null)
                    {
                        for (int i = 0; i < dynamicCollection.Count; i++)
                        {
                            var listToAdd = new List<KeyValuePair<string, object>>();

                            // Each rebuilt row starts with the first keys containing "date",
                            // "time" and "site", compared in lower case. The saved columns follow
                            // in their saved order. Columns missing from the saved order are left
                            // out.
                            var dateColumn = dynamicCollection[i].FirstOrDefault(x => !string.IsNullOrEmpty(x.Key) && x.Key.ToLower().Contains("date"));
                            listToAdd.Add(dateColumn);

                            var timeColumn = dynamicCollection[i].FirstOrDefault(x => !string.IsNullOrEmpty(x.Key) && x.Key.ToLower().Contains("time"));
                            listToAdd.Add(timeColumn);

                            var siteNameColumn = dynamicCollection[i].FirstOrDefault(x => !string.IsNullOrEmpty(x.Key) && x.Key.ToLower().Contains("site"));
                            listToAdd.Add(siteNameColumn);

                            foreach (var data in Utility.Instance.ReorderData)
                            {
                                // Matches the raw header by code and ConvertedUnit with exact
                                // spacing, plus the serial: code 12 with unit "U" looks for "12 (
                                // U )". An entry absent from the row yields a default pair with a
                                // null key and is skipped.
                                var valueToAdd = dynamicCollection[i].FirstOrDefault(x => !string.IsNullOrEmpty(x.Key) && x.Key.Contains(data.ParameterCode.ToString() + " ( " + data.ConvertedUnit + " )") && x.Key.Contains(data.SerialNumber));
                                if (valueToAdd.Key != null)
                                    listToAdd.Add(valueToAdd);
                            }

                            if (listToAdd != null)
                            {
                                columnList.Add(listToAdd);
                            }
                        }
                    }
                    else
                    {
                        columnList = dynamicCollection;
                    }
                    // Needed because RemoveBadParametersFromCollection appends. It also empties
                    // FinalCollection, so UpdateItemsSource returns early until PopulateData has
                    // run.
                    FilteredCollection.Clear();
                    DynamicCollection = columnList.Select(x => x.ToDictionary(pair => pair.Key, pair => pair.Value))
                        .ToList();
                    PopulateData();
                    IsGridVisible = true;
                    // isReordered forces a refresh even when the page number is unchanged, since
                    // the rows behind it were rebuilt.
                    UpdatePosition(Utility.Instance.currentPageIndex, true);
                    await VelvoLio.Shared.Helpers.Utils.Instance.StopLoader();
                }
            });
        }

        /// <summary>
        /// Same visibility switch as the ReOrder command.
        /// </summary>
        private void On_Calibrate_Button_Clicked()
        {
            IsGridVisible = false;
            IsPopupVisible = false;
        }

        /// <summary>
        /// Same visibility switch as the CancelOrder command.
        /// </summary>
        private void On_Cancel_Button_Clicked()
        {
            IsGridVisible = true;
            IsPopupVisible = false;
        }
        #endregion
    }
}
