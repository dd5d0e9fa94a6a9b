// Stand-in for the game's HTTP services, reached as the game's http_proxy (requests carry absolute URIs):
// the gateway gateway.game.example (server config, announcements, CDK accounts), the gift codes of gateway.example
// and the cloud saves of saves.example (archiving/*, app/config). Signing keys are the placeholders the client uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using CyvaTec.Games.Runtime.Security;

namespace StubServer
{
    public class HttpService
    {
        const string SignKey = "YOUR_SIGN_KEY";
        const string SaveKey = "YOUR_SECRET_KEY";
        readonly GameServer server;
        TcpListener listener;

        public HttpService(GameServer server) { this.server = server; }

        public int Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                try { while (true) { TcpClient c = listener.AcceptTcpClient(); ThreadPool.QueueUserWorkItem(_ => { try { Serve(c); } catch (Exception e) { if (!(e is IOException)) Console.Error.WriteLine(e); } }); } }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public void Stop() { listener.Stop(); }

        // One request, one answer, then the connection closes.
        void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream s = client.GetStream();
                string[] request = ReadLine(s).Split(' ');
                string host = "";
                int length = 0;
                for (string h = ReadLine(s); h != ""; h = ReadLine(s))
                {
                    string[] kv = h.Split(':', 2);
                    if (kv[0].Trim().Equals("Host", StringComparison.OrdinalIgnoreCase)) host = kv[1].Trim();
                    if (kv[0].Trim().Equals("Content-Length", StringComparison.OrdinalIgnoreCase)) length = int.Parse(kv[1].Trim());
                }
                byte[] body = new byte[length];
                for (int n = 0; n < length; ) n += s.Read(body, n, length - n);
                Uri uri = request[1].StartsWith("http") ? new Uri(request[1]) : new Uri("http://" + host + request[1]);
                string answer;
                string status = "200 OK";
                try
                {
                    lock (server.store)
                    {
                        server.store.Refresh();
                        answer = Answer(uri.Host + uri.AbsolutePath, Query(uri.Query), Encoding.UTF8.GetString(body));
                    }
                    if (answer == null) { status = "404 Not Found"; answer = "{}"; }
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    status = "500 Internal Server Error";
                    answer = "{}";
                }
                Console.Error.WriteLine("HTTP " + uri.Host + uri.AbsolutePath + " -> " + (answer.Length > 200 ? answer.Substring(0, 200) + "..." : answer));
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: application/json; charset=utf-8\r\nContent-Length: "
                    + bytes.Length + "\r\nConnection: close\r\n\r\n");
                s.Write(head, 0, head.Length);
                s.Write(bytes, 0, bytes.Length);
            }
        }

        static string ReadLine(Stream s)
        {
            List<byte> line = new List<byte>();
            for (int b = s.ReadByte(); b >= 0 && b != '\n'; b = s.ReadByte()) if (b != '\r') line.Add((byte)b);
            return Encoding.UTF8.GetString(line.ToArray());
        }

        static Dictionary<string, string> Query(string query)
        {
            Dictionary<string, string> q = new Dictionary<string, string>();
            foreach (string p in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = p.Split('=', 2);
                q[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
            }
            return q;
        }

        // The cloud saves' bodies are k=v&k=v in a known order and not encoded; the save ("data") may hold '&' and '=',
        // so keys before it are found from the front and keys after it from the back.
        static Dictionary<string, string> Form(string body, params string[] keys)
        {
            int d = Array.IndexOf(keys, "data");
            if (d < 0) d = keys.Length - 1;
            int[] at = new int[keys.Length + 1];
            at[keys.Length] = body.Length;
            for (int i = 0, pos = 0; i <= d; i++) pos = at[i] = i == 0 ? (body.StartsWith(keys[0] + "=") ? 0 : -1) : body.IndexOf("&" + keys[i] + "=", Math.Max(pos, 0));
            for (int i = keys.Length - 1; i > d; i--) at[i] = body.LastIndexOf("&" + keys[i] + "=", Math.Max(at[i + 1] - 1, 0));
            Dictionary<string, string> form = new Dictionary<string, string>();
            for (int i = 0; i < keys.Length; i++)
            {
                int start = at[i] + (i == 0 ? 0 : 1) + keys[i].Length + 1;
                form[keys[i]] = at[i] >= 0 && at[i + 1] >= start ? body.Substring(start, at[i + 1] - start) : "";
            }
            return form;
        }

        // The token of the cloud saves and of the login: MD5 of the text's characters sorted.
        public static string SortedMd5(string text)
        {
            char[] chars = text.ToCharArray();
            Array.Sort(chars);
            return ClientCredentials.Md5(new string(chars));
        }

        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        static string Json(object o) { return JsonSerializer.Serialize(o, options); }

        string Answer(string path, Dictionary<string, string> q, string body)
        {
            ServerData data = server.store.data;
            string v;
            switch (path)
            {
                case "gateway.game.example/api/getgameinfo":
                    return Json(new { status = true, data = new { platform = new { loginip = "127.0.0.1", vistortype = data.vistortype, game_port = server.LoginPort }, time = Store.Now() } });
                case "gateway.game.example/api/getannouncechannel":
                    return Json(new { status = true, data = data.announcements });
                case "gateway.game.example/api/getdata1":
                    if (!q.TryGetValue("Where", out v) || q["token"] != ClientCredentials.Md5(q["TableName"] + v + q["time"] + SignKey)) return Json(new { status = 0 });
                    string name = JsonDocument.Parse(v).RootElement.GetProperty("AccountName").GetString();
                    return Json(new { status = 1, data = data.cdkaccounts.Where(a => a.Key == name).Select(a => new { AccountID = a.Value }) });
                case "gateway.game.example/account/createrole":
                    if (q["token"] != ClientCredentials.Md5(q["AccountName"] + q["time"] + SignKey)) return Json(new { status = 0 });
                    if (data.cdkaccounts.ContainsKey(q["AccountName"])) return Json(new { status = -2 });
                    string id = (1001 + data.cdkaccounts.Count).ToString();
                    data.cdkaccounts[q["AccountName"]] = id;
                    server.store.Save();
                    return Json(new { status = 1, data = new { accountID = id } });
                case "gateway.example/api/activecode":
                    return ActiveCode(q);
                case "saves.example/app/config":
                    return Cloud("config", Form(body, "gameid", "account", "timestamp", "token"));
                case "saves.example/archiving/add":
                    return Cloud("add", Form(body, "gameid", "account", "device", "name", "data", "timestamp", "token"));
                case "saves.example/archiving/list":
                    return Cloud("list", Form(body, "gameid", "account", "timestamp", "token"));
                case "saves.example/archiving/data":
                case "saves.example/archiving/mark":
                    return Cloud(path.Substring(path.LastIndexOf('/') + 1), Form(body, "gameid", "account", "device", "key", "timestamp", "token"));
                case "saves.example/archiving/update":
                    return Cloud("update", Form(body, "gameid", "account", "device", "key", "timestamp", "token", "data"));
                case "saves.example/archiving/delete":
                    return Cloud("delete", Form(body, "gameid", "account", "key", "timestamp", "token"));
            }
            return null;
        }

        // Codes: 400 no such account, 500 a parameter missing, 501 no such code, 502 already used.
        string ActiveCode(Dictionary<string, string> q)
        {
            if (!q.ContainsKey("id") || !q.ContainsKey("code") || q["code"] == "") return Json(new { status = false, code = 500 });
            if (!server.store.data.cdkaccounts.ContainsValue(q["id"])) return Json(new { status = false, code = 400 });
            GiftCode gift = server.store.data.giftcodes.Find(g => g.code == q["code"]);
            if (gift == null) return Json(new { status = false, code = 501 });
            if (gift.used) return Json(new { status = false, code = 502 });
            gift.used = true;
            server.store.Save();
            return Json(new { status = true, data = new { num = gift.num, gift_type = gift.type, gift_name = gift.name, gift_no = gift.no } });
        }

        static object View(Archive a)
        {
            return new
            {
                a.id, gameid = 2, a.account, a.name, a.device, a.creation_time, a.last_write_time, a.last_access_time,
                a.same_device_access_times, a.diff_device_access_times
            };
        }

        // Statuses as GameDataCloudRequestStatus: 4000 empty parameter, 4001 the save is bound to another device,
        // 4002 restores used up, 4003 no such save, 4004 bad token. A restore (mark) counts as same-device when the
        // save was last bound to the asking device, and binds the save to it.
        string Cloud(string action, Dictionary<string, string> f)
        {
            ServerData data = server.store.data;
            if (f.Values.Any(x => x == "")) return Json(new { status = 4000 });
            if (f["token"] != SortedMd5(f["account"] + SaveKey + f["timestamp"])) return Json(new { status = 4004 });
            if (action == "config") return Json(new { status = 0, data = data.config });
            if (action == "list") return Json(new { status = 0, data = data.archives.Where(a => a.account == f["account"]).Select(View) });
            long now = Store.Now();
            if (action == "add")
            {
                Archive added = new Archive
                {
                    id = data.archives.Select(a => a.id).DefaultIfEmpty(0).Max() + 1, account = f["account"], name = f["name"], device = f["device"],
                    creation_time = now, last_write_time = now, last_access_time = now, data = f["data"]
                };
                data.archives.Add(added);
                server.store.Save();
                return Json(new { status = 0, data = View(added) });
            }
            Archive archive = data.archives.Find(a => a.id.ToString() == f["key"] && a.account == f["account"]);
            if (archive == null) return Json(new { status = 4003 });
            bool same = f.ContainsKey("device") && archive.device == f["device"];
            int threshold = same ? data.config.SameDeviceAccessTimesThreshold : data.config.DifferentDeviceAccessTimesThreshold;
            bool limit = threshold > 0 && (same ? archive.same_device_access_times : archive.diff_device_access_times) >= threshold;
            switch (action)
            {
                case "data":
                    if (limit) return Json(new { status = 4002 });
                    archive.last_access_time = now;
                    server.store.Save();
                    return Json(new { status = 0, data = new { data = archive.data } });
                case "mark":
                    if (limit) return Json(new { status = 4002 });
                    if (same) archive.same_device_access_times++;
                    else archive.diff_device_access_times++;
                    archive.device = f["device"];
                    archive.last_access_time = now;
                    server.store.Save();
                    return Json(new { status = 0 });
                case "update":
                    if (!same) return Json(new { status = 4001 });
                    archive.data = f["data"];
                    archive.last_write_time = now;
                    server.store.Save();
                    return Json(new { status = 0, data = View(archive) });
                case "delete":
                    data.archives.Remove(archive);
                    server.store.Save();
                    return Json(new { status = 0 });
            }
            return null;
        }
    }
}
