using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using VelvoLio.Common;
using VelvoLio.Handlers;
using VelvoLio.Interfaces;
using VelvoLio.Models;
using VelvoLio.Models.BinaryFile;
using VelvoLio.Models.ResponseModels;
using Xunit;

namespace VelvoLio.Tests
{
    public class ProtocolCoreTests
    {
        private static readonly byte[] Sonde = { 0x11, 0x90, 0xD4, 0x30 };

        [Fact]
        public void RequestFrameHasTheLayoutAndEndsWithCcittFalseCrc()
        {
            Assert.Equal(new byte[] { 0x29, 0xB1 }, CalculateCrc.Instance.Calculate(Encoding.ASCII.GetBytes("123456789")));
            byte sequence = (byte)(SequenceHandler.Instance.CurrentSequence() % 255 + 1);

            byte[] write = RequestHandler.Instance.GetRequestBytes(1, 5, new[] { 0, 21 }, new List<byte> { 0xAA, 0xBB }, null, typeof(object), new byte[] { 1, 2, 3, 4 });
            byte[] read = RequestHandler.Instance.GetRequestBytes(0, 5, null, new List<byte>(), null, typeof(object), new byte[4]);

            byte[] body = { 0x7E, 0x02, sequence, 1, 2, 3, 4, 0x20, 0, 0, 0, 0x30, 0, 21, 5, 0, 2, 0xAA, 0xBB };
            Assert.Equal(body.Concat(CalculateCrc.Instance.Calculate(body)), write);
            Assert.Equal(0x20, read[11]);
            Assert.Equal(sequence % 255 + 1, read[2]);
        }

        [Fact]
        public void RepliesReachTheSubscribedHandlerAsModels()
        {
            var received = new List<GenericDataModel>();
            EventHandler handler = (sender, e) => received.Add((GenericDataModel)e);

            byte[] listRequest = RequestHandler.Instance.GetRequestBytes(0, 43, null, new List<byte>(), handler, typeof(object));
            byte[] listReply = Reply(listRequest, 1, 0x11, 0x90, 0xD4, 0x30, 0, 2, 0, 16, 0, 41, 0x21, 0x90, 0xD4, 0x31, 1, 1, 0, 14);
            ResponseHandler.Instance.GetData<object>(listReply);
            byte[] readingsRequest = RequestHandler.Instance.GetRequestBytes(0, 44, null, new List<byte>(), handler, typeof(object), new byte[4]);
            ResponseHandler.Instance.GetData<object>(Reply(readingsRequest, 1, 0, 0, 0, 0, 0x44, 0x3E, 0, 0, 0x40, 0xC8, 0, 0, 0x41, 0xAC, 0, 0));
            ResponseHandler.Instance.GetData<object>(listReply);

            Assert.Equal(2, received.Count);
            var network = Assert.IsType<List<AddressDataParamListModel>>(received[0].Response);
            Assert.Equal(new[] { 16, 41 }, network[0].ListCode);
            Assert.Equal(new byte[] { 0x21, 0x90, 0xD4, 0x31 }, network[1].Address);
            Assert.Equal(new[] { 14 }, network[1].ListCode);
            Assert.Equal(Sonde, received[0].SourceAddress);
            Assert.Equal(43, received[0].RequestPacket.Variable);
            var readings = Assert.IsType<AddressDataListModel>(received[1].Response);
            Assert.Equal(new[] { 760f, 6.25f, 21.5f }, readings.ListData);
        }

        [Fact]
        public void ReplyLengthAndThirtyTwoBitValuesAreReadBigEndian()
        {
            var received = new List<GenericDataModel>();
            EventHandler handler = (sender, e) => received.Add((GenericDataModel)e);
            byte[] routeRequest = RequestHandler.Instance.GetRequestBytes(0, 45, null, new List<byte>(), handler, typeof(object));
            ResponseHandler.Instance.GetData<object>(Reply(routeRequest, 0x11, 0x90, 0xD4, 0x30, 0, 0, 0, 0, 0, 0,
                                                                         0x21, 0x90, 0xD4, 0x31, 0x11, 0x90, 0xD4, 0x30, 1, 1));

            var routes = Assert.IsType<RouteTableEntryModel[]>(Assert.Single(received).Response);
            Assert.Equal(2, routes.Length);
            Assert.Equal(0x1190D430, routes[1].ParentAddress);
            Assert.Equal(115200u, Utility.Instance.GetU32FromByteArray(Reply(routeRequest, 0, 1, 0xC2, 0)));
        }

