// Part of the SQL Server stand-in for GARNOLIA (stubs/SqlServer), which replaces Microsoft SQL Server
// on machines where none can be had. This file speaks the part of the TDS 7.4 protocol that Mono's
// System.Data.SqlClient uses: PRELOGIN (no encryption), LOGIN7, SQL batches, RPC calls of
// sp_executesql, ATTENTION and connection reset. It covers only what the project sends.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn;

/// <summary>Reads values from a request message (little-endian unless noted).</summary>
sealed class TdsReader
{
    readonly byte[] b;
    public int Pos;
    public TdsReader(byte[] data, int pos) { b = data; Pos = pos; }
    public bool More => Pos < b.Length;
    public byte Peek => b[Pos];
    public byte Byte() => b[Pos++];
    public ushort UShort() { var v = BinaryPrimitives.ReadUInt16LittleEndian(b.AsSpan(Pos)); Pos += 2; return v; }
    public int Int() { var v = BinaryPrimitives.ReadInt32LittleEndian(b.AsSpan(Pos)); Pos += 4; return v; }
    public long Long() { var v = BinaryPrimitives.ReadInt64LittleEndian(b.AsSpan(Pos)); Pos += 8; return v; }
    public byte[] Bytes(int n) { var v = b.AsSpan(Pos, n).ToArray(); Pos += n; return v; }
    public string Chars(int n) => Encoding.Unicode.GetString(Bytes(n * 2));

    public static readonly DateTime Base1900 = new DateTime(1900, 1, 1);

    /// <summary>Reads TYPE_INFO and the value of one RPC parameter, as a CLR value (null for NULL).</summary>
    public object TypedValue()
    {
        byte type = Byte();
        int len;
        switch (type)
        {
            case 0xE7: case 0xEF: case 0xA7: case 0xAF:   // NVARCHAR, NCHAR, VARCHAR, CHAR
                int max = UShort();
                Pos += 5;   // collation
                byte[] data;
                if (max == 0xFFFF) data = Plp();
                else { len = UShort(); data = len == 0xFFFF ? null : Bytes(len); }
                if (data == null) return null;
                return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(data) : Encoding.Latin1.GetString(data);
            case 0x63: case 0x23:                                            // NTEXT, TEXT (long statements)
                Int();
                Pos += 5;
                len = Int();
                if (len < 0) return null;
                return type == 0x63 ? Encoding.Unicode.GetString(Bytes(len)) : Encoding.Latin1.GetString(Bytes(len));
            case 0x26: Byte(); return Integer(Byte());                       // INTN (TINYINT, SMALLINT, INT, BIGINT)
            case 0x68: Byte(); return Byte() == 0 ? null : Byte() != 0;      // BITN
            case 0x6D: Byte(); return Real(Byte());                          // FLTN (REAL, FLOAT)
            case 0x6F: Byte(); return Date(Byte());                          // DATETIMN (SMALLDATETIME, DATETIME)
            case 0x6A: case 0x6C:                                            // DECIMALN, NUMERICN
                Byte(); Byte();
                byte scale = Byte();
                len = Byte();
                if (len == 0) return null;
                bool positive = Byte() == 1;
                var mag = new byte[16];
                Bytes(len - 1).CopyTo(mag, 0);
                // Magnitudes needing more than 96 bits are refused because a .NET decimal holds no
                // more, while SQL Server accepts numeric values of up to 38 digits.
                if (BitConverter.ToInt32(mag, 12) != 0) throw new SqlError(8115, "Arithmetic overflow converting a numeric parameter.");
                return new decimal(BitConverter.ToInt32(mag, 0), BitConverter.ToInt32(mag, 4), BitConverter.ToInt32(mag, 8), !positive, scale);
            default:
                // Other parameter types, such as UNIQUEIDENTIFIER, VARBINARY or DATETIME2, are
                // refused here, though SQL Server accepts them.
                throw new SqlError(8016, $"The SQL Server stand-in cannot read a parameter of TDS type 0x{type:X2}.");
        }
    }

