// Part of the SQL Server stand-in for GARNOLIA (stubs/SqlServer), which replaces Microsoft SQL Server
// on machines where none can be had. This file reads T-SQL text into statements. It covers only the
// statement shapes the project sends (IF [NOT] EXISTS checks, CREATE TABLE, ALTER TABLE ADD, INSERT,
// SELECT, UPDATE, DELETE with simple predicates), not T-SQL in general.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SqlServerStandIn;

/// <summary>An error that goes back to the client as a TDS ERROR token (a SqlException there).</summary>
sealed class SqlError : Exception
{
    public readonly int Number;
    public SqlError(int number, string message) : base(message) { Number = number; }
}

enum Tok { Word, Name, Str, Num, Param, Sym, End }

sealed class Token
{
    public Tok Kind;
    public string Text;
}

static class Lexer
{
    static readonly string[] TwoCharSymbols = { "<>", "!=", "<=", ">=" };

    public static List<Token> Read(string s)
    {
        var list = new List<Token>();
        int i = 0;
        while (true)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
            if (i >= s.Length) break;
            char c = s[i], next = i + 1 < s.Length ? s[i + 1] : '\0';
            if (c == '-' && next == '-') { while (i < s.Length && s[i] != '\n') i++; continue; }
            if (c == '/' && next == '*') { int e = s.IndexOf("*/", i + 2, StringComparison.Ordinal); i = e < 0 ? s.Length : e + 2; continue; }
            if ((c == 'N' || c == 'n') && next == '\'') { i++; list.Add(new Token { Kind = Tok.Str, Text = Quoted(s, ref i, '\'') }); continue; }
            if (c == '\'') { list.Add(new Token { Kind = Tok.Str, Text = Quoted(s, ref i, '\'') }); continue; }
            if (c == '[') { list.Add(new Token { Kind = Tok.Name, Text = Quoted(s, ref i, ']') }); continue; }
            if (c == '"') { list.Add(new Token { Kind = Tok.Name, Text = Quoted(s, ref i, '"') }); continue; }
            int start = i;
            if (c == '@')
            {
                i++;
                while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '@' || s[i] == '#' || s[i] == '$')) i++;
                string text = s.Substring(start, i - start);
                list.Add(new Token { Kind = text.StartsWith("@@", StringComparison.Ordinal) ? Tok.Word : Tok.Param, Text = text });
                continue;
            }
            if (char.IsDigit(c) || (c == '.' && char.IsDigit(next)))
            {
                while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                if (i < s.Length && (s[i] == 'e' || s[i] == 'E'))
                {
                    i++;
                    if (i < s.Length && (s[i] == '+' || s[i] == '-')) i++;
                    while (i < s.Length && char.IsDigit(s[i])) i++;
                }
                list.Add(new Token { Kind = Tok.Num, Text = s.Substring(start, i - start) });
                continue;
            }
            if (char.IsLetter(c) || c == '_' || c == '#')
            {
                while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '$')) i++;
                list.Add(new Token { Kind = Tok.Word, Text = s.Substring(start, i - start) });
                continue;
            }
            string sym = Array.Find(TwoCharSymbols, t => string.CompareOrdinal(s, i, t, 0, 2) == 0) ?? c.ToString();
            i += sym.Length;
            list.Add(new Token { Kind = Tok.Sym, Text = sym });
        }
        list.Add(new Token { Kind = Tok.End, Text = "" });
        return list;
    }

    /// <summary>Reads '...' (with '' escapes), [...] (with ]] escapes) or "..." starting at s[i].</summary>
    static string Quoted(string s, ref int i, char close)
    {
        var sb = new StringBuilder();
        i++;
        while (true)
        {
            if (i >= s.Length)
                throw new SqlError(105, "Unclosed quotation mark after the character string '" + sb + "'.");
            if (s[i] == close)
            {
                if (i + 1 < s.Length && s[i + 1] == close) { sb.Append(close); i += 2; continue; }
                i++;
                return sb.ToString();
            }
            sb.Append(s[i++]);
        }
    }
}

enum NodeKind { Column, Value, Param, Func, Compare, Like, In, IsNull, And, Or, Not }

