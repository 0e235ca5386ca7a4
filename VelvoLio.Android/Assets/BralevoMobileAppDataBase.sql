-- Schema and seed rows of the bundled database asset BralevoMobileAppDataBase.sqlite.
-- The build turns this script into the asset (DatabaseAsset.targets). The tables Site,
-- InstrumentSerialNoModel, ExoFileModel, FileImportDetailsModel and CreateDeployTemplateModel
-- are created by the app itself (DatabaseController).
-- Unit names are the strings the code uses (Utility.ParameterDefaultUnits, UnitConstants);
-- "μ" is the Greek mu (U+03BC), "°" is U+00B0.

CREATE TABLE ParameterListModel (ID INTEGER PRIMARY KEY NOT NULL, ParameterCode INTEGER, ParameterName VARCHAR,
  IsVisible INTEGER, IsMultipleUnitAvailable INTEGER, SelectedUnit VARCHAR, VisibilityOrder INTEGER, IsEditable INTEGER);
CREATE TABLE Units (ID INTEGER PRIMARY KEY NOT NULL, Name VARCHAR);
CREATE TABLE ParameterInfoMaster (ParameterCode INTEGER PRIMARY KEY NOT NULL, ParameterName VARCHAR, PrimaryUnitID INTEGER NOT NULL);
CREATE TABLE ParameterUnitsMapping (ParameterID INTEGER NOT NULL, UnitID INTEGER NOT NULL);
CREATE TABLE SensorSet (SensorSetID INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, SensorSetName VARCHAR, IsVisible INTEGER);
CREATE TABLE SensorSetParameterMapping (ID INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, SensorSetID INTEGER NOT NULL, ParameterID VARCHAR NOT NULL);
CREATE TABLE DefaultPreference (PreferenceKey VARCHAR PRIMARY KEY NOT NULL, PreferenceValue VARCHAR);
CREATE TABLE UserDetail (ID INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, UserId VARCHAR UNIQUE, UserName VARCHAR, EmailId VARCHAR, Password VARCHAR);
CREATE TABLE UserPreference (ID INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, UserId INTEGER, IntervalTime VARCHAR, LastConnectedDeviceName VARCHAR);

INSERT INTO DefaultPreference (PreferenceKey, PreferenceValue) VALUES
  ('SelectedCSVDelimitingChar', 'COMMA (,)'),
  ('SelectedCSVExportType', 'With Header'),
  ('IntervalTime', '00:00:01');

-- ID 0 is the default user (DBController.GetAllUsersWithoutDefaultUser leaves it out).
INSERT INTO UserDetail (ID, UserId, UserName, EmailId, Password) VALUES (0, 'Default User', 'Default User', NULL, NULL);
INSERT INTO UserPreference (UserId, IntervalTime, LastConnectedDeviceName) VALUES (0, '00:00:01', '');

INSERT INTO Units (ID, Name) VALUES
  (1, 'pH'),
  (2, 'mV'),
  (3, '% Sat'),
  (4, 'mg/L'),
  (5, '°C'),
  (6, '°F'),
  (7, 'K'),
  (8, 'mmhg'),
  (9, 'MBARS'),
  (10, 'INHG'),
  (11, 'PSI'),
  (12, 'KPA'),
  (13, 'ATM'),
  (14, 'μs/cm'),
  (15, 'ms/cm'),
  (16, 'psu'),
  (17, 'ppt'),
  (18, 'FNU'),
  (19, 'NTU'),
  (20, 'g/L'),
  (21, 'Volts'),
  (22, 'RFU'),
  (23, 'QSU'),
  (24, 'ppb'),
  (25, '% EU'),
  (26, '% Local'),
  (27, 'ohms-cm'),
  (28, 'kohms-cm'),
  (29, 'mohms-cm'),
  (30, 'kg/m³'),
  (31, 'psi a'),
  (32, 'Bars'),
  (33, 'm'),
  (34, 'ft');

