// Part of the SQL Server stand-in: splits a T-SQL batch into statements and runs them on SQLite.
// It carries only what this program's batches use: comments, statements split where the next
// one starts (semicolons optional), DECLARE of variables and table variables, SET and
// SELECT @v=, IF ... ELSE with BEGIN ... END, BEGIN/COMMIT/ROLLBACK TRANSACTION and RETURN.
// SELECT/INSERT/UPDATE/DELETE go to SQLite with variables bound as parameters, after rewriting
// N'...', TOP n, ISNULL, GETDATE(), ABS(CHECKSUM(NewId())), CAST(... AS varbinary(n)), @@ERROR
// and INSERT ... (SELECT ...). Each SELECT that assigns nothing is a result set; errors throw.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using Mono.Data.Sqlite;

namespace SqlServer
{
    internal sealed class TSqlBatch
    {
        enum TokKind { Word, Var, Str, Num, Sym, Open, Close, Semi }

        sealed class Tok
        {
            public TokKind Kind;
            public string Text;
            public Tok(TokKind kind, string text) { Kind = kind; Text = text; }
            public bool Is(string word) { return Kind == TokKind.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase); }
        }

        abstract class Stmt { }
        sealed class BlockStmt : Stmt { public List<Stmt> Body = new List<Stmt>(); }
        sealed class IfStmt : Stmt { public List<Tok> Cond; public Stmt Then; public Stmt Else; }
        sealed class DeclareStmt : Stmt { public List<KeyValuePair<string, List<Tok>>> Vars = new List<KeyValuePair<string, List<Tok>>>(); }
        sealed class SetStmt : Stmt { public string Var; public List<Tok> Expr; }
        sealed class SqlStmt : Stmt { public List<Tok> Toks; }
        sealed class TranStmt : Stmt { public string Verb; }
        sealed class ReturnStmt : Stmt { }

        sealed class ReturnSignal : Exception { }

        static readonly string[] StmtStarts = { "SELECT", "INSERT", "UPDATE", "DELETE", "SET", "DECLARE", "IF", "BEGIN", "END", "ELSE", "COMMIT", "ROLLBACK", "RETURN" };
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        readonly SqliteConnection _conn;
        readonly Dictionary<string, object> _vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, string> _tableVars = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly List<DataTable> _results = new List<DataTable>();
        int _nTranCount;
        List<Tok> _toks;
        int _pos;

        public TSqlBatch(SqliteConnection conn) { _conn = conn; }

        public void SetVariable(string name, object value) { _vars[name] = value; }

        public DataTable[] Execute(string sql)
        {
            _toks = Tokenize(sql);
            _pos = 0;
            List<Stmt> stmts = new List<Stmt>();
            while (_pos < _toks.Count)
            {
                stmts.Add(ParseStmt());
            }
            try
            {
                try
                {
                    foreach (Stmt s in stmts)
                    {
                        Run(s);
                    }
                }
                catch (ReturnSignal)
                {
                }
            }
            catch
            {
                if (_nTranCount > 0)
                {
                    // SQLite may already have ended the transaction on the error itself.
                    try { NonQuery("ROLLBACK", new List<Tok>()); } catch (SqliteException) { }
                }
                // Any error ends the whole batch here, after rolling back an open transaction,
                // unlike SQL Server, where many statement errors let the next statement run.
                throw;
            }
            finally
            {
                foreach (string szTemp in _tableVars.Values)
                {
                    NonQuery("DROP TABLE IF EXISTS temp." + szTemp, new List<Tok>());
                }
            }
            return _results.ToArray();
        }

        // ---- tokens ----

