// Stand-in for the servers' storage: what the gateway, the cloud saves and the game node keep, in one JSON file.
// It is read at start and again whenever someone else has changed it (a tester adding a mail or a gift code),
// and written after every change. Mails and archives without an id get one when read, roll messages without a time
// get the time; what was added or removed is kept for the game node to tell its players.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace StubServer
{
    public class ServerData
    {
        public int vistortype;
        public int maxCharacters = 2;
        public List<Announce> announcements = new List<Announce>();
        public CloudConfig config = new CloudConfig();
        public List<GameAccount> accounts = new List<GameAccount>();
        public Dictionary<string, string> cdkaccounts = new Dictionary<string, string>();
        public List<GiftCode> giftcodes = new List<GiftCode>();
        public List<Archive> archives = new List<Archive>();
        public List<Roll> rollmessages = new List<Roll>();
    }

    public class Announce { public string title; public string content; }

    // The restore limits that app/config answers with; a threshold of 0 means no limit.
    public class CloudConfig
    {
        public int TokenTimeoutSeconds = 300;
        public int MaxArchivingLength = 5;
        public int SameDeviceAccessTimesThreshold = 3;
        public int DifferentDeviceAccessTimesThreshold = 3;
        public int MaxGetRankCount = 10;
    }

    public class GameAccount { public string name; public List<Character> characters = new List<Character>(); }

    // entities: the 24 save entities by name, each the JSON text the client uploaded.
    public class Character
    {
        public long id;
        public string name;
        public Dictionary<string, string> entities = new Dictionary<string, string>();
        public List<Mail> mails = new List<Mail>();
    }

    // award: JSON [{"Type":RewardType,"Count":n}]; status: 0 unread, 1 read, 2 received, 3 deleted; time: Unix seconds.
    public class Mail { public long id; public string title; public string content; public string award; public int status; public long time; }

    // A marquee text shown times times over; time (Unix seconds) 0 marks one not yet sent to the players online.
    public class Roll { public string message; public int times = 1; public long time; }

    // type: 1 coins, 2 diamonds, 3 hero (no = hero id), 4 stamina; num: the amount.
    public class GiftCode { public string code; public int type; public int num; public string name; public string no = "0"; public bool used; }

    public class Archive
    {
        public long id;
        public string account;
        public string name;
        public string device;
        public long creation_time;
        public long last_write_time;
        public long last_access_time;
        public int same_device_access_times;
        public int diff_device_access_times;
        public string data;
    }

    public class Store
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        readonly string file;
        DateTime stamp;
        public ServerData data = new ServerData();
        // Mails that got their id on the last read: new mails to announce.
        public List<Mail> newMails = new List<Mail>();
        // Roll messages that got their time on the last read, and mails gone from the file (character id, mail id).
        public List<Roll> newRolls = new List<Roll>();
        public List<(long character, long mail)> removedMails = new List<(long, long)>();

        public Store(string file)
        {
            this.file = Path.GetFullPath(file);
            Directory.CreateDirectory(Path.GetDirectoryName(this.file));
            if (File.Exists(this.file)) Refresh();
            else Save();
        }

        public static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

        // Takes in the file when it was changed since this store last read or wrote it.
        public void Refresh()
        {
            if (File.Exists(file) && File.GetLastWriteTimeUtc(file) == stamp) return;
            List<(long, long)> before = MailIds();
            data = JsonSerializer.Deserialize<ServerData>(File.ReadAllText(file), options);
            stamp = File.GetLastWriteTimeUtc(file);
            newMails.Clear();
            List<Mail> mails = data.accounts.SelectMany(a => a.characters).SelectMany(c => c.mails).ToList();
            long next = mails.Select(m => m.id).DefaultIfEmpty(0).Max();
            foreach (Mail m in mails.Where(m => m.id == 0))
            {
                m.id = ++next;
                if (m.time == 0) m.time = Now();
                newMails.Add(m);
            }
            long archive = data.archives.Select(a => a.id).DefaultIfEmpty(0).Max();
            foreach (Archive a in data.archives.Where(a => a.id == 0)) a.id = ++archive;
            newRolls = data.rollmessages.Where(r => r.time == 0).ToList();
            foreach (Roll r in newRolls) r.time = Now();
            removedMails = before.Except(MailIds()).ToList();
            if (newMails.Count > 0 || newRolls.Count > 0) Save();
        }

        List<(long, long)> MailIds()
        {
            return data.accounts.SelectMany(a => a.characters).SelectMany(c => c.mails.Select(m => (c.id, m.id))).ToList();
        }

        public void Save()
        {
            File.WriteAllText(file, JsonSerializer.Serialize(data, options));
            stamp = File.GetLastWriteTimeUtc(file);
        }

        public GameAccount Account(string name) { return data.accounts.Find(a => a.name == name); }

        public Character Character(long id) { return data.accounts.SelectMany(a => a.characters).FirstOrDefault(c => c.id == id); }

        public long NextCharacterId() { return data.accounts.SelectMany(a => a.characters).Select(c => c.id).DefaultIfEmpty(0).Max() + 1; }
    }
}
