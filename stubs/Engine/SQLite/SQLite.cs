// Stand-in for the SQLite wrapper (SQLiteDB / SQLiteQuery) that SaveData and NamePanel use: a thin layer over SQLitePCLRaw.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using SQLitePCL;

public class SQLiteDB
{
    private const int DeserializeFreeOnClose = 1;
    private const int DeserializeResizeable = 2;

    internal sqlite3 handle;

    static SQLiteDB()
    {
        Batteries_V2.Init();
    }

    // Opens (or creates) the database file at path.
    public void Open(string path)
    {
        Close();
        this.handle = Checked(raw.sqlite3_open(path, out sqlite3 opened), opened);
    }

    // Opens a database from the bytes of the stream; name only labels it, nothing is written to disk.
    public void OpenStream(string name, MemoryStream stream)
    {
        Close();
        this.handle = Checked(raw.sqlite3_open(":memory:", out sqlite3 opened), opened);
        byte[] bytes = stream.ToArray();
        IntPtr data = raw.sqlite3_malloc64(bytes.Length);
        Marshal.Copy(bytes, 0, data, bytes.Length);
        Check(raw.sqlite3_deserialize(this.handle, "main", data, bytes.Length, bytes.Length, DeserializeFreeOnClose | DeserializeResizeable));
    }

    public void Close()
    {
        if (this.handle != null)
        {
            raw.sqlite3_close_v2(this.handle);
            this.handle = null;
        }
    }

    internal void Check(int rc)
    {
        if (rc != raw.SQLITE_OK && rc != raw.SQLITE_ROW && rc != raw.SQLITE_DONE)
        {
            throw new Exception("SQLite error " + rc + ": " + (this.handle != null ? raw.sqlite3_errmsg(this.handle).utf8_to_string() : raw.sqlite3_errstr(rc).utf8_to_string()));
        }
    }

    private sqlite3 Checked(int rc, sqlite3 opened)
    {
        if (rc != raw.SQLITE_OK)
        {
            string message = raw.sqlite3_errmsg(opened).utf8_to_string();
            raw.sqlite3_close_v2(opened);
            throw new Exception("SQLite error " + rc + ": " + message);
        }
        return opened;
    }
}

// One statement: positional ? parameters bound in order by Bind, rows read by column name after Step.
public class SQLiteQuery
{
    private readonly SQLiteDB db;
    private sqlite3_stmt stmt;
    private int bound;
    private Dictionary<string, int> columns;

    public SQLiteQuery(SQLiteDB db, string sql)
    {
        this.db = db;
        int rc = raw.sqlite3_prepare_v2(db.handle, sql, out this.stmt);
        if (rc != raw.SQLITE_OK)
        {
            string message = raw.sqlite3_errmsg(db.handle).utf8_to_string();
            throw new Exception("SQLite error " + rc + ": " + message + " in: " + sql);
        }
    }

    public void Bind(int value)
    {
        this.db.Check(raw.sqlite3_bind_int(this.stmt, ++this.bound, value));
    }

    public void Bind(float value)
    {
        this.db.Check(raw.sqlite3_bind_double(this.stmt, ++this.bound, value));
    }

    public void Bind(string value)
    {
        this.db.Check(value == null ? raw.sqlite3_bind_null(this.stmt, ++this.bound) : raw.sqlite3_bind_text(this.stmt, ++this.bound, value));
    }

    // True while there is a row to read; false once the statement is done.
    public bool Step()
    {
        int rc = raw.sqlite3_step(this.stmt);
        this.db.Check(rc);
        return rc == raw.SQLITE_ROW;
    }

    public int GetInteger(string column)
    {
        return raw.sqlite3_column_int(this.stmt, Column(column));
    }

    public double GetDouble(string column)
    {
        return raw.sqlite3_column_double(this.stmt, Column(column));
    }

    public string GetString(string column)
    {
        return raw.sqlite3_column_text(this.stmt, Column(column)).utf8_to_string();
    }

    public bool IsNULL(string column)
    {
        return raw.sqlite3_column_type(this.stmt, Column(column)) == raw.SQLITE_NULL;
    }

    public void Release()
    {
        if (this.stmt != null)
        {
            raw.sqlite3_finalize(this.stmt);
            this.stmt = null;
        }
    }

    private int Column(string name)
    {
        if (this.columns == null)
        {
            this.columns = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            int count = raw.sqlite3_column_count(this.stmt);
            for (int i = 0; i < count; i++)
            {
                this.columns[raw.sqlite3_column_name(this.stmt, i).utf8_to_string()] = i;
            }
        }
        if (!this.columns.TryGetValue(name, out int index))
        {
            throw new Exception("SQLite: no column " + name);
        }
        return index;
    }
}
