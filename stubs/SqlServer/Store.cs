// Part of the SQL Server stand-in for GARNOLIA (stubs/SqlServer), which replaces Microsoft SQL Server
// on machines where none can be had. This file runs parsed statements against one SQLite file: it
// translates them to SQLite SQL with bound parameters and converts values by the declared SQL type of
// the column they meet, as SQL Server's implicit conversions do. It covers only the statement shapes the
// project sends, not T-SQL in general.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

enum SqlKind { Int, BigInt, Bit, Float, DateTime, NVarChar, Numeric }

sealed class SqlType
{
    public SqlKind Kind;
    public int Length = -1;  // NVARCHAR length in characters; -1 means MAX

    public static SqlType Of(SqlKind kind, int length = -1) => new SqlType { Kind = kind, Length = length };

    /// <summary>Reads a canonical declared type (as stored in the SQLite schema).</summary>
    public static SqlType Parse(string declared)
    {
        string d = (declared ?? "").Trim().ToUpperInvariant();
        if (d.StartsWith("NVARCHAR(", StringComparison.Ordinal))
        {
            return Of(SqlKind.NVarChar, int.Parse(d.Substring(9).TrimEnd(')'), CultureInfo.InvariantCulture));
        }
        switch (d)
        {
            case "INT": return Of(SqlKind.Int);
            case "BIGINT": case "INTEGER": return Of(SqlKind.BigInt);
            case "BIT": return Of(SqlKind.Bit);
            case "FLOAT": return Of(SqlKind.Float);
            case "DATETIME": return Of(SqlKind.DateTime);
            default: return Of(SqlKind.NVarChar);   // NVARCHAR MAX
        }
    }

    public string Name => Kind switch
    {
        SqlKind.NVarChar => "nvarchar",
        SqlKind.BigInt => "bigint",
        _ => Kind.ToString().ToLowerInvariant()
    };
}

sealed class ColumnInfo
{
    public string Name;
    public SqlType Type;
    public bool Identity;
}

sealed class TableInfo
{
    public string Name;
    public List<ColumnInfo> Columns = new List<ColumnInfo>();
    public ColumnInfo Find(string name) => Columns.Find(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
    public ColumnInfo Need(string name) => Find(name) ?? throw new SqlError(207, "Invalid column name '" + name + "'.");
    public ColumnInfo Identity => Columns.Find(c => c.Identity);
}

/// <summary>What one statement gives back: maybe a result set, maybe a row count.</summary>
sealed class Result
{
    public List<ColumnInfo> Columns;   // null: no result set
    public List<object[]> Rows;
    public long Count = -1;            // -1: no row count
    public int Command;                // TDS CurCmd of the DONE token
}

/// <summary>Per-connection state.</summary>
sealed class Session
{
    public long? ScopeIdentity;
}

sealed class Database
{
    const string IdentityTable = "tds_identity_columns";
    const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
    static readonly string[] DateInputFormats =
    {
        "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm", "yyyy-MM-ddTHH:mm",
        "yyyy-MM-dd", "yyyyMMdd", "yyyyMMdd HH:mm:ss.FFFFFFF"
    };
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    readonly SqliteConnection db;
    readonly object gate = new object();
    readonly Dictionary<string, TableInfo> tables = new Dictionary<string, TableInfo>(StringComparer.OrdinalIgnoreCase);
    readonly Dictionary<string, Regex> likePatterns = new Dictionary<string, Regex>();
    SqliteTransaction tx;

    public Database(string path)
    {
        db = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
        db.Open();
        // SQL Server's default collation: case-insensitive for all letters, trailing spaces ignored.
        db.CreateCollation("CI", (a, b) => string.Compare(a.TrimEnd(' '), b.TrimEnd(' '), StringComparison.OrdinalIgnoreCase));
        db.CreateFunction<object, object, bool?>("tds_like", Like, isDeterministic: true);
        Exec("PRAGMA synchronous = NORMAL", new List<object>());
        Exec($"CREATE TABLE IF NOT EXISTS {IdentityTable} (tbl TEXT PRIMARY KEY COLLATE NOCASE, col TEXT NOT NULL, type TEXT NOT NULL)", new List<object>());
    }

