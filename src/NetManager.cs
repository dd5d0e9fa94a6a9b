/*
 * Drives the client's connection to a game server and handles its traffic on the main thread.
 * Login connects to a first endpoint and sends one login request. LoginOver reads the reply bytes,
 * disposes that connection, opens one to the endpoint named in the reply and logs in through
 * Session. Callbacks raised by the connection are pushed into locked queues that Update drains
 * each frame once Init has hooked it up, so server messages reach the bound Command and outgoing
 * requests leave one at a time. Save data is uploaded per key from namelist, and helpers turn
 * login-relative timestamps into dates and ages.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections;
using System.Collections.Generic;
using CyvaTec.Games.Runtime.Serialization.Protobuf;
using CyvaTec.Games.Framework.Networking;
using CyvaTec.Games.Entity;
using UnityEngine;
using UnityEngine.UI;
using FairyGUI;
using LitJson;

/// <summary>
/// 介面交互逻辑：接收Asmd的回调，通过定义Command对象来处理接收到的消息
/// </summary>
public class NetManager {
	/// <summary>
	/// Raw login replies: the RequestOnce callback writes them through the locked Enqueue, and
	/// Update reads them and passes each to LoginOver; Init does not clear this queue, actionQue or
	/// tempQue.
	/// </summary>
	static Queue<byte[]> bytesQue = new Queue<byte[]>();
	//回调消息
	static Queue<Message> responseQue = new Queue<Message>();
	//请求消息
	static Queue<Message> requestQue = new Queue<Message>();
	//需要同步的存档
	static List<string> requestUpload = new List<string>();
	//目前请求列表里的消息
	static Queue<Message> tempQue = new Queue<Message>();
	//主线程动作队列
	static Queue<Action> actionQue = new Queue<Action>();
	//跑马灯信息队列
	public static Queue<string> RollMessageQue = new Queue<string>();
	//目前已经发出去的消息
	static Message currentMessage = null;

    /// <summary>
    /// Reference "now" for AgeToTimeStamp and TimeStampConvertToAge, in seconds on the scale
    /// ConvertLongToDateTime uses; nothing in this file assigns it.
    /// </summary>
    public static long loginTimeStamp;
    /// <summary>
    /// GetPayMoneyOfMonth and GetPayMoneyOfDay choose between accountdata and userdata by
    /// gameruledata.AddictionCategory, so all three must be set before those are called.
    /// </summary>
    public static AccountData accountdata;
    public static UserData userdata;
    public static GameRuleData gameruledata;
    /// <summary>
    /// loginIP and loginPort are only reset here, by BacktoStart.
    /// </summary>
    public static string loginIP;
    public static ushort loginPort;
    public static int visitoryType;
    /// <summary>
    /// Recorded by Login; NewCharacterCheck consults cloud saves only when this is WX.
    /// </summary>
    public static LoginType logintype;
    /// <summary>
    /// Set from the login reply in LoginOver and emptied by BacktoStart; IsLogin needs it to be
    /// non-empty.
    /// </summary>
    public static string Account;
    /// <summary>
    /// Arguments of the last Login call, kept so ReconnectServer can repeat it and so GetLoginBirth
    /// and GetLoginAge can read BirthTimestamp.
    /// </summary>
    static EndpointData currentEndPointData;
    static LoginRequest currentRequest;

    /// <summary>
    /// 发送、接收消息的连接对象
    /// </summary>
    public static Connection connection;
    /// <summary>
    /// 消息处理者
    /// </summary>
    static Command command;

    public static CharacterData character;
    /// <summary>
    /// Set by EnQueRequest and consumed by Update only in the branch where a message is already in
    /// flight.
    /// </summary>
    static bool newMessage = false;
    static bool _isLogin = false;

    /// <summary>
    /// True when visitoryType is zero or more, or when the saved uid is not "0"; visitoryType -1
    /// together with uid "0" gives false.
    /// </summary>
    public static bool OpenVistorLogin() {
        return visitoryType >= 0 || GameManager.savedata.account.uid != "0";
    }

    /// <summary>
    /// 初始化网络对象并清空各消息队列
    /// </summary>
    public static void Init() {
        // Update runs only through this hook, so nothing queued is processed until Init has run.
        GameObject obj = new GameObject("net");
        MonoComponent mono = obj.AddComponent<MonoComponent>();
        mono.OnUpdate = Update;
        responseQue.Clear();
        requestQue.Clear();
		requestUpload.Clear();
		RollMessageQue.Clear();
        currentMessage = null;
    }

    /// <summary>
    /// 一个能访问服务器远程接口的引用，用于向服务器发起登录等远程操作
    /// </summary>
    public static IGameServerService Session {
        // Assigned in LoginOver once the game endpoint connects; until then it is null, which
        // upLoadData and updateData check for.
        get;
        private set;
    }

    /// <summary>
    /// 登录成功
    /// </summary>
    public static void Login() {
        _isLogin = true;
        // Undoes the pause that IsDisconnected applies by setting timeScale to 0.
        Time.timeScale = 1f;
    }

    /// <summary>
    /// 已登录
    /// </summary>
    /// <returns></returns>
    public static bool IsLogin() {
        bool temp = Account != null && !Account.Equals(string.Empty);
        return temp && _isLogin;
    }

    /// <summary>
    /// 是否有需要发出去的消息
    /// </summary>
    /// <returns></returns>
    public static bool HasMessageToRequest() {
        // Counts the in-flight currentMessage as well as the queued requests.
        return requestQue.Count > 0 || currentMessage != null;
    }

    /// <summary>
    /// 断线
    /// </summary>
    public static void Disconnect() {
        // Pending uploads and queued requests are dropped before the socket is closed; connection
        // must be non-null, which BacktoStart checks.
        _isLogin = false;
        currentMessage = null;
        requestUpload.Clear();
        requestQue.Clear();
        connection.DisConnect();
    }

    /// <summary>
    /// 入队需要发送的消息
    /// </summary>
    /// <param name="msg"></param>
    public static void EnQueRequest(Message msg) {
        // Lets Update take its resend branch when a message is already in flight.
        requestQue.Enqueue(msg);
        newMessage = true;
    }

	/// <summary>
	/// 超时
	/// </summary>
	public static void TimeOut() {
        Debug.Log("超时");
        // When the socket is down, IsDisconnected shows its own reconnect prompt, so the timeout
        // prompt is skipped; otherwise the user chooses between ResendMessage and BacktoStart.
        if (IsDisconnected(true))
            return;
        //发送超时
        NoticePanel.GetInstance().Refresh("连接超时,是否重试?",
            true, ResendMessage, false,false, BacktoStart);

	}
    /// <summary>
    /// loading界面强制关闭 清空当前消息
    /// </summary>
	public static void ClearCurrentMessage() {
		// Frees the single in-flight slot so Update can send the next queued request; the dropped
		// message is not resent.
		currentMessage = null;
		TcpLoadingPanel.GetInstance().Show(false);
	}

    /// <summary>
    /// 重发最后一次消息
    /// </summary>
	public static void ResendMessage() {
        if (currentMessage == null)
            return;
        TcpLoadingPanel.GetInstance().Show(true);
		// Sends the same Message object again and leaves requestQue untouched.
		connection.SendMessage(currentMessage);
        Debug.Log(string.Format("当前消息{0}总共消息数：{1}", currentMessage.Method, requestQue.Count));
    }

	/// <summary>
	/// 重新连接至游戏服，发送还没有发出的消息
	/// </summary>
	public static void ReconnectServer() {
        // The in-flight message goes into tempQue first and the queued ones follow, so the
        // original send order is kept.
        if (currentMessage != null) { 
		    tempQue.Enqueue(currentMessage);
        }
		while (requestQue.Count > 0) {
            tempQue.Enqueue(requestQue.Dequeue());
        }
		// Both are emptied so that Update sends nothing over the new connection until EnterGameAct
		// moves tempQue back into requestQue.
		currentMessage = null;
		requestQue.Clear();
        // Repeats the last Login with its saved arguments; if Login never ran they are null and
        // Login throws ArgumentNullException.
        Login(currentEndPointData, currentRequest, command,logintype);
        Debug.Log("重连前需要重发的消息数：" + tempQue.Count);
        //等首次入口结束 重新塞入消息
        ClientCommand.EnterGameAct = () => {
            Debug.Log("断线后需要重发的消息数：" + tempQue.Count);
            while (tempQue.Count > 0) {
                requestQue.Enqueue(tempQue.Dequeue());
            }
        };
	}

    public static void BacktoStart() {
        Debug.Log("返回登录界面");
        // Frees unused assets and forces a collection before the session and UI are torn down and
        // scene 0 is loaded.
        Resources.UnloadUnusedAssets();
        GC.Collect();
        Time.timeScale = 1f;
        // Disconnect dereferences connection, so it is skipped when no Login has created one.
        if (connection != null) {
            Disconnect();
        }
        // With Account empty and _isLogin false, IsLogin returns false from here on.
        loginIP = string.Empty;
        loginPort = 0;
        Account = string.Empty;
        _isLogin = false;
        Guide01.DisposeSelf();
        Guide02.DisposeSelf();
        Guide03.DisposeSelf();
        GuideArena.DisposeSelf();
        GuideCountry.DisposeSelf();
        GuideCountryFight.DisposeSelf();
        GuideDaily.DisposeSelf();
        GuideSpecial.DisposeSelf();
        GuideTreasure.DisposeSelf();
        foreach (ControlUITVG i in UIControlG.controlList) {
            if (i.Gpanel != null)
                i.Gpanel.Dispose();
        }
        UIManager.GetInstance().Dispose();
        UIPackage.RemoveAllPackages();
        // Removes every child of the FairyGUI root and disposes it, as the final true argument
        // requests.
        GRoot.inst.RemoveChildren(0, GRoot.inst.GetChildren().Length, true);
        BattleManager.Dispose();
        ShowAllRewardManager.GetInstance().Dispose();
        // BattlePanel is disposed only while a load name is set; clearing the name afterwards
        // reopens the gate that Update checks before it sends.
        if (LoadingPanel.GetInstance().loadname != string.Empty){
            BattlePanel.GetInstance().Dispose();
            LoadingPanel.GetInstance().loadname = string.Empty;
        }
        RollMessagePanel.GetInstance().Dispose();
        UIControlG.GetInstance().Dispose();
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
    }

    /// <summary>
    /// 客户端网络已断开
    /// </summary>
    /// <returns></returns>
    public static bool IsDisconnected(bool act = true) {
        // A missing socket counts as disconnected. With act set, the game is paused only when
        // timeScale is exactly 1, and the user is offered a reconnect or a return to the start.
        bool disconnect = connection.socket == null || !connection.socket.Connected;
        if (act && disconnect) {
            if (Time.timeScale == 1f)
                Time.timeScale = 0f;
            NoticePanel.GetInstance().Refresh("连接已断开,是否重新连接?",
                true, () => {
                    ReconnectServer();
                }, false,false, BacktoStart);
        }
        return disconnect;
    }

    /// <summary>
    /// 消息队列不为空时，每帧种执行一直，根据消息类型调用绑定的事件来响应它们
    /// </summary>
    static void Update() {
        // Order within a frame: all login replies, then one pending upload if no responses are
        // waiting, then every server response, then at most one send, then at most one main-thread
        // action.
        while (bytesQue.Count > 0) {
            LoginOver(Dequeue(bytesQue));
        }
        // Uploads run only on frames with no pending responses, and CheckUploadList sends at most
        // one per call.
        if (responseQue.Count == 0)
            CheckUploadList();
        while (responseQue.Count > 0) {
            command.Invoke(Dequeue(responseQue));
        }
        // Nothing is sent while LoadingPanel has a load name set.
        if (LoadingPanel.GetInstance().loadname == string.Empty) {
            if (currentMessage == null) {
                if (requestQue.Count > 0) {
                    TcpLoadingPanel.GetInstance().Show(true);
                    // Only one request is in flight at a time: the next is taken only when
                    // currentMessage is null, and Connection_MessageSended sets it again once the
                    // send completes.
                    currentMessage = requestQue.Dequeue();
                    connection.SendMessage(currentMessage);
                }
            } else if (newMessage) {
                newMessage = false;
                // Checked quietly, without the prompt; when this reports the socket down,
                // currentMessage is sent again.
                if (IsDisconnected(false)) {
                    //loading图检查
                    TcpLoadingPanel.GetInstance().Show(true);
                    connection.SendMessage(currentMessage);
                }
            }
        }
        //主线程操作
        if (actionQue.Count > 0) {
            // Only one action runs per frame, so a burst of connection callbacks is spread over
            // several frames.
            Dequeue(actionQue).Invoke();
        }
    }

    private static void Enqueue<T>(Queue<T> que, T item) {
        // Locks on the queue object itself, the same object Dequeue locks; Update reads Count
        // outside the lock.
        lock (que) {
            que.Enqueue(item);
        }
    }

    private static T Dequeue<T>(Queue<T> que) {
        lock (que) {
            // Throws InvalidOperationException on an empty queue, so every caller checks Count
            // first.
            return que.Dequeue();
        }
    }


    /// <summary>
    /// 从服务器获取到的消息，写成回调到队列中等待执行
    /// </summary>
    /// <param name="e"></param>
    private static void Connection_MessageReceived(Message e) {
        // Queued through the locked helper so that Update can hand it to Command.Invoke on the
        // main thread.
        Enqueue(responseQue, e);
    }
    /// <summary>
    /// 消息发出后记录为当前消息
    /// </summary>
    /// <param name="e"></param>
    private static void Connection_MessageSended(Message e) {
        // Marks the sent message as in flight, which blocks Update from sending another.
        currentMessage = e;
    }
    /// <summary>
    /// 服务器断开连接
    /// </summary>
    /// <param name="sender"></param>
    private static void Connection_Disconnected(object sender) {
        Debug.Log("服务器断开连接");
        Connection connection = (Connection)sender;
        // Held reconnect messages are discarded. TimeOut then finds the socket down and shows the
        // reconnect prompt.
        tempQue.Clear();
		//loading图检查
		TcpLoadingPanel.GetInstance().Show(false);
		TimeOut();
	}

	/// <summary>
	/// The first stage of login. State is stored before connecting so that ReconnectServer can
	/// repeat the call. The connect callback is moved onto the main thread through actionQue, and
	/// the reply to the single login request lands in bytesQue, where Update passes it to
	/// LoginOver.
	/// </summary>
	public static void Login(EndpointData endpoint, LoginRequest request, Command cm, LoginType type) {
		#region 连接公共节点
		// Arguments are checked before any shared state changes.
		if (endpoint == null) throw new System.ArgumentNullException("endpoint");
		if (request == null) throw new System.ArgumentNullException("request");
		if (cm == null) throw new System.ArgumentNullException("command");
        logintype = type;
		command = cm;
        currentEndPointData = endpoint;
		currentRequest = request;
		// Replaces the shared connection; the previous one is not disposed here.
		connection = new Connection(endpoint);
		try {
			//loading图检查
			HttpLoadingPanel.GetInstance().Show(true);
			connection.Connect((asyn) => {
				Enqueue(actionQue, () => {
					//成功
					if (connection.IsConnected()) {
						Debug.Log("登录初始节点");
						connection.RequestOnce(request, (bytes) => {
							Enqueue(bytesQue, bytes);
						});
						connection.Start();
					}
					else if(!connection.isDisposed) {
						ConnectFailed();
					}
				});
			});

		} catch (Exception e) {
			ConnectFailed();
			UnityEngine.Debug.LogError("连接失败" + e.Message);
		}
		#endregion

	}
	private static void LoginOver (byte[] bytes) {
		//loading图检查
		HttpLoadingPanel.GetInstance().Show(false);
		LoginResponse response = ProtoSerializer.Deserialize<LoginResponse>(bytes);
		#region 连接游戏服节点
		//没有连上公共节点
		if (response.ErrCode != LoginStatusCode.OK) {
            connection.Dispose();
            if (IsLogin()) {
                TimeOut(); 
            }
            else {
                // Concatenating with string.Empty turns a null ErrMsg into an empty string.
                string msg = string.Empty + response.ErrMsg;
                if (response.ErrCode == LoginStatusCode.NotOpen){
                    msg = "服务器维护中";

                }else if(response.ErrCode == LoginStatusCode.Forbidden){
                    msg = "该帐号已被封禁";
                }
                NoticePanel.GetInstance().Refresh(msg);
            }
			Debug.LogError("获取登录节点失败" + response.ErrCode);
			return;
		}
        // Account is set before the second connection exists, so IsLogin's account check can
        // already pass during this stage.
        Account = response.GameLoginRequest.Authorization.Account;
		//公共节点连接关闭
		connection.Dispose();
		connection = new Connection(response.Endpoint);
		try {
			//loading图检查
			HttpLoadingPanel.GetInstance().Show(true);
			connection.Connect((asyn) => {
				Enqueue(actionQue, () => {
					//成功
					if (connection.IsConnected()) {
						Debug.Log("登录正式节点");
						//loading图检查
						HttpLoadingPanel.GetInstance().Show(false);
						// Handlers are attached before Start so that no traffic is missed.
						connection.MessageReceived = Connection_MessageReceived;
						connection.MessageSended = Connection_MessageSended;
						//断开连接在socket线程上回调，交给主线程动作队列
						connection.Disconnected = (sender) => Enqueue(actionQue, () => Connection_Disconnected(sender));
						
						connection.Start();
						//正式登录
						Session = new GameServerServiceProxy(connection);
						Bind(command);
						Session.Login(response.GameLoginRequest);
					}
					else if (!connection.isDisposed) {
						ConnectFailed();
					}
				});
			});

		}
		catch (Exception e) {
			ConnectFailed();
			UnityEngine.Debug.LogError("正式登录失败" + e.Message);
		}
		#endregion
	}
	/// <summary>
	/// A failed connect after login is routed to the timeout prompt; before login it shows a notice
	/// and disposes the connection.
	/// </summary>
	private static void ConnectFailed() {
        //loading图检查
        HttpLoadingPanel.GetInstance().Show(false);
        
        if (IsLogin()) {
            TimeOut();
        }
        else {
            NoticePanel.GetInstance().Refresh("网络连接失败");
            connection.Dispose();
        }
	}

    public static DateTime GetLoginBirth() {
        // Reads currentRequest from the last Login, which must have run.
        return ConvertLongToDateTime(currentRequest.BirthTimestamp);
    }
    public static int GetLoginAge() {
        return TimeStampConvertToAge(currentRequest.BirthTimestamp);
    }

    //server
    //所有的存档key
    public static string[] namelist = new string[]
    {
"Account",
"Chest",   
"Country",    
"CountryFight",
"CountryFightRecord", 
"CountrySpecialFight", 
"CountryMission",  
 "DailyLevel", 
"DailyScene",  
  "DailyTaskProgress",     
"DailyTask",  
 "Equip",   
"EquipPiece",   
"Hero",   
"HeroPiece",  
 "Level",     
"LuckDraw" ,
"Mapscene",
"Metiarial",   
"Mystery",    
"PayStrList",   
"RankShop",    
"SpecialHero",   
"Train",
    };

    public static void NewCharacterCheck() {
        // The cloud save list is fetched only for WX logins with at most one hero; every other
        // case goes straight to NewCharacter.
        if (logintype == LoginType.WX && GameManager.savedata.herolist.Count <= 1) {
            ServerSaveData.GetInstance().LoadList(Account,result=>{
                // The literal "Error" marks a failed request; the else branch then creates a
                // character from local logic.
                if (!result.Equals("Error")) {
                    JsonData json_result = JsonMapper.ToObject(result);
                    //成功
                    if ((int)json_result["status"] == 0) {
                        List<SaveListIcon> iconList = new List<SaveListIcon>();
                        // No cloud saves means the character is named by NewCharacter's local
                        // rules.
                        if (json_result["data"].Count == 0) {
                            Debug.Log("帐号" + Account + "没有存档");
                            NewCharacter();
                        }
                        else {
                            for (int i = 0; i < json_result["data"].Count; i++) {
                                SaveListIcon icon = new SaveListIcon();
                                iconList.Add(icon);
                                GameArchiving temp = new GameArchiving();
                                temp.ToGameArchiving(json_result["data"][i]);
                                icon.gamearchiving = temp;
                            }
                            //按最后登录时间进行排序
                            iconList.Sort(new SaveListIconComparor());
                            Debug.Log("即将使用最近的存档作为创角" + iconList[0].gamearchiving.ID);
                            //后台请求存档数据
                            ServerSaveData.GetInstance().LoadSaveData(iconList[0].gamearchiving, result2 => {
                                if (!result2.Equals("Error")) {
                                    json_result = JsonMapper.ToObject(result2);
                                    //成功
                                    if ((int)json_result["status"] == 0) {

                                        // data.data holds JSON text, which is parsed a second time
                                        // into the save object.
                                        JsonData data = json_result["data"]["data"];
                                        JsonData json = JsonMapper.ToObject((data).ToString());
                                        if (GameManager.savedata.RestoreSave(json)) {

                            // Every restored training entry gets a fixed start time, written as a
                            // string, before the character is created.
                            for (int i = 0; i < GameManager.savedata.trainsaves.Count; i++) {
                                GameManager.savedata.trainsaves[i].traintime = new DateTime(2020, 1, 1).ToString();
                            }

                                            StartPanel.GetInstance().bindingSaveData = iconList[0].gamearchiving;
                                            // The Account entry is itself JSON text, parsed again
                                            // to read NickName.
                                            JsonData acceptdata = JsonMapper.ToObject((json["Account"]).ToString());
                                            NewCharacter((acceptdata["NickName"]).ToString());
                                        }
                                        else {
                                            Debug.Log("存档解析异常，按新角色逻辑处理");
                                            NewCharacter();
                                        }
                                        
                                    }

                                    else {
                                        NoticePanel.GetInstance().Refresh("网络连接失败");
                                    }
                                }
                                else {
                                    NoticePanel.GetInstance().Refresh("网络连接失败");
                                }
                                
                            });
                        }
                        
                    }
                    //失败
                    else {
                        NoticePanel.GetInstance().Refresh("网络连接失败");
                    }
                }
                else {
                    //断网走本地
                    NewCharacter();
                }
                
            });
        }
        else {
            NewCharacter();
        }
    }
    /// <summary>
    /// A non-empty nickname is sent at once. Otherwise more than two local heroes means the saved
    /// nickname is reused. Failing both, NamePanel asks for a name and sends on overAct. Session
    /// must already be set.
    /// </summary>
    private static void NewCharacter(string nickname="") {
        if(nickname != string.Empty){
            Debug.Log("使用云存档创建新角色");
            NewCharacterRequest request = new NewCharacterRequest();
            request.Name = nickname;
            Session.NewCharacter(request);
        }
        else if (HasOldData()) {
            Debug.Log("使用旧存档名字创建新角色");
            NewCharacterRequest request = new NewCharacterRequest();
            request.Name = GameManager.savedata.account.nickname;
            Session.NewCharacter(request);
        } else {
            Debug.Log("使用自定义名字创建新角色");
            NamePanel.GetInstance().Show(true);
            // Replaces any earlier overAct, so only the latest request is sent.
            NamePanel.GetInstance().overAct = () => {
                NewCharacterRequest request = new NewCharacterRequest();
                request.Name = GameManager.savedata.account.nickname;
                Session.NewCharacter(request);
            };
        }
    }


    /// <summary>
    /// 检查本地数据是否在Asmd中都有备份，用于在开始界面检查
    /// </summary>
    /// <returns></returns>
    public static bool checkDataFull() {
        // Returns false if any key is missing from gameEntities, if its content does not parse, or
        // if the Account content serializes back to an empty string; every key is still visited.
        bool IsFull = true;
        foreach (string n in namelist) {
            if (!ClientCommand.gameEntities.ContainsKey(n)) {
                IsFull = false;
                continue;
            }
            try {
                JsonData temp = JsonMapper.ToObject(ClientCommand.gameEntities[n].Content);        
                if (n == "Account"&&temp.ToJson().Equals(string.Empty)) {
                    IsFull = false;
                }
            }
            catch (Exception) {
                IsFull = false;
                continue;
            }
        }
        return IsFull;
    }
    /// <summary>
    /// 判断老玩家过去没有对名字系统的定义
    /// </summary>
    /// <returns></returns>
    static bool HasOldData() {
        // Three or more heroes count as old data; two or fewer do not.
        if (GameManager.savedata.herolist.Count <= 2)
            return false;
        return true;
    }
    /// <summary>
    /// 获取存档全集,存储在asmd中时用
    /// </summary>
    /// <returns></returns>
    public static JsonData GetAllSaveData() {
        JsonData alldata = new JsonData();
        foreach (string n in namelist) {
            if (ClientCommand.gameEntities.ContainsKey(n)) {
                // These three keys are stored as raw content strings and all others as parsed
                // JSON.
                if (n == "Account" || n == "Country" || n == "DailyTaskProgress")
                    alldata[n] = (JsonData)ClientCommand.gameEntities[n].Content;
                else
                    alldata[n] = JsonMapper.ToObject(ClientCommand.gameEntities[n].Content);
            } else {
                // A missing key gets an empty JSON array.
                JsonData temp = new JsonData("");
                temp.SetJsonType(JsonType.Array);
                alldata[n] = temp;
            }
        }
        return alldata;
    }
    /// <summary>
    /// 上传或者更新所有存档
    /// </summary>
    public static void upLoadOrUpdateAllData() {
        // Sends at once, bypassing the requestUpload queue: keys the server already holds are
        // updated and the rest are created.
        foreach (string n in namelist) {
            if (ClientCommand.gameEntities.ContainsKey(n)) {
                updateData(n);
            }
            else {
                upLoadData(n);
            }
        }
    }

    /// <summary>
    /// 放到队列中 统一上传 不然登录时断线全乱套了
    /// </summary>
    /// <param name="name"></param>
    public static void autoUploadData(string name) {
        Debug.Log("存档需求" + name);
        // Duplicate names are dropped, so a key queued many times is uploaded once per drain.
        if(!requestUpload.Contains(name))
            requestUpload.Add(name);
    }

    /// <summary>
    /// 从上传列表头次 上传
    /// </summary>
    private static void CheckUploadList() {
        if (requestUpload.Count > 0) {
            // Takes requests first in, first out, one per call.
            string name = requestUpload[0];
            requestUpload.RemoveAt(0);
            // An entity the server already holds is updated. For a new one, the timers of six keys
            // are pushed into the past before it is created; other keys are uploaded unchanged.
            if (ClientCommand.gameEntities.ContainsKey(name)) {
                Debug.Log("更新存档" + name);
                updateData(name);
            }
            else {
                switch (name) {
                    case "Train":
                        //CD满
                        Debug.Log("将训练场时间快速结束");
                      for (int i = 0; i < GameManager.savedata.trainsaves.Count; i++) {
                          GameManager.savedata.trainsaves[i].traintime = new DateTime(2000, 1, 1).ToString();
                      }
                        break;
                    case "Account":
                        //CD回复
                        Debug.Log("帐号时间重置");
                        GameManager.savedata.account.powerRecoverBeginTime = new DateTime(2000,1,1);
                        GameManager.savedata.account.powerRecoverTime = new DateTime(2000, 1, 1);
                        break;
                    case "Country":
                        //功能时间重置
                        Debug.Log("主公府时间重置");
                        if (GameManager.savedata.countrysave != null) {
                            GameManager.savedata.countrysave.cityRefreshTime = DateTime.MinValue;
                            GameManager.savedata.countrysave.cityRefreshMineTime = DateTime.MinValue;
                            GameManager.savedata.countrysave.cityRefreshTime = DateTime.MinValue;
                            GameManager.savedata.countrysave.lastAiFightTime = DateTime.MinValue;
                        }
                        break;
                    case "CountryMission":
                        //功能时间重置
                        Debug.Log("主公府任务重置");
                        for (int i = 0; i < GameManager.savedata.countrymissionsaves.Count; i++) {
                            GameManager.savedata.countrymissionsaves[i].beginTime = DateTime.MinValue;
                        }
                        break;
                    case "CountryFight":
                        //功能时间重置
                        Debug.Log("主公府战斗重置");
                        for (int i = 0; i < GameManager.savedata.countryfightsaves.Count; i++) {
                            GameManager.savedata.countryfightsaves[i].coinGetTime =
                                GameManager.savedata.countryfightsaves[i].powerGetTime= DateTime.MinValue;
                        }
                        break;
                    case "DailyTask":
                        //功能时间重置
                        Debug.Log("每日任务重置");
                        for (int i = 0; i < GameManager.savedata.dailytasksaves.Count; i++) {
                            GameManager.savedata.dailytasksaves[i].begintime= DateTime.MinValue;
                        }
                        break;
                }
                Debug.Log("上传存档" + name);
                upLoadData(name);
            }
        }
    }
    private static void upLoadData(string name) {
        if (Session != null) {
            GameEntityData data = new GameEntityData();
            data.Name = name;
            // The content is the current local save JSON for the key, sent as a new entity.
            data.Content = GameManager.savedata.GetJsonByName(name);
            Session.GameEntityCreated(data);
        }
        else {
            Debug.LogWarning("还没初始化就收到了发消息指令");
        }
    }
    private static void updateData(string name) {
        if (Session != null) {
            // gameEntities must hold name, or the indexer throws KeyNotFoundException; every
            // caller checks ContainsKey first.
            GameEntityData data = ClientCommand.gameEntities[name];
            data.Content = GameManager.savedata.GetJsonByName(name);
            Session.GameEntityUpdated(data);
        }
        else {
            Debug.LogWarning("还没初始化就收到了发消息指令");
        }
    }


    /// <summary>
    /// 绑定Command对象，该对象会处理所有接收到的消息
    /// </summary>
    /// <param name="command"></param>
    public static void Bind(Command command) {
        // Session must already be set, because it is passed to command.Bind.
        if (command == null) throw new ArgumentNullException("command");
            command.Bind(Session);
            NetManager.command = command;
    }
    public static int GetPayMoneyOfMonth() {
        // Account mode reads from accountdata; every other category reads from userdata.
        switch (gameruledata.AddictionCategory) {
            case GameAddictionCategory.Account:
                return accountdata.PayMoneyOfMonth;
            default:
                return userdata.PayMoneyOfMonth;
        }
    }
    public static int GetPayMoneyOfDay() {
        switch (gameruledata.AddictionCategory) {
            case GameAddictionCategory.Account:
                return accountdata.PayMoneyOfDay;
            default:
                return userdata.PayMoneyOfDay;
        }
    }

    /// <summary>
    /// 几年前的时间戳
    /// </summary>
    /// <returns></returns>
    public static long AgeToTimeStamp(int age) {
        // 31536000 seconds is 365 days. For age 18 the threshold is 567,648,000, and a smaller
        // loginTimeStamp returns 0. Otherwise the result is the login day at midnight moved back
        // 18 calendar years, in seconds.
        if (loginTimeStamp < age * 31536000L)
            return 0;
        DateTime date = ConvertLongToDateTime(loginTimeStamp);
        DateTime target = date.Date.AddYears(-age);
        return ConvertDateTimeToLong(target);
    }
    public static DateTime ConvertLongToDateTime(long timeStamp) {
        // Timestamp 0 maps to eight hours after midnight on the epoch day, and 3600 maps to one
        // hour later.
        DateTime startTime = new DateTime(1970, 1, 1, 8, 0, 0, 0);
        return startTime.AddSeconds(timeStamp);
    }

    public static long ConvertDateTimeToLong(DateTime time) {
        DateTime start = new DateTime(1970, 1, 1, 8, 0, 0, 0);
        TimeSpan tspan = time - start;
        // The cast truncates fractional seconds, so the result is the inverse of
        // ConvertLongToDateTime to the whole second.
        return (long)tspan.TotalSeconds;
    }
    public static int TimeStampConvertToAge(long birth) {
        // Counts whole 365-day periods and ignores leap days: a gap of 567,648,000 seconds gives
        // 18, and one second less gives 17.
        return (int)((loginTimeStamp - birth) / 31536000L);
    }
}
public class MessageRecord {
    public bool issend;
    public int message;
}
