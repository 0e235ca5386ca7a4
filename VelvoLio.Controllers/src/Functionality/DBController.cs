/*
 * Provides the application's data-access layer for parameter and unit lists, user preferences,
 * recorded EXO files and their import headers, users, deployment templates, sites and sensor-set
 * mappings. Each method builds a SQL string or takes model objects and hands them to
 * DatabaseController.Instance, which runs reads through GetDataFromDB or GetItems and writes
 * through SaveItem, SaveItems, SaveItemsNoLock, SaveItemNoLock and DeleteItem. Text placed inside
 * quoted SQL literals first goes through EscapeSqlValue, while integer arguments are formatted
 * straight into the query. Several lookups load whole tables and then match rows in memory, for
 * example parameter rows against unit rows by id. Apart from the shared singleton reference, the
 * class keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using VelvoLio.Controllers.Database;
using VelvoLio.Models;
using VelvoLio.Models.DatabaseModels;
using VelvoLio.Models.ResponseModels;
using VelvoLio.Common;
using VelvoLio.Models.PresentationModels;
using System.Globalization;
using ParameterList = VelvoLio.Models.DatabaseModels.ParameterListModel;
using ParameterModel = VelvoLio.Models.DatabaseModels.ParametersModel;

namespace VelvoLio.Controllers.Functionality
{
    public class DBController : IDisposable
    {
        /// <summary>
        /// Holds the shared instance. It is created on first access of Instance, with no locking,
        /// and cleared again by Dispose.
        /// </summary>
        static DBController instance;
        public static DBController Instance
        {
            get
            {
                if (instance == null)
                {
                    // After Dispose has set the field back to null, the next access builds a fresh
                    // controller.
                    instance = new DBController();
                }
                return instance;
            }
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal; for example
        /// it's becomes it''s. A null input returns null, which string.Format and concatenation
        /// then insert as an empty string.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Gets the parameter list corresponding to parameter code.
        /// </summary>
        /// <returns>The parameter list.</returns>
        /// <param name="paramCodeList">Param code list.</param>
        public List<LiveDataModel> GetParameterList(List<DataListParametersModel> paramCodeList)
        {
            // The table is read in full, so the result follows the order of paramCodeList, not
            // VisibilityOrder. The ordering only matters when a code appears on several rows:
            // FirstOrDefault then takes the row with the lowest VisibilityOrder.
            string query = "select * from ParameterListModel Order by VisibilityOrder asc";
            var paramList = DatabaseController.Instance.GetDataFromDB<ParametersModel>(query);
            List<LiveDataModel> liveDatalist = new List<LiveDataModel>();
            foreach (DataListParametersModel param in paramCodeList)
            {
                // Each live-data entry starts with ParamValue 0; only the descriptive fields come
                // from the stored row.
                var liveData = paramList.Where(data => data.ParameterCode == param.Code).Select(data => new LiveDataModel
                {
                    IsVisible = data.IsVisible,
                    ParamCode = data.ParameterCode,
                    ParamName = data.ParameterName,
                    ParamValue = 0.0f,
                    Unit = data.SelectedUnit,
                    VisibilityOrder = data.VisibilityOrder
                }).FirstOrDefault();
                // Requested codes with no matching row are dropped silently, so the output can be
                // shorter than the input.
                if (liveData != null)
                {
                    liveDatalist.Add(liveData);
                }
            }

            return liveDatalist;
        }

      
        /// <summary>
        /// Returns the codes of rows whose IsVisible is true, in ascending VisibilityOrder. It
        /// returns an empty list when none are visible.
        /// </summary>
        public IList<int> GetAllVisibleParametersCode()
        {
            string query = "select * from ParameterListModel Order by VisibilityOrder asc";
            var parameterInstrumentMapping = DatabaseController.Instance.GetDataFromDB<ParametersModel>(query);
            List<int> parameterCode = new List<int>(); 
            foreach(var instrument in parameterInstrumentMapping)
            {
                if (instrument.IsVisible == true) { 
                    parameterCode.Add(instrument.ParameterCode);
                }
            }
            return parameterCode;
        }
        public IList<ParametersModel> GetParameterDetails(IList<int> parametersCode)
        {
            // A null list returns null rather than an empty list, and callers must handle both.
            if (parametersCode == null)
            {
                return null;
            }
            string query = "select * from ParameterListModel Order by VisibilityOrder asc"; 
                var parameterInstrumentMapping = DatabaseController.Instance.GetDataFromDB<ParametersModel>(query);
                List<ParametersModel> parameterUnitMap = new List<ParametersModel>(); 
            foreach(var code in parametersCode)
            {
                // First throws InvalidOperationException when a requested code has no row, so
                // every code passed in must exist in ParameterListModel.
                var paramValue = parameterInstrumentMapping.First(a => a.ParameterCode == code); 
                // Copies unit, name, code and VisibilityOrder into a new object. IsVisible and the
                // other stored fields keep their defaults.
                parameterUnitMap.Add(new ParametersModel { SelectedUnit =paramValue.SelectedUnit, ParameterName= paramValue.ParameterName, ParameterCode= paramValue.ParameterCode, VisibilityOrder= paramValue.VisibilityOrder }); 
            } 
            
            return parameterUnitMap;
        }
        public List<ParametersModel> GetParameterDetails()
        {
            // The parameter table is read twice per call: once here for the visible codes and
            // again below for their details.
            var parametersCode = GetAllVisibleParametersCode();
            if (parametersCode == null)
            {
                return null;
            }
            string query = "select * from ParameterListModel Order by VisibilityOrder asc";
            var parameterInstrumentMapping = DatabaseController.Instance.GetDataFromDB<ParametersModel>(query);
            List<ParametersModel> parameterUnitMap = new List<ParametersModel>();
            foreach (var code in parametersCode)
            {
                var paramValue = parameterInstrumentMapping.First(a => a.ParameterCode == code);
                // Unlike the overload that takes codes, this copy leaves VisibilityOrder at its
                // default. The list still comes out in visibility order because the codes were
                // collected in that order.
                parameterUnitMap.Add(new ParametersModel { SelectedUnit = paramValue.SelectedUnit, ParameterName = paramValue.ParameterName, ParameterCode = paramValue.ParameterCode });
            }

            return parameterUnitMap;
        }

        /// <summary>
        /// Pairs every parameter from PARAMETERINFOMASTER with the text of its primary unit from
        /// UNITS.
        /// </summary>
        public IList<ParameterInfo> GetAllParametersInfo()
        {
            List<ParameterInfo> parameterInfo = new List<ParameterInfo>();
            string unitsQuery = "SELECT * FROM UNITS";
            string parametersQuery = "SELECT * FROM PARAMETERINFOMASTER";
            var unitInfo = DatabaseController.Instance.GetDataFromDB<UnitsDto>(unitsQuery);
            var paramInfo = DatabaseController.Instance.GetDataFromDB<ParameterInfoDto>(parametersQuery);
            foreach (var parameter in paramInfo)
            {
                // A PrimaryUnitId of -1 marks a parameter with no unit;
                // GetAllParametersCodeWithoutUnit selects exactly those rows, and this method
                // leaves them out.
                if (parameter.PrimaryUnitId != -1)
                {
                    // Throws InvalidOperationException if a parameter refers to a unit id that is
                    // missing from UNITS.
                    var unit = unitInfo.First(a => a.Id == parameter.PrimaryUnitId);
                    parameterInfo.Add(new ParameterInfo { ParameterCode = parameter.ParameterCode, ParamterName = parameter.ParamterName, PrimaryUnit = unit.Unit });
                }
            }
            return parameterInfo;
        }

        public IList<ParameterInfo> GetParametersInfo(IList<int> parametersCode)
        {
            List<ParameterInfo> parameterInfo = new List<ParameterInfo>();
            string unitsQuery = "SELECT * FROM UNITS";
            string parametersQuery = "SELECT * FROM PARAMETERINFOMASTER";
            var unitInfo = DatabaseController.Instance.GetDataFromDB<UnitsDto>(unitsQuery);
            var paramInfo = DatabaseController.Instance.GetDataFromDB<ParameterInfoDto>(parametersQuery);
            ; foreach (var code in parametersCode)
            {
                // Find returns null for a code that is not in the master table, and the next line
                // then throws NullReferenceException. A code whose PrimaryUnitId is -1 throws from
                // First unless UNITS holds a row with Id -1.
                ParameterInfoDto paramValue = paramInfo.Find(a => a.ParameterCode == code);
                string unit = unitInfo.First(a => a.Id == paramValue.PrimaryUnitId).Unit;
                parameterInfo.Add(new ParameterInfo { ParameterCode = paramValue.ParameterCode, ParamterName = paramValue.ParamterName, PrimaryUnit = unit });
            }

            return parameterInfo;
        }

        public IList<int> GetAllParametersCodeWithoutUnit()
        {
            // Selects only the parameters marked with the -1 unit sentinel and returns their codes
            // as a list.
            string parametersQuery = "SELECT * FROM PARAMETERINFOMASTER WHERE PRIMARYUNITID = -1";
            var paramInfo = DatabaseController.Instance.GetDataFromDB<ParameterInfoDto>(parametersQuery).Select(a => a.ParameterCode).ToList();
            return paramInfo;
        }

        public List<ParameterList> GetAllParameterList()
        {
            return DatabaseController.Instance.GetItems<ParameterList>();
        }

        public List<ParameterModel> GetParamsForEdit()
        {
            // Editing is limited to the parameters currently shown in live data; before that list
            // exists, this returns null.
            if (LiveDataController.Instance.liveDataParametersModel == null)
            {
                return null;
            }
            string paramToExclude = string.Empty ;
            // Builds a comma-separated list of integer codes for the IN clause; for example, codes
            // 3 and 7 give "in (3,7)".
            paramToExclude = string.Join(",", LiveDataController.Instance.liveDataParametersModel.Select(data => data.ParamCode).ToList());
            // Only rows flagged IsEditable = 1 are returned, in ascending VisibilityOrder.
            string query = "select * from ParameterListModel where IsEditable == 1 and parametercode in (" + paramToExclude + ") Order by VisibilityOrder asc";
            var paramList = DatabaseController.Instance.GetDataFromDB<ParameterModel>(query);
            if (paramList == null)
            {
                return null;
            }

            // Joins units to the parameter mapping so that each result row carries a unit name and
            // the parameter it belongs to.
            string unitQuery = "SELECT units.ID, units.Name, ParameterUnitsMapping.ParameterID, ParameterUnitsMapping.UnitId" +
                            " FROM UNITS INNER JOIN ParameterUnitsMapping on ParameterUnitsMapping.UnitID = Units.ID ;";
            var unitList = DatabaseController.Instance.GetDataFromDB<UnitsListModel>(unitQuery);
            if (unitList != null)
            {
                for (int i = 0; i < paramList.Count; i++)
                { 
                    List<string> units = unitList.Where(data => data.ParameterID == paramList[i].ParameterCode).Select(data => data.Name).ToList();
                    // Unit choices are attached only when two or more units map to the parameter.
                    // With one unit or none, IsConvertedUnitAvailable and AvailableUnits keep the
                    // values loaded from the database.
                    if (units != null && units.Count > 1)
                    {
                        paramList[i].IsConvertedUnitAvailable = true;
                        paramList[i].AvailableUnits = units;
                    }
                }
            }
            return paramList;
        }

        /// <summary>
        /// Updates IntervalTime on the user's existing UserPreference row. It returns false when
        /// that row is missing and never inserts a new one.
        /// </summary>
        public bool SetInterval(string interval, int userId)
        {
            string query = string.Format("Select * from UserPreference where UserId = {0}", userId);
            UserPreference userPreference = DatabaseController.Instance.GetDataFromDB<UserPreference>(query).FirstOrDefault();
            if (userPreference == null)
                return false;
            userPreference.IntervalTime = interval;
            // The result is whatever SaveItem reports for the update.
            return DatabaseController.Instance.SaveItem(userPreference);
        }

        public List<UnitsListModel> GetUnitsForEdit()
        {

            // Same join as in GetParamsForEdit, returned unfiltered so that callers can group
            // units by ParameterID themselves.
            string unitQuery = "SELECT units.ID, units.Name, ParameterUnitsMapping.ParameterID, ParameterUnitsMapping.UnitId" +
                            " FROM UNITS INNER JOIN ParameterUnitsMapping on ParameterUnitsMapping.UnitID = Units.ID ;";
            return DatabaseController.Instance.GetDataFromDB<UnitsListModel>(unitQuery);
        }

        /// <summary>
        /// Returns the integer from SaveItems unchanged.
        /// </summary>
        public int SaveAllParameterList(List<ParameterListModel> list)
        {
            return DatabaseController.Instance.SaveItems(list);
        }
        /// <summary>
        /// Only clears the static instance; nothing else is released.
        /// </summary>
        public void Dispose()
        {
            instance = null;
        }

        /// <summary>
        /// Returns the device name stored for the user. A user id of 0 selects the default user's
        /// row, and both branches build the same query.
        /// </summary>
        public string GetLastConnectedEXOdevice(int userId)
        {
            string query = string.Empty; 
            if (userId == 0)
            {
                query = string.Format("Select * from UserPreference where UserId = {0}", 0);
            }
            else
            {
                query = string.Format("Select * from UserPreference where UserId = {0}", userId);
            }
            List<UserPreference> userPreference = DatabaseController.Instance.GetDataFromDB<UserPreference>(query);
            if (userPreference == null || userPreference.Count < 1)
            {
                // The "No Device" marker comes back when no preference row exists, so callers need
                // to compare against this literal.
                return "No Device";
            }
            return userPreference[0].LastConnectedDeviceName;
        }

        public bool SetLastConnectedEXOdevice(int userId, string lastConnectedDeviceName)
        {
            string query = string.Empty;
            if (userId == 0)
            {
                query = string.Format("Select * from UserPreference where UserId = {0}", 0);
            }
            else
            {
                query = string.Format("Select * from UserPreference where UserId = {0}", userId);
            }
            // The null-conditional operator guards against GetDataFromDB itself returning null, as
            // well as an empty result.
            UserPreference userPreference = DatabaseController.Instance.GetDataFromDB<UserPreference>(query)?.FirstOrDefault();
            if (userPreference == null )
                return false;
            userPreference.LastConnectedDeviceName = lastConnectedDeviceName;
            // Only an existing row is updated; no new preference is created for an unknown user.
            return DatabaseController.Instance.SaveItem(userPreference);



        }

        /// <summary>
        /// Reads the user's interval. When the user has no row, it falls back to the IntervalTime
        /// entry in DefaultPreference.
        /// </summary>
        public string GetInterval(int userId)
        {
            string query = string.Format("Select * from UserPreference where UserId = {0}", userId);
            List<UserPreference> userPreference = DatabaseController.Instance.GetDataFromDB<UserPreference>(query);
            if (userPreference == null || userPreference.Count < 1)
            {
                return GetDefaultIntervalTime();
            }
            // Utility.Instance.IntervalLiveData is updated only on this path; the fallback to the
            // default leaves it unchanged.
            Utility.Instance.IntervalLiveData = userPreference[0].IntervalTime;
            return userPreference[0].IntervalTime;
        }

        private string GetDefaultIntervalTime()
        {
            string query = "Select * from DefaultPreference where PreferenceKey = 'IntervalTime'";
            // FirstOrDefault yields null when DefaultPreference has no IntervalTime row, and
            // reading PreferenceValue then throws NullReferenceException.
            return DatabaseController.Instance.GetDataFromDB<DefaultPreference>(query).FirstOrDefault().PreferenceValue;
        }

        public void SetPreference(string key, string value)
        {
            // Both key and value are escaped before they go into quoted literals. The UPDATE runs
            // through the read helper, and its result is discarded.
            string query = string.Format("UPDATE DefaultPreference SET PreferenceValue = '{0}' WHERE PreferenceKey = '{1}'", EscapeSqlValue(value), EscapeSqlValue(key));
            DatabaseController.Instance.GetDataFromDB<DefaultPreference>(query);

        }

        /// <summary>
        /// Returns the stored value for the key, or the literal "No Data" when no row matches.
        /// </summary>
        public string GetPreference(string key)
        {
            string query = string.Format("SELECT PreferenceValue FROM DefaultPreference WHERE PreferenceKey = '{0}'", EscapeSqlValue(key));
            List<DefaultPreference> userPreference = DatabaseController.Instance.GetDataFromDB<DefaultPreference>(query);
            if (userPreference == null || userPreference.Count < 1)
            {
                return "No Data";
            }
            return userPreference[0].PreferenceValue;
        }

        public int SaveAllExoFileData(List<ExoFileModel> exoFileData)
        {
            // Both bulk saves return the integer from SaveItemsNoLock unchanged.
            return DatabaseController.Instance.SaveItemsNoLock(exoFileData);
        }

        public int SaveAllInstrumentSerialNo(List<InstrumentSerialNoModel> instrumentSerialNo)
        {
            return DatabaseController.Instance.SaveItemsNoLock(instrumentSerialNo);
        }

        public List<ExoFileModel> GetAllExoFileList()
        {
            var res= DatabaseController.Instance.GetItems<ExoFileModel>();
            // Each format has two spaces between the date and the time, so StartTime strings must
            // match that spacing exactly.
            string[] formats = { "MM-dd-yyyy  hh:mm:ss tt", "MM/dd/yyyy  hh:mm:ss tt" };
            // Sorts newest first. DateTime.ParseExact throws FormatException when any stored
            // StartTime fits neither format, and the whole list then fails.
            return res.OrderByDescending(x => DateTime.ParseExact(x.StartTime, formats, CultureInfo.InvariantCulture, DateTimeStyles.None)).ToList();
        }

        public ExoFileModel GetExoFile(string fileName)
        {
            // Matches the full file name exactly and returns the first row found, or null when
            // none matches.
            string query = "select * From ExoFileModel where FileName == '" + EscapeSqlValue(fileName) + "'";
            var fileData = DatabaseController.Instance.GetDataFromDB<ExoFileModel>(query);
            if (fileData == null)
            {
                return null;
            }
            return fileData.FirstOrDefault();
        }

        public List<ExoFileModel> GetAllExoFileListBasedOnFilter(string filename, string sitename, string startdate, string enddate, string instrumentserialno,string instrumentname)
        {
            List<string> condition = new List<string>();

            string query = "select * from ExoFileModel";
            if (!string.IsNullOrWhiteSpace(instrumentserialno))
            {
                // The serial-number filter becomes a join, and its text already contains the WHERE
                // keyword. For that reason it must stay the first condition, and the final
                // assembly below adds no WHERE of its own.
                condition.Add(" LEFT JOIN InstrumentSerialNoModel ON ExoFileModel.FileNameWithoutExtension=InstrumentSerialNoModel.FileNameWithoutExtension where InstrumentSerialNoModel.InstrumentSerialNo LIKE '%" + EscapeSqlValue(instrumentserialno) + "%'");
            }
            if (!string.IsNullOrWhiteSpace(filename))
            {
                // The slash written before the term, together with ESCAPE '/', makes the first
                // character of the search text match literally. Later percent or underscore
                // characters in the text still act as wildcards.
                condition.Add("FileName LIKE '%/" + EscapeSqlValue(filename) + "%' ESCAPE '/'");
            }

            if (!string.IsNullOrWhiteSpace(sitename))
            {
                condition.Add("SiteName LIKE '%/" + EscapeSqlValue(sitename) + "%' ESCAPE '/'");
            }
            if (!string.IsNullOrWhiteSpace(startdate) && !string.IsNullOrWhiteSpace(enddate))
            {
                // Both dates must be present and in MM-dd-yyyy form, or ParseExact throws
                // FormatException; a single date is ignored.
                DateTime startdt = DateTime.ParseExact(startdate, "MM-dd-yyyy", CultureInfo.InvariantCulture);
                DateTime enddt = DateTime.ParseExact(enddate, "MM-dd-yyyy", CultureInfo.InvariantCulture);
                // Rewriting the dates as yyyy-MM-dd makes BETWEEN compare in calendar order, and
                // both end days are included.
                condition.Add("StartDateWithoutTime BETWEEN '" + startdt.ToString("yyyy-MM-dd") + "' AND '" + enddt.ToString("yyyy-MM-dd") + "'");
            }
            if (!string.IsNullOrWhiteSpace(instrumentname))
            {
                condition.Add("InstrumentName LIKE '%" + EscapeSqlValue(instrumentname) + "%'");
            }
            // Without a serial number, the conditions follow a normal WHERE clause and are joined
            // by AND.
            if (condition.Any() && string.IsNullOrWhiteSpace(instrumentserialno))
            {
                query = query + " WHERE " + string.Join(" AND ", condition.ToArray());
            }
            else          
            {
                // This branch also runs when no filter is given at all. The query then becomes
                // "select * from ExoFileModel group by ExoFileModel.ID". With a serial number, the
                // join text comes first, the other conditions follow after AND, and the grouping
                // keeps one row per file despite several serial matches.
                query += string.Join(" AND ", condition.ToArray());
                query += " group by ExoFileModel.ID";
            }
            return DatabaseController.Instance.GetDataFromDB<ExoFileModel>(query);
        }

        public bool IsRecordExists(string filename)
        {
            // Compares against FileNameWithoutExtension, so the name passed in must not carry an
            // extension.
            string query = "select FileNameWithoutExtension from ExoFileModel where FileNameWithoutExtension = '" + EscapeSqlValue(filename) + "'"; 
            if (DatabaseController.Instance.GetDataFromDB<ExoFileModel>(query).Count > 0)
            {
                return true;
            }
            return false;
        }

        public bool DeleteRecordedData(ExoFileModel exoFileModel)
        {
            return DatabaseController.Instance.DeleteItem(exoFileModel);
        }

        public bool IsInstrumentSerialNoExists(string serialNo,string fileName)
        {
            // A serial number counts as existing only when it is paired with the same file name
            // without extension.
            string query = "select InstrumentSerialNo from InstrumentSerialNoModel where InstrumentSerialNo = '" + EscapeSqlValue(serialNo) + "' AND FileNameWithoutExtension = '" + EscapeSqlValue(fileName) + "'";
            if (DatabaseController.Instance.GetDataFromDB<InstrumentSerialNoModel>(query).Count > 0)
            {
                return true;
            }
            return false;
        }

        public int SaveBinDataHeader(FileImportDetailsModel fileImportDetail)
        {
            // Returns the integer from SaveItemNoLock unchanged.
            return DatabaseController.Instance.SaveItemNoLock(fileImportDetail);
        }

        public FileImportDetailsModel GetBinDataHeader(string fileName)
        {
            // Both null and empty names return null without querying.
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }
            string query = "select * from FileImportDetailsModel where FileName = '" + EscapeSqlValue(fileName) + "'";
            var fileImportData = DatabaseController.Instance.GetDataFromDB<FileImportDetailsModel>(query);
            if (fileImportData == null)
            {
                return null;
            }
            return fileImportData.FirstOrDefault();
        }

        public bool DeleteBinDataHeader(string fileName)
        {
            // Looks the header up by name first, so DeleteItem receives the stored row. An unknown
            // name returns false.
            FileImportDetailsModel fileToBeDeleted = GetBinDataHeader(fileName);
            if (fileToBeDeleted == null)
            {
                return false;
            }
            return DatabaseController.Instance.DeleteItem(fileToBeDeleted);
        }

        public UserDetail GetUser(string userId)
        {
            // LIKE without wildcards acts as a match on the whole value, but any percent or
            // underscore in the id still works as a wildcard.
            string query = "select * from UserDetail where UserId like '" + EscapeSqlValue(userId) + "'";
            var userList = DatabaseController.Instance.GetDataFromDB<UserDetail>(query);
            if (userList == null)
            {
                return null;
            }
            return userList.FirstOrDefault();
        }

        public List<UserDetail> GetAllUsersWithoutDefaultUser()
        {
            // Row ID 0 is left out; the preference methods use user id 0 for the default user's
            // row.
            string query = "select * from UserDetail where ID != 0";
            return DatabaseController.Instance.GetDataFromDB<UserDetail>(query);
        }

        public bool SaveUser(UserDetail userDetail)
        {
            // Trims surrounding spaces from UserId before saving; a null UserId throws
            // NullReferenceException here.
            userDetail.UserId = userDetail.UserId.Trim();
            // A preference row is created only when the save reports exactly 1.
            if (DatabaseController.Instance.SaveItemNoLock(userDetail) == 1)
            {
                // New users start with a one-second interval and no last device. The row is keyed
                // by userDetail.ID as the user object holds it after the save.
                UserPreference user = new UserPreference
                {
                    UserId = userDetail.ID,
                    IntervalTime = "00:00:01",
                    LastConnectedDeviceName = string.Empty
                };
                // The result of the preference save is not checked, so true is returned even if
                // that insert fails.
                DatabaseController.Instance.SaveItemNoLock(user);
                return true;
            }
            return false;
        }

        public int SaveDeploymentTemplate(List<CreateDeployTemplateModel> deploymentTemplateList)
        {
            return DatabaseController.Instance.SaveItemsNoLock(deploymentTemplateList);
        }

        public bool IsTemplateNameExists(string templateName)
        {
            // Without wildcards, LIKE compares the whole name, with percent and underscore still
            // acting as wildcards.
            string query = string.Format("select TemplateName from CreateDeployTemplateModel where TemplateName LIKE '{0}'", EscapeSqlValue(templateName));
            if (DatabaseController.Instance.GetDataFromDB<CreateDeployTemplateModel>(query).Count > 0)
            {
                return true;
            }
            return false;
        }

        public List<CreateDeployTemplateModel> GetAllDeploymentTemplateList()
        {

            // The null-conditional operator returns null, rather than throwing, when GetItems
            // gives null.
            var res = DatabaseController.Instance.GetItems<CreateDeployTemplateModel>()?.ToList();
            return res;
        }

        public List<CreateDeployTemplateModel> GetAllTemplateListBasedOnFilter(string templatename, string sitename, string fileprefix)
        {
            List<string> condition = new List<string>();
            string query = "select * from CreateDeployTemplateModel";
            if (!string.IsNullOrWhiteSpace(templatename))
            {
                // Template filters have no ESCAPE clause, so wildcard characters in any term keep
                // their LIKE meaning.
                condition.Add("TemplateName LIKE '%" + EscapeSqlValue(templatename) + "%'");
            }

            if (!string.IsNullOrWhiteSpace(sitename))
            {
                condition.Add("SiteName LIKE '%" + EscapeSqlValue(sitename) + "%'");
            }

            if (!string.IsNullOrWhiteSpace(fileprefix))
            {
                condition.Add("FileNamePrefix LIKE '%" + EscapeSqlValue(fileprefix) + "%'");
            }
            // With no filter, the query returns every template.
            if (condition.Any())
            {
                query = query + " WHERE " + string.Join(" AND ", condition.ToArray());
            }
            return DatabaseController.Instance.GetDataFromDB<CreateDeployTemplateModel>(query);
        }


        public bool UpdateDeploymentTemplate(CreateDeployTemplateModel deploymentTemplateList)
        {
            return DatabaseController.Instance.SaveItem(deploymentTemplateList);
        }

        public bool DeleteDeploymentTemplate(CreateDeployTemplateModel deploymentTemplateList)
        {
            return DatabaseController.Instance.DeleteItem(deploymentTemplateList);
        }

        public bool IsSiteNameExists(string siteName)
        {
            string query = string.Format("Select SiteName from Site where SiteName LIKE '{0}'", EscapeSqlValue(siteName));
            if (DatabaseController.Instance.GetDataFromDB<Site>(query).Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false only when exactly one site matches the name. No match, or two or more
        /// matches, returns true; no ID is returned.
        /// </summary>
        public bool GetSiteIDbySiteName(string siteName)
        {
            string query = string.Format("Select ID from Site where SiteName LIKE '{0}'", EscapeSqlValue(siteName));
            if (DatabaseController.Instance.GetDataFromDB<Site>(query).Count == 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// New sites go through SaveItemsNoLock, while the list overload of UpdateSite uses
        /// SaveItems.
        /// </summary>
        public int SaveSite(List<Site> siteList)
        {
            return DatabaseController.Instance.SaveItemsNoLock(siteList);
        }

        public int UpdateSite(List<Site> site)
        {
            return DatabaseController.Instance.SaveItems(site);
        }

        /// <summary>
        /// The single-site overload returns SaveItem's bool, while the list overload returns
        /// SaveItems' integer.
        /// </summary>
        public bool UpdateSite(Site site)
        {
            return DatabaseController.Instance.SaveItem(site);
        }

        public bool DeleteSite(Site site)
        {
            return DatabaseController.Instance.DeleteItem(site);
        }

        public List<Site> GetSites()
        {
            return DatabaseController.Instance.GetItems<Site>();
        }

        public List<Site> GetAllSiteListBasedOnFilter(string sitename, string sitedescription)
        {
            List<string> condition = new List<string>();
            string query = "select * from Site";
            if (!string.IsNullOrWhiteSpace(sitename))
            {
                // The site name uses the same leading-slash escape as the file filter, and the
                // description filter below does not.
                condition.Add("SiteName LIKE '%/" + EscapeSqlValue(sitename) + "%' ESCAPE '/'");
            }

            if (!string.IsNullOrWhiteSpace(sitedescription))
            {
                condition.Add("SiteDescription LIKE '%" + EscapeSqlValue(sitedescription) + "%'");
            }
            if (condition.Any())
            {
                query = query + " WHERE " + string.Join(" AND ", condition.ToArray());
            }
            return DatabaseController.Instance.GetDataFromDB<Site>(query);
        }
       /// <summary>
       /// Only the ParameterID column is selected, so the other members of the returned mappings
       /// are not filled from this query.
       /// </summary>
       public List<SensorSetParameterMapping> GetMappedParametersbySensorID(int sensorSetID)
        {
            string query = string.Format("SELECT SensorSetParameterMapping.ParameterID FROM 'SensorSetParameterMapping' WHERE SensorSetParameterMapping.SensorSetID = {0}", sensorSetID);
            return DatabaseController.Instance.GetDataFromDB<SensorSetParameterMapping>(query);
        }

    }
}
