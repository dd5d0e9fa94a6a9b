/*
 * Calls the IGameClientService method that a server message names (ids in GameClientServiceMethods).
 */
namespace CyvaTec.Games.Entity
{
  /// <summary>
  /// Maps a method id to one IGameClientService call. It builds that method's argument from bytes
  /// with ProtoSerializer.Deserialize and then calls the method on obj. It holds no fields, so one
  /// instance can serve any number of receivers.
  /// </summary>
  public class GameClientServiceMethodInvoker : IGameServiceMethodInvoker
  {
    /// <summary>
    /// Nothing to set up, since the invoker has no state.
    /// </summary>
    public GameClientServiceMethodInvoker()
    {
    }

    /// <summary>
    /// obj must implement IGameClientService. Each case casts obj before it deserializes the
    /// argument, so a receiver of another type throws InvalidCastException before any bytes are
    /// read.
    /// </summary>
    public void Invoke(object obj, int method, byte[] bytes)
    {
      // Each case must pair its id with the argument type the sender serialized. If the two sides
      // disagree, the bytes are read as the wrong message: matching field numbers are filled and
      // the rest are skipped without any error.
      switch (method)
      {
        case GameClientServiceMethods.LoginResponse:
          ((IGameClientService) obj).LoginResponse(CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Deserialize<GameLoginResponse>(bytes));
          break;
        case GameClientServiceMethods.EnterGameResponse:
          ((IGameClientService) obj).EnterGameResponse(CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Deserialize<EnterGameResponse>(bytes));
          break;
        case GameClientServiceMethods.NewCharacterResponse:
          ((IGameClientService) obj).NewCharacterResponse(CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Deserialize<NewCharacterResponse>(bytes));
          break;
        case GameClientServiceMethods.ShowError:
          ((IGameClientService) obj).ShowError(CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Deserialize<GameErrorRequest>(bytes));
          break;
        // GameEntityCreated and GameEntityUpdated both carry GameEntityData. Only the id, 5 or 6,
        // tells the receiver which of the two happened.
        case GameClientServiceMethods.GameEntityCreated:
          ((IGameClientService) obj).GameEntityCreated(CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Deserialize<GameEntityData>(bytes));
          break;
        case GameClientServiceMethods.GameEntityUpdated:
          ((IGameClientService) obj).GameEntityUpdated(CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Deserialize<GameEntityData>(bytes));
          break;
        case GameClientServiceMethods.ChangeAccountResult:
          ((IGameClientService) obj).ChangeAccountResult(CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Deserialize<ChangeAccountResponse>(bytes));
          break;
        case GameClientServiceMethods.Disconnect:
          ((IGameClientService) obj).Disconnect(CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Deserialize<DisconnectionRequest>(bytes));
          break;
        case GameClientServiceMethods.SystemMessage:
          ((IGameClientService) obj).SystemMessage(CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Deserialize<SystemMessage>(bytes));
          break;
        case GameClientServiceMethods.RollMessage:
          ((IGameClientService) obj).RollMessage(CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Deserialize<RollMessage>(bytes));
          break;
        case GameClientServiceMethods.AccountUpdated:
          ((IGameClientService) obj).AccountUpdated(CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Deserialize<AccountData>(bytes));
          break;
        case GameClientServiceMethods.UserUpdated:
          ((IGameClientService) obj).UserUpdated(CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Deserialize<UserData>(bytes));
          break;
        case GameClientServiceMethods.GetMailsResult:
          ((IGameClientService) obj).GetMailsResult(CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Deserialize<GetMailsResponse>(bytes));
          break;
        // MailCreated, MailUpdated and MailReceived all carry one whole MailData, told apart only
        // by the ids 14, 15 and 17.
        case GameClientServiceMethods.MailCreated:
          ((IGameClientService) obj).MailCreated(CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Deserialize<MailData>(bytes));
          break;
        case GameClientServiceMethods.MailUpdated:
          ((IGameClientService) obj).MailUpdated(CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Deserialize<MailData>(bytes));
          break;
        // A deletion carries only an IdMessage, so the receiver gets the mail's id and not its
        // other fields.
        case GameClientServiceMethods.MailDeleted:
          ((IGameClientService) obj).MailDeleted(CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Deserialize<IdMessage>(bytes));
          break;
        case GameClientServiceMethods.MailReceived:
          ((IGameClientService) obj).MailReceived(CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Deserialize<MailData>(bytes));
          break;
        // MailListDeleted and MailListReceived read the same list type. Only the ids 18 and 19
        // separate the two bulk actions.
        case GameClientServiceMethods.MailListDeleted:
          ((IGameClientService) obj).MailListDeleted(CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Deserialize<AbstractMailDataListResponse>(bytes));
          break;
        case GameClientServiceMethods.MailListReceived:
          ((IGameClientService) obj).MailListReceived(CyvaTec.Games.Runtime.Serialization.Protobuf.ProtoSerializer.Deserialize<AbstractMailDataListResponse>(bytes));
          break;
        // Any id without a case throws before bytes are read. For example, method 20 throws
        // InvalidOperationException with the text "20 not found.".
        default:
          throw new System.InvalidOperationException(string.Format("{0} not found.", method));
      }
    }
  }
}
