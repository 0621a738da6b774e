// TDS requests (LOGIN7, SQL batch, sp_executesql RPC) answered from SQLite.
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

/// <summary>
/// Turns one TDS request into the bytes of its reply. Handle dispatches on the request type: a
/// login gets a fixed acknowledgement, and a SQL batch or an sp_executesql call is decoded into SQL
/// text and named values and run on the given SQLite connection. Each result set goes back as
/// column metadata, rows and a done token. If decoding or running fails, the partial reply is
/// dropped and a single error is sent instead.
/// </summary>
static class Tds
{
    // SQL_Latin1_General_CP1_CI_AS; only NVARCHAR is sent, so the code page does not matter.
    static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34];
    const ushort More = 0x01, Error = 0x02, Count = 0x10, Attention = 0x20;

    public static byte[] Handle(byte type, byte[] payload, SqliteConnection db)
    {
        var w = new BinaryWriter(new MemoryStream());
        switch (type)
        {
            case 0x10: Login(w); break;
            // An attention only gets the acknowledging done token, and nothing is cancelled; SQL
            // Server stops the running request.
            case 0x06: Done(w, 0xFD, Attention, 0); break;
            case 0x01:
            case 0x03:
                try
                {
                    var (sql, pars) = type == 0x01 ? (Batch(payload), new List<(string, object?)>()) : Rpc(payload);
                    Execute(w, db, sql, pars, type == 0x03);
                }
                catch (Exception e)
                {
                    w = new BinaryWriter(new MemoryStream());
                    Fail(w, e.Message);
                }
                break;
            default: Fail(w, $"unsupported request type 0x{type:X2}"); break;
        }
        return ((MemoryStream)w.BaseStream).ToArray();
    }

    static void Login(BinaryWriter w)
    {
        // The login payload is never read, so any user, password or database is accepted, where
        // SQL Server checks them.
        Token(w, 0xE3, b => { b.Write((byte)7); b.Write((byte)5); b.Write(Collation); b.Write((byte)0); });
        Token(w, 0xAD, b =>
        {
            b.Write((byte)1);
            b.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            BVarChar(b, "Microsoft SQL Server");
            b.Write(new byte[] { 16, 0, 0x07, 0xD0 });
        });
        Done(w, 0xFD, 0, 0);
    }

    static string Batch(byte[] p)
    {
        int start = BitConverter.ToInt32(p, 0); // skip ALL_HEADERS
        return Encoding.Unicode.GetString(p, start, p.Length - start);
    }

    // sp_executesql: statement, declarations, then the named values.
    static (string, List<(string, object?)>) Rpc(byte[] p)
    {
        int i = BitConverter.ToInt32(p, 0);
        ushort nameLength = BitConverter.ToUInt16(p, i);
        i += 2;
        string proc = "10";
        if (nameLength == 0xFFFF) { proc = BitConverter.ToUInt16(p, i).ToString(); i += 2; }
        else { proc = Encoding.Unicode.GetString(p, i, nameLength * 2); i += nameLength * 2; }
        // Only sp_executesql, named or by id 10, is run; SQL Server runs any stored procedure
        // named in the call.
        if (proc != "10" && !proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            throw new NotSupportedException($"unsupported procedure {proc}");
        i += 2; // option flags
        var values = new List<(string, object?)>();
        while (i < p.Length)
        {
            int nameChars = p[i++];
            string name = Encoding.Unicode.GetString(p, i, nameChars * 2);
            i += nameChars * 2 + 1; // name, status flags
            values.Add((name, Value(p, ref i)));
        }
        if (values.Count == 0 || values[0].Item2 is not string sql) throw new InvalidDataException("no statement");
        return (sql, values.Skip(2).ToList());
    }

    static object? Value(byte[] p, ref int i)
    {
        byte type = p[i++];
        switch (type)
        {
            case 0x26: case 0x68: case 0x6D: // INTN, BITN, FLTN
            {
                int length = p[i + 1];
                int at = i + 2;
                i = at + length;
                if (length == 0) return null;
                return type == 0x68 ? p[at] != 0
                    : type == 0x6D ? (length == 4 ? BitConverter.ToSingle(p, at) : BitConverter.ToDouble(p, at))
                    : length switch { 1 => p[at], 2 => BitConverter.ToInt16(p, at), 4 => BitConverter.ToInt32(p, at), _ => BitConverter.ToInt64(p, at) };
            }
            case 0xE7: // NVARCHAR, PLP when its max length is 0xFFFF
            {
                ushort max = BitConverter.ToUInt16(p, i);
                i += 2 + 5;
                if (max != 0xFFFF)
                {
                    ushort length = BitConverter.ToUInt16(p, i);
                    i += 2;
                    if (length == 0xFFFF) return null;
                    i += length;
                    return Encoding.Unicode.GetString(p, i - length, length);
                }
                ulong total = BitConverter.ToUInt64(p, i);
                i += 8;
                if (total == ulong.MaxValue) return null;
                var text = new MemoryStream();
                for (int chunk; (chunk = BitConverter.ToInt32(p, i)) != 0; i += chunk) { i += 4; text.Write(p, i, chunk); }
                i += 4;
                return Encoding.Unicode.GetString(text.ToArray());
            }
            default: throw new NotSupportedException($"unsupported parameter type 0x{type:X2}");
        }
    }

    // SQL Server takes U+3000 as white space and N'...' as a literal; SQLite takes neither.
    static string Translate(string sql)
    {
        var sb = new StringBuilder(sql.Length);
        bool literal = false;
        for (int k = 0; k < sql.Length; k++)
        {
            char c = sql[k];
            if (c == '\'') literal = !literal;
            else if (!literal && c == '\u3000') c = ' ';
            else if (!literal && c is 'N' or 'n' && k + 1 < sql.Length && sql[k + 1] == '\''
                     && (k == 0 || !(char.IsLetterOrDigit(sql[k - 1]) || sql[k - 1] == '_'))) continue;
            sb.Append(c);
        }
        return sb.ToString();
    }

    static void Execute(BinaryWriter w, SqliteConnection db, string sql, List<(string, object?)> pars, bool rpc)
    {
        byte done = rpc ? (byte)0xFF : (byte)0xFD;
        using var cmd = db.CreateCommand();
        cmd.CommandText = Translate(sql);
        foreach (var (name, value) in pars) cmd.Parameters.AddWithValue(name, value ?? DBNull.Value);
        using (var reader = cmd.ExecuteReader())
        {
            do
            {
                if (reader.FieldCount == 0) continue;
                int n = reader.FieldCount;
                var declared = new string[n];
                for (int c = 0; c < n; c++) declared[c] = reader.GetDataTypeName(c).ToUpperInvariant();
                var rows = new List<object[]>();
                while (reader.Read())
                {
                    var row = new object[n];
                    reader.GetValues(row);
                    rows.Add(row);
                }
                var kinds = new char[n];
                for (int c = 0; c < n; c++) kinds[c] = Kind(declared[c], rows, c);
                ColumnMetadata(w, reader, kinds);
                foreach (var row in rows) Row(w, row, kinds);
                Done(w, done, More | Count, rows.Count);
            } while (reader.NextResult());
            if (reader.RecordsAffected >= 0) Done(w, done, More | Count, reader.RecordsAffected);
        }
        if (rpc)
        {
            w.Write((byte)0x79); // RETURNSTATUS 0
            w.Write(0);
            Done(w, 0xFE, 0, 0);
        }
        else Done(w, 0xFD, 0, 0);
    }

    // Column type from SQLite's declared type; for expressions, from the values.
    // h smallint, i int, l bigint, b bit, d float, s nvarchar.
    static char Kind(string declared, List<object[]> rows, int c)
    {
        if (declared.Contains("SMALLINT")) return 'h';
        if (declared == "BIT") return 'b';
        if (declared.Contains("BIGINT") || declared.Contains("INTEGER")) return 'l';
        if (declared.Contains("INT")) return 'i';
        if (declared.Contains("REAL") || declared.Contains("FLOA") || declared.Contains("DOUB")) return 'd';
        if (declared.Contains("CHAR") || declared.Contains("TEXT") || declared.Contains("CLOB")) return 's';
        var values = rows.Select(r => r[c]).Where(v => v is not DBNull).ToList();
        return values.Any(v => v is string or byte[]) ? 's' : values.Any(v => v is double) ? 'd' : values.Count > 0 ? 'l' : 's';
    }

    static void ColumnMetadata(BinaryWriter w, SqliteDataReader reader, char[] kinds)
    {
        w.Write((byte)0x81);
        w.Write((ushort)kinds.Length);
        for (int c = 0; c < kinds.Length; c++)
        {
            w.Write(0u);          // user type
            w.Write((ushort)1);   // nullable
            switch (kinds[c])
            {
                case 'h': w.Write(new byte[] { 0x26, 2 }); break;
                case 'i': w.Write(new byte[] { 0x26, 4 }); break;
                case 'l': w.Write(new byte[] { 0x26, 8 }); break;
                case 'b': w.Write(new byte[] { 0x68, 1 }); break;
                case 'd': w.Write(new byte[] { 0x6D, 8 }); break;
                // Text columns are always declared as 4000 characters and longer values are cut,
                // where SQL Server declares and sends the real type.
                default: w.Write((byte)0xE7); w.Write((ushort)8000); w.Write(Collation); break;
            }
            BVarChar(w, reader.GetName(c));
        }
    }

    static void Row(BinaryWriter w, object[] row, char[] kinds)
    {
        w.Write((byte)0xD1);
        for (int c = 0; c < kinds.Length; c++)
        {
            object v = row[c];
            if (v is DBNull)
            {
                if (kinds[c] == 's') w.Write((ushort)0xFFFF); else w.Write((byte)0);
                continue;
            }
            switch (kinds[c])
            {
                case 'h': w.Write((byte)2); w.Write(Convert.ToInt16(v)); break;
                case 'i': w.Write((byte)4); w.Write(Convert.ToInt32(v)); break;
                case 'l': w.Write((byte)8); w.Write(Convert.ToInt64(v)); break;
                case 'b': w.Write((byte)1); w.Write(Convert.ToBoolean(v)); break;
                case 'd': w.Write((byte)8); w.Write(Convert.ToDouble(v)); break;
                default:
                    string text = v is byte[] bytes ? Convert.ToHexString(bytes) : Convert.ToString(v) ?? "";
                    byte[] data = Encoding.Unicode.GetBytes(text.Length > 4000 ? text[..4000] : text);
                    w.Write((ushort)data.Length);
                    w.Write(data);
                    break;
            }
        }
    }

    static void Fail(BinaryWriter w, string message)
    {
        Token(w, 0xAA, b =>
        {
            // Every failure has the same number, state, class and line, with the .NET message as
            // its text, unlike SQL Server's real error numbers.
            b.Write(50000);     // number
            b.Write((byte)1);   // state
            b.Write((byte)16);  // class
            byte[] text = Encoding.Unicode.GetBytes(message);
            b.Write((ushort)(text.Length / 2));
            b.Write(text);
            BVarChar(b, Environment.MachineName);
            BVarChar(b, "");
            b.Write(1);         // line
        });
        Done(w, 0xFD, Error, 0);
    }

    static void Done(BinaryWriter w, byte token, ushort status, long count)
    {
        w.Write(token);
        w.Write(status);
        w.Write((ushort)0);
        w.Write(count);
    }

    // A token whose body is preceded by its length (USHORT).
    static void Token(BinaryWriter w, byte type, Action<BinaryWriter> body)
    {
        var b = new BinaryWriter(new MemoryStream());
        body(b);
        byte[] data = ((MemoryStream)b.BaseStream).ToArray();
        w.Write(type);
        w.Write((ushort)data.Length);
        w.Write(data);
    }

    static void BVarChar(BinaryWriter w, string s)
    {
        w.Write((byte)s.Length);
        w.Write(Encoding.Unicode.GetBytes(s));
    }
}
