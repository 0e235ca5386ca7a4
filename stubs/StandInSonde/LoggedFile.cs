// Stand-in for a file the sonde has logged: the bytes of its binary log (little-endian records "AD DE", type, length,
// data, CRC) with one session of the network given, a site record and the samples taken every 15 minutes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VelvoLio.Common;

namespace StandInSonde
{
    internal static class LoggedFile
    {
        private const byte SessionId = 1;
        private const int IntervalSeconds = 900;
        private static readonly DateTime Start = new DateTime(2024, 12, 13, 10, 0, 0, DateTimeKind.Utc);

        internal static byte[] Build(IReadOnlyList<Module> modules, Func<int, float> reading, string sondeId, int samples)
        {
            var parameters = modules.SelectMany(m => m.Codes.Select(code => new { m.Port, Code = code })).ToList();
            var file = new List<byte>();
            // Data type record: revision 5, the sensors (port, product, model, submodel, ports, software and hardware
            // version, serial, address, PCB serial), then the logged parameters (port, code).
            var dataType = new List<byte> { SessionId, 5, (byte)parameters.Count };
            dataType.AddRange(Le(Sonde.Bits(IntervalSeconds), 4));
            dataType.Add((byte)modules.Count);
            foreach (var module in modules)
            {
                dataType.Add((byte)module.Port);
                dataType.AddRange(new[] { 1, module.Model, module.SubModel }.SelectMany(v => Le(v, 2)));
                dataType.Add(7);
                dataType.AddRange(new[] { 2, 10, 3, 1, 0 }.SelectMany(v => Le(v, 2)));
                dataType.AddRange(Encoding.ASCII.GetBytes(module.Serial));
                dataType.AddRange(module.Address.Reverse());
                dataType.AddRange(Encoding.ASCII.GetBytes("PCB00001"));
            }
            foreach (var parameter in parameters)
            {
                dataType.Add((byte)parameter.Port);
                dataType.AddRange(Le(parameter.Code, 2));
            }
            AddRecord(file, 0, dataType);
            // Site record: sonde ID, user, site, template (UTF-16, 64 bytes each), time zone, averaging mode.
            var site = new List<byte> { SessionId };
            foreach (var text in new[] { sondeId, "Default User", "North Bank", "Template1" })
            {
                site.AddRange(Encoding.Unicode.GetBytes(text).Concat(new byte[64]).Take(64));
            }
            site.AddRange(new byte[5]);
            AddRecord(file, 2, site);
            // Data records: time, milliseconds, sample index, fault status, then one value per parameter.
            for (int k = 0; k < samples; k++)
            {
                var data = new List<byte> { SessionId };
                data.AddRange(Le((long)(Start.AddSeconds(k * IntervalSeconds) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds, 4));
                data.AddRange(Le(0, 2));
                data.AddRange(Le(k + 1, 4));
                data.AddRange(Le(0, 4));
                data.AddRange(parameters.SelectMany(p => Le(Sonde.Bits(reading(p.Code) * (1 + 0.001f * k)), 4)));
                AddRecord(file, 1, data);
            }
            return file.ToArray();
        }

        private static void AddRecord(List<byte> file, byte type, List<byte> data)
        {
            var record = new List<byte> { 0xAD, 0xDE, type };
            record.AddRange(Le(data.Count, 2));
            record.AddRange(data);
            // The CRC as the app calculates it (most significant byte first), stored little-endian.
            record.AddRange(CalculateCrc.Instance.Calculate(record.ToArray()).Reverse());
            file.AddRange(record);
        }

        private static byte[] Le(long value, int size)
        {
            return Sonde.Be(value, size).Reverse().ToArray();
        }
    }
}
