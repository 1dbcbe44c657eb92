// Part of the stand-in for Microsoft SQL Server (see StandInServer.cs): the TDS tokens it writes and the
// RPC parameter values it reads, as the TDS protocol (version 7.4) lays them out.
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    /// <summary>
    /// A result column: name and SQL type, one of tinyint, smallint, int, bigint, bit, real, float,
    /// decimal(p,s) / numeric(p,s), datetime, nvarchar (sent as nvarchar(max); any length given is ignored).
    /// </summary>
    public class Column
    {
        private static readonly Regex TypePattern = new Regex(@"^\s*(\w+)\s*(?:\(\s*(\d+|max)\s*(?:,\s*(\d+)\s*)?\))?\s*$", RegexOptions.IgnoreCase);

        public string Name { get; set; } = "";
        public string Type { get; set; } = "nvarchar";

        private string _base;
        private byte _precision = 18, _scale;

        internal void Check(string file)
        {
            Match m = TypePattern.Match(Type ?? "");
            _base = m.Success ? m.Groups[1].Value.ToLowerInvariant() : null;
            if (_base == "numeric") _base = "decimal";
            if (_base == "decimal" && m.Groups[2].Success)
            {
                _precision = byte.Parse(m.Groups[2].Value);
                _scale = m.Groups[3].Success ? byte.Parse(m.Groups[3].Value) : (byte)0;
            }
            if (Array.IndexOf(new[] { "tinyint", "smallint", "int", "bigint", "bit", "real", "float", "decimal", "datetime", "nvarchar" }, _base) < 0 || _scale > _precision || _precision > 38)
            {
                throw new InvalidDataException(string.Format("{0}: column {1} has an unknown type {2}", file, Name, Type));
            }
        }

        private int IntLength
        {
            get { return _base == "tinyint" ? 1 : _base == "smallint" ? 2 : _base == "int" ? 4 : 8; }
        }

        internal void WriteTypeInfo(BinaryWriter w)
        {
            switch (_base)
            {
                case "bit": w.Write((byte)0x68); w.Write((byte)1); break;
                case "real": w.Write((byte)0x6D); w.Write((byte)4); break;
                case "float": w.Write((byte)0x6D); w.Write((byte)8); break;
                case "decimal": w.Write((byte)0x6A); w.Write((byte)17); w.Write(_precision); w.Write(_scale); break;
                case "datetime": w.Write((byte)0x6F); w.Write((byte)8); break;
                case "nvarchar": w.Write((byte)0xE7); w.Write((ushort)0xFFFF); w.Write(TdsWriter.Collation); break;
                default: w.Write((byte)0x26); w.Write((byte)IntLength); break;
            }
        }

        /// <summary>Writes one value of this column from its JSON form (null for NULL).</summary>
        internal void WriteValue(BinaryWriter w, JsonElement value)
        {
            bool isNull = value.ValueKind == JsonValueKind.Null || value.ValueKind == JsonValueKind.Undefined;
            string text = Response.ToText(value);
            if (_base == "nvarchar")
            {
                // PLP: total length, one chunk, terminator; all ones for NULL.
                byte[] bytes = isNull ? null : Encoding.Unicode.GetBytes(text);
                w.Write(isNull ? ulong.MaxValue : (ulong)bytes.Length);
                if (!isNull)
                {
                    if (bytes.Length > 0)
                    {
                        w.Write(bytes.Length);
                        w.Write(bytes);
                    }
                    w.Write(0);
                }
                return;
            }
            if (isNull)
            {
                w.Write((byte)0);
                return;
            }
            switch (_base)
            {
                case "bit":
                    w.Write((byte)1);
                    w.Write((byte)(value.ValueKind == JsonValueKind.True || (value.ValueKind == JsonValueKind.Number && value.GetDouble() != 0) ? 1 : 0));
                    break;
                case "real":
                    w.Write((byte)4);
                    w.Write(float.Parse(text, CultureInfo.InvariantCulture));
                    break;
                case "float":
                    w.Write((byte)8);
                    w.Write(double.Parse(text, CultureInfo.InvariantCulture));
                    break;
                case "decimal":
                    SqlDecimal d = SqlDecimal.ConvertToPrecScale(new SqlDecimal(decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture)), _precision, _scale);
                    w.Write((byte)17);
                    w.Write((byte)(d.IsPositive ? 1 : 0));
                    foreach (int part in d.Data) w.Write(part);
                    break;
                case "datetime":
                    SqlDateTime dt = new SqlDateTime(DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind));
                    w.Write((byte)8);
                    w.Write(dt.DayTicks);
                    w.Write(dt.TimeTicks);
                    break;
                default:
                    long n = long.Parse(text, CultureInfo.InvariantCulture);
                    w.Write((byte)IntLength);
                    if (IntLength == 1) w.Write(checked((byte)n));
                    else if (IntLength == 2) w.Write(checked((short)n));
                    else if (IntLength == 4) w.Write(checked((int)n));
                    else w.Write(n);
                    break;
            }
        }
    }

    /// <summary>Builds the tokens of one server message.</summary>
    internal class TdsWriter
    {
        public const byte DoneToken = 0xFD, DoneProcToken = 0xFE, DoneInProcToken = 0xFF;
        public const ushort DoneMore = 0x1, DoneError = 0x2, DoneCount = 0x10, DoneAttention = 0x20;

        /// <summary>Latin1_General_CI_AS.</summary>
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private readonly MemoryStream _stream = new MemoryStream();
        private readonly BinaryWriter _w;

        public TdsWriter()
        {
            _w = new BinaryWriter(_stream, Encoding.Unicode);
        }

        public byte[] ToArray()
        {
            return _stream.ToArray();
        }

        private static void BVarChar(BinaryWriter w, string s)
        {
            w.Write((byte)s.Length);
            w.Write(Encoding.Unicode.GetBytes(s));
        }

        /// <summary>Writes a token whose body starts with its USHORT length.</summary>
        private void Sized(byte token, Action<BinaryWriter> body)
        {
            MemoryStream ms = new MemoryStream();
            body(new BinaryWriter(ms, Encoding.Unicode));
            _w.Write(token);
            _w.Write((ushort)ms.Length);
            _w.Write(ms.ToArray());
        }

        public void EnvChange(byte type, string newValue, string oldValue)
        {
            Sized(0xE3, w => { w.Write(type); BVarChar(w, newValue); BVarChar(w, oldValue); });
        }

        public void EnvChange(byte type, byte[] newValue)
        {
            Sized(0xE3, w => { w.Write(type); w.Write((byte)newValue.Length); w.Write(newValue); w.Write((byte)0); });
        }

        public void LoginAck(Version version)
        {
            Sized(0xAD, w =>
            {
                w.Write((byte)1);
                // Always acknowledges TDS 7.4, whatever version the client's LOGIN7 asked for. SQL
                // Server answers with the version it and the client both support.
                w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                // The program name sent is SqlServerStandIn, where SQL Server sends Microsoft SQL
                // Server.
                BVarChar(w, "SqlServerStandIn");
                w.Write((byte)version.Major);
                w.Write((byte)Math.Max(0, version.Minor));
                w.Write((byte)(Math.Max(0, version.Build) >> 8));
                w.Write((byte)Math.Max(0, version.Build));
            });
        }

        public void Error(int number, byte severity, string message)
        {
            Sized(0xAA, w =>
            {
                w.Write(number);
                w.Write((byte)1);
                w.Write(severity);
                w.Write((ushort)message.Length);
                w.Write(Encoding.Unicode.GetBytes(message));
                BVarChar(w, "SqlServerStandIn");
                BVarChar(w, "");
                // The line number is always 1. SQL Server gives the line of the batch where the
                // error arose.
                w.Write(1);
            });
        }

        public void Done(byte token, ushort status, long rowCount)
        {
            _w.Write(token);
            _w.Write(status);
            // The current command is always 0xC1 (SELECT). SQL Server sets it to the kind of
            // statement that finished.
            _w.Write((ushort)0xC1);
            _w.Write(rowCount);
        }

        public void ResultSet(ResultSet set)
        {
            _w.Write((byte)0x81);
            _w.Write((ushort)set.Columns.Count);
            foreach (Column c in set.Columns)
            {
                _w.Write(0);
                // Every column is flagged as nullable. SQL Server clears that flag for NOT NULL
                // columns.
                _w.Write((ushort)0x0001);
                c.WriteTypeInfo(_w);
                BVarChar(_w, c.Name);
            }
            foreach (List<JsonElement> row in set.Rows)
            {
                _w.Write((byte)0xD1);
                for (int i = 0; i < row.Count; i++)
                {
                    set.Columns[i].WriteValue(_w, row[i]);
                }
            }
        }
    }

    /// <summary>Reads the fields of a client message.</summary>
    internal class TdsReader
    {
        private readonly BinaryReader _r;

        public TdsReader(byte[] payload)
        {
            _r = new BinaryReader(new MemoryStream(payload), Encoding.Unicode);
        }

        public bool AtEnd
        {
            get { return _r.BaseStream.Position >= _r.BaseStream.Length; }
        }

        public BinaryReader Reader
        {
            get { return _r; }
        }

        public string Unicode(int chars)
        {
            return Encoding.Unicode.GetString(_r.ReadBytes(chars * 2));
        }

        /// <summary>Skips ALL_HEADERS, which starts the message with its own total length.</summary>
        public void SkipHeaders()
        {
            _r.BaseStream.Position = _r.ReadUInt32();
        }

        /// <summary>One RPC parameter: name and value as invariant text (null for NULL).</summary>
        public KeyValuePair<string, string> Parameter()
        {
            string name = Unicode(_r.ReadByte());
            _r.ReadByte();
            return new KeyValuePair<string, string>(name, Value());
        }

        private string Value()
        {
            byte type = _r.ReadByte();
            switch (type)
            {
                case 0x26: // INTN
                case 0x68: // BITN
                case 0x6D: // FLTN
                case 0x6F: // DATETIMN
                case 0x24: // GUID
                    _r.ReadByte();
                    int len = _r.ReadByte();
                    if (len == 0) return null;
                    byte[] b = _r.ReadBytes(len);
                    if (type == 0x24) return new Guid(b).ToString();
                    if (type == 0x68) return b[0] != 0 ? "True" : "False";
                    if (type == 0x6D) return len == 4 ? BitConverter.ToSingle(b, 0).ToString("R", CultureInfo.InvariantCulture) : BitConverter.ToDouble(b, 0).ToString("R", CultureInfo.InvariantCulture);
                    if (type == 0x6F) return (len == 4 ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2)) : new SqlDateTime(BitConverter.ToInt32(b, 0), BitConverter.ToInt32(b, 4)).Value).ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);
                    return (len == 1 ? b[0] : len == 2 ? BitConverter.ToInt16(b, 0) : len == 4 ? BitConverter.ToInt32(b, 0) : BitConverter.ToInt64(b, 0)).ToString(CultureInfo.InvariantCulture);
                case 0x6A: // DECIMALN
                case 0x6C: // NUMERICN
                    _r.ReadByte();
                    byte precision = _r.ReadByte(), scale = _r.ReadByte();
                    int dlen = _r.ReadByte();
                    if (dlen == 0) return null;
                    bool positive = _r.ReadByte() == 1;
                    byte[] magnitude = new byte[16];
                    _r.ReadBytes(dlen - 1).CopyTo(magnitude, 0);
                    return new SqlDecimal(precision, scale, positive, BitConverter.ToInt32(magnitude, 0), BitConverter.ToInt32(magnitude, 4), BitConverter.ToInt32(magnitude, 8), BitConverter.ToInt32(magnitude, 12)).ToString();
                case 0xE7: // NVARCHAR
                case 0xEF: // NCHAR
                case 0xA7: // VARCHAR
                case 0xAF: // CHAR
                case 0xA5: // VARBINARY
                case 0xAD: // BINARY
                    ushort max = _r.ReadUInt16();
                    if (type != 0xA5 && type != 0xAD) _r.ReadBytes(5);
                    return Text(type, max == 0xFFFF ? Plp() : Bytes(_r.ReadUInt16(), 0xFFFF));
                case 0x63: // NTEXT
                case 0x23: // TEXT
                case 0x22: // IMAGE
                    _r.ReadInt32();
                    if (type != 0x22) _r.ReadBytes(5);
                    return Text(type, Bytes(_r.ReadUInt32(), 0xFFFFFFFF));
                default:
                    // Parameters of other types fail here, for example money, date, time,
                    // datetime2 and datetimeoffset. SQL Server reads all of these.
                    throw new NotSupportedException(string.Format("The stand-in does not read parameters of TDS type 0x{0:X2}", type));
            }
        }

        private byte[] Bytes(uint length, uint nullLength)
        {
            return length == nullLength ? null : _r.ReadBytes((int)length);
        }

        private byte[] Plp()
        {
            if (_r.ReadUInt64() == ulong.MaxValue) return null;
            MemoryStream ms = new MemoryStream();
            for (uint chunk = _r.ReadUInt32(); chunk != 0; chunk = _r.ReadUInt32())
            {
                ms.Write(_r.ReadBytes((int)chunk));
            }
            return ms.ToArray();
        }

        private static string Text(byte type, byte[] bytes)
        {
            if (bytes == null) return null;
            if (type == 0xE7 || type == 0xEF || type == 0x63) return Encoding.Unicode.GetString(bytes);
            if (type == 0xA5 || type == 0xAD || type == 0x22) return "0x" + Convert.ToHexString(bytes);
            return Encoding.Latin1.GetString(bytes);
        }
    }
}