/// <summary>An expression: a column, a literal, a @parameter, a function call or a predicate.</summary>
sealed class Node
{
    public NodeKind Kind;
    public string Text;      // column, parameter or function name; comparison operator
    public object Value;     // literal value: null, string, long, decimal or double
    public bool Negated;     // NOT LIKE, NOT IN, IS NOT NULL
    public List<Node> Args = new List<Node>();
}

abstract class Stmt { }

sealed class IfExists : Stmt
{
    public bool Not;
    public string Source;    // e.g. "sys.objects", "information_schema.columns"
    public Node Where;
    public List<Stmt> Then = new List<Stmt>(), Else = new List<Stmt>();
}

sealed class ColumnDef
{
    public string Name, Type;  // Type is canonical: NVARCHAR(n), NVARCHAR MAX, INT, BIGINT, BIT, DATETIME, FLOAT
    public bool Identity, NotNull, PrimaryKey;
}

sealed class CreateTable : Stmt { public string Table; public List<ColumnDef> Columns = new List<ColumnDef>(); public List<string> Key = new List<string>(); }
sealed class AddColumns : Stmt { public string Table; public List<ColumnDef> Columns = new List<ColumnDef>(); }
sealed class Insert : Stmt { public string Table; public List<string> Columns; public List<List<Node>> Rows = new List<List<Node>>(); }
sealed class Update : Stmt { public string Table; public List<(string Column, Node Value)> Sets = new List<(string, Node)>(); public Node Where; }
sealed class Delete : Stmt { public string Table; public Node Where; }

sealed class Select : Stmt
{
    public bool Star;
    public List<(Node Expr, string Alias)> Items = new List<(Node, string)>();
    public string Table;     // null for SELECT without FROM
    public Node Where;
    public List<(string Column, bool Desc)> Order = new List<(string, bool)>();
}

