/*
 * Handles the server's replies and pushed events for the client session. Each public method
 * receives an already-deserialized message and copies its data into static state, either on
 * NetManager or in gameEntities. It then updates panels and calls whatever static callback a
 * screen has registered. Login runs through LoginResponse, then either LoginAct or an automatic
 * EnterGame request, then EnterGameResponse, which replays every stored entity through
 * eventhandler and rebuilds the entity map. The callbacks are static, so they are shared by all
 * instances, and each is null-checked before use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CyvaTec.Games.Entity;

internal class ClientCommand : Command, IGameClientService
{
  /// <summary>
  /// Entity cache keyed by entity Name. Created or updated entities overwrite their entry, and
  /// EnterGameResponse replaces the whole dictionary.
  /// </summary>
  public static Dictionary<string, GameEntityData> gameEntities = new Dictionary<string, GameEntityData>();
  public static Action<GameLoginResponse> LoginAct;
  public static Action EnterGameAct;
  public static Action BindAct;
  public static Action<GetMailsResponse> MailsResultAct;
  public static Action<MailData> MailCreatedAct;
  public static Action<MailData> MailUpdatedAct;
  public static Action<IdMessage> MailDeletedAct;
  public static Action<MailData> MailReceivedAct;
  public static Action<AbstractMailDataListResponse> MailListReceivedAct;
  /// <summary>
  /// Receives each entity loaded on entering the game and each later create or update. Null means
  /// no listener.
  /// </summary>
  public static ClientCommand.entityDelegate eventhandler;
  /// <summary>
  /// Returned by the Invoker override, so Command.Invoke routes incoming messages through this
  /// object to the methods below.
  /// </summary>
  private IGameServiceMethodInvoker _Invoker = new GameClientServiceMethodInvoker();

  public ClientCommand()
  {
  }

  public override IGameServiceMethodInvoker Invoker
  {
    get
    {
      return this._Invoker;
    }
  }

  /// <summary>
  /// On success this stores the account, rule and user data. If a screen registered LoginAct, that
  /// callback decides the next step; otherwise the client enters the game at once with
  /// NetManager.character, which must already be set. On failure it hides the loading panel and
  /// offers a retry through NetManager.ResendMessage.
  /// </summary>
  public void LoginResponse(GameLoginResponse req)
  {
    if (req.Success)
    {
      NetManager.accountdata = req.Account;
      NetManager.gameruledata = req.GameRule;
      NetManager.userdata = req.User;
      // Reads req.Account and req.GameRule, so both must be non-null on success.
      Debug.Log(string.Format("今日充值:{0},本月充值:{1},防沉迷规则:{2}", req.Account.PayMoneyOfDay, req.Account.PayMoneyOfMonth, req.GameRule.AddictionCategory));
      NetManager.ClearCurrentMessage();
      if (ClientCommand.LoginAct != null)
      {
        ClientCommand.LoginAct(req);
      }
      else
      {
        EnterGameRequest enterGameRequest = new EnterGameRequest();
        enterGameRequest.Id = NetManager.character.Id;
        NetManager.Session.EnterGame(enterGameRequest);
      }
    }
    else
    {
      TcpLoadingPanel.GetInstance().Show(false);
      NoticePanel.GetInstance().Refresh("login失败,是否重试?", true, NetManager.ResendMessage, false, false, null);
    }
  }

  /// <summary>
  /// ClearCurrentMessage runs here before the success check, whereas LoginResponse calls it only on
  /// success.
  /// </summary>
  public void EnterGameResponse(EnterGameResponse req)
  {
    NetManager.ClearCurrentMessage();
    if (req.Success)
    {
      Debug.Log(string.Format("进入游戏{0},存储数据{1}条，未读邮件{2}", req.CharacterId, req.GameEntities.Count, req.UnreadMailCount));
      if (CharacterListPanel.GetInstance().transform)
        CharacterListPanel.GetInstance().Show(false);
      // Each entity goes to eventhandler before gameEntities is rebuilt, so a handler that reads
      // gameEntities still sees the previous contents.
      IEnumerator<GameEntityData> enumerator = req.GameEntities.GetEnumerator();
      try
      {
        while (enumerator.MoveNext())
        {
          GameEntityData current = enumerator.Current;
          if (ClientCommand.eventhandler != null)
            ClientCommand.eventhandler(current);
        }
      }
      finally
      {
        enumerator.Dispose();
      }
      // ToDictionary throws ArgumentException if two entities share a Name. That would stop the
      // rest of this method, including EnterGameAct and NetManager.Login.
      ClientCommand.gameEntities = req.GameEntities.ToDictionary<GameEntityData, string>(p => p.Name);
      // The red dot is set only when unread mail exists: a count of 0 gives false, and 3 gives
      // true.
      MainMenu.GetInstance().mailRedPoint = req.UnreadMailCount > 0;
      if (ClientCommand.EnterGameAct != null)
        ClientCommand.EnterGameAct();
      NetManager.Login();
    }
    else
      NoticePanel.GetInstance().Refresh(req.ErrMsg, false, null, false, false, null);
  }

  /// <summary>
  /// A created character is stored and entered at once through the Session set by Command.Bind, so
  /// Bind must have run before this reply arrives.
  /// </summary>
  public void NewCharacterResponse(NewCharacterResponse req)
  {
    if (req.Success)
    {
      NetManager.character = req.Character;
      Debug.Log(string.Format("角色创建成功{0}", req.Character.Id));
      EnterGameRequest enterRequest = new EnterGameRequest();
      enterRequest.Id = req.Character.Id;
      this.Session.EnterGame(enterRequest);
      NetManager.ClearCurrentMessage();
    }
    else
    {
      TcpLoadingPanel.GetInstance().Show(false);
      NoticePanel.GetInstance().Refresh("角色创建失败,是否重试?", true, NetManager.ResendMessage, false, false, null);
    }
  }

  public void ShowError(GameErrorRequest req)
  {
    Debug.LogError("服务返回错误信息:" + req.Message);
    UIManager.GetInstance().Notice(string.Format("错误:{0}", req.Message), 1);
  }

  public void GameEntityCreated(GameEntityData req)
  {
    Debug.Log(string.Format("字段创建成功{0}", req.Name));
    // Indexer assignment adds a new Name or replaces an existing one, so a create for an already
    // cached name acts like an update.
    ClientCommand.gameEntities[req.Name] = req;
    if (ClientCommand.eventhandler != null)
      ClientCommand.eventhandler(req);
    NetManager.ClearCurrentMessage();
  }

  public void GameEntityUpdated(GameEntityData req)
  {
    Debug.Log(string.Format("字段更新成功{0}", req.Name));
    ClientCommand.gameEntities[req.Name] = req;
    if (ClientCommand.eventhandler != null)
      ClientCommand.eventhandler(req);
    NetManager.ClearCurrentMessage();
  }

  public void ChangeAccountResult(ChangeAccountResponse req)
  {
    Debug.Log(string.Format("绑定帐号返回结果{0}", req.Value));
    if (req.Success)
    {
      // req.Value is stored as NetManager.Account on success and is shown as the failure text
      // otherwise.
      NetManager.Account = req.Value;
      if (ClientCommand.BindAct != null)
        ClientCommand.BindAct();
    }
    else
    {
      TcpLoadingPanel.GetInstance().Show(false);
      NoticePanel.GetInstance().Refresh("绑定失败:" + req.Value, false, null, false, false, null);
    }
    NetManager.ClearCurrentMessage();
  }

  public void Disconnect(DisconnectionRequest req)
  {
    // A timeScale of zero halts time-scaled updates in Unity until something restores it. Both
    // dialog branches confirm by calling NetManager.BacktoStart.
    Time.timeScale = 0.0f;
    NetManager.Disconnect();
    Debug.LogError("服务器主动断开:" + req.Message);
    // A null or empty server message falls back to a fixed text.
    if (req.Message != null && !req.Message.Equals(string.Empty))
      NoticePanel.GetInstance().Refresh(req.Message, false, () => NetManager.BacktoStart(), false, false, null);
    else
      NoticePanel.GetInstance().Refresh("网络连接已断开,确认后返回登录界面", false, () => NetManager.BacktoStart(), false, false, null);
  }

  public void SystemMessage(SystemMessage req)
  {
    Debug.LogWarning("系统消息" + req);
  }

  public void RollMessage(CyvaTec.Games.Entity.RollMessage req)
  {
    // Queues the same message Times times: Times 3 adds three copies, and zero or a negative value
    // adds none.
    for (int index = 0; index < req.Times; ++index)
      NetManager.RollMessageQue.Enqueue(req.Message);
    Debug.Log("跑马灯:" + req);
  }

  public void AccountUpdated(AccountData req)
  {
    NetManager.accountdata = req;
    // Unity's object truth test is false when the menu's object is gone, so the refresh is skipped
    // then.
    if (MainMenu.GetInstance().transform)
      MainMenu.GetInstance().RefreshAccount();
    Debug.Log(string.Format("基于平台今日充值:{0},本月充值:{1}", req.PayMoneyOfDay, req.PayMoneyOfMonth));
  }

  public void UserUpdated(UserData req)
  {
    NetManager.userdata = req;
    if (MainMenu.GetInstance().transform)
      MainMenu.GetInstance().RefreshAccount();
    Debug.Log(string.Format("基于游戏性今日充值:{0},本月充值:{1}", req.PayMoneyOfDay, req.PayMoneyOfMonth));
  }

  public void GetMailsResult(GetMailsResponse req)
  {
    NetManager.ClearCurrentMessage();
    if (ClientCommand.MailsResultAct == null)
      return;
    ClientCommand.MailsResultAct(req);
  }

  public void MailCreated(MailData req)
  {
    Debug.Log(string.Format("收到了邮件{0}", req.Id));
    UIManager.GetInstance().Notice("收到了新邮件!", 1);
    if (ClientCommand.MailCreatedAct != null)
      ClientCommand.MailCreatedAct(req);
    // The red dot is set and redrawn only while the main menu object exists; otherwise this early
    // return skips it.
    if (!MainMenu.GetInstance().transform)
      return;
    MainMenu.GetInstance().mailRedPoint = true;
    MainMenu.GetInstance().RefreshRedPoint();
  }

  public void MailUpdated(MailData req)
  {
    Debug.Log(string.Format("邮件更新了{0}", req.Id));
    NetManager.ClearCurrentMessage();
    if (ClientCommand.MailUpdatedAct == null)
      return;
    ClientCommand.MailUpdatedAct(req);
  }

  public void MailDeleted(IdMessage req)
  {
    Debug.Log(string.Format("邮件删除了{0}", req.Id));
    if (ClientCommand.MailDeletedAct == null)
      return;
    ClientCommand.MailDeletedAct(req);
  }

  public void MailReceived(MailData req)
  {
    Debug.Log(string.Format("邮件已领奖{0}", req.Id));
    NetManager.ClearCurrentMessage();
    if (ClientCommand.MailReceivedAct == null)
      return;
    ClientCommand.MailReceivedAct(req);
  }

  /// <summary>
  /// Only logs the count. MailListReceived, by contrast, also clears the current message and
  /// forwards to its callback.
  /// </summary>
  public void MailListDeleted(AbstractMailDataListResponse req)
  {
    Debug.Log(string.Format("有邮件被删除{0}", req.Items.Count));
  }

  public void MailListReceived(AbstractMailDataListResponse req)
  {
    Debug.Log(string.Format("邮件批量被领取{0}", req.Items.Count));
    NetManager.ClearCurrentMessage();
    if (ClientCommand.MailListReceivedAct == null)
      return;
    ClientCommand.MailListReceivedAct(req);
  }

  /// <summary>
  /// Signature of eventhandler, called once per entity.
  /// </summary>
  public delegate void entityDelegate(GameEntityData data);

  public delegate void eventDelegate();
}
