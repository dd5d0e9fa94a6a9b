// Stand-in for the CyvaTec game servers: the login node answers one raw LoginRequest with a LoginResponse naming the
// game node; the game node serves Message{Method, Argument} frames (4-byte length, then the protobuf body, as
// Connection writes them) through GameServerServiceMethodInvoker and answers with the client's method ids.
// Also starts the HTTP services. Everything listens on loopback; port 0 takes a free port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CyvaTec.Games.Entity;
using CyvaTec.Games.Runtime.Security;
using CyvaTec.Games.Runtime.Serialization.Protobuf;

namespace StubServer
{
    public class GameServer : IDisposable
    {
        public const string ClientSecret = "YOUR_CLIENT_SECRET";
        public readonly Store store;
        public int HttpPort, LoginPort, GamePort;
        readonly HttpService http;
        readonly List<Session> sessions = new List<Session>();
        TcpListener login, game;
        Timer watch;

        public GameServer(string dataFile)
        {
            store = new Store(dataFile);
            http = new HttpService(this);
        }

        public void Start(int httpPort = 0, int loginPort = 0, int gamePort = 0)
        {
            HttpPort = http.Start(httpPort);
            login = Listen(loginPort, ServeLogin);
            game = Listen(gamePort, s => new Session(this, s).Run());
            LoginPort = ((IPEndPoint)login.LocalEndpoint).Port;
            GamePort = ((IPEndPoint)game.LocalEndpoint).Port;
            // Mails and roll messages a tester writes into the data file reach the players online as they appear, and
            // a mail the tester removes is deleted for its player.
            watch = new Timer(_ => { lock (store) { store.Refresh(); Announce(); } }, null, 1000, 1000);
        }

        // Stops listening and drops every connection (the game sees the server go away).
        public void Dispose()
        {
            watch.Dispose();
            http.Stop();
            login.Stop();
            game.Stop();
            lock (sessions) foreach (Session s in sessions.ToArray()) s.socket.Shutdown(SocketShutdown.Both);
        }

        void Announce()
        {
            lock (sessions)
            {
                foreach (Mail m in store.newMails)
                    foreach (Session s in sessions.Where(s => s.character != null && s.character.mails.Any(x => x.id == m.id)))
                        s.Send(GameClientServiceMethods.MailCreated, Session.ToData(m));
                foreach (Roll r in store.newRolls)
                    foreach (Session s in sessions.Where(s => s.character != null))
                        s.Send(GameClientServiceMethods.RollMessage, new RollMessage { Message = r.message, Times = r.times });
                foreach ((long character, long mail) in store.removedMails)
                    foreach (Session s in sessions.Where(s => s.characterId == character))
                        s.Send(GameClientServiceMethods.MailDeleted, new IdMessage { Id = mail });
            }
            store.newMails.Clear();
            store.newRolls.Clear();
            store.removedMails.Clear();
        }

        // A second login of an account ends the session it had: the game shows the reason and goes back to its start.
        internal void EndEarlier(Session session)
        {
            lock (sessions)
                foreach (Session s in sessions.Where(s => s != session && s.accountName == session.accountName).ToArray())
                {
                    s.Send(GameClientServiceMethods.Disconnect, new DisconnectionRequest { Message = "帐号已在别处登录" });
                    sessions.Remove(s);
                }
        }

        static TcpListener Listen(int port, Action<Socket> serve)
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, port);
            l.Start();
            new Thread(() =>
            {
                try { while (true) { Socket s = l.AcceptSocket(); new Thread(() => serve(s)) { IsBackground = true }.Start(); } }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
            return l;
        }

        public static byte[] ReadFrame(Socket s)
        {
            byte[] prefix = Read(s, 4);
            return prefix == null ? null : Read(s, BitConverter.ToInt32(prefix, 0));
        }

        static byte[] Read(Socket s, int count)
        {
            byte[] bytes = new byte[count];
            for (int n = 0, r; n < count; n += r)
                if ((r = s.Receive(bytes, n, count - n, SocketFlags.None)) <= 0) return null;
            return bytes;
        }

        public static void WriteFrame(Socket s, ISerializable message)
        {
            byte[] body = ProtoSerializer.Serialize(message);
            s.Send(BitConverter.GetBytes(body.Length).Concat(body).ToArray());
        }

        public static bool TokenValid(IAuthorization a)
        {
            return a.Token == HttpService.SortedMd5(a.Account + ClientSecret + a.Timestamp);
        }

        // Login node: a bad token is refused as Forbidden; otherwise the game node's address and the signed login.
        void ServeLogin(Socket s)
        {
            using (s)
            {
                try
                {
                    LoginRequest req = ProtoSerializer.Deserialize<LoginRequest>(ReadFrame(s));
                    LoginResponse res = new LoginResponse();
                    IAuthorization auth = new CyvaTec.Games.Runtime.Security.Authorization(req.Name, req.Timestamp, req.Token);
                    if (!TokenValid(auth))
                    {
                        res.ErrCode = LoginStatusCode.Forbidden;
                        res.ErrMsg = "无效的token";
                    }
                    else
                    {
                        res.Endpoint = new EndpointData { Address = "127.0.0.1", Port = GamePort };
                        res.GameLoginRequest = new GameLoginRequest { Authorization = auth };
                    }
                    Console.Error.WriteLine("login " + req.Name + " -> " + res.ErrCode);
                    WriteFrame(s, res);
                    // The client closes the login connection once it has read the answer.
                    s.ReceiveTimeout = 10000;
                    while (s.Receive(new byte[64]) > 0) { }
                }
                catch (Exception e)
                {
                    if (!(e is SocketException || e is ObjectDisposedException)) Console.Error.WriteLine(e);
                }
            }
        }

        internal void Join(Session s, bool on)
        {
            lock (sessions) if (on) sessions.Add(s); else sessions.Remove(s);
        }
    }
}