        [Fact]
        public void BinaryFileSessionKeepsTheRecordsWhoseCrcMatches()
        {
            var typeRecord = new List<byte> { 7, 4, 2, 0, 0, 0x70, 0x41, 1, 3, 1, 0, 3, 0, 1, 0, 7, 2, 0, 10, 0, 3, 0, 1, 0, 0, 0 };
            typeRecord.AddRange(Encoding.ASCII.GetBytes("19B054321"));
            typeRecord.AddRange(new byte[] { 0x31, 0xD4, 0x90, 0x21 });
            typeRecord.AddRange(Encoding.ASCII.GetBytes("PCB00001"));
            typeRecord.AddRange(new byte[] { 3, 14, 0, 3, 18, 0 });
            // A data record of another session is passed over; the session goes on after it.
            var otherSession = Sample(3, 23f, 523f);
            otherSession[0] = 8;
            var file = Record(0, typeRecord, true)
                .Concat(Record(1, Sample(0, 21.5f, 520.25f), true))
                .Concat(Record(1, Sample(1, 22f, 521f), false))
                .Concat(Record(1, otherSession, true))
                .Concat(Record(1, Sample(2, 22.5f, 522f), true));

            BinaryFileInfo info = new BinaryFileParser("/Data Management/test.bin", new FileStub(file.ToArray())).Parse();

            Session session = Assert.Single(info.Sessions);
            Assert.Equal("19B054321", session.DataTypeRecord.PortDetails[0].SerialNumber);
            Assert.Equal(new uint[] { 0, 2 }, session.DataRecords.Select(r => r.Index));
            DataRecord first = session.DataRecords[0];
            Assert.Equal(new DateTime(2020, 9, 13, 12, 26, 40, 250, DateTimeKind.Utc), first.TimeStamp);
            Assert.Equal(new short[] { 14, 18 }, first.ParametersInfo.Select(p => p.Code));
            Assert.Equal(new[] { 21.5f, 520.25f }, first.ParametersInfo.Select(p => p.Value));
            Assert.Equal("19B054321", first.ParametersInfo[1].SerialNumber);
        }

        // Replies echo sequence, command byte, device, measurement and variable; the app does not check their CRC.
        private static byte[] Reply(byte[] request, params byte[] payload)
        {
            var reply = new List<byte> { 0x7E, 0x02, request[2], 0x20, 0, 0, 0 };
            reply.AddRange(Sonde);
            reply.AddRange(request.Skip(11).Take(4));
            reply.AddRange(new[] { (byte)(payload.Length >> 8), (byte)payload.Length });
            reply.AddRange(payload);
            reply.AddRange(new byte[2]);
            return reply.ToArray();
        }

        // File record: sync AD DE, type, length LE, data, then the CRC of all that stored little-endian.
        private static List<byte> Record(byte type, List<byte> data, bool goodCrc)
        {
            var record = new List<byte> { 0xAD, 0xDE, type, (byte)data.Count, (byte)(data.Count >> 8) };
            record.AddRange(data);
            byte[] crc = CalculateCrc.Instance.Calculate(record.ToArray());
            record.AddRange(new[] { crc[1], goodCrc ? crc[0] : (byte)~crc[0] });
            return record;
        }

        // Data record of session 7: 2020-09-13 12:26:40 UTC plus 250 ms, sample index, no fault, values LE.
        private static List<byte> Sample(uint index, params float[] values)
        {
            var data = new List<byte> { 7 };
            data.AddRange(BitConverter.GetBytes(1600000000));
            data.AddRange(BitConverter.GetBytes((short)250));
            data.AddRange(BitConverter.GetBytes(index));
            data.AddRange(BitConverter.GetBytes(0));
            data.AddRange(values.SelectMany(BitConverter.GetBytes));
            return data;
        }

        private class FileStub : IExport
        {
            private readonly byte[] bytes;

            public FileStub(byte[] bytes)
            {
                this.bytes = bytes;
            }

            public byte[] ReadAllBytes(string path) => bytes;
            public string RootFilePath(string folderName) => throw new NotSupportedException();
            public void WriteFileToDownload(byte[] data, string fileName) => throw new NotSupportedException();
            public Task<List<string>> GetBinFilesFromDownload() => throw new NotSupportedException();
            public void ExportToCSV(StringBuilder data, string fileName) => throw new NotSupportedException();
            public void WriteCalibrationRecord(List<string> lines, string fileName) => throw new NotSupportedException();
            public string ReadCalibrationRecord() => throw new NotSupportedException();
            public void Log(string message) => throw new NotSupportedException();
        }
    }
}
