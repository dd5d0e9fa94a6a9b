/*
 * Implements IGameServerService by encoding each call rather than performing it. The request is
 * serialized with ProtoSerializer and passed with a fixed method id to the injected
 * IGameServiceMethodCaller, with the proxy itself as the calling object. The ids pair with the
 * cases in GameServerServiceMethodInvoker, which rebuilds the call from id and bytes, so both must
 * change together.
 */
namespace CyvaTec.Games.Entity
{
  public class GameServerServiceProxy : IGameServerService
  {
    private readonly IGameServiceMethodCaller caller;

    /// <summary>
    /// The caller is required. Rejecting null here lets every method below use it without checks.
    /// </summary>
    public GameServerServiceProxy(IGameServiceMethodCaller caller)
    {
      if (caller == null)
        throw new System.ArgumentNullException(nameof (caller));
      this.caller = caller;
    }

    /// <summary>
    /// Uses the same id as the Login case in the invoker. The request is serialized before the
    /// caller sees it.
    /// </summary>
    public void Login(GameLoginRequest req)
    {
      this.caller.Invoke(this, 1021769117, CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Serialize<GameLoginRequest>(req));
    }

    public void NewCharacter(NewCharacterRequest req)
    {
      this.caller.Invoke(this, 838797144, CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Serialize<NewCharacterRequest>(req));
    }

    public void EnterGame(EnterGameRequest req)
    {
      this.caller.Invoke(this, 2043634256, CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Serialize<EnterGameRequest>(req));
    }

    public void CharacterSaveTo(CharacterData req)
    {
      this.caller.Invoke(this, 148531504, CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Serialize<CharacterData>(req));
    }

    /// <summary>
    /// GameEntityCreated and GameEntityUpdated send the same GameEntityData type and differ only by
    /// id.
    /// </summary>
    public void GameEntityCreated(GameEntityData req)
    {
      this.caller.Invoke(this, 849112889, CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Serialize<GameEntityData>(req));
    }

    public void GameEntityUpdated(GameEntityData req)
    {
      this.caller.Invoke(this, -264396353, CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Serialize<GameEntityData>(req));
    }

    public void ChangeAccount(ChangeAccountRequest req)
    {
      this.caller.Invoke(this, -2043488888, CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Serialize<ChangeAccountRequest>(req));
    }

    public void GetMails(GetMailsRequest req)
    {
      this.caller.Invoke(this, 427309976, CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Serialize<GetMailsRequest>(req));
    }

    public void ReadMail(IdMessage req)
    {
      this.caller.Invoke(this, 966610541, CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Serialize<IdMessage>(req));
    }

    public void DeleteMail(IdMessage req)
    {
      this.caller.Invoke(this, -2111641835, CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Serialize<IdMessage>(req));
    }

    public void ReceiveMail(IdMessage req)
    {
      this.caller.Invoke(this, -1387298682, CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Serialize<IdMessage>(req));
    }

    public void DeleteAllMail(DeleteAllMailRequest req)
    {
      this.caller.Invoke(this, -1274052268, CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Serialize<DeleteAllMailRequest>(req));
    }

    /// <summary>
    /// No request body, so null bytes are sent. The invoker's case for this id calls ReceiveAllMail
    /// without reading them.
    /// </summary>
    public void ReceiveAllMail()
    {
      this.caller.Invoke(this, 1170930173, (byte[]) null);
    }
  }
}
