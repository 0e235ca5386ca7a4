// Stand-in for the sonde, the instrument at the far end of the Bluetooth link: a bonded device named
// "talrarel%20Sonde%20<serial>" that answers each request frame once, with one reply frame built from its own state
// (the network of modules and their readings, registers kept per module, device/measurement pair and variable,
// calibration profiles, one logged file). A write changes what later reads return. Frames carry the same CRC as the
// app's (VelvoLio.Common.CalculateCrc).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Bluetooth;
using VelvoLio.Common;

namespace StandInSonde
{
    public sealed class Sonde
    {
        /// <summary>Largest data size of a file packet (variable 9), in bytes.</summary>
        private const int MaxPacket = 500;

        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>Live value of each code, in its primary unit.</summary>
        private static readonly Dictionary<int, float> Nominal = new Dictionary<int, float>
        {
            { 16, 760f }, { 41, 6.2f }, { 14, 21.5f }, { 18, 520.3f }, { 19, 0.25f }, { 9, 98.5f }, { 10, 8.9f },
            { 79, 99.1f }, { 21, 1.25f }, { 22, 0f }, { 46, 2.1f }, { 55, 6.3f }, { 3, 7.02f }, { 4, -12.5f },
            { 6, 215f }, { 35, 14.9f }, { 36, 0.35f }, { 39, 1.2f }
        };

        private readonly object gate = new object();
        private readonly Random random = new Random();
        private readonly Dictionary<string, byte[]> registers = new Dictionary<string, byte[]>();
        private readonly Dictionary<string, byte[]> factoryCoefficients = new Dictionary<string, byte[]>();
        private readonly Dictionary<string, float> appliedStandards = new Dictionary<string, float>();
        private byte[] loggedFile;
        private readonly string loggedFileName;
        private readonly Module root;
        private long clockOffset;
        private byte sample;

        private Sonde(bool withAdapter)
        {
            var modules = new List<Module>
            {
                new Module("Sonde", 0x1190D430, 0, 5, 2, 16, 41),
                new Module("Conductivity/Temperature", 0x2190D431, 1, 3, 1, 14, 18, 19),
                new Module("ODO", 0x3190D432, 2, 2, 1, 9, 10, 79),
                new Module("Turbidity", 0x4190D433, 3, 4, 1, 21, 22),
                new Module("fDOM", 0x5190D434, 4, 11, 1, 46, 55),
                new Module("pH/ORP", 0x6190D435, 5, 1, 1, 3, 4, 6),
                new Module("Depth", 0x7190D436, 12, 7, 3, 35, 36),
                new Module("Wiper", 0x8190D437, 7, 8, 1, 39)
            };
            Modules = modules;
            Module sonde = Modules[0], cond = Modules[1], odo = Modules[2], turbidity = Modules[3], fdom = Modules[4], depth = Modules[6];
            Set(sonde, 1, 244, Floats(87f));
            Set(sonde, 1, 246, Floats(76.54f));
            Set(sonde, 1, 248, Be(0, 4));
            Set(sonde, 1, 253, Encoding.BigEndianUnicode.GetBytes("MySonde"));
            Set(sonde, 1, 235, Be(1, 4));
            Set(sonde, 0, 41, new byte[] { 0 });
            Set(sonde, 38, 255, new byte[] { (byte)'P' });
            Set(cond, 17, 236, Floats(5f));
            Set(cond, 17, 234, Floats(0.65f));
            Set(cond, 24, 24, Floats(25f));
            Set(cond, 24, 8, Floats(1.91f));
            Set(depth, 34, 245, Floats(0f));
            Set(depth, 34, 246, new byte[] { 0 });
            Set(depth, 34, 247, Floats(45.5f));
            Set(depth, 34, 248, Floats(150f));
            Set(odo, 8, 239, Be(1704067200, 4));
            Set(odo, 8, 255, Floats(1.1f, 2.2f, 3.3f, 4.4f));
            Set(odo, 8, 253, Encoding.ASCII.GetBytes("12A000345"));
            Set(odo, 9, 8, Floats(-0.0003f, 0.02f));
            // Calibration profiles: supported points (21), ranges (16), temporary coefficients (13), their valid
            // ranges (9) and the coefficients in use (5).
            Profile(turbidity, 21, new byte[] { 1, 1, 1 }, Floats(0, 1, 100, 150, 900, 1100), Floats(1, 0, 1, 0, 1, 0),
                Floats(0.5f, 1.5f, -1, 1, 0.5f, 1.5f, -1, 1, 0.5f, 1.5f, -1, 1), Floats(1, 0, 1, 0, 1, 0));
            foreach (int measurement in new[] { 46, 55 })
            {
                Profile(fdom, measurement, new byte[] { 1, 1 }, Floats(0, 1, 50, 400), Floats(1, 0), Floats(0.5f, 1.5f, -10, 10), Floats(1, 0));
            }
            foreach (int measurement in new[] { 9, 10, 79 })
            {
                Profile(odo, measurement, new byte[] { 1, 1 }, measurement == 10 ? Floats(0, 0.5f, 1, 20) : Floats(0, 1, 50, 150),
                    Floats(1, 0, 0), Floats(0.5f, 1.5f, -10, 10, -1, 1), Floats(0, 1.02f, 0));
            }
            loggedFile = LoggedFile.Build(Modules, code => Nominal[code], SondeId, 10);
            loggedFileName = "EXO_" + sonde.Serial + "_241213_100000.bin";
            root = sonde;
            if (withAdapter)
            {
                // An EXO GO handheld adapter at the end of the link (the root), last in variable 43, with no parameters.
                modules.Add(root = new Module("EXO GO", 0x9190D438, 0, 17, 1));
                registers[Key(root, 0xFF, 1, 224)] = Be(Now(), 4);
                registers[Key(root, 0xFF, 1, 234)] = new byte[] { 1 };
                registers[Key(root, 0xFF, 1, 252)] = new byte[] { 30 };
                registers[Key(root, 0xFF, 1, 255)] = Encoding.BigEndianUnicode.GetBytes("GO-1");
                registers[Key(root, 0xFF, 1, 246)] = Floats(91f);
            }
            Device = new BluetoothDevice("talrarel%20Sonde%20" + sonde.Serial, "00:A0:96:19:D4:30", Bond.Bonded, () => new SondeLink(this));
        }

