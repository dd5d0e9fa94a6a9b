/*
 * Turns a numbered call with protobuf argument bytes back into a typed call on an
 * IGameServerService. Each case matches an id that GameServerServiceProxy writes for the same
 * method. It deserializes the bytes into that method's request type and calls the method on obj
 * after a cast. Changing an id on one side without the other breaks the route for that method.
 */
namespace CyvaTec.Games.Entity
{
  public class GameServerServiceMethodInvoker : IGameServiceMethodInvoker
  {
    public GameServerServiceMethodInvoker()
    {
    }

    /// <summary>
    /// The ids are fixed integers, not computed here. An id with no case throws
    /// InvalidOperationException naming the id. An obj that does not implement IGameServerService
    /// makes the cast throw InvalidCastException.
    /// </summary>
    public void Invoke(object obj, int method, byte[] bytes)
    {
      switch (method)
      {
        case 1021769117:
          ((IGameServerService) obj).Login(CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Deserialize<GameLoginRequest>(bytes));
          break;
        case 838797144:
          ((IGameServerService) obj).NewCharacter(CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Deserialize<NewCharacterRequest>(bytes));
          break;
        case 2043634256:
          ((IGameServerService) obj).EnterGame(CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Deserialize<EnterGameRequest>(bytes));
          break;
        case 148531504:
          ((IGameServerService) obj).CharacterSaveTo(CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Deserialize<CharacterData>(bytes));
          break;
        case 849112889:
          ((IGameServerService) obj).GameEntityCreated(CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Deserialize<GameEntityData>(bytes));
          break;
        case -264396353:
          ((IGameServerService) obj).GameEntityUpdated(CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Deserialize<GameEntityData>(bytes));
          break;
        case -2043488888:
          ((IGameServerService) obj).ChangeAccount(CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Deserialize<ChangeAccountRequest>(bytes));
          break;
        case 427309976:
          ((IGameServerService) obj).GetMails(CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Deserialize<GetMailsRequest>(bytes));
          break;
        case 966610541:
          ((IGameServerService) obj).ReadMail(CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Deserialize<IdMessage>(bytes));
          break;
        case -2111641835:
          ((IGameServerService) obj).DeleteMail(CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Deserialize<IdMessage>(bytes));
          break;
        case -1387298682:
          ((IGameServerService) obj).ReceiveMail(CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Deserialize<IdMessage>(bytes));
          break;
        case -1274052268:
          ((IGameServerService) obj).DeleteAllMail(CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Deserialize<DeleteAllMailRequest>(bytes));
          break;
        // ReceiveAllMail takes no argument, so bytes is not read for this id; this matches the
        // proxy, which sends null.
        case 1170930173:
          ((IGameServerService) obj).ReceiveAllMail();
          break;
        default:
          throw new System.InvalidOperationException(string.Format("{0} not found.", method));
      }
    }
  }
}
