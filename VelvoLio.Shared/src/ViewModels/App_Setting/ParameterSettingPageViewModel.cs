/*
 * Reads and updates sensor-set and parameter settings by building SQL strings and passing them to
 * DatabaseController.GetDataFromDB. The parameterless constructor loads the visible sensor sets.
 * The constructor that takes a sensor name looks that set up, reads its mapped parameter ids
 * through DBController and fetches one ParameterListModel row per id. The other public methods
 * fetch a parameter's unit choices and change a parameter's visibility or selected unit. Text
 * values are placed into the SQL with their single quotes doubled.
 */
using VelvoLio.Controllers.Database;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Models.DatabaseModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace VelvoLio.Shared.ViewModels.App_Setting
{
    public class ParameterSettingPageViewModel : VMBase
    {
        private ObservableCollection<string> _sensorSets;

        /// <summary>
        /// Singleton used for the raw queries. GetParamaterNamebyParameterID reaches the same
        /// singleton through DatabaseController.Instance directly.
        /// </summary>
        private DatabaseController _dbInstance = DatabaseController.Instance;
        private ObservableCollection<ParameterListModel> parametersList;

        public ObservableCollection<string> SensorSets
        {
            get
            {
                return _sensorSets;
            }
            set
            {
                _sensorSets = value;
                OnPropertyChanged(nameof(SensorSets));
            }
        }

        public ObservableCollection<ParameterListModel> ParametersList
        {
            get
            {
                return parametersList;
            }
            set
            {
                parametersList = value;
                OnPropertyChanged(nameof(ParametersList));
            }
        }
        /// <summary>
        /// Filled only by the parameterless constructor; the sensor-name constructor leaves it null
        /// and fills ParametersList instead.
        /// </summary>
        public IList<SensorSet> SensorSet { get; set; }

        public ParameterSettingPageViewModel()
        {
            SensorSet = GetAllSensorSet();
        }

        /// <summary>
        /// The name must match a stored SensorSetName, because the lookup uses the first matching
        /// row.
        /// </summary>
        public ParameterSettingPageViewModel(string sensorName)
        {
            ParametersList = new ObservableCollection<ParameterListModel>(GetSensorSetIDbySensorName(sensorName));
        }

        public IList<SensorSet> GetAllSensorSet()
        {
            // Only sets whose IsVisible equals 1 are returned.
            string sql = "Select * from SensorSet WHERE IsVisible=1";
            return _dbInstance.GetDataFromDB<SensorSet>(sql);
        }

        public List<ParameterListModel> GetSensorSetIDbySensorName(string title)
        {
            // Single quotes in the title are doubled so that a name containing an apostrophe stays
            // one SQL literal. The first matching row is used, so at least one set must match or
            // the index throws.
            string sql = string.Format("SELECT * FROM SensorSet WHERE SensorSetName LIKE '{0}'", title?.Replace("'", "''"));
            List<SensorSet> mappingList = _dbInstance.GetDataFromDB<SensorSet>(sql);
            return GetMappedParametersbySensorID(mappingList[0].SensorSetID);
        }

        public List<ParameterListModel> GetMappedUnitsfromParameterName(string parameterName)
        {
            // Rows whose IsVisible is NULL are left out, so both enabled (1) and disabled (0)
            // parameters are returned.
            string sql = string.Format("SELECT * FROM ParameterListModel WHERE ParameterListModel.IsVisible IS NOT NULL AND ParameterListModel.ParameterName LIKE '{0}'", parameterName?.Replace("'", "''"));
            return _dbInstance.GetDataFromDB<ParameterListModel>(sql);
        }

        public List<UnitsListModel> GetAllUnitsfromParameterName(int parameterCode)
        {
            // Joins through ParameterUnitsMapping to return every unit mapped to the given
            // parameter id.
            string sql = string.Format("SELECT * FROM UNITS INNER JOIN ParameterUnitsMapping ON ParameterUnitsMapping.UnitID = Units.ID WHERE ParameterUnitsMapping.ParameterID = {0}", parameterCode);
            return _dbInstance.GetDataFromDB<UnitsListModel>(sql);
        }

        /// <summary>
        /// UPDATE statements also go through GetDataFromDB, and the returned rows are not used.
        /// </summary>
        public void UpdateParameterStatus(int parameterCode, bool isEnabled)
        {
            string parameterQuery = null;
            if (isEnabled)
            {
                parameterQuery = string.Format("UPDATE ParameterListModel SET IsVisible = 1 WHERE ParameterCode = '{0}' ", parameterCode);
            }
            else
            {
                parameterQuery = string.Format("UPDATE ParameterListModel SET IsVisible = 0 WHERE ParameterCode = '{0}' ", parameterCode);
            }
            _dbInstance.GetDataFromDB<ParameterListModel>(parameterQuery);
        }

        public void UpdateUnitSelection(int parameterCode, string unitName)
        {
            // Only rows with a non-null visibility flag are updated, matching the filter in
            // GetMappedUnitsfromParameterName.
            string parameterQuery = string.Format("UPDATE ParameterListModel SET SelectedUnit = '{0}' WHERE ParameterCode = '{1}' AND isvisible IS NOT NULL", unitName?.Replace("'", "''"), parameterCode);
            _dbInstance.GetDataFromDB<ParameterListModel>(parameterQuery);
        }

        /// <summary>
        /// Each mapping row holds a semicolon-separated id list. For example, "4;9" adds the
        /// parameters with codes 4 and 9 in that order, and rows are processed in the order they
        /// are returned. A null mapping result gives an empty list.
        /// </summary>
        List<ParameterListModel> GetMappedParametersbySensorID(int sensorSetID)
        {
            var parameters = new List<ParameterListModel>();
            var parametersIDs = DBController.Instance.GetMappedParametersbySensorID(sensorSetID);
            if (parametersIDs != null)
            {
                foreach (var item in parametersIDs)
                {
                    var paramIDList = item.ParameterID.Split(new char[] { ';' });
                    for (int i = 0; i < paramIDList.Length; i++)
                    { parameters.Add(GetParamaterNamebyParameterID(paramIDList[i])); }
                }
            }

            return parameters;
        }

        /// <summary>
        /// Takes the first row for the code, so an id with no matching parameter makes the index
        /// throw.
        /// </summary>
        ParameterListModel GetParamaterNamebyParameterID(string paramID)
        {
            string sql = string.Format("SELECT * FROM 'ParameterListModel' WHERE ParameterListModel.ParameterCode ={0}", paramID);
            return DatabaseController.Instance.GetDataFromDB<ParameterListModel>(sql)[0];
        }
    }
}