        static List<Tok> Tokenize(string sql)
        {
            List<Tok> toks = new List<Tok>();
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    while (i < sql.Length && sql[i] != '\n') i++;
                    continue;
                }
                if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    int nEnd = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = nEnd < 0 ? sql.Length : nEnd + 2;
                    continue;
                }
                if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < sql.Length && sql[i + 1] == '\''))
                {
                    int j = c == '\'' ? i + 1 : i + 2;
                    StringBuilder sb = new StringBuilder();
                    while (true)
                    {
                        if (j >= sql.Length) throw new SqliteException("Unclosed quotation mark in the batch.");
                        if (sql[j] == '\'')
                        {
                            if (j + 1 < sql.Length && sql[j + 1] == '\'') { sb.Append('\''); j += 2; continue; }
                            break;
                        }
                        sb.Append(sql[j++]);
                    }
                    toks.Add(new Tok(TokKind.Str, sb.ToString()));
                    i = j + 1;
                    continue;
                }
                if (c == '[')
                {
                    int nEnd = sql.IndexOf(']', i);
                    toks.Add(new Tok(TokKind.Word, sql.Substring(i + 1, nEnd - i - 1)));
                    i = nEnd + 1;
                    continue;
                }
                if (char.IsLetter(c) || c == '_' || c == '@')
                {
                    int j = i + 1;
                    while (j < sql.Length && (char.IsLetterOrDigit(sql[j]) || sql[j] == '_' || sql[j] == '@')) j++;
                    toks.Add(new Tok(c == '@' ? TokKind.Var : TokKind.Word, sql.Substring(i, j - i)));
                    i = j;
                    continue;
                }
                if (char.IsDigit(c) || (c == '.' && i + 1 < sql.Length && char.IsDigit(sql[i + 1])))
                {
                    int j = i + 1;
                    while (j < sql.Length && (char.IsDigit(sql[j]) || sql[j] == '.')) j++;
                    toks.Add(new Tok(TokKind.Num, sql.Substring(i, j - i)));
                    i = j;
                    continue;
                }
                if (c == '(') { toks.Add(new Tok(TokKind.Open, "(")); i++; continue; }
                if (c == ')') { toks.Add(new Tok(TokKind.Close, ")")); i++; continue; }
                if (c == ';') { toks.Add(new Tok(TokKind.Semi, ";")); i++; continue; }
                if (i + 1 < sql.Length && (sql.Substring(i, 2) == "<>" || sql.Substring(i, 2) == "<=" || sql.Substring(i, 2) == ">=" || sql.Substring(i, 2) == "!="))
                {
                    toks.Add(new Tok(TokKind.Sym, sql.Substring(i, 2)));
                    i += 2;
                    continue;
                }
                toks.Add(new Tok(TokKind.Sym, c.ToString()));
                i++;
            }
            return toks;
        }

        // ---- parsing ----

        Tok Peek() { return _pos < _toks.Count ? _toks[_pos] : null; }

        bool PeekIs(string word) { Tok t = Peek(); return t != null && t.Is(word); }

        Tok Next()
        {
            if (_pos >= _toks.Count) throw new SqliteException("Incorrect syntax near the end of the batch.");
            return _toks[_pos++];
        }

        static SqliteException SyntaxError(Tok t) { return new SqliteException("Incorrect syntax near '" + (t == null ? "end of batch" : t.Text) + "'."); }

        Stmt ParseStmt()
        {
            Tok t = Next();
            if (t.Kind == TokKind.Semi) return new BlockStmt();
            if (t.Is("BEGIN"))
            {
                if (PeekIs("TRAN") || PeekIs("TRANSACTION")) { _pos++; return new TranStmt { Verb = "BEGIN" }; }
                BlockStmt block = new BlockStmt();
                while (!PeekIs("END"))
                {
                    if (Peek() == null) throw SyntaxError(null);
                    block.Body.Add(ParseStmt());
                }
                _pos++;
                return block;
            }
            if (t.Is("COMMIT") || t.Is("ROLLBACK"))
            {
                if (PeekIs("TRAN") || PeekIs("TRANSACTION")) _pos++;
                return new TranStmt { Verb = t.Text.ToUpperInvariant() };
            }
            if (t.Is("RETURN")) return new ReturnStmt();
            if (t.Is("IF"))
            {
                IfStmt ifs = new IfStmt { Cond = TakeUntilStmtStart(null) };
                ifs.Then = ParseStmt();
                int nSave = _pos;
                while (Peek() != null && Peek().Kind == TokKind.Semi) _pos++;
                if (PeekIs("ELSE")) { _pos++; ifs.Else = ParseStmt(); }
                else _pos = nSave;
                return ifs;
            }
            if (t.Is("DECLARE"))
            {
                DeclareStmt decl = new DeclareStmt();
                while (true)
                {
                    Tok v = Next();
                    if (v.Kind != TokKind.Var) throw SyntaxError(v);
                    List<Tok> type = new List<Tok> { Next() };
                    if (Peek() != null && (Peek().Kind == TokKind.Open || type[0].Is("TABLE")))
                    {
                        type.AddRange(TakeParenGroup());
                    }
                    decl.Vars.Add(new KeyValuePair<string, List<Tok>>(v.Text, type));
                    if (Peek() == null || Peek().Text != ",") return decl;
                    _pos++;
                }
            }
            if (t.Is("SET"))
            {
                Tok v = Next();
                Tok eq = Next();
                if (v.Kind != TokKind.Var || eq.Text != "=") throw SyntaxError(v);
                return new SetStmt { Var = v.Text, Expr = TakeUntilStmtStart(null) };
            }
            if (t.Is("SELECT") || t.Is("INSERT") || t.Is("UPDATE") || t.Is("DELETE"))
            {
                List<Tok> toks = new List<Tok> { t };
                toks.AddRange(TakeUntilStmtStart(t.Is("INSERT") ? "SELECT" : t.Is("UPDATE") ? "SET" : null));
                return new SqlStmt { Toks = toks };
            }
            throw SyntaxError(t);
        }

        List<Tok> TakeParenGroup()
        {
            List<Tok> toks = new List<Tok>();
            int nDepth = 0;
            do
            {
                Tok t = Next();
                if (t.Kind == TokKind.Open) nDepth++;
                if (t.Kind == TokKind.Close) nDepth--;
                toks.Add(t);
            } while (nDepth > 0);
            return toks;
        }

        // Takes tokens up to the start of the next statement, a semicolon, or an END/ELSE that is
        // not part of a CASE; szAbsorb names one statement word the current statement owns once
        // (INSERT ... SELECT, UPDATE ... SET). A SELECT after UNION belongs to the statement too.
        List<Tok> TakeUntilStmtStart(string szAbsorb)
        {
            List<Tok> toks = new List<Tok>();
            int nDepth = 0;
            int nCase = 0;
            while (Peek() != null)
            {
                Tok t = Peek();
                if (nDepth == 0)
                {
                    if (t.Kind == TokKind.Semi) break;
                    if (t.Kind == TokKind.Word && StmtStarts.Contains(t.Text.ToUpperInvariant()))
                    {
                        bool bOwn = (t.Is("END") || t.Is("ELSE")) && nCase > 0;
                        if (szAbsorb != null && t.Is(szAbsorb)) { bOwn = true; szAbsorb = null; }
                        if (t.Is("SELECT") && toks.Count > 0 && (toks[toks.Count - 1].Is("UNION") || toks[toks.Count - 1].Is("ALL"))) bOwn = true;
                        if (!bOwn) break;
                    }
                }
                if (t.Is("CASE")) nCase++;
                if (t.Is("END") && nCase > 0) nCase--;
                if (t.Kind == TokKind.Open) nDepth++;
                if (t.Kind == TokKind.Close) nDepth--;
                toks.Add(t);
                _pos++;
            }
            return toks;
        }

        // ---- running ----

        void Run(Stmt s)
        {
            if (s is BlockStmt)
            {
                foreach (Stmt inner in ((BlockStmt)s).Body) Run(inner);
            }
            else if (s is IfStmt)
            {
                IfStmt ifs = (IfStmt)s;
                List<Tok> expr = Toks("CASE WHEN (");
                expr.AddRange(ifs.Cond);
                expr.AddRange(Toks(") THEN 1 ELSE 0 END"));
                if (Convert.ToInt64(Scalar(expr)) == 1) Run(ifs.Then);
                else if (ifs.Else != null) Run(ifs.Else);
            }
            else if (s is DeclareStmt)
            {
                foreach (KeyValuePair<string, List<Tok>> v in ((DeclareStmt)s).Vars)
                {
                    if (v.Value[0].Is("TABLE"))
                    {
                        string szTemp = "tv_" + v.Key.TrimStart('@');
                        _tableVars[v.Key] = szTemp;
                        List<Tok> def = Toks("CREATE TEMP TABLE " + szTemp);
                        def.AddRange(v.Value.Skip(1));
                        NonQuery(Render(def), new List<Tok>());
                    }
                    else
                    {
                        // The declared type is ignored here, so SET keeps the value as computed:
                        // DECLARE @n int; SET @n = 2.7 leaves 2.7, where SQL Server stores 2.
                        _vars[v.Key] = null;
                    }
                }
            }
            else if (s is SetStmt)
            {
                SetStmt set = (SetStmt)s;
                Assign(set.Var, Scalar(set.Expr));
            }
            else if (s is TranStmt)
            {
                string szVerb = ((TranStmt)s).Verb;
                NonQuery(szVerb, new List<Tok>());
                // COMMIT resets the count to 0 here, unlike SQL Server, where COMMIT lowers
                // @@TRANCOUNT by one and only ROLLBACK clears it.
                _nTranCount = szVerb == "BEGIN" ? _nTranCount + 1 : 0;
            }
            else if (s is ReturnStmt)
            {
                throw new ReturnSignal();
            }
            else
            {
                RunSql(((SqlStmt)s).Toks);
            }
        }

        void Assign(string szVar, object value)
        {
            if (!_vars.ContainsKey(szVar)) throw new SqliteException("Must declare the scalar variable \"" + szVar + "\".");
            _vars[szVar] = value;
        }

        object Scalar(List<Tok> expr)
        {
            List<Tok> toks = Toks("SELECT");
            toks.AddRange(expr);
            DataTable dt = Query(toks);
            return dt.Rows.Count > 0 ? dt.Rows[0][0] : DBNull.Value;
        }

        void RunSql(List<Tok> toks)
        {
            if (!toks[0].Is("SELECT"))
            {
                toks = Rewrite(toks);
                NonQuery(Render(toks), toks);
                return;
            }
            // SELECT @a=expr, @b=expr ... assigns from the last row and returns no result set.
            int nFirst = toks.Count > 2 && toks[1].Is("TOP") ? 3 : 1;
            if (toks.Count > nFirst + 1 && toks[nFirst].Kind == TokKind.Var && toks[nFirst + 1].Text == "=")
            {
                List<string> vars = new List<string>();
                List<Tok> sel = new List<Tok>(toks.Take(nFirst));
                int nDepth = 0;
                bool bItemStart = true;
                for (int i = nFirst; i < toks.Count; i++)
                {
                    Tok t = toks[i];
                    if (nDepth == 0 && t.Is("FROM")) { sel.AddRange(toks.Skip(i)); break; }
                    if (bItemStart && t.Kind == TokKind.Var && i + 1 < toks.Count && toks[i + 1].Text == "=")
                    {
                        vars.Add(t.Text);
                        i++;
                        bItemStart = false;
                        continue;
                    }
                    if (t.Kind == TokKind.Open) nDepth++;
                    if (t.Kind == TokKind.Close) nDepth--;
                    bItemStart = nDepth == 0 && t.Text == ",";
                    sel.Add(t);
                }
                DataTable dtSel = Query(sel);
                if (dtSel.Rows.Count > 0)
                {
                    DataRow last = dtSel.Rows[dtSel.Rows.Count - 1];
                    for (int i = 0; i < vars.Count; i++) Assign(vars[i], last[i]);
                }
                return;
            }
            _results.Add(Query(toks));
        }

        static List<Tok> Toks(string sql) { return Tokenize(sql); }

        // Turns the T-SQL of one statement into SQLite's dialect.
        List<Tok> Rewrite(List<Tok> src)
        {
            List<Tok> toks = new List<Tok>();
            for (int i = 0; i < src.Count; i++)
            {
                Tok t = src[i];
                Tok next = i + 1 < src.Count ? src[i + 1] : null;
                // @@ERROR is always 0 here, unlike SQL Server, which gives the error number of the
                // previous statement. A failing statement throws instead, so IF @@ERROR<>0 blocks
                // never run.
                if (t.Kind == TokKind.Var && t.Text.Equals("@@ERROR", StringComparison.OrdinalIgnoreCase)) { toks.Add(new Tok(TokKind.Num, "0")); continue; }
                if (t.Kind == TokKind.Var && _tableVars.ContainsKey(t.Text)) { toks.Add(new Tok(TokKind.Word, "temp." + _tableVars[t.Text])); continue; }
                if (t.Is("ISNULL") && next != null && next.Kind == TokKind.Open) { toks.Add(new Tok(TokKind.Word, "IFNULL")); continue; }
                if (t.Is("GETDATE") && next != null && next.Kind == TokKind.Open)
                {
                    // Gives local time as text without fractions of a second, unlike GETDATE,
                    // which returns a datetime with milliseconds.
                    toks.AddRange(Toks("datetime('now','localtime')"));
                    i += 2;
                    continue;
                }
                if (t.Is("CHECKSUM") && i + 5 < src.Count && src[i + 2].Is("NEWID"))
                {
                    toks.AddRange(Toks("(random() % 2147483648)"));
                    i += 5;
                    continue;
                }
                if (t.Is("AS") && next != null && next.Is("varbinary"))
                {
                    // The length is dropped, so nothing is cut to n bytes as SQL Server's CAST to
                    // varbinary(n) does.
                    toks.AddRange(Toks("AS BLOB"));
                    i++;
                    if (i + 1 < src.Count && src[i + 1].Kind == TokKind.Open) i += 3;
                    continue;
                }
                toks.Add(t);
            }
            // INSERT INTO t(cols) (SELECT ...): SQLite takes the SELECT without the parentheses.
            if (toks[0].Is("INSERT"))
            {
                int nOpen = toks.FindIndex(x => x.Kind == TokKind.Open);
                int nSel = nOpen < 0 ? -1 : MatchClose(toks, nOpen) + 1;
                if (nSel > 0 && nSel + 1 < toks.Count && toks[nSel].Kind == TokKind.Open && toks[nSel + 1].Is("SELECT"))
                {
                    toks.RemoveAt(MatchClose(toks, nSel));
                    toks.RemoveAt(nSel);
                }
            }
            // SELECT TOP n ... becomes SELECT ... LIMIT n, at the end of that SELECT's parentheses.
            for (int i = 0; i + 2 < toks.Count; i++)
            {
                if (toks[i].Is("SELECT") && toks[i + 1].Is("TOP") && toks[i + 2].Kind == TokKind.Num)
                {
                    string szLimit = toks[i + 2].Text;
                    toks.RemoveRange(i + 1, 2);
                    int nDepth = 0;
                    int nEnd = i + 1;
                    for (; nEnd < toks.Count; nEnd++)
                    {
                        if (toks[nEnd].Kind == TokKind.Open) nDepth++;
                        if (toks[nEnd].Kind == TokKind.Close && --nDepth < 0) break;
                    }
                    toks.InsertRange(nEnd, Toks("LIMIT " + szLimit));
                }
            }
            return toks;
        }

        static int MatchClose(List<Tok> toks, int nOpen)
        {
            int nDepth = 0;
            for (int i = nOpen; i < toks.Count; i++)
            {
                if (toks[i].Kind == TokKind.Open) nDepth++;
                if (toks[i].Kind == TokKind.Close && --nDepth == 0) return i;
            }
            throw new SqliteException("Incorrect syntax: unbalanced parentheses.");
        }

        static string Render(List<Tok> toks)
        {
            StringBuilder sb = new StringBuilder();
            foreach (Tok t in toks)
            {
                if (sb.Length > 0) sb.Append(' ');
                if (t.Kind == TokKind.Str) sb.Append('\'').Append(t.Text.Replace("'", "''")).Append('\'');
                else sb.Append(t.Text);
            }
            return sb.ToString();
        }

        SqliteCommand Command(string sql, List<Tok> toks)
        {
            SqliteCommand cmd = _conn.CreateCommand();
            cmd.CommandText = sql;
            foreach (string szVar in toks.Where(x => x.Kind == TokKind.Var).Select(x => x.Text).Distinct())
            {
                object value;
                if (!_vars.TryGetValue(szVar, out value)) throw new SqliteException("Must declare the scalar variable \"" + szVar + "\".");
                // Decimals are bound as double, so a value such as 0.1 loses the exactness that
                // SQL Server's decimal keeps.
                if (value is decimal) value = Convert.ToDouble(value);
                else if (value is bool) value = (bool)value ? 1 : 0;
                else if (value is DateTime) value = ((DateTime)value).ToString(DateFormat, CultureInfo.InvariantCulture);
                cmd.Parameters.Add(new SqliteParameter(szVar, value ?? DBNull.Value));
            }
            return cmd;
        }

        void NonQuery(string sql, List<Tok> toks)
        {
            using (SqliteCommand cmd = Command(sql, toks))
            {
                cmd.ExecuteNonQuery();
            }
        }

        // Runs one SELECT and reads it as SQL Server would type it: declared column types as
        // Mono.Data.Sqlite maps them; where SQLite gives no declared type, whole numbers come
        // back as int, other numbers as decimal and text in the stored date format as datetime.
        DataTable Query(List<Tok> src)
        {
            List<Tok> toks = Rewrite(src);
            using (SqliteCommand cmd = Command(Render(toks), toks))
            using (SqliteDataReader r = cmd.ExecuteReader())
            {
                int nCols = r.FieldCount;
                List<object[]> rows = new List<object[]>();
                while (r.Read())
                {
                    object[] row = new object[nCols];
                    r.GetValues(row);
                    rows.Add(row);
                }
                DataTable dt = new DataTable();
                for (int c = 0; c < nCols; c++)
                {
                    Type type = r.GetFieldType(c);
                    if (r.GetDataTypeName(c) == "")
                    {
                        List<object> values = rows.Select(x => x[c]).Where(x => x != null && x != DBNull.Value).ToList();
                        DateTime dtParsed;
                        // A column with no declared type is typed from its values, unlike SQL
                        // Server, which types the expression. Values 2 and 3 read as int even
                        // where the expression would be decimal, and a column with no values keeps
                        // the reader's type, with long turned into int.
                        if (values.Count > 0 && values.All(x => x is long))
                            type = values.All(x => (long)x >= int.MinValue && (long)x <= int.MaxValue) ? typeof(int) : typeof(long);
                        else if (values.Count > 0 && values.All(x => x is long || x is double))
                            type = typeof(decimal);
                        else if (values.Count > 0 && values.All(x => x is string && DateTime.TryParseExact((string)x, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtParsed)))
                            type = typeof(DateTime);
                        else if (values.Count == 0 && type == typeof(long))
                            type = typeof(int);
                        foreach (object[] row in rows)
                        {
                            if (row[c] != null && row[c] != DBNull.Value && row[c].GetType() != type)
                            {
                                row[c] = type == typeof(DateTime) ? DateTime.ParseExact((string)row[c], DateFormat, CultureInfo.InvariantCulture) : Convert.ChangeType(row[c], type, CultureInfo.InvariantCulture);
                            }
                        }
                    }
                    string szName = r.GetName(c);
                    if (szName.StartsWith("'") && szName.EndsWith("'") && szName.Length > 1) szName = szName.Substring(1, szName.Length - 2);
                    while (dt.Columns.Contains(szName)) szName += "1";
                    // Each duplicate name gets 1 appended until it is free: three columns named
                    // amt give amt, amt1 and amt11, where an adapter filling from SQL Server gives
                    // amt, amt1 and amt2.
                    dt.Columns.Add(szName, type);
                }
                foreach (object[] row in rows) dt.Rows.Add(row);
                return dt;
            }
        }
    }
}