        /// <summary>The device the stand-in adapter finds and connects to.</summary>
        public BluetoothDevice Device { get; }

        /// <summary>The network in the order of variable 43; the sonde itself first.</summary>
        public IReadOnlyList<Module> Modules { get; }

        /// <summary>The sonde's ID string (variable 253, UTF-16 big-endian).</summary>
        public string SondeId => Encoding.BigEndianUnicode.GetString(Register(Modules[0], 0, 1, 253));

        /// <summary>Variable 248 read as the app reads it: 0 while not logging.</summary>
        public int DeploymentStatus => (int)ToBe(Register(Modules[0], 0, 1, 248));

        /// <summary>How many times a wiper start (variable 201) was received.</summary>
        public int WiperStarts { get; private set; }

        /// <summary>The logged file is logged anew (same name) with this many samples; 0: a session with no data.</summary>
        public void Relog(int samples)
        {
            lock (gate)
            {
                loggedFile = LoggedFile.Build(Modules, code => Nominal[code], SondeId, samples);
            }
        }

        /// <summary>A new sonde (in its first state) put in range of the stand-in Bluetooth adapter; withAdapter: reached
        /// through an EXO GO handheld adapter.</summary>
        public static Sonde PutInRange(bool withAdapter = false)
        {
            var sonde = new Sonde(withAdapter);
            BluetoothAdapter.AddDeviceInRange(sonde.Device);
            return sonde;
        }

        /// <summary>The sonde goes out of range: an open link drops (the app sees the link lost).</summary>
        public void GoOutOfRange()
        {
            BluetoothAdapter.RemoveDeviceFromRange(Device);
        }

        /// <summary>What a read of the variable returns now (a copy; empty if never set).</summary>
        public byte[] Register(Module module, int device, int measurement, int variable)
        {
            lock (gate)
            {
                return registers.TryGetValue(Key(module, device, measurement, variable), out var value) ? (byte[])value.Clone() : new byte[0];
            }
        }

        /// <summary>The module's last calibration time for a measurement (1970 = factory calibrated).</summary>
        public DateTime CalibrationTime(Module module, int measurement)
        {
            return Epoch.AddSeconds((int)ToBe(Register(module, 0, measurement, 4)));
        }