    /// <summary>Runs a parsed batch in one SQLite transaction; statements before a failing one stay done,
    /// as SQL Server does for statement errors. Results go to output even when an error is thrown.</summary>
    public void Execute(List<Stmt> batch, Dictionary<string, object> parameters, Session session, List<Result> output)
    {
        // All connections share this one lock, so batches from different clients run strictly one
        // after another and each batch commits as a whole at its end, whereas SQL Server runs
        // sessions side by side under row and table locks.
        lock (gate)
        {
            tx = db.BeginTransaction();
            try
            {
                foreach (var st in batch) Run(st, parameters, session, output);
            }
            catch (SqliteException e)
            {
                throw new SqlError(50000, "SQLite: " + e.Message);
            }
            finally
            {
                try { tx.Commit(); } catch (SqliteException) { tables.Clear(); }
                tx.Dispose();
                tx = null;
            }
        }
    }

    void Run(Stmt st, Dictionary<string, object> prms, Session session, List<Result> output)
    {
        switch (st)
        {
            case IfExists s:
                var body = Exists(s) != s.Not ? s.Then : s.Else;
                if (body.Count == 0) output.Add(new Result());
                foreach (var inner in body) Run(inner, prms, session, output);
                break;
            case CreateTable s: CreateTableStmt(s); output.Add(new Result()); break;
            case AddColumns s: AddColumnsStmt(s); output.Add(new Result()); break;
            case Insert s: output.Add(InsertStmt(s, prms, session)); break;
            case Update s: output.Add(UpdateStmt(s, prms)); break;
            case Delete s: output.Add(DeleteStmt(s, prms)); break;
            case Select s: output.Add(s.Table == null ? SelectValues(s, prms, session) : SelectStmt(s, prms)); break;
        }
    }

    // ---- schema ----

