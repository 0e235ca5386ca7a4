/*
 * Fixes the byte lengths of each field in the binary log format and offers two helpers built on
 * them. One recognises a record's two-byte sync marker. The other sizes a whole record or a data
 * record's body. RecordType and TimeZone give names to the byte codes used in these records.
 */
using System.Collections.Generic;
using System.Linq;

namespace VelvoLio.Models.BinaryFile
{
    public static class BinaryFileFormat
    {
        /// <summary>
        /// Returns a new list on each call, so a caller that changes it does not affect later
        /// calls.
        /// </summary>
        public static IList<byte> GetSyncBlock() => new List<byte> { 0xDE, 0XAD };

        /// <summary>
        /// The bytes are compared in reverse order of GetSyncBlock, so a match needs 0xAD first and
        /// then 0xDE. Only the first two elements are read, and a sequence shorter than two makes
        /// ElementAt throw.
        /// </summary>
        public static bool IsSyncBlock(IEnumerable<byte> toCompare)
        {
            var syncBlock = GetSyncBlock();

            return toCompare.ElementAt(0) == syncBlock[1]
                    && toCompare.ElementAt(1) == syncBlock[0];
        }

        /// <summary>
        /// Total is dataFieldValue + 7 (sync 2, type 1, data length 2, CRC 2), so a data field of
        /// 10 gives a record of 17 bytes.
        /// </summary>
        public static int RecordLength(int dataFieldValue) => SyncBlockLength + RecordTypeLength + DataLength + dataFieldValue + CrcLength;

        /// <summary>
        /// Fixed part is 15 bytes (1+4+2+4+4), plus 4 per parameter, so 3 parameters give 27.
        /// </summary>
        public static int DataRecordLength(int parametersCount) => RecordIdLength + TimeStampLength + TimeStampMilisecondsLength + SampleCountLength + SondeFaultStatus + (parametersCount * ParamValueLength);

        public static int RecordTypeLength { get; } = 1;

        public static int SyncBlockLength { get; } = 2;

        public static int DataLength { get; } = 2;

        public static int RecordIdLength { get; } = 1;

        public static int LoggingIntervalLength { get; } = 4;

        public static int DeviceInfoLength { get; } = 39;

        public static int SerialNumberLength { get; } = 9;

        public static int DeviceAddressLenght { get; } = 4;

        public static int PcbSerialNumberLength { get; } = 8;

        public static int CrcLength { get; } = 2;

        public static int TimezoneLength { get; } = 4;

        public static int ParamValueLength { get; } = 4;

        public static int SiteInfoLength { get; } = 64;

        public static int SondeIdLength { get; } = 64;

        public static int TemplateLength { get; } = 64;

        public static int TimeStampLength { get; } = 4;

        public static int TimeStampMilisecondsLength { get; } = 2;

        public static int SampleCountLength { get; } = 4;

        public static int SondeFaultStatus { get; } = 4;

        public static int UserIdLength { get; } = 64;

        public static int RevisionLength { get; } = 1;

        public static int ParamsCountLength { get; } = 1;

        public static int SensorsCountLength { get; } = 1;

        public static int PortParameterCodeLength { get; } = 3;

        public static int LengthTwo { get; } = 2;
    }

    /// <summary>
    /// Aliases share values with the first three members, so ToString on an aliased value may
    /// return any name with that value.
    /// </summary>
    public enum RecordType : byte
    {
        DatatypeRecord = 0,
        DataRecord = 1,
        SiteRecord = 2,
        RecordTypeEsl = DatatypeRecord,
        RecordTypeChain = DatatypeRecord,
        RecordTypeData = DataRecord,
        RecordTypeSite = SiteRecord
    }

    public enum TimeZone
    {
        Utc = 0,
        Unknown = 1
    }
}
