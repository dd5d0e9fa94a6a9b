// Stand-in for the game node's service: one player's connection. Each request of GameServerServiceProxy gets its
// answer (GameClientServiceMethods ids): login with the account's characters, new characters, entering the game with
// the stored save entities, entity uploads echoed back, account binding and the mailbox. A login ends the account's
// earlier session.
using System;
using System.Linq;
using System.Net.Sockets;
using System.Text.Json;
using CyvaTec.Games.Entity;
using CyvaTec.Games.Runtime.Serialization.Protobuf;

namespace StubServer
{
    public class Session : IGameServerService
    {
        readonly GameServer server;
        internal readonly Socket socket;
        // By name and id: the store's objects are new each time the data file is read again.
        internal string accountName;
        internal long characterId;

        GameAccount account { get { return server.store.Account(accountName); } }

        internal Character character { get { return characterId == 0 ? null : server.store.Character(characterId); } }

        public Session(GameServer server, Socket socket)
        {
            this.server = server;
            this.socket = socket;
        }

        public void Run()
        {
            server.Join(this, true);
            GameServerServiceMethodInvoker invoker = new GameServerServiceMethodInvoker();
            try
            {
                for (byte[] frame = GameServer.ReadFrame(socket); frame != null; frame = GameServer.ReadFrame(socket))
                {
                    Message m = ProtoSerializer.Deserialize<Message>(frame);
                    lock (server.store)
                    {
                        server.store.Refresh();
                        invoker.Invoke(this, m.Method, m.Argument);
                    }
                }
            }
            catch (Exception e)
            {
                if (!(e is SocketException || e is ObjectDisposedException)) Console.Error.WriteLine(e);
            }
            server.Join(this, false);
            socket.Close();
        }

        internal void Send(int method, ISerializable argument)
        {
            lock (socket) GameServer.WriteFrame(socket, new Message { Method = method, Argument = ProtoSerializer.Serialize(argument) });
        }

        internal static MailData ToData(Mail m)
        {
            return new MailData { Id = m.id, Title = m.title, Content = m.content, AwardString = m.award, Status = (MailStatus)m.status, CreationTimestamp = m.time };
        }

        public void Login(GameLoginRequest req)
        {
            GameLoginResponse res = new GameLoginResponse { Success = GameServer.TokenValid(req.Authorization) };
            if (res.Success)
            {
                accountName = req.Authorization.Account;
                if (account == null)
                {
                    server.store.data.accounts.Add(new GameAccount { name = accountName });
                    server.store.Save();
                }
                res.Account = new AccountData();
                res.User = new UserData();
                res.GameRule = new GameRuleData { MaxCharacterCount = server.store.data.maxCharacters, AddictionCategory = GameAddictionCategory.User };
                res.Characters.AddRange(account.characters.Select(c => new CharacterData { Id = c.id, Name = c.name }));
                server.EndEarlier(this);
            }
            Send(GameClientServiceMethods.LoginResponse, res);
        }

        public void NewCharacter(NewCharacterRequest req)
        {
            Character c = new Character { id = server.store.NextCharacterId(), name = req.Name };
            account.characters.Add(c);
            server.store.Save();
            Send(GameClientServiceMethods.NewCharacterResponse, new NewCharacterResponse { Success = true, Character = new CharacterData { Id = c.id, Name = c.name } });
        }

        public void EnterGame(EnterGameRequest req)
        {
            Character character = account.characters.Find(c => c.id == req.Id);
            characterId = character == null ? 0 : character.id;
            EnterGameResponse res = new EnterGameResponse { Success = character != null, CharacterId = req.Id };
            if (character == null)
            {
                res.ErrMsg = "角色不存在";
            }
            else
            {
                res.GameEntities.AddRange(character.entities.Select(e => new GameEntityData { Name = e.Key, Content = e.Value }));
                res.UnreadMailCount = character.mails.Count(m => m.status == (int)MailStatus.None);
            }
            Send(GameClientServiceMethods.EnterGameResponse, res);
        }

        // No caller in the client: keeps the character's name.
        public void CharacterSaveTo(CharacterData req)
        {
            account.characters.Find(c => c.id == req.Id).name = req.Name;
            server.store.Save();
        }

        public void GameEntityCreated(GameEntityData req)
        {
            character.entities[req.Name] = req.Content;
            server.store.Save();
            Send(GameClientServiceMethods.GameEntityCreated, req);
        }

        public void GameEntityUpdated(GameEntityData req)
        {
            character.entities[req.Name] = req.Content;
            server.store.Save();
            Send(GameClientServiceMethods.GameEntityUpdated, req);
        }

        // Renames the account (a visitor's bound to a phone or WeChat login); its characters go with it.
        public void ChangeAccount(ChangeAccountRequest req)
        {
            ChangeAccountResponse res = new ChangeAccountResponse { Success = server.store.Account(req.Name) == null };
            if (res.Success)
            {
                account.name = accountName = req.Name;
                server.store.Save();
                res.Value = req.Name;
            }
            else
            {
                res.Value = "帐号已被使用";
            }
            Send(GameClientServiceMethods.ChangeAccountResult, res);
        }

        public void GetMails(GetMailsRequest req)
        {
            Mail[] mails = character.mails.Where(m => m.status != (int)MailStatus.Deleted).ToArray();
            GetMailsResponse res = new GetMailsResponse { Total = mails.Length };
            res.Items.AddRange(mails.Skip(req.Index).Take(req.Count).Select(ToData));
            Send(GameClientServiceMethods.GetMailsResult, res);
        }

        Mail SetMail(long id, MailStatus status)
        {
            Mail m = character.mails.Find(x => x.id == id);
            if (m.status < (int)status) m.status = (int)status;
            server.store.Save();
            return m;
        }

        public void ReadMail(IdMessage req)
        {
            Send(GameClientServiceMethods.MailUpdated, ToData(SetMail(req.Id, MailStatus.Read)));
        }

        public void ReceiveMail(IdMessage req)
        {
            Send(GameClientServiceMethods.MailReceived, ToData(SetMail(req.Id, MailStatus.Received)));
        }

        public void DeleteMail(IdMessage req)
        {
            SetMail(req.Id, MailStatus.Deleted);
            Send(GameClientServiceMethods.MailDeleted, req);
        }

        public void DeleteAllMail(DeleteAllMailRequest req)
        {
            AbstractMailDataListResponse res = new AbstractMailDataListResponse();
            res.Items.AddRange(character.mails.Where(m => m.status != (int)MailStatus.Deleted).ToArray().Select(m => ToData(SetMail(m.id, MailStatus.Deleted))));
            Send(GameClientServiceMethods.MailListDeleted, res);
        }

        // Every mail with a reward that is not yet received, as the client's "take all" counts them.
        public void ReceiveAllMail()
        {
            AbstractMailDataListResponse res = new AbstractMailDataListResponse();
            res.Items.AddRange(character.mails.Where(m => m.status <= (int)MailStatus.Read && HasAward(m)).ToArray().Select(m => ToData(SetMail(m.id, MailStatus.Received))));
            Send(GameClientServiceMethods.MailListReceived, res);
        }

        static bool HasAward(Mail m)
        {
            return !string.IsNullOrEmpty(m.award) && JsonDocument.Parse(m.award).RootElement.GetArrayLength() > 0;
        }
    }
}