    static string Q(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

    TableInfo Table(string name)
    {
        if (tables.TryGetValue(name, out var known)) return known;
        var real = Scalar("SELECT name FROM sqlite_master WHERE type = 'table' AND name = $p0 COLLATE NOCASE", new List<object> { name }) as string;
        if (real == null || real.StartsWith("sqlite_", StringComparison.OrdinalIgnoreCase) || real.Equals(IdentityTable, StringComparison.OrdinalIgnoreCase))
            return null;
        var info = new TableInfo { Name = real };
        foreach (var r in Rows("SELECT name, type FROM pragma_table_info($p0)", new List<object> { real }))
            info.Columns.Add(new ColumnInfo { Name = (string)r[0], Type = SqlType.Parse(r[1] as string) });
        foreach (var r in Rows($"SELECT col, type FROM {IdentityTable} WHERE tbl = $p0", new List<object> { real }))
        {
            var col = info.Need((string)r[0]);
            col.Identity = true;
            col.Type = SqlType.Parse((string)r[1]);
        }
        return tables[name] = info;
    }

    TableInfo NeedTable(string name) => Table(name) ?? throw new SqlError(208, "Invalid object name '" + name + "'.");

    /// <summary>The IF [NOT] EXISTS checks against sys.objects and INFORMATION_SCHEMA, answered from the SQLite schema.</summary>
    bool Exists(IfExists s)
    {
        var conditions = new List<Node>();
        Flatten(s.Where, conditions);
        string Eq(string column) => conditions
            .Where(c => c.Kind == NodeKind.Compare && c.Text == "=" && c.Args[0].Kind == NodeKind.Column
                        && string.Equals(c.Args[0].Text, column, StringComparison.OrdinalIgnoreCase) && c.Args[1].Value is string)
            .Select(c => (string)c.Args[1].Value).FirstOrDefault();
        switch (s.Source)
        {
            case "sys.objects":
            case "sys.tables":
                // Only the first object_id = OBJECT_ID(...) condition is read and every other
                // condition is ignored, so an added test such as type = 'U' has no effect here;
                // SQL Server applies all conditions of the WHERE clause.
                var objectId = conditions
                    .Where(c => c.Kind == NodeKind.Compare && c.Args[1].Kind == NodeKind.Func && c.Args[1].Text == "OBJECT_ID")
                    .Select(c => c.Args[1].Args.FirstOrDefault()?.Value as string).FirstOrDefault()
                    ?? throw new SqlError(50000, "The SQL Server stand-in needs object_id = OBJECT_ID(N'...') in a check against " + s.Source + ".");
                // The answer is only whether a table of that name exists in the SQLite file, so a
                // view, procedure or other object kind never counts, while in SQL Server
                // sys.objects lists those too.
                return Table(Parser.LastNamePart(objectId)) != null;
            case "information_schema.tables":
                // Other conditions in the WHERE clause, such as one on TABLE_SCHEMA, are ignored
                // here; SQL Server filters on them as well.
                return Table(Eq("TABLE_NAME") ?? throw new SqlError(50000, "TABLE_NAME = '...' is needed.")) != null;
            case "information_schema.columns":
                var table = Table(Eq("TABLE_NAME") ?? throw new SqlError(50000, "TABLE_NAME = '...' is needed."));
                string column = Eq("COLUMN_NAME");
                return table != null && (column == null || table.Find(column) != null);
            default:
                throw new SqlError(208, "Invalid object name '" + s.Source + "' (the stand-in answers only sys.objects and INFORMATION_SCHEMA checks).");
        }
    }

    static void Flatten(Node n, List<Node> into)
    {
        if (n == null) return;
        if (n.Kind == NodeKind.And) { Flatten(n.Args[0], into); Flatten(n.Args[1], into); }
        else into.Add(n);
    }

    /// <summary>A column definition for SQLite: the canonical SQL type is kept as the declared type, text gets the CI collation.</summary>
    static string ColumnSql(ColumnDef c, bool withNotNull) =>
        Q(c.Name) + " " + c.Type + (c.Type.StartsWith("NVARCHAR", StringComparison.Ordinal) ? " COLLATE CI" : "") + (withNotNull && c.NotNull ? " NOT NULL" : "");

    void CreateTableStmt(CreateTable s)
    {
        if (Table(s.Table) != null) throw new SqlError(2714, "There is already an object named '" + s.Table + "' in the database.");
        var identity = s.Columns.Where(c => c.Identity).ToList();
        if (identity.Count > 1) throw new SqlError(2744, "Multiple identity columns specified for table '" + s.Table + "'.");
        // An identity column always becomes the SQLite INTEGER PRIMARY KEY, so it is unique and
        // keyed even when the statement declares no key on it; in SQL Server an IDENTITY column is
        // no key unless one is declared.
        var parts = s.Columns.Select(c => c.Identity ? Q(c.Name) + " INTEGER PRIMARY KEY AUTOINCREMENT" : ColumnSql(c, true)).ToList();
        var key = s.Key.Concat(s.Columns.Where(c => c.PrimaryKey).Select(c => c.Name)).ToList();
        bool keyIsIdentity = key.Count == 1 && identity.Count == 1 && string.Equals(key[0], identity[0].Name, StringComparison.OrdinalIgnoreCase);
        if (key.Count > 0 && !keyIsIdentity) parts.Add("PRIMARY KEY (" + string.Join(", ", key.Select(Q)) + ")");
        tables.Clear();
        Exec("CREATE TABLE " + Q(s.Table) + " (" + string.Join(", ", parts) + ")", new List<object>());
        if (identity.Count == 1)
            Exec($"INSERT INTO {IdentityTable} (tbl, col, type) VALUES ($p0, $p1, $p2)", new List<object> { s.Table, identity[0].Name, identity[0].Type });
    }

    void AddColumnsStmt(AddColumns s)
    {
        var t = NeedTable(s.Table);
        tables.Clear();
        foreach (var c in s.Columns)
        {
            if (c.Identity) throw new SqlError(50000, "The SQL Server stand-in cannot add an identity column to an existing table.");
            if (t.Find(c.Name) != null)
                throw new SqlError(2705, "Column names in each table must be unique. Column name '" + c.Name + "' in table '" + t.Name + "' is specified more than once.");
            Exec("ALTER TABLE " + Q(t.Name) + " ADD COLUMN " + ColumnSql(c, false), new List<object>());   // SQLite adds no NOT NULL column without a default
        }
    }

    // ---- data statements ----

    Result InsertStmt(Insert s, Dictionary<string, object> prms, Session session)
    {
        var t = NeedTable(s.Table);
        var cols = s.Columns == null ? t.Columns.Where(c => !c.Identity).ToList() : s.Columns.Select(t.Need).ToList();
        if (cols.Any(c => c.Identity))
            throw new SqlError(544, "Cannot insert explicit value for identity column in table '" + t.Name + "' when IDENTITY_INSERT is set to OFF.");
        long count = 0;
        foreach (var row in s.Rows)
        {
            if (row.Count != cols.Count)
                throw new SqlError(110, "There are fewer or more columns in the INSERT statement than values specified in the VALUES clause.");
            var args = new List<object>();
            string sql = cols.Count == 0
                ? "INSERT INTO " + Q(t.Name) + " DEFAULT VALUES"
                : "INSERT INTO " + Q(t.Name) + " (" + string.Join(", ", cols.Select(c => Q(c.Name))) + ") VALUES ("
                  + string.Join(", ", row.Select((v, i) => Operand(v, t, cols[i], true, prms, args))) + ")";
            count += Exec(sql, args);
            if (t.Identity != null)
                session.ScopeIdentity = (long)Scalar("SELECT last_insert_rowid()", new List<object>());
        }
        return new Result { Count = count, Command = 0xC3 };
    }

    Result UpdateStmt(Update s, Dictionary<string, object> prms)
    {
        var t = NeedTable(s.Table);
        var args = new List<object>();
        var sets = s.Sets.Select(set =>
        {
            var col = t.Need(set.Column);
            if (col.Identity) throw new SqlError(8102, "Cannot update identity column '" + col.Name + "'.");
            return Q(col.Name) + " = " + Operand(set.Value, t, col, true, prms, args);
        }).ToList();
        string sql = "UPDATE " + Q(t.Name) + " SET " + string.Join(", ", sets) + WhereSql(s.Where, t, prms, args);
        return new Result { Count = Exec(sql, args), Command = 0xC5 };
    }

    Result DeleteStmt(Delete s, Dictionary<string, object> prms)
    {
        var t = NeedTable(s.Table);
        var args = new List<object>();
        string sql = "DELETE FROM " + Q(t.Name) + WhereSql(s.Where, t, prms, args);
        return new Result { Count = Exec(sql, args), Command = 0xC4 };
    }

    Result SelectStmt(Select s, Dictionary<string, object> prms)
    {
        var t = NeedTable(s.Table);
        var source = s.Star ? t.Columns.ToList() : s.Items.Select(item =>
        {
            if (item.Expr.Kind != NodeKind.Column)
                throw new SqlError(50000, "The SQL Server stand-in supports only column names in a SELECT list with FROM.");
            return t.Need(item.Expr.Text);
        }).ToList();
        var cols = s.Star ? source : source.Select((c, i) => new ColumnInfo { Name = s.Items[i].Alias ?? c.Name, Type = c.Type, Identity = c.Identity }).ToList();
        var args = new List<object>();
        var sql = new StringBuilder("SELECT " + string.Join(", ", source.Select(c => Q(c.Name))) + " FROM " + Q(t.Name));
        sql.Append(WhereSql(s.Where, t, prms, args));
        if (s.Order.Count > 0)
            sql.Append(" ORDER BY " + string.Join(", ", s.Order.Select(o => Q(t.Need(o.Column).Name) + (o.Desc ? " DESC" : ""))));
        var rows = Rows(sql.ToString(), args);
        foreach (var row in rows)
            for (int i = 0; i < cols.Count; i++) row[i] = FromStorage(row[i], cols[i].Type);
        return new Result { Columns = cols, Rows = rows, Count = rows.Count, Command = 0xC1 };
    }

    /// <summary>SELECT without FROM: SCOPE_IDENTITY(), @@IDENTITY, literals and parameters.</summary>
    Result SelectValues(Select s, Dictionary<string, object> prms, Session session)
    {
        if (s.Star || s.Where != null || s.Order.Count > 0) throw new SqlError(263, "Must specify table to select from.");
        var cols = new List<ColumnInfo>();
        var row = new object[s.Items.Count];
        for (int i = 0; i < s.Items.Count; i++)
        {
            var e = s.Items[i].Expr;
            SqlType type;
            if (e.Kind == NodeKind.Func && (e.Text == "SCOPE_IDENTITY" || e.Text == "@@IDENTITY") && e.Args.Count == 0)
            {
                // @@IDENTITY is answered from the same session value as SCOPE_IDENTITY(); in SQL
                // Server @@IDENTITY also reflects identity values made by triggers, outside the
                // current scope.
                row[i] = session.ScopeIdentity.HasValue ? (decimal)session.ScopeIdentity.Value : null;
                type = SqlType.Of(SqlKind.Numeric);
            }
            else if (e.Kind == NodeKind.Value || e.Kind == NodeKind.Param)
            {
                object v = ValueOf(e, prms);
                // A fractional decimal literal such as 5.5 is sent back as float here, whereas SQL
                // Server types it as numeric, 5.5 being numeric(2,1).
                if (v is decimal m && m != decimal.Truncate(m)) v = (double)m;
                row[i] = v;
                type = v switch
                {
                    long l when l >= int.MinValue && l <= int.MaxValue => SqlType.Of(SqlKind.Int),
                    long => SqlType.Of(SqlKind.BigInt),
                    decimal => SqlType.Of(SqlKind.Numeric),
                    double => SqlType.Of(SqlKind.Float),
                    bool => SqlType.Of(SqlKind.Bit),
                    DateTime => SqlType.Of(SqlKind.DateTime),
                    string str => SqlType.Of(SqlKind.NVarChar, str.Length > 4000 ? -1 : Math.Max(1, str.Length)),
                    _ => SqlType.Of(SqlKind.Int)
                };
                if (type.Kind == SqlKind.Int && v is long small) row[i] = (int)small;
            }
            else throw new SqlError(50000, "The SQL Server stand-in cannot compute this SELECT expression (only SCOPE_IDENTITY(), literals and parameters).");
            cols.Add(new ColumnInfo { Name = s.Items[i].Alias ?? "", Type = type });
        }
        return new Result { Columns = cols, Rows = new List<object[]> { row }, Count = 1, Command = 0xC1 };
    }

    // ---- expressions ----

    string WhereSql(Node where, TableInfo t, Dictionary<string, object> prms, List<object> args) =>
        where == null ? "" : " WHERE " + Condition(where, t, prms, args);

    string Condition(Node n, TableInfo t, Dictionary<string, object> prms, List<object> args)
    {
        switch (n.Kind)
        {
            case NodeKind.And: return "(" + Condition(n.Args[0], t, prms, args) + " AND " + Condition(n.Args[1], t, prms, args) + ")";
            case NodeKind.Or: return "(" + Condition(n.Args[0], t, prms, args) + " OR " + Condition(n.Args[1], t, prms, args) + ")";
            case NodeKind.Not: return "(NOT " + Condition(n.Args[0], t, prms, args) + ")";
            case NodeKind.IsNull:
                return "(" + Operand(n.Args[0], t, null, false, prms, args) + (n.Negated ? " IS NOT NULL)" : " IS NULL)");
            case NodeKind.Compare:
                // A literal or parameter meeting a column is converted to that column's type.
                var left = ColumnOf(n.Args[0], t);
                var right = ColumnOf(n.Args[1], t);
                // A literal or parameter is always converted to the type of the column it meets,
                // so WHERE textcol = 5 compares text with text here; SQL Server instead follows
                // data type precedence and converts the nvarchar column to int, which fails on
                // non-numeric rows.
                return "(" + Operand(n.Args[0], t, right, false, prms, args) + " " + n.Text + " " + Operand(n.Args[1], t, left, false, prms, args) + ")";
            case NodeKind.Like:
                return "(" + (n.Negated ? "NOT " : "") + "tds_like(" + Operand(n.Args[0], t, null, false, prms, args) + ", "
                       + Operand(n.Args[1], t, null, false, prms, args) + "))";
            case NodeKind.In:
                var col = ColumnOf(n.Args[0], t);
                return "(" + Operand(n.Args[0], t, null, false, prms, args) + (n.Negated ? " NOT IN (" : " IN (")
                       + string.Join(", ", n.Args.Skip(1).Select(a => Operand(a, t, col, false, prms, args))) + "))";
            default:
                throw new SqlError(4145, "An expression of non-boolean type specified in a context where a condition is expected.");
        }
    }

    static ColumnInfo ColumnOf(Node n, TableInfo t) => n.Kind == NodeKind.Column ? t.Need(n.Text) : null;

    /// <summary>SQL for an operand; literals and parameters become bound SQLite parameters, converted to
    /// the type of the column they meet (target), if any.</summary>
    string Operand(Node n, TableInfo t, ColumnInfo target, bool write, Dictionary<string, object> prms, List<object> args)
    {
        switch (n.Kind)
        {
            case NodeKind.Column:
                return Q(t.Need(n.Text).Name);
            case NodeKind.Value:
            case NodeKind.Param:
                object v = ValueOf(n, prms);
                args.Add(target != null ? ToStorage(v, target, write) : Plain(v));
                return "$p" + (args.Count - 1);
            case NodeKind.Func:
                throw new SqlError(195, "'" + n.Text + "' is not a function the SQL Server stand-in supports here.");
            default:
                throw new SqlError(4145, "A condition is not allowed here.");
        }
    }

    static object ValueOf(Node n, Dictionary<string, object> prms)
    {
        if (n.Kind == NodeKind.Value) return n.Value;
        if (prms != null && prms.TryGetValue(n.Text, out var v)) return v;
        throw new SqlError(137, "Must declare the scalar variable \"" + n.Text + "\".");
    }

    // ---- conversions ----

    /// <summary>A value where no column decides its type, in SQLite's storage form.</summary>
    static object Plain(object v) => v switch
    {
        null or DBNull => null,
        bool b => b ? 1L : 0L,
        DateTime d => d.ToString(DateFormat, Inv),
        decimal m => (double)m,
        _ => v
    };

    static SqlError ConversionError(object v, SqlType type) =>
        new SqlError(245, "Conversion failed when converting the " + (v is string ? "nvarchar" : v.GetType().Name.ToLowerInvariant()) + " value '"
                          + Convert.ToString(v, Inv) + "' to data type " + type.Name + ".");

    /// <summary>Converts a literal or parameter value to a column's SQL type, as SQL Server's implicit
    /// conversions do, and gives its SQLite storage form: BIT as 0/1, DATETIME as sortable text.</summary>
    static object ToStorage(object v, ColumnInfo col, bool write)
    {
        if (v == null || v is DBNull) return null;
        var type = col.Type;
        string s = (v as string)?.Trim();
        switch (type.Kind)
        {
            case SqlKind.Bit:
                if (v is bool b) return b ? 1L : 0L;
                if (s != null)
                {
                    if (s.Equals("true", StringComparison.OrdinalIgnoreCase)) return 1L;
                    if (s.Equals("false", StringComparison.OrdinalIgnoreCase)) return 0L;
                    if (long.TryParse(s, NumberStyles.AllowLeadingSign, Inv, out long n)) return n != 0 ? 1L : 0L;
                    throw ConversionError(v, type);
                }
                if (v is DateTime) throw ConversionError(v, type);
                return Convert.ToDouble(v, Inv) != 0 ? 1L : 0L;
            case SqlKind.Int:
            case SqlKind.BigInt:
                if (!write && (v is decimal || v is double)) return Convert.ToDouble(v, Inv);   // compare 5 with 5.5 as numbers
                long value;
                if (s != null)
                {
                    if (s.Length == 0) value = 0;
                    else if (!long.TryParse(s, NumberStyles.AllowLeadingSign, Inv, out value)) throw ConversionError(v, type);
                }
                else if (v is bool bv) value = bv ? 1 : 0;
                else if (v is long l) value = l;
                else if (v is DateTime) throw ConversionError(v, type);
                else
                {
                    double d = Math.Truncate(Convert.ToDouble(v, Inv));
                    if (d < long.MinValue || d > long.MaxValue) throw ConversionError(v, type);
                    value = (long)d;
                }
                if (type.Kind == SqlKind.Int && (value < int.MinValue || value > int.MaxValue))
                    throw new SqlError(248, "The conversion of the value '" + Convert.ToString(v, Inv) + "' overflowed an int column.");
                return value;
            case SqlKind.Float:
                if (s != null)
                {
                    if (s.Length == 0) return 0.0;
                    if (double.TryParse(s, NumberStyles.Float, Inv, out double f)) return f;
                    throw new SqlError(8114, "Error converting data type nvarchar to float.");
                }
                if (v is DateTime) throw ConversionError(v, type);
                return v is bool fb ? (fb ? 1.0 : 0.0) : Convert.ToDouble(v, Inv);
            case SqlKind.DateTime:
                DateTime date;
                // A DateTime value is used as it is; a string is parsed by ParseDate, where an
                // empty string gives 1900-01-01.
                if (v is DateTime dt) date = dt;
                else if (s != null) date = ParseDate(s);
                else throw new SqlError(257, "Implicit conversion from data type " + v.GetType().Name.ToLowerInvariant() + " to datetime is not allowed.");
                // Only the lower bound of SQL Server's DATETIME range is checked here, because the
                // .NET DateTime range already ends at year 9999.
                if (date.Year < 1753)
                    throw new SqlError(242, "The conversion of a nvarchar data type to a datetime data type resulted in an out-of-range value.");
                return RoundToDateTime(date).ToString(DateFormat, Inv);
            default: // NVARCHAR
                // A DateTime becomes yyyy-MM-dd HH:mm:ss.fff text, and a double (through Text)
                // keeps all its digits in round-trip form, whereas SQL Server's implicit
                // conversion to nvarchar uses style 0: a datetime as, for example, Dec 18 2025
                // 10:46AM and a float with at most six significant digits.
                string text = v switch
                {
                    bool tb => tb ? "1" : "0",
                    DateTime tdt => tdt.ToString(DateFormat, Inv),
                    _ => Text(v)
                };
                // Length 0 or less (MAX) is never checked, and values met only in WHERE conditions
                // (write false) are never length-checked.
                if (write && type.Length > 0 && text.Length > type.Length)
                    throw new SqlError(8152, "String or binary data would be truncated in column '" + col.Name + "'.");
                return text;
        }
    }

    static DateTime ParseDate(string s)
    {
        string x = s.Trim();
        if (x.Length == 0) return new DateTime(1900, 1, 1);
        if (DateTime.TryParseExact(x, DateInputFormats, Inv, DateTimeStyles.None, out var d)) return d;
        if (DateTime.TryParse(x, Inv, DateTimeStyles.AllowWhiteSpaces, out d)) return d;   // e.g. 12/18/2025 10:46:00 (us_english, mdy)
        throw new SqlError(241, "Conversion failed when converting date and/or time from character string.");
    }

    /// <summary>SQL Server's DATETIME keeps time in 1/300 s steps.</summary>
    public static long ToSteps(TimeSpan time) => (long)Math.Round(time.Ticks * 300.0 / TimeSpan.TicksPerSecond);
    public static long StepsToTicks(long steps) => (long)Math.Round(steps * (double)TimeSpan.TicksPerSecond / 300.0);
    public static DateTime RoundToDateTime(DateTime d) => d.Date.AddTicks(StepsToTicks(ToSteps(d.TimeOfDay)));

    /// <summary>A stored SQLite value as the CLR value of the column's SQL type.</summary>
    static object FromStorage(object raw, SqlType type)
    {
        if (raw == null || raw is DBNull) return null;
        switch (type.Kind)
        {
            case SqlKind.Int: return Convert.ToInt32(raw, Inv);
            case SqlKind.BigInt: return Convert.ToInt64(raw, Inv);
            // A BIT stored as text counts as true only for 1 or true in any case, so any other
            // text, 0 included, reads as false.
            case SqlKind.Bit: return raw is string s ? s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) : Convert.ToInt64(raw, Inv) != 0;
            case SqlKind.Float: return Convert.ToDouble(raw, Inv);
            case SqlKind.DateTime:
                string text = Convert.ToString(raw, Inv);
                return DateTime.TryParseExact(text, DateFormat, Inv, DateTimeStyles.None, out var d) ? d : ParseDate(text);
            default: return Text(raw);
        }
    }