/// <summary>Recursive-descent parser for the supported statement shapes. A batch is parsed whole before anything runs.</summary>
sealed class Parser
{
    /// <summary>
    /// Only these words are refused as unquoted names here, so words that SQL Server reserves, such
    /// as PRIMARY, KEY or TOP, pass as names.
    /// </summary>
    static readonly HashSet<string> Reserved = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        "SELECT", "FROM", "WHERE", "AND", "OR", "NOT", "ORDER", "BY", "SET", "VALUES", "INSERT", "UPDATE", "DELETE",
        "IF", "BEGIN", "END", "ELSE", "LIKE", "IN", "IS", "AS", "ASC", "DESC", "CREATE", "ALTER", "TABLE", "INTO", "EXISTS"
    };
    static readonly HashSet<string> CompareOps = new HashSet<string> { "=", "<>", "!=", "<", ">", "<=", ">=" };

    readonly List<Token> t;
    int p;

    public Parser(string sql) { t = Lexer.Read(sql); }

    Token Peek => t[p];
    bool IsWord(string w) => Peek.Kind == Tok.Word && string.Equals(Peek.Text, w, StringComparison.OrdinalIgnoreCase);
    bool IsSym(string s) => Peek.Kind == Tok.Sym && Peek.Text == s;
    bool AcceptWord(string w) { if (!IsWord(w)) return false; p++; return true; }
    bool AcceptSym(string s) { if (!IsSym(s)) return false; p++; return true; }
    void ExpectWord(string w) { if (!AcceptWord(w)) throw Syntax(); }
    void ExpectSym(string s) { if (!AcceptSym(s)) throw Syntax(); }

    SqlError Syntax() => new SqlError(102, Peek.Kind == Tok.End
        ? "Incorrect syntax near the end of the batch."
        : "Incorrect syntax near '" + Peek.Text + "'.");

    public List<Stmt> ParseBatch()
    {
        var list = new List<Stmt>();
        while (true)
        {
            while (AcceptSym(";")) { }
            if (Peek.Kind == Tok.End) return list;
            list.Add(Statement());
        }
    }

    /// <summary>The last part of a name such as "[dbo].[T]" (used for OBJECT_ID(N'...')).</summary>
    public static string LastNamePart(string name)
    {
        var parser = new Parser(name);
        var parts = parser.Name();
        if (parser.Peek.Kind != Tok.End) throw parser.Syntax();
        return parts[parts.Count - 1];
    }

    Stmt Statement()
    {
        if (AcceptWord("IF")) return If();
        if (AcceptWord("CREATE")) { ExpectWord("TABLE"); return Create(); }
        if (AcceptWord("ALTER")) { ExpectWord("TABLE"); return Alter(); }
        if (AcceptWord("INSERT")) return InsertStmt();
        if (AcceptWord("SELECT")) return SelectStmt();
        if (AcceptWord("UPDATE")) return UpdateStmt();
        if (AcceptWord("DELETE")) return DeleteStmt();
        // Any other statement, such as DROP, EXEC or DECLARE, is refused here with error 102,
        // whereas SQL Server would run it.
        if (Peek.Kind == Tok.Word)
            throw new SqlError(102, "The SQL Server stand-in does not support statements starting with '" + Peek.Text + "'.");
        throw Syntax();
    }

    /// <summary>
    /// Only IF [NOT] EXISTS (SELECT * FROM name [WHERE ...]) is read, while SQL Server takes any
    /// boolean condition after IF.
    /// </summary>
    Stmt If()
    {
        var st = new IfExists { Not = AcceptWord("NOT") };
        ExpectWord("EXISTS");
        ExpectSym("(");
        ExpectWord("SELECT");
        ExpectSym("*");
        ExpectWord("FROM");
        st.Source = string.Join(".", Name()).ToLowerInvariant();
        if (AcceptWord("WHERE")) st.Where = Expr();
        ExpectSym(")");
        st.Then = Body();
        if (AcceptWord("ELSE")) st.Else = Body();
        return st;
    }

    List<Stmt> Body()
    {
        var list = new List<Stmt>();
        if (!AcceptWord("BEGIN")) { list.Add(Statement()); return list; }
        while (true)
        {
            while (AcceptSym(";")) { }
            if (AcceptWord("END")) return list;
            if (Peek.Kind == Tok.End) throw Syntax();
            list.Add(Statement());
        }
    }

    Stmt Create()
    {
        var st = new CreateTable { Table = TableName() };
        ExpectSym("(");
        while (!AcceptSym(")"))
        {
            if (AcceptWord("CONSTRAINT")) Name();
            if (AcceptWord("PRIMARY"))
            {
                ExpectWord("KEY");
                if (!AcceptWord("CLUSTERED")) AcceptWord("NONCLUSTERED");
                ExpectSym("(");
                do { st.Key.Add(ColumnName()); if (!AcceptWord("ASC")) AcceptWord("DESC"); } while (AcceptSym(","));
                ExpectSym(")");
            }
            else st.Columns.Add(ColumnDefinition());
            if (!AcceptSym(",")) { ExpectSym(")"); break; }
        }
        return st;
    }

    Stmt Alter()
    {
        var st = new AddColumns { Table = TableName() };
        ExpectWord("ADD");
        do st.Columns.Add(ColumnDefinition()); while (AcceptSym(","));
        return st;
    }

    ColumnDef ColumnDefinition()
    {
        var def = new ColumnDef { Name = NamePart() };
        def.Type = TypeName();
        while (true)
        {
            if (AcceptWord("IDENTITY"))
            {
                def.Identity = true;
                if (AcceptSym("(")) { Operand(); ExpectSym(","); Operand(); ExpectSym(")"); }
            }
            else if (AcceptWord("NOT")) { ExpectWord("NULL"); def.NotNull = true; }
            else if (AcceptWord("NULL")) def.NotNull = false;
            else if (AcceptWord("PRIMARY"))
            {
                ExpectWord("KEY");
                if (!AcceptWord("CLUSTERED")) AcceptWord("NONCLUSTERED");
                def.PrimaryKey = true;
            }
            else return def;
        }
    }

    string TypeName()
    {
        if (Peek.Kind != Tok.Word && Peek.Kind != Tok.Name) throw Syntax();
        string name = t[p++].Text.ToUpperInvariant();
        string size = null;
        if (AcceptSym("("))
        {
            if (Peek.Kind != Tok.Num && !IsWord("MAX")) throw Syntax();
            size = t[p++].Text.ToUpperInvariant();
            if (AcceptSym(",")) { if (Peek.Kind != Tok.Num) throw Syntax(); p++; }
            ExpectSym(")");
        }
        switch (name)
        {
            case "NVARCHAR": case "VARCHAR": case "NCHAR": case "CHAR":
                if (size == null) size = "1";
                // VARCHAR and CHAR are capped at 4000 like NVARCHAR, while SQL Server allows up to
                // 8000 for them, and all four types become NVARCHAR here.
                if (size != "MAX" && (!int.TryParse(size, NumberStyles.None, CultureInfo.InvariantCulture, out int n) || n < 1 || n > 4000))
                    throw new SqlError(2717, "The size (" + size + ") given to the column exceeds what the stand-in allows (4000 or MAX).");
                return size == "MAX" ? "NVARCHAR MAX" : "NVARCHAR(" + size + ")";   // SQLite takes no (MAX) in a type
            case "INT": case "INTEGER": return "INT";
            case "BIGINT": return "BIGINT";
            case "BIT": return "BIT";
            case "DATETIME": return "DATETIME";
            case "FLOAT": return "FLOAT";
            // Types such as DECIMAL, SMALLINT, DATE or VARBINARY are refused here, though SQL
            // Server accepts them.
            default: throw new SqlError(2715, "Column type " + name + " is not supported by the SQL Server stand-in.");
        }
    }

    Stmt InsertStmt()
    {
        AcceptWord("INTO");
        var st = new Insert { Table = TableName() };
        if (AcceptSym("("))
        {
            st.Columns = new List<string>();
            do st.Columns.Add(ColumnName()); while (AcceptSym(","));
            ExpectSym(")");
        }
        // INSERT ... SELECT and DEFAULT VALUES are not read, though SQL Server accepts both.
        ExpectWord("VALUES");
        do
        {
            ExpectSym("(");
            var row = new List<Node>();
            do row.Add(Operand()); while (AcceptSym(","));
            ExpectSym(")");
            st.Rows.Add(row);
        } while (AcceptSym(","));
        return st;
    }

    Stmt SelectStmt()
    {
        var st = new Select();
        if (AcceptSym("*")) st.Star = true;
        else
            do
            {
                var e = Expr();
                string alias = null;
                // An alias without AS is taken only when it is bracketed or quoted. SQL Server
                // also takes a bare word there, but here that word ends the statement and is then
                // refused as an unknown statement.
                if (AcceptWord("AS") || Peek.Kind == Tok.Name) alias = NamePart();
                st.Items.Add((e, alias));
            } while (AcceptSym(","));
        if (AcceptWord("FROM")) st.Table = TableName();
        if (AcceptWord("WHERE")) st.Where = Expr();
        if (AcceptWord("ORDER"))
        {
            ExpectWord("BY");
            do
            {
                string col = ColumnName();
                bool desc = AcceptWord("DESC");
                if (!desc) AcceptWord("ASC");
                st.Order.Add((col, desc));
            } while (AcceptSym(","));
        }
        return st;
    }

    Stmt UpdateStmt()
    {
        var st = new Update { Table = TableName() };
        ExpectWord("SET");
        do
        {
            string col = ColumnName();
            ExpectSym("=");
            // Each SET value is a single operand, so SET n = n + 1 fails to parse, unlike in SQL
            // Server.
            st.Sets.Add((col, Operand()));
        } while (AcceptSym(","));
        if (AcceptWord("WHERE")) st.Where = Expr();
        return st;
    }

    Stmt DeleteStmt()
    {
        AcceptWord("FROM");
        var st = new Delete { Table = TableName() };
        if (AcceptWord("WHERE")) st.Where = Expr();
        return st;
    }

    // ---- names ----

    string NamePart()
    {
        if (Peek.Kind == Tok.Name || (Peek.Kind == Tok.Word && !Reserved.Contains(Peek.Text))) return t[p++].Text;
        throw Syntax();
    }

    List<string> Name()
    {
        var parts = new List<string> { NamePart() };
        while (AcceptSym(".")) parts.Add(NamePart());
        return parts;
    }

    /// <summary>[t], t or [dbo].[t]; only the dbo schema exists.</summary>
    string TableName()
    {
        var parts = Name();
        if (parts.Count > 1 && !string.Equals(parts[parts.Count - 2], "dbo", StringComparison.OrdinalIgnoreCase))
            throw new SqlError(208, "Invalid object name '" + string.Join(".", parts) + "'.");
        return parts[parts.Count - 1];
    }

    string ColumnName() { var parts = Name(); return parts[parts.Count - 1]; }

    // ---- expressions: OR < AND < NOT < predicate ----

    Node Expr()
    {
        // Expressions here have no arithmetic, concatenation, BETWEEN, CASE or subqueries, all of
        // which T-SQL allows.
        var n = AndExpr();
        while (AcceptWord("OR")) n = new Node { Kind = NodeKind.Or, Args = { n, AndExpr() } };
        return n;
    }

    Node AndExpr()
    {
        var n = NotExpr();
        while (AcceptWord("AND")) n = new Node { Kind = NodeKind.And, Args = { n, NotExpr() } };
        return n;
    }

    Node NotExpr()
    {
        if (AcceptWord("NOT")) return new Node { Kind = NodeKind.Not, Args = { NotExpr() } };
        return Predicate();
    }

    Node Predicate()
    {
        Node left;
        if (AcceptSym("(")) { left = Expr(); ExpectSym(")"); }
        else left = Operand();
        if (Peek.Kind == Tok.Sym && CompareOps.Contains(Peek.Text))
        {
            string op = t[p++].Text;
            return new Node { Kind = NodeKind.Compare, Text = op == "!=" ? "<>" : op, Args = { left, Operand() } };
        }
        bool negated = AcceptWord("NOT");
        if (AcceptWord("LIKE")) return new Node { Kind = NodeKind.Like, Negated = negated, Args = { left, Operand() } };
        if (AcceptWord("IN"))
        {
            var n = new Node { Kind = NodeKind.In, Negated = negated, Args = { left } };
            ExpectSym("(");
            do n.Args.Add(Operand()); while (AcceptSym(","));
            ExpectSym(")");
            return n;
        }
        if (negated) throw Syntax();
        if (AcceptWord("IS"))
        {
            var n = new Node { Kind = NodeKind.IsNull, Negated = AcceptWord("NOT"), Args = { left } };
            ExpectWord("NULL");
            return n;
        }
        return left;
    }

    /// <summary>A literal, a @parameter, NULL, a column or a function call.</summary>
    Node Operand()
    {
        var k = Peek;
        switch (k.Kind)
        {
            case Tok.Str: p++; return new Node { Kind = NodeKind.Value, Value = k.Text };
            case Tok.Num: p++; return new Node { Kind = NodeKind.Value, Value = Number(k.Text, false) };
            case Tok.Param: p++; return new Node { Kind = NodeKind.Param, Text = k.Text };
            case Tok.Sym when k.Text == "-" || k.Text == "+":
                p++;
                if (Peek.Kind != Tok.Num) throw Syntax();
                return new Node { Kind = NodeKind.Value, Value = Number(t[p++].Text, k.Text == "-") };
            case Tok.Word when string.Equals(k.Text, "NULL", StringComparison.OrdinalIgnoreCase):
                p++;
                return new Node { Kind = NodeKind.Value, Value = null };
            case Tok.Word when k.Text.StartsWith("@@", StringComparison.Ordinal):
                p++;
                return new Node { Kind = NodeKind.Func, Text = k.Text.ToUpperInvariant() };
            case Tok.Word:
            case Tok.Name:
                var parts = Name();
                if (parts.Count == 1 && k.Kind == Tok.Word && AcceptSym("("))
                {
                    var f = new Node { Kind = NodeKind.Func, Text = parts[0].ToUpperInvariant() };
                    if (!AcceptSym(")"))
                    {
                        do f.Args.Add(Operand()); while (AcceptSym(","));
                        ExpectSym(")");
                    }
                    return f;
                }
                return new Node { Kind = NodeKind.Column, Text = parts[parts.Count - 1] };
            default:
                throw Syntax();
        }
    }

    static object Number(string text, bool negative)
    {
        var inv = CultureInfo.InvariantCulture;
        if (text.IndexOfAny(new[] { 'e', 'E' }) >= 0)
        {
            double d = double.Parse(text, NumberStyles.Float, inv);
            return negative ? -d : d;
        }
        if (text.IndexOf('.') >= 0)
        {
            if (!decimal.TryParse(text, NumberStyles.AllowDecimalPoint, inv, out decimal m)) throw new SqlError(102, "Incorrect syntax near '" + text + "'.");
            return negative ? -m : m;
        }
        // Integer literals that fit a long come out as long, and larger ones as decimal. SQL
        // Server types literals beyond the int range as numeric rather than bigint.
        if (long.TryParse(text, NumberStyles.None, inv, out long l)) return negative ? -l : l;
        decimal big = decimal.Parse(text, NumberStyles.None, inv);
        return negative ? -big : big;
    }
}
