// Test helpers: Game runs the game as the README starts it (dotnet Program.dll), on a data folder of its own,
// drives it through the console and reads its save; InProcess runs it in the test process (for what only code sees).
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Game : IDisposable
{
    // Holds the rest of a script back until the start screen's announcement request has failed: it goes to a host
    // that does not resolve, in real time, while frames here run faster, and keys are off while its overlay shows.
    public const string Settle = "settle\n";
    // From the start screen to the main menu (through the loading screen).
    public const string Menu = "wait 1\n" + Settle + "click startBtn2\nwait 7\n";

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
        using (System.Threading.ManualResetEventSlim answered = new System.Threading.ManualResetEventSlim())
        {
            var output = p.StandardOutput.ReadToEndAsync();
            System.Text.StringBuilder error = new System.Text.StringBuilder();
            p.ErrorDataReceived += (s, e) =>
            {
                if (e.Data == null) return;
                lock (error) error.Append(e.Data).Append('\n');
                if (e.Data.Contains("GetResponseCallback")) answered.Set();
            };
            p.BeginErrorReadLine();
            string[] parts = script.Replace("\r", "").Split(Settle);
            for (int i = 0; i < parts.Length; i++)
            {
                if (i > 0) answered.Wait(10000);
                p.StandardInput.Write(parts[i]);
                p.StandardInput.Flush();
            }
            p.StandardInput.Write("\nquit\n");
            p.StandardInput.Close();
            if (!p.WaitForExit(180000))
            {
                p.Kill(true);
                throw new TimeoutException(script);
            }
            p.WaitForExit();
            lock (error) Log = error.ToString();
            return output.Result;
        }
    }

    // Splits a run at its "click mark" lines (answered "error: mark not found").
    public static string[] Steps(string output)
    {
        return output.Split("error: mark not found");
    }

    // The save a first run makes (once; each Played copies it).
    static readonly Lazy<string> first = new Lazy<string>(() =>
    {
        Game game = new Game();
        game.Run("wait 0.2");
        AppDomain.CurrentDomain.ProcessExit += (s, e) => game.Dispose();
        return game.Data;
    });

    // A save past the guides (so the start goes to the main menu), as a first run made it; sqls change it further.
    public Game Played(params string[] sqls)
    {
        foreach (string file in Directory.GetFiles(first.Value, "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(Data, Path.GetRelativePath(first.Value, file));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(file, to);
        }
        Exec("UPDATE Account SET NickName='曹操', Guide='5,2,0,1,0,0,1,1,3,1'");
        Exec(sqls);
        return this;
    }

    // Logged in today: the next start makes no new day.
    public static string Today { get { return "UPDATE Account SET LoginDate='" + DateTime.Now + "'"; } }

    // A value from the save database (sgry/savedata.db in the data folder).
    public string Save(string sql)
    {
        return Query(Data, sql);
    }

    public static string Query(string data, string sql)
    {
        SQLiteDB db = new SQLiteDB();
        db.Open(Path.Combine(data, "sgry", "savedata.db"));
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

    // Changes the save between runs.
    public void Exec(params string[] sqls)
    {
        SQLiteDB db = new SQLiteDB();
        db.Open(Path.Combine(Data, "sgry", "savedata.db"));
        foreach (string sql in sqls)
        {
            SQLiteQuery q = new SQLiteQuery(db, sql);
            q.Step();
            q.Release();
        }
        db.Close();
    }

    public void Dispose()
    {
        try { Directory.Delete(Data, true); } catch (IOException) { }
    }
}

// The game run in this process on a data folder of its own (scene 0 as GameStart builds it, offline).
public sealed class InProcess : IDisposable
{
    public readonly string Data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    readonly string oldData = Environment.GetEnvironmentVariable("GAME_DATA");

    public InProcess()
    {
        Environment.SetEnvironmentVariable("GAME_DATA", Data);
        Player.RealTime = false;
        Player.Reset();
        // The guide of an earlier run in this process belongs to its save, not to this one.
        Guide01.DisposeSelf();
        Player.Start(() =>
        {
            new GameObject("Main Camera").AddComponent<Camera>();
            GameObject obj = new GameObject("GameManager");
            obj.AddComponent<UIManager>();
            obj.AddComponent<AudioSource>().loop = true;
            obj.AddComponent<AudioManager>();
            obj.AddComponent<GameManager>();
        });
        Run("wait 0.2");
    }

    // A new save from the start screen into the story battle (the story skipped with back held).
    public const string StoryBattle = "wait 1\nclick startBtn2\nwait 1\ntype input/title 刘备\nclick SureBtn\nwait 3\nkey Escape down\nwait 1.5\nkey Escape up\n";

    // Console commands, one a line; returns what they printed.
    public string Run(string script)
    {
        string output = "";
        foreach (string line in script.Split('\n'))
        {
            output += Player.Execute(line);
        }
        return output;
    }

    public string Save(string sql)
    {
        return Game.Query(Data, sql);
    }

    public void Dispose()
    {
        Player.Reset();
        Environment.SetEnvironmentVariable("GAME_DATA", oldData);
        try { Directory.Delete(Data, true); } catch (IOException) { }
    }
}