    static string Text(object v) => v is double d ? d.ToString("R", Inv) : Convert.ToString(v, Inv);

    /// <summary>LIKE with % _ [set] [^set], case-insensitive for all letters.</summary>
    bool? Like(object value, object pattern)
    {
        // A NULL value or pattern gives NULL, so the row does not match either LIKE or NOT LIKE.
        if (value == null || value is DBNull || pattern == null || pattern is DBNull) return null;
        string p = Text(pattern);
        if (!likePatterns.TryGetValue(p, out var re))
        {
            if (likePatterns.Count > 1000) likePatterns.Clear();
            likePatterns[p] = re = new Regex(LikeToRegex(p), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Singleline);
        }
        return re.IsMatch(Text(value));
    }

    static string LikeToRegex(string p)
    {
        var sb = new StringBuilder("^");
        for (int i = 0; i < p.Length; i++)
        {
            char c = p[i];
            // An opening bracket counts as a set only when a closing bracket follows it with at
            // least one character between them; otherwise, as with [], the bracket is escaped and
            // matched as a literal character.
            int end = c == '[' ? p.IndexOf(']', i + 1) : -1;
            if (c == '%') sb.Append(".*");
            else if (c == '_') sb.Append('.');
            else if (end > i + 1)
            {
                string set = p.Substring(i + 1, end - i - 1);
                sb.Append('[');
                for (int k = 0; k < set.Length; k++)
                {
                    // A leading ^ negates the set only when other characters follow it, and a dash
                    // forms a range only between two characters, so [^] and [a-] match those
                    // characters literally.
                    if (k == 0 && set[k] == '^' && set.Length > 1) sb.Append('^');
                    else if (set[k] == '-' && k > 0 && k < set.Length - 1) sb.Append('-');
                    else if (char.IsLetterOrDigit(set[k])) sb.Append(set[k]);
                    else sb.Append('\\').Append(set[k]);
                }
                sb.Append(']');
                i = end;
            }
            else sb.Append(Regex.Escape(c.ToString()));
        }
        return sb.Append('$').ToString();
    }

    int Exec(string sql, List<object> args) { using var cmd = Run(sql, args); return cmd.ExecuteNonQuery(); }
    object Scalar(string sql, List<object> args) { using var cmd = Run(sql, args); return cmd.ExecuteScalar(); }

    List<object[]> Rows(string sql, List<object> args)
    {
        var rows = new List<object[]>();
        using var cmd = Run(sql, args);
        using var r = cmd.ExecuteReader();
        while (r.Read())
        {
            var row = new object[r.FieldCount];
            r.GetValues(row);
            rows.Add(row);
        }
        return rows;
    }

    SqliteCommand Run(string sql, List<object> args)
    {
        var cmd = db.CreateCommand();
        cmd.Transaction = tx;
        cmd.CommandText = sql;
        for (int i = 0; i < args.Count; i++) cmd.Parameters.AddWithValue("$p" + i, args[i] ?? DBNull.Value);
        return cmd;
    }
}