        /// <summary>The reply frame to one request frame.</summary>
        internal byte[] Answer(byte[] request)
        {
            lock (gate)
            {
                int device = request[12], measurement = request[13], variable = request[14];
                var data = request.Skip(17).Take(request.Length - 19).ToArray();
                var module = Route((uint)ToBe(request.Skip(3).Take(4).ToArray()), device, measurement, variable);
                var payload = request[11] == 0x30 ? Write(module, device, measurement, variable, data) : Read(module, device, measurement, variable, data);
                var reply = new List<byte> { 0x7E, 0x02, request[2] };
                reply.AddRange(request.Skip(7).Take(4));
                reply.AddRange(module.Address);
                reply.AddRange(request.Skip(11).Take(4));
                reply.AddRange(Be(payload.Length, 2));
                reply.AddRange(payload);
                reply.AddRange(CalculateCrc.Instance.Calculate(reply.ToArray()));
                return reply.ToArray();
            }
        }

        /// <summary>The addressed module; for address 0, the module measuring code X of {0,X}, else the one holding the
        /// variable, else the root (the adapter if there is one, else the sonde).</summary>
        private Module Route(uint destination, int device, int measurement, int variable)
        {
            return Modules.FirstOrDefault(m => m.Id == destination)
                ?? Modules.FirstOrDefault(m => device == 0 && m.Codes.Contains(measurement))
                ?? Modules.FirstOrDefault(m => registers.ContainsKey(Key(m, device, measurement, variable)))
                ?? root;
        }

        private byte[] Read(Module module, int device, int measurement, int variable, byte[] data)
        {
            bool sensor = device == 0 && measurement > 1;
            string point = Key(module, device, measurement, -1);
            if (variable == 20)
            {
                return new byte[] { 2 };
            }
            if (sensor)
            {
                switch (variable)
                {
                    case 18:
                        return appliedStandards.TryGetValue(point, out var standard) ? Floats(standard) : Floats(Reading(measurement));
                    case 0:
                        return Floats(Reading(measurement));
                    case 19:
                        appliedStandards.Remove(point);
                        return new byte[] { 0x80 };
                    case 4:
                        return registers.TryGetValue(Key(module, device, measurement, 4), out var time) ? time : Be(0, 4);
                }
            }
            else if (device == 0)
            {
                switch (variable)
                {
                    case 1:
                        return DeviceInfo(module);
                    case 3:
                        return Be(2, 2).Concat(Be(10, 2)).Concat(Be(3, 2)).ToArray();
                    case 5:
                        return Encoding.ASCII.GetBytes(module.Serial);
                    case 9:
                        return Be(MaxPacket, 2).Concat(Be(0, 2)).ToArray();
                    case 43:
                        return new byte[] { 1 }.Concat(Modules.SelectMany(m => m.Address.Concat(new[] { (byte)m.Port, (byte)m.Codes.Count })
                            .Concat(m.Codes.SelectMany(c => Be(c, 2))))).ToArray();
                    case 44:
                        return new[] { ++sample }.Concat(Be(Now(), 4)).Concat(Floats(Modules.SelectMany(m => m.Codes).Select(Reading).ToArray())).ToArray();
                    case 249:
                        return Be(Now() + clockOffset, 4);
                    case 242:
                        return Encoding.ASCII.GetBytes(ToBe(data) == 1 ? $"{loggedFileName},12/13/24,10:00:00,{loggedFile.Length} bytes" : ",,,0");
                    case 240:
                        return Encoding.ASCII.GetString(data) == loggedFileName ? Be(loggedFile.Length, 4) : new byte[0];
                    case 239:
                        // Past the end: no chunk (.NET 10's Concat of a Skip past the end of an array throws).
                        long start = Math.Min(ToBe(data) * MaxPacket, loggedFile.Length);
                        return Be(ToBe(data), 4).Concat(loggedFile.Skip((int)start).Take(MaxPacket)).ToArray();
                }
            }
            return registers.TryGetValue(Key(module, device, measurement, variable), out var value) ? value : new byte[0];
        }

        /// <summary>Stores the written bytes (a later read returns them) and applies what the write does; answers with
        /// no data.</summary>
        private byte[] Write(Module module, int device, int measurement, int variable, byte[] data)
        {
            string point = Key(module, device, measurement, -1);
            if (device == 0 && measurement > 1)
            {
                switch (variable)
                {
                    case 2:
                        // Calibration inputs: the standard comes back as the post-calibration reading.
                        if (data.Length >= 4)
                        {
                            appliedStandards[point] = ToFloat(data);
                        }
                        break;
                    case 3:
                    case 7:
                        appliedStandards.Remove(point);
                        break;
                    case 4:
                        // Calibration complete: the temporary coefficients are taken into use.
                        if (registers.TryGetValue(Key(module, device, measurement, 13), out var temporary))
                        {
                            registers[Key(module, device, measurement, 5)] = temporary;
                        }
                        break;
                    case 6:
                        // Factory reset.
                        registers[Key(module, device, measurement, 4)] = Be(0, 4);
                        if (factoryCoefficients.TryGetValue(point, out var factory))
                        {
                            registers[Key(module, device, measurement, 5)] = factory;
                        }
                        return new byte[0];
                }
            }
            if (variable == 201)
            {
                WiperStarts++;
            }
            if (variable == 249 && device == 0 && measurement == 1)
            {
                clockOffset = ToBe(data) - Now();
                return new byte[0];
            }
            registers[Key(module, device, measurement, variable)] = data;
            return new byte[0];
        }