-- Every code the sonde reports, plus the derived codes 93, 97, 98 and 65.
INSERT INTO ParameterInfoMaster (ParameterCode, ParameterName, PrimaryUnitID) VALUES
  (14, 'Temperature', 5),
  (18, 'Conductivity', 14),
  (93, 'Resistivity', 27),
  (19, 'Salinity', 16),
  (97, 'Sigma', 30),
  (98, 'Sigma-T', 30),
  (9, 'ODO Saturation', 3),
  (79, 'ODO Local Saturation', 26),
  (65, 'ODO Local B', 25),
  (10, 'ODO Concentration', 4),
  (21, 'Turbidity', 18),
  (22, 'TSS', 4),
  (46, 'fDOM RFU', 22),
  (55, 'fDOM QSU', 23),
  (3, 'pH', 1),
  (4, 'pH mV', 2),
  (6, 'ORP', 2),
  (35, 'Pressure', 31),
  (36, 'Depth', 33),
  (16, 'Barometer', 8),
  (41, 'Battery', 21),
  (39, 'Wiper Position', 21);

-- SelectedUnit starts as the primary unit, so no unit conversion is needed until the user picks another.
INSERT INTO ParameterListModel (ID, ParameterCode, ParameterName, IsVisible, IsMultipleUnitAvailable, SelectedUnit, VisibilityOrder, IsEditable) VALUES
  (1, 14, 'Temperature', 1, 1, '°C', 1, 1),
  (2, 18, 'Conductivity', 1, 1, 'μs/cm', 2, 1),
  (3, 93, 'Resistivity', 1, 1, 'ohms-cm', 3, 1),
  (4, 19, 'Salinity', 1, 1, 'psu', 4, 1),
  (5, 97, 'Sigma', 1, 0, 'kg/m³', 5, 1),
  (6, 98, 'Sigma-T', 1, 0, 'kg/m³', 6, 1),
  (7, 9, 'ODO Saturation', 1, 0, '% Sat', 7, 1),
  (8, 79, 'ODO Local Saturation', 1, 0, '% Local', 8, 1),
  (9, 65, 'ODO Local B', 1, 0, '% EU', 9, 1),
  (10, 10, 'ODO Concentration', 1, 0, 'mg/L', 10, 1),
  (11, 21, 'Turbidity', 1, 1, 'FNU', 11, 1),
  (12, 22, 'TSS', 1, 1, 'mg/L', 12, 1),
  (13, 46, 'fDOM RFU', 1, 0, 'RFU', 13, 1),
  (14, 55, 'fDOM QSU', 1, 1, 'QSU', 14, 1),
  (15, 3, 'pH', 1, 0, 'pH', 15, 1),
  (16, 4, 'pH mV', 1, 0, 'mV', 16, 1),
  (17, 6, 'ORP', 1, 0, 'mV', 17, 1),
  (18, 35, 'Pressure', 1, 1, 'psi a', 18, 1),
  (19, 36, 'Depth', 1, 1, 'm', 19, 1),
  (20, 16, 'Barometer', 1, 1, 'mmhg', 20, 1),
  (21, 41, 'Battery', 1, 0, 'Volts', 21, 1),
  (22, 39, 'Wiper Position', 1, 0, 'Volts', 22, 1);

-- ParameterID is the parameter code. Each code maps to its primary unit and its alternatives.
INSERT INTO ParameterUnitsMapping (ParameterID, UnitID) VALUES
  (14, 5), (14, 6), (14, 7),
  (18, 14), (18, 15),
  (93, 27), (93, 28), (93, 29),
  (19, 16), (19, 17),
  (97, 30),
  (98, 30),
  (9, 3),
  (79, 26),
  (65, 25),
  (10, 4),
  (21, 18), (21, 19),
  (22, 4), (22, 20),
  (46, 22),
  (55, 23), (55, 24),
  (3, 1),
  (4, 2),
  (6, 2),
  (35, 31), (35, 32),
  (36, 33), (36, 34),
  (16, 8), (16, 9), (16, 10), (16, 11), (16, 12), (16, 13),
  (41, 21),
  (39, 21);

INSERT INTO SensorSet (SensorSetID, SensorSetName, IsVisible) VALUES
  (1, 'Sonde', 1),
  (2, 'Conductivity/Temperature', 1),
  (3, 'ODO', 1),
  (4, 'Turbidity', 1),
  (5, 'fDOM', 1),
  (6, 'pH/ORP', 1),
  (7, 'Depth', 1),
  (8, 'Wiper', 1);

-- ParameterID holds ';'-separated parameter codes.
INSERT INTO SensorSetParameterMapping (SensorSetID, ParameterID) VALUES
  (1, '16;41'),
  (2, '14;18;19;93;97;98'),
  (3, '9;10;79;65'),
  (4, '21;22'),
  (5, '46;55'),
  (6, '3;4;6'),
  (7, '35;36'),
  (8, '39');
