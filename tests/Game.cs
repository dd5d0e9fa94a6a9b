// Test helper: runs the game as the README starts it (dotnet Program.dll), on a data folder of its own,
// drives it through the console and reads its save.
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Game : IDisposable
{
    public readonly string Data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    // Frames without sleeping unless a test needs real time (network time-outs).
    public bool RealTime;
    // What the last run wrote to standard error (Debug.Log).
    public string Log = "";
    // More environment for the game process (http_proxy for the stand-in servers).
    public readonly System.Collections.Generic.Dictionary<string, string> Env = new System.Collections.Generic.Dictionary<string, string>();

    // One run of the program: start, the console script, quit. Returns what the console printed.
    public string Run(string script, params string[] args)
    {
        ProcessStartInfo psi = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            WorkingDirectory = AppContext.BaseDirectory,
        };
        psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Program.dll"));
        foreach (string a in args) psi.ArgumentList.Add(a);
        psi.Environment["GAME_DATA"] = Data;
        psi.Environment["GAME_REALTIME"] = RealTime ? "1" : "0";
        foreach (var e in Env) psi.Environment[e.Key] = e.Value;
        using (Process p = Process.Start(psi))
        {
            var output = p.StandardOutput.ReadToEndAsync();
            var error = p.StandardError.ReadToEndAsync();
            p.StandardInput.Write(script.Replace("\r", "") + "\nquit\n");
            p.StandardInput.Close();
            if (!p.WaitForExit(180000))
            {
                p.Kill(true);
                throw new TimeoutException(script);
            }
            Log = error.Result;
            return output.Result;
        }
    }

    // A value from the save database (sgry/savedata.db in the data folder).
    public string Save(string sql)
    {
        SQLiteDB db = new SQLiteDB();
        db.Open(Path.Combine(Data, "sgry", "savedata.db"));
        try
        {
            SQLiteQuery q = new SQLiteQuery(db, sql);
            string v = q.Step() ? q.GetString(sql.Substring(7, sql.IndexOf(" FROM ", StringComparison.OrdinalIgnoreCase) - 7).Trim()) : null;
            q.Release();
            return v;
        }
        finally
        {
            db.Close();
        }
    }

    public void Dispose()
    {
        try { Directory.Delete(Data, true); } catch (IOException) { }
    }
}