        private byte[] DeviceInfo(Module module)
        {
            return new[] { 1, module.Model, module.SubModel }.SelectMany(v => Be(v, 2)).Concat(new byte[] { 7 })
                .Concat(new[] { 2, 10, 3, 1, 0 }.SelectMany(v => Be(v, 2)))
                .Concat(Encoding.ASCII.GetBytes(module.Serial)).Concat(module.Address).Concat(Encoding.ASCII.GetBytes("PCB00001")).ToArray();
        }

        /// <summary>The live value of a code, with a little noise.</summary>
        private float Reading(int code)
        {
            return Nominal.TryGetValue(code, out var value) ? value * (float)(1 + (random.NextDouble() - 0.5) * 0.004) : 0f;
        }

        private void Set(Module module, int measurement, int variable, byte[] value)
        {
            registers[Key(module, 0, measurement, variable)] = value;
        }

        private void Profile(Module module, int measurement, byte[] points, byte[] ranges, byte[] temporary, byte[] validity, byte[] coefficients)
        {
            Set(module, measurement, 21, points);
            Set(module, measurement, 16, ranges);
            Set(module, measurement, 13, temporary);
            Set(module, measurement, 9, validity);
            Set(module, measurement, 5, coefficients);
            factoryCoefficients[Key(module, 0, measurement, -1)] = coefficients;
        }

        private static string Key(Module module, int device, int measurement, int variable)
        {
            return $"{module.Id:X8}/{device}/{measurement}/{variable}";
        }

        private static long Now()
        {
            return (long)(DateTime.UtcNow - Epoch).TotalSeconds;
        }

        /// <summary>Big-endian bytes of the low size bytes of value.</summary>
        internal static byte[] Be(long value, int size)
        {
            var bytes = new byte[size];
            for (int i = 0; i < size; i++)
            {
                bytes[i] = (byte)(value >> (8 * (size - 1 - i)));
            }
            return bytes;
        }

        /// <summary>The first 4 bytes (fewer: what there is) as a big-endian unsigned number.</summary>
        private static long ToBe(byte[] bytes)
        {
            return bytes.Take(4).Aggregate(0L, (value, b) => (value << 8) | b);
        }

        internal static int Bits(float value)
        {
            return BitConverter.ToInt32(BitConverter.GetBytes(value), 0);
        }

        private static float ToFloat(byte[] bigEndian)
        {
            return BitConverter.ToSingle(BitConverter.GetBytes((int)ToBe(bigEndian)), 0);
        }

        private static byte[] Floats(params float[] values)
        {
            return values.SelectMany(v => Be(Bits(v), 4)).ToArray();
        }
    }

    /// <summary>A module of the sonde's network (the sonde itself, a sensor, the wiper).</summary>
    public sealed class Module
    {
        private readonly byte[] address;

        internal Module(string name, uint address, int port, int model, int subModel, params int[] codes)
        {
            Name = name;
            Id = address;
            this.address = Sonde.Be(address, 4);
            Port = port;
            Model = model;
            SubModel = subModel;
            Codes = codes;
            // Shown serial: the first nibble as a letter (1..D = A..N without I, 0 = N), the next two nibbles, then the
            // last five nibbles as a six-digit number.
            const string letters = "NABCDEFGHJKLMN";
            int first = (int)(address >> 28);
            Serial = ((address >> 20) & 0xFF).ToString("X2") + letters[first < letters.Length ? first : 0] + (address & 0xFFFFF).ToString("D6");
        }

        public string Name { get; }

        public byte[] Address => (byte[])address.Clone();

        /// <summary>The serial number the app shows, derived from the address (e.g. 19A054320).</summary>
        public string Serial { get; }

        public int Port { get; }

        /// <summary>The parameter codes it measures, in the order of variables 43 and 44.</summary>
        public IReadOnlyList<int> Codes { get; }

        internal uint Id { get; }

        internal int Model { get; }

        internal int SubModel { get; }
    }
}
