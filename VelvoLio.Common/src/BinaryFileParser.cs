/*
 * Reads a binary log file through the injected export service, cuts its bytes into CRC-checked
 * records and groups those records into sessions. Parse scans the whole buffer with
 * SplitByteDataByRecord, which resynchronises byte by byte on the sync block. GetRevision only
 * looks for a record at offset zero through GetFirstRecord. Both feed CreateSessions, which opens
 * a session at each ESL-type record, decodes it as the data type record, and attaches the data,
 * site and chained records that follow. The data type record supplies the parameter count, codes,
 * serial numbers and revision used to decode every later data and site record in its session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelvoLio.Interfaces;
using VelvoLio.Models.BinaryFile;
using VelvoLio.Models.Domain.Common;

namespace VelvoLio.Common
{
    /// <summary>
    /// BinaryFileParser
    /// </summary>
    public class BinaryFileParser
    {
        private readonly IExport fileService;
        private readonly string binaryFileAbsolutePath;
        /// <summary>
        /// Holds the bytes of the most recent read; each call to GetRevision or Parse reads the
        /// file again and replaces it, so nothing else carries over between calls.
        /// </summary>
        private byte[] bytesData;

        /// <summary>
        /// Constructor of BinaryFileParser
        /// </summary>
        /// <param name="binaryFileAbsolutePath">Binary file absolute path</param>
        /// <param name="fileService">File service object</param>
        public BinaryFileParser(string binaryFileAbsolutePath, IExport fileService)
        {
            // No validation happens here; Parse rejects a blank path or missing service before
            // reading, while GetRevision passes them straight to the service.
            this.binaryFileAbsolutePath = binaryFileAbsolutePath;
            this.fileService = fileService;
        }

        /// <summary>
        /// Get revision
        /// </summary>
        /// <returns>Revision string</returns>
        public string GetRevision()
        {
            // Only a record at the very start of the buffer is considered, so the revision comes
            // from the file's first record and the rest of the file is not scanned.
            this.bytesData = this.fileService.ReadAllBytes(this.binaryFileAbsolutePath);

            IEnumerable<IEnumerable<byte>> records = this.GetFirstRecord(this.bytesData);
            if (records != null)
            {
                // When that first record is an ESL-type record with a valid CRC, its one-record
                // list yields exactly one session, whose revision is the revision byte as decimal
                // text, e.g. byte 5 becomes "5".
                IList<Session> sessions = this.CreateSessions(records);
                if (sessions != null && sessions.Count > 0)
                {
                    return sessions[0].DataTypeRecord.Revision;
                }
            }
            else
            {
                return "ERROR";
            }

            // Reached when the file is empty or too short, does not start with a sync block, fails
            // its CRC, or starts with a record of another type; all give the same "ERROR" as a
            // null buffer.
            return "ERROR";
        }

        /// <summary>
        /// Parse binary file.
        /// </summary>
        /// <returns>Binary file info has all the parsed info</returns>
        public BinaryFileInfo Parse()
        {
            // Any null, empty or whitespace-only path, or a missing service, throws
            // ArgumentException before the file is touched.
            if (string.IsNullOrEmpty(this.binaryFileAbsolutePath) ||
                string.IsNullOrWhiteSpace(this.binaryFileAbsolutePath) ||
                this.fileService == null)
            {
                throw new ArgumentException("BinaryFileParser is not initilaized properly");
            }

            this.bytesData = this.fileService.ReadAllBytes(this.binaryFileAbsolutePath);
            // Walks the whole buffer, collecting every CRC-valid record and skipping bytes up to
            // the next sync block wherever the data is damaged.
            IEnumerable<IEnumerable<byte>> records = this.SplitByteDataByRecord(this.bytesData);

            // A buffer with no usable ESL record gives an empty session list; Sessions is null
            // only when the service returned no bytes at all.
            IList<Session> sessions = this.CreateSessions(records);

            return new BinaryFileInfo() { FileFullPath = this.binaryFileAbsolutePath, Sessions = sessions };
        }

        /// <summary>
        /// Checks a byte pair against the sync block with its two bytes swapped: firstByte must
        /// equal element 1 and secondByte element 0.
        /// </summary>
        private bool IsSyncBytes(byte firstByte, byte secondByte)
        {
            IList<byte> syncBlock = BinaryFileFormat.GetSyncBlock();

            if (firstByte == syncBlock[1] && secondByte == syncBlock[0])
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Tries to cut one record at offset zero and returns a list holding at most that record;
        /// when the data does not begin with a sync block, the forward scan below stops at the next
        /// sync position but adds nothing, so the list comes back empty.
        /// </summary>
        private IEnumerable<IEnumerable<byte>> GetFirstRecord(IEnumerable<byte> data)
        {
            if (data == null)
            {
                return null;
            }

            var lstRecords = new List<IList<byte>>();
            int currentIndex = 0;
            if (currentIndex == data.Count())
            {
                return lstRecords;
            }

            // A header is the sync block, record type and length field; the >= check below means
            // the buffer must hold at least one byte more than a bare header.
            int minRecordLength = BinaryFileFormat.SyncBlockLength + BinaryFileFormat.RecordTypeLength + BinaryFileFormat.DataLength;
            if (currentIndex + minRecordLength >= data.Count())
            {
                return lstRecords;
            }

            if (BinaryFileFormat.IsSyncBlock(this.GetSyncBlock(data, currentIndex)))
            {
                // The length field is a signed little-endian short: bytes 0x0A 0x00 give 10, while
                // 0x00 0x80 give -32768 and end the attempt.
                short recordDataLength = this.GetDataLength(data, currentIndex);
                if (recordDataLength < 0)
                {
                    return lstRecords;
                }

                // With a data length of 10, the record covers the header, 10 data bytes and the
                // CRC; a record that would run past the buffer end is not taken.
                int recordLength = this.GetRecordLength(recordDataLength);
                if (currentIndex + recordLength > data.Count())
                {
                    return lstRecords;
                }

                // The CRC sits in the last bytes of the record, stored little-endian, and covers
                // everything before it, sync block and header included.
                short crcValue = data.Skip(currentIndex + (recordLength - BinaryFileFormat.CrcLength))
                    .Take(BinaryFileFormat.CrcLength)
                    .ToShortFromLittleEndian();
                IEnumerable<byte> packetData = data.Skip(currentIndex).Take(recordLength - BinaryFileFormat.CrcLength);

                // A record failing its CRC is dropped, yet the index still moves past its full
                // declared length.
                if (this.CalculateCRCAndCompare(packetData, crcValue))
                {
                    lstRecords.Add(data.Skip(currentIndex).Take(recordLength).ToList());
                }

                currentIndex += recordLength;
            }
            else
            {
                // Move to next index
                currentIndex++;

                for (; currentIndex != data.Count(); currentIndex++)
                {
                    if (currentIndex + minRecordLength >= data.Count())
                    {
                        return lstRecords;
                    }

                    if (BinaryFileFormat.IsSyncBlock(this.GetSyncBlock(data, currentIndex)))
                    {
                        break;
                    }
                }
            }

            return lstRecords;
        }

        /// <summary>
        /// Scans the entire buffer and returns every record whose sync block, length and CRC check
        /// out, in file order; it stops at the first header that cannot fit or the first record
        /// that would run past the end, keeping what was found so far.
        /// </summary>
        private IEnumerable<IEnumerable<byte>> SplitByteDataByRecord(IEnumerable<byte> data)
        {
            if (data == null)
            {
                return null;
            }

            var lstRecords = new List<IList<byte>>();
            int currentIndex = 0;
            while (currentIndex != data.Count())
            {
                int minRecordLength = BinaryFileFormat.SyncBlockLength + BinaryFileFormat.RecordTypeLength + BinaryFileFormat.DataLength;
                if (currentIndex + minRecordLength >= data.Count())
                {
                    return lstRecords;
                }

                if (BinaryFileFormat.IsSyncBlock(this.GetSyncBlock(data, currentIndex)))
                {
                    short recordDataLength = this.GetDataLength(data, currentIndex);
                    // A negative length cannot describe a record, so the scan steps one byte and
                    // tries to resynchronise instead of stopping.
                    if (recordDataLength < 0)
                    {
                        // Invalid length, move to next index
                        currentIndex++;
                        continue;
                    }

                    int recordLength = this.GetRecordLength(recordDataLength);
                    if (currentIndex + recordLength > data.Count())
                    {
                        // A truncated final record ends the scan; records found earlier are still
                        // returned.
                        return lstRecords;
                    }

                    short crcValue = data.Skip(currentIndex + (recordLength - BinaryFileFormat.CrcLength))
                        .Take(BinaryFileFormat.CrcLength)
                        .ToShortFromLittleEndian();
                    IEnumerable<byte> packetData = data.Skip(currentIndex).Take(recordLength - BinaryFileFormat.CrcLength);

                    if (this.CalculateCRCAndCompare(packetData, crcValue))
                    {
                        lstRecords.Add(data.Skip(currentIndex).Take(recordLength).ToList());
                    }

                    // Jumping by the full length, whether or not the CRC matched, keeps a sync
                    // pattern inside a record's data from being read as the start of a new record.
                    currentIndex += recordLength;
                }
                else
                {
                    // Move to next index
                    currentIndex++;

                    // Steps forward one byte at a time until a sync block is found, leaving
                    // currentIndex on it for the next pass of the outer loop, or returns once too
                    // few bytes remain for a header.
                    for (; currentIndex != data.Count();  currentIndex++)
                    {
                        if (currentIndex + minRecordLength >= data.Count())
                        {
                            return lstRecords;
                        }
                        
                        if (BinaryFileFormat.IsSyncBlock(this.GetSyncBlock(data, currentIndex)))
                        {
                            break;
                        }
                    }
                }
            }

            return lstRecords;
        }

        /// <summary>
        /// crcValue is the short read from the record, widened to int, and the computed short is
        /// widened the same way, so equal bit patterns compare equal even when the top bit is set.
        /// </summary>
        private bool CalculateCRCAndCompare(IEnumerable<byte> data, int crcValue)
        {
            // CRC16 value calculation is in BigEndian byte order.
            // Correct calculated value.
            short calcValue = CalculateCrc.Instance.Calculate(data.ToArray()).ToShortFromBigEndian();

            return crcValue == calcValue;
        }

        /// <summary>
        /// Total bytes on disk for one record: header, data of the declared length, then the CRC;
        /// callers pass only non-negative lengths.
        /// </summary>
        private int GetRecordLength(short recordDataLength)
        {
            return BinaryFileFormat.SyncBlockLength +
                BinaryFileFormat.RecordTypeLength +
                BinaryFileFormat.DataLength +
                recordDataLength +
                BinaryFileFormat.CrcLength;
        }

        /// <summary>
        /// Reads the two bytes right after the sync block and record type as a little-endian short.
        /// </summary>
        private short GetDataLength(IEnumerable<byte> data, int currentIndex)
        {
            return data.Skip(currentIndex + BinaryFileFormat.SyncBlockLength + BinaryFileFormat.RecordTypeLength)
                .Take(2)
                .ToShortFromLittleEndian();
        }

        /// <summary>
        /// Returns a lazy slice of sync-block length at the index for BinaryFileFormat.IsSyncBlock
        /// to test.
        /// </summary>
        private IEnumerable<byte> GetSyncBlock(IEnumerable<byte> data, int currentIndex)
        {
            return data.Skip(currentIndex).Take(BinaryFileFormat.SyncBlockLength);
        }

        /// <summary>
        /// Each session starts at an ESL-type record and gathers the records after it; records
        /// before the first ESL record are skipped, a null list gives null and an empty list gives
        /// an empty result.
        /// </summary>
        private IList<Session> CreateSessions(IEnumerable<IEnumerable<byte>> records)
        {
            if (records == null)
            {
                return null;
            }

            var lstSessions = new List<Session>();

            int index = 0;
            while (index != records.Count())
            {
                var session = new Session();
                // The record type is the first byte after the sync block.
                byte recordId = records.ElementAt(index).Skip(BinaryFileFormat.SyncBlockLength).Take(BinaryFileFormat.RecordTypeLength).First();

                // Skip data records
                while (recordId != (byte)RecordType.RecordTypeEsl)
                {
                    index++;

                    // Leftover records with no ESL record after them produce no further session.
                    if (index == records.Count())
                    {
                        return lstSessions;
                    }

                    recordId = records.ElementAt(index)
                            .Skip(BinaryFileFormat.SyncBlockLength)
                            .Take(BinaryFileFormat.RecordTypeLength)
                            .First();
                }

                var dataTypeRecord = records.ElementAt(index);
                int recordPartLength = BinaryFileFormat.SyncBlockLength + BinaryFileFormat.RecordTypeLength + BinaryFileFormat.DataLength;
                // The first data byte is the data type id, which data records are matched against
                // below.
                byte dataTypeRecordId = dataTypeRecord.Skip(recordPartLength)
                    .Take(BinaryFileFormat.RecordIdLength)
                    .First();
                session.DataTypeRecord = this.CreateDataTypeRecord(dataTypeRecord);
                index++;

                // index and innerIndex advance together: each branch that stays in the loop
                // increments index once, and the loop body reads the record at index.
                for (int innerIndex = index; innerIndex < records.Count(); innerIndex++)
                {
                    var record = records.ElementAt(index);
                    // The byte at offset 5 is compared with the session's data type id, and the
                    // byte at offset 2 with the record types.
                    byte recordLength = record.Skip(5).Take(1).First();
                    byte recType = record.Skip(2).Take(1).First();

                    // Rec Type - 1 - data
                    if (recType == (byte)RecordType.RecordTypeData && recordLength == dataTypeRecordId)
                    {
                        // Validate data record
                        if (this.IsValidDataRecord(record.Count(), session.DataTypeRecord.ParametersCount))
                        {
                            // Runs only for records whose total length equals the length implied
                            // by the session's parameter count; other data records are passed over
                            // without error.
                            session.DataRecords.Add(this.CreateDataRecord(record, session.DataTypeRecord, session.DataTypeRecord.Revision));
                        }

                        index++;
                    }

                    // Rec Type - 2 - site info
                    else if (recType == (byte)RecordType.RecordTypeSite)
                    {
                        // A later site record in the same session replaces an earlier one.
                        session.SiteInfo = this.CreateSiteInfo(records.ElementAt(index), session.DataTypeRecord.Revision);
                        index++;
                    }

                    // Rec Type - 0 - chained data
                    else if (recType == (byte)RecordType.RecordTypeChain)
                    {
                        // A chain record carrying this session's id is treated as part of the
                        // session; one with any other id closes it.
                        if (recordLength == session.DataTypeRecord.Id)
                        {
                            index++;
                            continue;
                        }

                        // next session begin
                        lstSessions.Add(session);
                        // index stays on the chain record, so the outer loop restarts there, finds
                        // it is not an ESL record and skips ahead; since index is not at the end,
                        // the check below does not add this session again.
                        break;
                    }
                    else
                    {
                        // Any other type, including another ESL record, is skipped and stays
                        // inside the current session instead of opening a new one.
                        index++;
                    }
                }

                // Adds the session that ran to the end of the list; sessions closed by a chain
                // record were added before the break.
                if (index == records.Count())
                {
                    lstSessions.Add(session);
                }
            }

            return lstSessions;
        }

        /// <summary>
        /// Decodes an ESL record's data part: id, revision, parameter count, logging interval and
        /// sensor count, then one device block per sensor and one parameter code entry per
        /// parameter. Device blocks become PortInfo entries, and the code entries build the
        /// order-to-code and order-to-serial maps that CreateDataRecord looks up by sequence
        /// number.
        /// </summary>
        private DataTypeRecord CreateDataTypeRecord(IEnumerable<byte> data)
        {
            IEnumerable<byte> dataPart = this.GetDataPartFromRecord(data);

            DataTypeRecord dataTypeRecord = new DataTypeRecord()
            {
                Id = dataPart.ElementAt(0),
                Revision = dataPart.ElementAt(1).ToString(),
                ParametersCount = dataPart.ElementAt(2)
            };

            int index = 0;
            dataTypeRecord.Id = dataPart.ElementAt(index);
            index += BinaryFileFormat.RecordIdLength;

            // The revision is the byte's decimal text, e.g. byte 4 gives "4", which the version
            // checks later turn back into a number with Convert.ToInt16.
            dataTypeRecord.Revision = dataPart.ElementAt(index).ToString();
            index += BinaryFileFormat.RevisionLength;

            dataTypeRecord.ParametersCount = dataPart.ElementAt(index);
            index += BinaryFileFormat.ParamsCountLength;

            dataTypeRecord.LoggingInterval = dataPart.Skip(index)
                .Take(BinaryFileFormat.LoggingIntervalLength)
                .ToFloatFromLittleEndian();
            index += BinaryFileFormat.LoggingIntervalLength;

            dataTypeRecord.SensorsCount = dataPart.ElementAt(index);
            index += BinaryFileFormat.SensorsCountLength;

            // Device blocks follow back to back, DeviceInfoLength bytes each; index is left at
            // their start, so the parameter codes are found below by adding their total size.
            var deviceDatas = dataPart.Skip(index)
                .Take(BinaryFileFormat.DeviceInfoLength * dataTypeRecord.SensorsCount);
            var deviceDataList = new List<List<byte>>();
            var portInfoList = new List<PortInfo>();

            for (int i = 0; i < dataTypeRecord.SensorsCount; i++)
            {
                deviceDataList.Add(deviceDatas.Skip(i * BinaryFileFormat.DeviceInfoLength).Take(BinaryFileFormat.DeviceInfoLength).ToList());
            }

            // Sequence numbers count ports from 1 in file order.
            short portSno = 1;
            foreach (var list in deviceDataList)
            {
                // Each block holds a port number byte, product, model and submodel shorts, a port
                // count byte, three software and two hardware version shorts, an ASCII serial
                // number, the device address and an ASCII PCB serial number; shorts are
                // little-endian and kept as decimal text.
                var localIndex = 0;
                var portInfo = new PortInfo()
                {
                    PortNumber = list.ElementAt(localIndex).ToString(),
                    SequenceNumber = portSno++
                };

                localIndex++;

                var productInfo = new ProductInfo
                {
                    Product = list.Skip(localIndex).Take(BinaryFileFormat.LengthTwo)
                        .ToShortFromLittleEndian().ToString()
                };
                localIndex += BinaryFileFormat.LengthTwo;
                productInfo.Model = list.Skip(localIndex).Take(BinaryFileFormat.LengthTwo)
                    .ToShortFromLittleEndian().ToString();
                localIndex += BinaryFileFormat.LengthTwo;
                productInfo.SubModel = list.Skip(localIndex).Take(BinaryFileFormat.LengthTwo)
                    .ToShortFromLittleEndian().ToString();
                localIndex += BinaryFileFormat.LengthTwo;
                productInfo.PortsCount = (short)list.ElementAt(localIndex);
                localIndex++;

                portInfo.DeviceInfo.ProductVersion = productInfo;

                var softwareInfo = new SoftwareInfo();
                softwareInfo.Major = list.Skip(localIndex).Take(BinaryFileFormat.LengthTwo)
                    .ToShortFromLittleEndian().ToString();
                localIndex += BinaryFileFormat.LengthTwo;
                softwareInfo.Minor = list.Skip(localIndex).Take(BinaryFileFormat.LengthTwo)
                    .ToShortFromLittleEndian().ToString();
                localIndex += BinaryFileFormat.LengthTwo;
                softwareInfo.SubMinor = list.Skip(localIndex).Take(BinaryFileFormat.LengthTwo)
                    .ToShortFromLittleEndian().ToString();
                localIndex += BinaryFileFormat.LengthTwo;

                portInfo.DeviceInfo.SoftwareVersion = softwareInfo;

                var hardwareInfo = new HardwareInfo();
                hardwareInfo.Major = list.Skip(localIndex).Take(BinaryFileFormat.LengthTwo)
                    .ToShortFromLittleEndian().ToString();
                localIndex += BinaryFileFormat.LengthTwo;
                hardwareInfo.Minor = list.Skip(localIndex).Take(BinaryFileFormat.LengthTwo)
                    .ToShortFromLittleEndian().ToString();
                localIndex += BinaryFileFormat.LengthTwo;

                portInfo.DeviceInfo.HardwareVersion = hardwareInfo;

                portInfo.SerialNumber = System.Text.Encoding.ASCII.GetString(
                    list.Skip(localIndex).Take(BinaryFileFormat.SerialNumberLength).ToArray());
                localIndex += BinaryFileFormat.SerialNumberLength;
                // The address bytes are reversed, so 0x01 0x02 0x03 in the file become 0x03 0x02
                // 0x01.
                portInfo.Address = list.Skip(localIndex)
                    .Take(BinaryFileFormat.DeviceAddressLenght).Reverse().ToArray();
                localIndex += BinaryFileFormat.DeviceAddressLenght;
                portInfo.PcbSerialNumber = System.Text.Encoding.ASCII.GetString(
                    list.Skip(localIndex).Take(BinaryFileFormat.PcbSerialNumberLength).ToArray());
                localIndex += BinaryFileFormat.PcbSerialNumberLength;

                portInfoList.Add(portInfo);
            }

            // Parameter codes start right after the last device block; each entry is a port number
            // byte followed by a little-endian code, e.g. 0x02 0x0A 0x00 ties code 10 to port "2".
            var paramsDatas = dataPart.Skip(index + (BinaryFileFormat.DeviceInfoLength * dataTypeRecord.SensorsCount))
                .Take(3 * dataTypeRecord.ParametersCount);
            var paramsData = new List<List<byte>>();
            for (int i = 0; i < dataTypeRecord.ParametersCount; i++)
            {
                paramsData.Add(paramsDatas.Skip(i * BinaryFileFormat.PortParameterCodeLength).Take(BinaryFileFormat.PortParameterCodeLength).ToList());
            }

            short orderNo = 1;
            foreach (List<byte> paramCode in paramsData)
            {
                // Ports are matched by the text of their number; if no port has it, First throws
                // InvalidOperationException, and if several do, the earliest is used.
                PortInfo foundPort = portInfoList.First(a => a.PortNumber == paramCode.ElementAt(0).ToString());
                var code = paramCode.Skip(1).Take(2).ToShortFromLittleEndian();
                foundPort.ParametersCode.Add(code);
                // orderNo runs from 1 to ParametersCount, giving the sequence keys that
                // CreateDataRecord uses for each value.
                dataTypeRecord.ParametersOrderAndCode.Add(orderNo, code);
                dataTypeRecord.ParametersOrderAndSerialNumber.Add(orderNo, foundPort.SerialNumber);
                orderNo++;
            }

            dataTypeRecord.PortDetails = portInfoList;

            return dataTypeRecord;
        }

        /// <summary>
        /// Decodes a site record's data part: an id byte, then sonde id, user id, site name and
        /// template name as fixed-length UTF-16 text, a timezone field, and from revision 5 an
        /// averaging mode byte.
        /// </summary>
        private SiteInfo CreateSiteInfo(IEnumerable<byte> data, string sessionRevision)
        {
            IEnumerable<byte> dataPart = this.GetDataPartFromRecord(data);

            var index = 0;
            var siteInfo = new SiteInfo { Id = dataPart.ElementAt(index) };
            index++;

            siteInfo.SondeId = System.Text.Encoding.Unicode.GetString(dataPart.Skip(index).Take(BinaryFileFormat.SondeIdLength).ToArray());
            index += BinaryFileFormat.SondeIdLength;

            siteInfo.UserId = System.Text.Encoding.Unicode.GetString(dataPart.Skip(index).Take(BinaryFileFormat.UserIdLength).ToArray());
            index += BinaryFileFormat.UserIdLength;

            // Only the site name has trailing NUL characters trimmed; the other strings keep any
            // padding.
            siteInfo.SiteName = System.Text.Encoding.Unicode.GetString(dataPart.Skip(index).Take(BinaryFileFormat.SiteInfoLength).ToArray()).TrimEnd('\0');
            index += BinaryFileFormat.SiteInfoLength;

            siteInfo.TemplateName = System.Text.Encoding.Unicode.GetString(dataPart.Skip(index).Take(BinaryFileFormat.TemplateLength).ToArray());
            index += BinaryFileFormat.TemplateLength;

            // The timezone bytes are stepped over without being read.
            index += BinaryFileFormat.TimezoneLength;

            // The revision is decimal text from the data type record; for "4" or lower the
            // averaging mode byte is not read and AveragingMode is left unset.
            if (Convert.ToInt16(sessionRevision) >= 5) // Version 5 and later
            {
                byte averagingModeData = dataPart.Skip(index).ElementAt(0);
                siteInfo.AveragingMode = this.GetAveragingMode(averagingModeData);
            }

            return siteInfo;
        }

        /// <summary>
        /// Maps bytes 0 to 3 to the four averaging modes; any other byte gives Invalid.
        /// </summary>
        private AveragingMode GetAveragingMode(byte averagingModeData)
        {
            AveragingMode enumValue = AveragingMode.Invalid;

            switch (averagingModeData)
            {
                case 0x00:
                    enumValue = AveragingMode.SampleAndHold;
                    break;

                case 0x01:
                    enumValue = AveragingMode.MaxMin;
                    break;

                case 0x02:
                    enumValue = AveragingMode.AverageMinMax;
                    break;

                case 0x03:
                    enumValue = AveragingMode.Median;
                    break;
            }

            return enumValue;
        }

        /// <summary>
        /// Decodes a data record's data part: record id at 0, seconds since the Unix epoch at 1 to
        /// 4, milliseconds at 5 and 6, index at 7 to 10, fault status at 11 to 14, then one
        /// little-endian float per parameter from 15; returns null when either argument is null.
        /// </summary>
        private DataRecord CreateDataRecord(IEnumerable<byte> data, DataTypeRecord dataTypeRecord, string sessionRevision)
        {
            if (data == null || dataTypeRecord == null)
            {
                return null;
            }

            IEnumerable<byte> dataPart = this.GetDataPartFromRecord(data);

            var dataRecord = new DataRecord
            {
                RecordId = dataPart.ElementAt(0),
                Index = dataPart.Skip(7).Take(4).ToUintFromLittleEndian(),
                SondeFaultStatus = dataPart.Skip(11).Take(4).ToIntFromLittleEndian()
            };

            int timestamp = dataPart.Skip(1).Take(4).ToIntFromLittleEndian();
            var dateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            dateTime = dateTime.AddSeconds(timestamp);

            // From revision 4 the short at offset 5 is added as milliseconds: timestamp 60 with
            // value 250 gives 00:01:00.250 UTC on the epoch day; earlier revisions give whole
            // seconds.
            if (Convert.ToInt16(sessionRevision) >= 4) // Version 4 and later
            {
                var hundredsMilliseconds = dataPart.Skip(5).Take(2).ToShortFromLittleEndian();
                dateTime = dateTime.AddMilliseconds(hundredsMilliseconds);
            }

            dataRecord.TimeStamp = dateTime;

            // Values come in the same order as the parameter codes, so value i gets sequence i+1
            // and the code and serial number stored under that key.
            var dataValues = dataPart.Skip(15).Take(BinaryFileFormat.ParamValueLength * dataTypeRecord.ParametersCount);
            short paramSequence = 1;

            for (int i = 0; i < dataTypeRecord.ParametersCount; i++)
            {
                var dataValue = dataValues.Skip(i * BinaryFileFormat.ParamValueLength).Take(BinaryFileFormat.ParamValueLength);

                // Keys 1 to ParametersCount always exist because CreateDataTypeRecord added one
                // per parameter using the same count; First would throw for a missing key.
                var parameterInfo = new ParameterInfo
                {
                    Code = dataTypeRecord.ParametersOrderAndCode.First(a => a.Key == paramSequence).Value,
                    Value = dataValue.ToFloatFromLittleEndian(),
                    Sequence = paramSequence,
                    SerialNumber = dataTypeRecord.ParametersOrderAndSerialNumber.First(a => a.Key == paramSequence).Value
                };

                dataRecord.ParametersInfo.Add(parameterInfo);
                paramSequence += 1;
            }

            return dataRecord;
        }

        /// <summary>
        /// Compares the whole record length, header and CRC included, with the length
        /// BinaryFileFormat computes for that many parameters.
        /// </summary>
        private bool IsValidDataRecord(int recordLength, int parametersCount)
        {
            int expectedRecordLength = BinaryFileFormat.RecordLength(BinaryFileFormat.DataRecordLength(parametersCount));
            return recordLength == expectedRecordLength;
        }

        /// <summary>
        /// Returns the bytes after the header up to the declared data length, leaving out the sync
        /// block, type, length field and CRC, as a lazy sequence over the record.
        /// </summary>
        private IEnumerable<byte> GetDataPartFromRecord(IEnumerable<byte> record)
        {
            int index = BinaryFileFormat.SyncBlockLength + BinaryFileFormat.RecordTypeLength;
            IEnumerable<byte> dataLength = record.Skip(index).Take(BinaryFileFormat.DataLength);
            index += BinaryFileFormat.DataLength;
            short length = dataLength.ToShortFromLittleEndian();
            return record.Skip(index).Take(length);
        }
    }
}