    object Integer(int n) => n switch
    {
        0 => null,
        1 => (long)Byte(),
        2 => (long)(short)UShort(),
        4 => (long)Int(),
        8 => Long(),
        _ => throw new SqlError(8016, "Bad integer parameter length.")
    };

    object Real(int n) => n switch
    {
        0 => null,
        4 => (double)BitConverter.Int32BitsToSingle(Int()),
        8 => BitConverter.Int64BitsToDouble(Long()),
        _ => throw new SqlError(8016, "Bad float parameter length.")
    };

    object Date(int n)
    {
        if (n == 0) return null;
        if (n == 4) { int days = UShort(); return Base1900.AddDays(days).AddMinutes(UShort()); }
        int d = Int();
        uint steps = (uint)Int();
        return Base1900.AddDays(d).AddTicks(Database.StepsToTicks(steps));
    }

    /// <summary>Partially length-prefixed bytes: total length, then chunks up to a zero-length chunk.</summary>
    byte[] Plp()
    {
        if (Long() == -1) return null;
        var ms = new MemoryStream();
        for (int n = Int(); n != 0; n = Int()) ms.Write(Bytes(n));
        return ms.ToArray();
    }
}

/// <summary>Builds a response message (token stream).</summary>
sealed class TdsWriter
{
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };  // SQL_Latin1_General_CP1_CI_AS
    public readonly MemoryStream Buf = new MemoryStream();

    public void Byte(int v) => Buf.WriteByte((byte)v);
    public void UShort(int v) { Byte(v); Byte(v >> 8); }
    public void Int(int v) { Span<byte> s = stackalloc byte[4]; BinaryPrimitives.WriteInt32LittleEndian(s, v); Buf.Write(s); }
    public void Long(long v) { Span<byte> s = stackalloc byte[8]; BinaryPrimitives.WriteInt64LittleEndian(s, v); Buf.Write(s); }
    public void Bytes(byte[] v) => Buf.Write(v);
    public void BVarChar(string s) { Byte(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void UsVarChar(string s) { UShort(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

    /// <summary>A token whose body is prefixed by its USHORT length.</summary>
    public void Token(int token, Action<TdsWriter> body)
    {
        var sub = new TdsWriter();
        body(sub);
        Byte(token);
        UShort((int)sub.Buf.Length);
        sub.Buf.WriteTo(Buf);
    }

    public void EnvChange(int type, string newValue, string oldValue) =>
        Token(0xE3, w => { w.Byte(type); w.BVarChar(newValue); w.BVarChar(oldValue); });

    public void Done(int token, int status, int command, long count)
    {
        Byte(token);
        UShort(status);
        UShort(command);
        Long(count);
    }

    public void Error(SqlError e) => Token(0xAA, w =>
    {
        w.Int(e.Number);
        w.Byte(1);    // state
        w.Byte(16);   // class: user error, the connection stays open
        w.UsVarChar(e.Message.Length > 4000 ? e.Message.Substring(0, 4000) : e.Message);
        w.BVarChar("GARNOLIA-SQLSERVER-STANDIN");
        w.BVarChar("");
        w.Int(1);     // line
    });

    public void ColMetadata(List<ColumnInfo> cols)
    {
        Byte(0x81);
        UShort(cols.Count);
        foreach (var c in cols)
        {
            Int(0);                                   // user type
            UShort(c.Identity ? 0x0011 : 0x0005);     // nullable (the client reads nullable types only then) + identity or read/write
            var t = c.Type;
            switch (t.Kind)
            {
                case SqlKind.Int: Byte(0x26); Byte(4); break;
                case SqlKind.BigInt: Byte(0x26); Byte(8); break;
                case SqlKind.Bit: Byte(0x68); Byte(1); break;
                case SqlKind.Float: Byte(0x6D); Byte(8); break;
                case SqlKind.DateTime: Byte(0x6F); Byte(8); break;
                case SqlKind.Numeric: Byte(0x6C); Byte(17); Byte(38); Byte(0); break;
                default: Byte(0xE7); UShort(IsPlp(t) ? 0xFFFF : t.Length * 2); Bytes(Collation); break;
            }
            BVarChar(c.Name);
        }
    }

    static bool IsPlp(SqlType t) => t.Length < 0 || t.Length > 4000;

    public void Row(List<ColumnInfo> cols, object[] row)
    {
        Byte(0xD1);
        for (int i = 0; i < cols.Count; i++)
        {
            object v = row[i];
            var t = cols[i].Type;
            switch (t.Kind)
            {
                case SqlKind.Int: if (v == null) Byte(0); else { Byte(4); Int((int)v); } break;
                case SqlKind.BigInt: if (v == null) Byte(0); else { Byte(8); Long((long)v); } break;
                case SqlKind.Bit: if (v == null) Byte(0); else { Byte(1); Byte((bool)v ? 1 : 0); } break;
                case SqlKind.Float: if (v == null) Byte(0); else { Byte(8); Long(BitConverter.DoubleToInt64Bits((double)v)); } break;
                case SqlKind.DateTime:
                    if (v == null) { Byte(0); break; }
                    var d = (DateTime)v;
                    long steps = Database.ToSteps(d.TimeOfDay);
                    int days = (int)(d.Date - TdsReader.Base1900).TotalDays;
                    if (steps >= 300L * 86400) { days++; steps = 0; }
                    Byte(8); Int(days); Int((int)steps);
                    break;
                case SqlKind.Numeric:
                    if (v == null) { Byte(0); break; }
                    // Fractional digits are dropped because ColMetadata describes the column as
                    // NUMERIC(38,0). SQL Server sends a numeric with its declared scale.
                    var m = decimal.Truncate((decimal)v);
                    int[] bits = decimal.GetBits(m);
                    Byte(17); Byte(m < 0 ? 0 : 1);
                    Int(bits[0]); Int(bits[1]); Int(bits[2]); Int(0);
                    break;
                default:
                    byte[] data = v == null ? null : Encoding.Unicode.GetBytes((string)v);
                    if (IsPlp(t))
                    {
                        if (data == null) { Long(-1); break; }
                        Long(data.Length);
                        if (data.Length > 0) { Int(data.Length); Bytes(data); }
                        Int(0);
                    }
                    else if (data == null) UShort(0xFFFF);
                    else { UShort(data.Length); Bytes(data); }
                    break;
            }
        }
    }
}

/// <summary>One client connection: reads request messages and answers them.</summary>
sealed class TdsConnection
{
    const int DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
    const int TokDone = 0xFD, TokDoneProc = 0xFE, TokDoneInProc = 0xFF;

    readonly TcpClient client;
    readonly NetworkStream net;
    readonly Database store;
    readonly Session session = new Session();
    readonly int spid;
    int packetSize = 4096;

    public TdsConnection(TcpClient client, Database store, int spid)
    {
        this.client = client;
        this.store = store;
        this.spid = spid;
        net = client.GetStream();
    }

    public void Run()
    {
        try
        {
            using (client)
                while (true)
                {
                    var (type, status, payload) = ReadMessage();
                    Handle(type, status, payload);
                }
        }
        catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException) { }   // client went away
        catch (Exception e) { Console.Error.WriteLine($"[{spid}] connection closed after an internal error: {e}"); }
    }

    /// <summary>Reads packets up to the one marked end-of-message. An ATTENTION packet stands alone.</summary>
    (int type, int status, byte[] payload) ReadMessage()
    {
        var header = new byte[8];
        var body = new MemoryStream();
        int type = -1, status = 0;
        while (true)
        {
            net.ReadExactly(header);
            int len = header[2] << 8 | header[3];
            if (len < 8) throw new IOException("bad TDS packet length");
            var data = new byte[len - 8];
            net.ReadExactly(data);
            if (header[0] == 0x06) return (0x06, header[1], data);
            if (type < 0) { type = header[0]; status = header[1]; }
            body.Write(data);
            if ((header[1] & 0x01) != 0) return (type, status, body.ToArray());
        }
    }

    void Handle(int type, int status, byte[] payload)
    {
        bool reset = (status & 0x18) != 0;   // RESETCONNECTION / RESETCONNECTIONSKIPTRAN (pooled connection reused)
        switch (type)
        {
            case 0x12: Prelogin(); break;
            case 0x10: Login(payload); break;
            case 0x01:
                int headers = BitConverter.ToInt32(payload, 0);   // ALL_HEADERS
                Execute(Encoding.Unicode.GetString(payload, headers, payload.Length - headers), null, false, reset);
                break;
            case 0x03: Rpc(payload, reset); break;
            case 0x06:
                var w = new TdsWriter();
                w.Done(TokDone, DoneAttention, 0, 0);
                Send(w);
                break;
            default:
                var e = new TdsWriter();
                e.Error(new SqlError(50000, $"The SQL Server stand-in does not handle TDS requests of type 0x{type:X2}."));
                e.Done(TokDone, DoneError, 0, 0);
                Send(e);
                break;
        }
    }

    void Prelogin()
    {
        // Options: VERSION, ENCRYPTION = NOT_SUP (so no TLS at all), INSTOPT = 0, MARS = off.
        var options = new (int token, byte[] data)[]
        {
            (0x00, new byte[] { 12, 0, 0x07, 0xD0, 0, 0 }),
            (0x01, new byte[] { 0x02 }),
            (0x02, new byte[] { 0x00 }),
            (0x04, new byte[] { 0x00 }),
        };
        var w = new TdsWriter();
        int offset = options.Length * 5 + 1;
        foreach (var (token, data) in options)
        {
            w.Byte(token);
            w.Byte(offset >> 8); w.Byte(offset);              // big-endian offset and length
            w.Byte(data.Length >> 8); w.Byte(data.Length);
            offset += data.Length;
        }
        w.Byte(0xFF);
        foreach (var (_, data) in options) w.Bytes(data);
        Send(w);
    }

    void Login(byte[] login)
    {
        int requested = BitConverter.ToInt32(login, 8);
        int dbOffset = BitConverter.ToUInt16(login, 68), dbLength = BitConverter.ToUInt16(login, 70);
        // The database named at login is taken without checking that it exists, unlike SQL Server,
        // which refuses to open an unknown database.
        string database = dbLength > 0 ? Encoding.Unicode.GetString(login, dbOffset, dbLength * 2) : "master";
        int size = requested < 512 ? 4096 : Math.Min(requested, 32767);

        var w = new TdsWriter();
        w.EnvChange(1, database, "master");
        w.EnvChange(4, size.ToString(), "4096");
        w.Token(0xE3, x => { x.Byte(7); x.Byte(TdsWriter.Collation.Length); x.Bytes(TdsWriter.Collation); x.Byte(0); });
        w.Token(0xAD, x =>
        {
            x.Byte(1);                                   // interface: T-SQL
            x.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });   // TDS 7.4
            x.BVarChar("Microsoft SQL Server");
            // The version reported is fixed whatever the client sends, and matches the one given
            // in PRELOGIN.
            x.Bytes(new byte[] { 12, 0, 0x07, 0xD0 });  // 12.0.2000
        });
        w.Done(TokDone, 0, 0, 0);
        Send(w);
        packetSize = size;
    }

    void Rpc(byte[] payload, bool reset)
    {
        string sql;
        var parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        try
        {
            var r = new TdsReader(payload, BitConverter.ToInt32(payload, 0));
            int nameLength = r.UShort();
            // Only sp_executesql, by name or by procedure id 10, is run. Every other procedure
            // gets error 2812, though SQL Server would run its system procedures.
            string proc = nameLength == 0xFFFF ? (r.UShort() == 10 ? "sp_executesql" : "procedure id") : r.Chars(nameLength);
            r.UShort();   // option flags
            var values = new List<(string name, object value)>();
            while (r.More && r.Peek != 0x80 && r.Peek != 0xFF && r.Peek != 0xFE)
            {
                string name = r.Chars(r.Byte());
                r.Byte();   // status flags
                values.Add((name, r.TypedValue()));
            }
            string bare = proc.Replace("[", "").Replace("]", "");
            if (!bare.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) && !bare.Equals("sys.sp_executesql", StringComparison.OrdinalIgnoreCase))
                throw new SqlError(2812, "Could not find stored procedure '" + proc + "'.");
            sql = values.Count > 0 ? values[0].value as string : null;
            if (sql == null) throw new SqlError(50000, "sp_executesql needs a statement.");
            // The second value, the parameter declaration list, is skipped, so names and types are
            // not checked against it as SQL Server does. Each later value is bound by its own
            // name.
            for (int i = 2; i < values.Count; i++) parameters[values[i].name] = values[i].value;
        }
        catch (SqlError e)
        {
            Console.Error.WriteLine($"[{spid}] error {e.Number}: {e.Message} (in an RPC request)");
            var w = new TdsWriter();
            w.Error(e);
            w.Done(TokDoneProc, DoneError, 0, 0);
            Send(w);
            return;
        }
        Execute(sql, parameters, true, reset);
    }

    /// <summary>Runs a batch and sends its results. After an RPC: DONEINPROC per statement, RETURNSTATUS, DONEPROC.</summary>
    void Execute(string sql, Dictionary<string, object> parameters, bool rpc, bool reset)
    {
        var w = new TdsWriter();
        if (reset)
        {
            // A connection reset clears only the scope identity here, whereas SQL Server also
            // drops temporary tables and restores SET options.
            session.ScopeIdentity = null;
            w.Token(0xE3, x => { x.Byte(18); x.Byte(0); x.Byte(0); });   // reset-connection acknowledgement
        }
        var results = new List<Result>();
        SqlError error = null;
        try
        {
            store.Execute(new Parser(sql).ParseBatch(), parameters, session, results);
        }
        catch (SqlError e) { error = e; }
        catch (Exception e)
        {
            Console.Error.WriteLine($"[{spid}] internal error: {e}");
            error = new SqlError(50000, "SQL Server stand-in: " + e.Message);
        }
        if (error != null)
            Console.Error.WriteLine($"[{spid}] error {error.Number}: {error.Message} in: {(sql.Length > 300 ? sql.Substring(0, 300) + "..." : sql)}");

        for (int i = 0; i < results.Count; i++)
        {
            var r = results[i];
            if (r.Columns != null)
            {
                w.ColMetadata(r.Columns);
                foreach (var row in r.Rows) w.Row(r.Columns, row);
            }
            bool last = !rpc && error == null && i == results.Count - 1;
            w.Done(rpc ? TokDoneInProc : TokDone, (last ? 0 : DoneMore) | (r.Count >= 0 ? DoneCount : 0), r.Command, Math.Max(r.Count, 0));
        }
        if (error != null) w.Error(error);
        if (rpc)
        {
            w.Byte(0x79);   // RETURNSTATUS
            w.Int(error == null ? 0 : 1);
            w.Done(TokDoneProc, error == null ? 0 : DoneError, 0, 0);
        }
        else if (error != null) w.Done(TokDone, DoneError, 0, 0);
        else if (results.Count == 0) w.Done(TokDone, 0, 0, 0);
        Send(w);
    }

    /// <summary>Sends a message as tabular-result packets no larger than the agreed packet size.</summary>
    void Send(TdsWriter w)
    {
        byte[] data = w.Buf.ToArray();
        int chunk = packetSize - 8, offset = 0;
        byte id = 1;
        var packet = new byte[packetSize];
        do
        {
            int n = Math.Min(chunk, data.Length - offset);
            bool last = offset + n >= data.Length;
            packet[0] = 0x04;
            packet[1] = (byte)(last ? 0x01 : 0x00);
            packet[2] = (byte)((n + 8) >> 8); packet[3] = (byte)(n + 8);
            packet[4] = (byte)(spid >> 8); packet[5] = (byte)spid;
            packet[6] = id++;
            packet[7] = 0;
            Buffer.BlockCopy(data, offset, packet, 8, n);
            net.Write(packet, 0, n + 8);
            offset += n;
        } while (offset < data.Length);
    }
}
