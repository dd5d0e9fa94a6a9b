/*
 * Talks to a cloud save server through form-encoded POST requests, and keeps the last save record
 * and the server configuration in one shared instance. Each request method builds a dictionary
 * with gameid, account, a Unix-second timestamp and a token. It serializes the dictionary with
 * dicTostr, shows the loading panel and posts through testHttp. Callbacks treat the literal string
 * "Error" as a transport failure. Otherwise the body is JSON whose status 0 means success, and
 * other codes are logged and shown through GetNoticeByStatus. UpdateSaveData chains AddSaveData,
 * the delete request and itself to replace an old save before uploading.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;
using System.Security.Cryptography;
using System.Text;
using DG.Tweening;
using LitJson;

public class ServerSaveData
{
    private string baseUrl = "http://saves.example/archiving/";
    private string configUrl = "http://saves.example/app/";

    /// <summary>
    /// Shared secret mixed into every token, so the server must derive the same token from the same
    /// account, key and timestamp.
    /// </summary>
    private string key = "YOUR_SECRET_KEY";
    /// <summary>
    /// Sent as the gameid field of every request.
    /// </summary>
    private string gameid = "2";
    	/// <summary>
	/// 记录每次向服务器上传存档的时间
	/// </summary>
    private float timeRecord;
    /// <summary>
    /// Last save record the server returned; ToGameArchiving overwrites it after a successful add
    /// inside UpdateSaveData, a refresh or an update.
    /// </summary>
    public GameArchiving gamearchiving = new GameArchiving();
    /// <summary>
    /// Filled by GetConfiguration when its request succeeds; every value stays 0 until then.
    /// </summary>
    public Configuration conf = new Configuration();

    private static ServerSaveData _instance;//引用自己的静态变量控制本类为单例
	
	/// <summary>
	/// Creates the instance on the first call and returns the same object afterwards, so
	/// gamearchiving and conf are shared by every caller.
	/// </summary>
	public static  ServerSaveData GetInstance()
	{
		if (_instance==null)
		{
			_instance=new ServerSaveData();
		}
		return _instance;
	}
	#region 基础方法

	/// <summary>
	/// 新增云端存档
    /// 新增失败：
    /// {"status":-2}
	/// </summary>
	public void AddSaveData(Action<string> resultAct)
    {
        string url = baseUrl + "add";

        Dictionary<string, string> dic = new Dictionary<string, string>();
        
        dic ["gameid"] = this.gameid;
        dic ["account"] = GameManager.savedata.account.saveaccount;
        dic["device"] = GameManager.deviceID;
        dic["name"] = GameManager.savedata.account.nickname;
        // The whole local save is uploaded as one field, together with the account and nickname
        // for the new record.
        dic["data"] = GameManager.savedata.GetAllSaveData();
        long time = ConvertToTimestamp();
        dic ["timestamp"] = time.ToString();
        // The token covers only account, key and timestamp, so other fields such as data are not
        // part of it.
        dic["token"] = GetMyToken(dic["account"] + key + time);

        string data = dicTostr(dic);
        HttpLoadingPanel.GetInstance().Show(true);
        testHttp.GetInstance().Post(url, data, // LoadingPanel设置为不可关闭
        result =>
        {
            // resultAct runs before the status is checked, so callers also receive error bodies
            // and must inspect status themselves.
            resultAct(result);
            if (!result.Equals("Error"))
            {
                JsonData json = JsonMapper.ToObject(result);
                if((int)json["status"] != 0)
                {
                    Debug.LogError("错误" + (int)json["status"]);
                    NoticePanel.GetInstance().Refresh(GetNoticeByStatus((int)json["status"]));
                }
                    
            }
        });

    }

	/// <summary>
	/// 向服务器发送请求获取云端存档列表
    /// 返回指定账号所有的存档列表
    /// 
    /// 账号不存在
    /// {"status":-2}
	/// </summary>
    public void LoadList(string account, Action<string> resultAct)
    {
        string url = baseUrl + "list";

        Dictionary<string, string> dic = new Dictionary<string, string>();

		dic ["gameid"] = this.gameid;
		// The account comes from the parameter rather than the current save, so any account's list
		// can be requested; no device field is sent.
		dic ["account"] = account;
        long time = ConvertToTimestamp();
        dic["timestamp"] = time.ToString();
        dic["token"] = GetMyToken(dic["account"] + key + time);

        string data = dicTostr(dic);

        HttpLoadingPanel.GetInstance().Show(true);
        testHttp.GetInstance().Post(url, data, // LoadingPanel设置为不可关闭
        result =>
        {
            resultAct(result);
            if (!result.Equals("Error"))
            {
                JsonData json = JsonMapper.ToObject(result);
                if((int)json["status"] != 0)
                {
                    Debug.LogError("错误" + (int)json["status"]);
                    NoticePanel.GetInstance().Refresh(GetNoticeByStatus((int)json["status"]));
                }
                    
            }
        });

    }

	/// <summary>
	/// 加载制定自动存档网页数据
	/// </summary>
	public void LoadSaveData(GameArchiving ga, Action<string> resultAct){
		string url = baseUrl + "data";

		Dictionary<string, string> dic = new Dictionary<string, string>();

		dic ["gameid"] = this.gameid;
		dic ["account"] = ga.Account;
        dic["device"] = GameManager.deviceID;
        // The record is chosen by the ID and account of the given GameArchiving, not by the
        // current save.
        dic["key"] = ga.ID.ToString();
        long time = ConvertToTimestamp();
        dic["timestamp"] = time.ToString();
        dic["token"] = GetMyToken(dic["account"] + key + time);

        string data = dicTostr(dic);

		HttpLoadingPanel.GetInstance().Show(true);
		testHttp.GetInstance().Post(url, data, // LoadingPanel设置为不可关闭
			result => {
				resultAct(result);
                if (!result.Equals("Error"))
                {
                    JsonData json = JsonMapper.ToObject(result);
                    if ((int)json["status"] != 0){
                        Debug.LogError("错误" + (int)json["status"]);
                        NoticePanel.GetInstance().Refresh(GetNoticeByStatus((int)json["status"]));
                    }
                        
                }
			});
	}

	/// <summary>
	/// 把当前使用的存档标记为主存档，以后的找回将从该存档读取数据
	/// </summary>
	/// <param name="resultAct">Result act.</param>
	public void Mark(Action<string> resultAct){
		string url = baseUrl + "mark";

		Dictionary<string, string> dic = new Dictionary<string, string>();

		dic ["gameid"] = this.gameid;
		dic ["account"] = GameManager.savedata.account.saveaccount;
        dic["device"] = GameManager.deviceID;
        // The current save's ID names the record to mark.
        dic["key"] = GameManager.savedata.account.saveid.ToString();
        long time = ConvertToTimestamp();
        dic["timestamp"] = time.ToString();
        dic["token"] = GetMyToken(dic["account"] + key + time);

        string data = dicTostr(dic);

		HttpLoadingPanel.GetInstance().Show(true);
		testHttp.GetInstance().Post(url, data, // LoadingPanel设置为不可关闭
			result => {
				resultAct(result);
                if (!result.Equals("Error"))
                {
                    JsonData json = JsonMapper.ToObject(result);
                    if((int)json["status"] != 0){
                        Debug.LogError("错误" + (int)json["status"]);
                        NoticePanel.GetInstance().Refresh(GetNoticeByStatus((int)json["status"]));
                    }
                        
                }
			});
	}

	public void RefreshSaveData(Action<string> resultAct){
		// Asks the server for the current save record and stores it in gamearchiving when status
		// is 0.
		string url = baseUrl + "refresh";

		Dictionary<string, string> dic = new Dictionary<string, string>();

		dic ["gameid"] = this.gameid;
		dic ["account"] = GameManager.savedata.account.saveaccount;
        dic["device"] = GameManager.deviceID;
        dic["key"] = GameManager.savedata.account.saveid.ToString();
        long time = ConvertToTimestamp();
        dic["timestamp"] = time.ToString();
        dic["token"] = GetMyToken(dic["account"] + key + time);

        string data = dicTostr(dic);

		HttpLoadingPanel.GetInstance().Show(true);
		testHttp.GetInstance().Post(url, data, // LoadingPanel设置为不可关闭
			result => {
				// resultAct runs before gamearchiving is refreshed, so a callback that reads
				// gamearchiving still sees the previous record.
				resultAct(result);
                if (!result.Equals("Error"))
                {
                    JsonData json = JsonMapper.ToObject(result);
                    if ((int)json["status"] == 0){
                        gamearchiving.ToGameArchiving(json["data"]);
                    }
                    else{
                        Debug.LogError("错误" + (int)json["status"]);
                        NoticePanel.GetInstance().Refresh(GetNoticeByStatus((int)json["status"]));
                    }
                        
                }
			});
	}

	/// <summary>
	/// 移除该记录
	/// </summary>
	/// <param name="key">Key.</param>
	public void RemoveSaveData(long key, string account){
		// Posts to remove with no callback; the result is only logged, and a nonzero status is
		// shown as a notice.
		string url = baseUrl + "remove";

		Dictionary<string, string> dic = new Dictionary<string, string>();

		dic ["gameid"] = gameid;
		dic ["account"] = account;
		dic ["key"] = key.ToString();
        long time = ConvertToTimestamp();
        dic["timestamp"] = time.ToString();
        // this.key is required because the parameter key shadows the secret field; without it the
        // save ID would go into the token.
        dic["token"] = GetMyToken(dic["account"] + this.key + time);

        string data = dicTostr(dic);

		HttpLoadingPanel.GetInstance().Show(true);
		testHttp.GetInstance().Post(url, data, // LoadingPanel设置为不可关闭
			result => {
				Debug.Log("删除存档结果" + result);
                if (!result.Equals("Error"))
                {
                    JsonData json = JsonMapper.ToObject(result);
                    if ((int)json["status"] != 0)
                    {
                        Debug.LogError("错误" + (int)json["status"]);
                        NoticePanel.GetInstance().Refresh(GetNoticeByStatus((int)json["status"]));
                    }
                }
			});
	}
	#endregion

	/// <summary>
	/// 刷新一轮存档
	/// </summary>
    public void UpdateSaveData(Action<string> resultAct)
    {
		// A positive oldsaveid means an older record must be handled before uploading; each branch
		// calls UpdateSaveData again once its request returns a body.
		if(GameManager.savedata.account.oldsaveid > 0){//如果存档属性oldsaveid被设置过那么应删除，并新建一个新存档
            // When the current save still uses the old ID, a new record is created first;
            // otherwise the old record is deleted. Example: with saveid 5 and oldsaveid 5, a new
            // record is added and its ID is passed to SetSaveID before the next pass.
            if(GameManager.savedata.account.saveid == GameManager.savedata.account.oldsaveid)
            {
                AddSaveData(result =>
                {
                    if (!result.Equals("Error"))
                    {
                        JsonData json = JsonMapper.ToObject(result);
                        if ((int)json["status"] == 0)
                        {
                            Debug.Log("新建存档结果" + json["data"].ToJson());
                            gamearchiving.ToGameArchiving(json["data"]);
                            // GetInstance() is this same singleton, so the ID comes from the
                            // gamearchiving that was just filled.
                            GameManager.savedata.SetSaveID((int)GetInstance().gamearchiving.ID);
                            UpdateSaveData(resultAct);
                        }
                        else
                        {
                            NoticePanel.GetInstance().Refresh("更新失败\n" + GetInstance().GetNoticeByStatus((int)json["status"]));
                            resultAct(result);
                        }
                    }
                    else
                    {
                        // A transport failure ends the chain: the user sees the no-internet notice
                        // and resultAct receives "Error".
                        GameManager.GetInstance().NoticeNoInternet();
                        resultAct(result);
                    }
                });
            }else
            {
                // The delete callback calls SetOldSaveID(0) and recurses on any non-"Error" body,
                // whatever its status.
                RemoveSaveData(result =>
                {
                    if(!result.Equals("Error"))
                    {
                        GameManager.savedata.SetOldSaveID(0);
                        UpdateSaveData(resultAct);
                    }
                    else
                    {
                        GameManager.GetInstance().NoticeNoInternet();
                        resultAct(result);
                    }
                }, GameManager.savedata.account.oldsaveid, GameManager.savedata.account.saveaccount);     
            }
            // Return, so that the upload below only runs from a later pass.
            return;
		}
        // Reached only when oldsaveid is 0 or less; RefreshAutoSaveTime runs before the request is
        // sent, whatever its outcome.
        GameManager.savedata.RefreshAutoSaveTime();
        string url = baseUrl + "update";

        Dictionary<string, string> dic = new Dictionary<string, string>();

		dic ["gameid"] = this.gameid;
		dic ["account"] = GameManager.savedata.account.saveaccount;
		dic ["device"] = GameManager.deviceID;
		dic ["key"] = GameManager.savedata.account.saveid.ToString();
        long time = ConvertToTimestamp();
        dic["timestamp"] = time.ToString();
        dic["token"] = GetMyToken(dic["account"] + key + time);
        dic["data"] = GameManager.savedata.GetAllSaveData();

		string data = dicTostr(dic);
        // No loading panel is shown for this request.
        if (!testHttp.GetInstance().Post(url, data, // LoadingPanel设置为不可关闭
			result =>
            {
                if (!result.Equals("Error"))
                {
                    JsonData json = JsonMapper.ToObject(result);
                    if ((int)json["status"] == 0)
                    {
                        // Time.realtimeSinceStartup counts seconds since launch, so timeRecord is
                        // not wall-clock time.
                        timeRecord = Time.realtimeSinceStartup;
                        gamearchiving.ToGameArchiving(json["data"]);
                    }
                }
                    // resultAct is called for every outcome; on success it runs after
                    // gamearchiving has been updated.
                    resultAct(result);
            })) { }
    }

    public void RemoveSaveData(Action<string> resultAct, long saveid, string account)
    {
        // Posts to the delete endpoint, unlike the callback-less overload that uses remove.
        // resultAct receives the raw body in both branches before status is read, and a nonzero
        // status is only logged.
        string url = baseUrl + "delete";

        Dictionary<string, string> dic = new Dictionary<string, string>();

        dic["gameid"] = this.gameid;
        dic["account"] = account;
        dic["key"] = saveid.ToString();
        long time = ConvertToTimestamp();
        dic["timestamp"] = time.ToString();
        dic["token"] = GetMyToken(dic["account"] + key + time);

        string data = dicTostr(dic);

        HttpLoadingPanel.GetInstance().Show(true);
        testHttp.GetInstance().Post(url, data, // LoadingPanel设置为不可关闭
            result =>
            {
                Debug.Log("删除存档结果" + result);
                if (!result.Equals("Error"))
                {
                    resultAct.Invoke(result);
                    JsonData json = JsonMapper.ToObject(result);
                    if ((int)json["status"] != 0)
                    {
                        Debug.LogError("错误" + (int)json["status"]);
                    }
                }
                else
                {
                    resultAct.Invoke(result);
                }
            });
    }

    public void ChangeAccount(Action<string> resultAct, string newaccount)
    {
        string url = baseUrl + "changeaccount";

        Dictionary<string, string> dic = new Dictionary<string, string>();

        dic["gameid"] = this.gameid;
        dic["account"] = GameManager.savedata.account.saveaccount;
        dic["device"] = GameManager.deviceID;
        dic["key"] = GameManager.savedata.account.saveid.ToString();
        long time = ConvertToTimestamp();
        dic["timestamp"] = time.ToString();
        // The token is signed with the current account, not newaccount.
        dic["token"] = GetMyToken(dic["account"] + key + time);
        // newaccount is added after the token is computed and is not part of it.
        dic["newaccount"] = newaccount;

        string data = dicTostr(dic);

        HttpLoadingPanel.GetInstance().Show(true);
        testHttp.GetInstance().Post(url, data, // LoadingPanel设置为不可关闭
			result => {
                resultAct(result);
                if (!result.Equals("Error"))
                {
                    JsonData json = JsonMapper.ToObject(result);
                    if ((int)json["status"] == 0){
                        Debug.Log("切换账号结果" + json.ToJson());
                    }
                        
                    else{
                        Debug.LogError("错误" + (int)json["status"]);
                    }
                        
                }
			});
    }

    public void GetConfiguration(string account, Action<string> resultAct)
    {
		// Uses configUrl instead of baseUrl.
		string url = configUrl + "config";

		Dictionary<string, string> dic = new Dictionary<string, string>();

        dic["gameid"] = this.gameid;
        dic["account"] = account;
        long time = ConvertToTimestamp();
        dic["timestamp"] = time.ToString();
        dic["token"] = GetMyToken(dic["account"] + key + time);

        string data = dicTostr(dic);

		HttpLoadingPanel.GetInstance().Show(true);
		
		testHttp.GetInstance().Post(url, data, // LoadingPanel设置为不可关闭
			result => {
                if (!result.Equals("Error"))
                {
                    JsonData json = JsonMapper.ToObject(result);
                    if ((int)json["status"] == 0){
                        // Each value is read through ToString and int.Parse, so both JSON numbers
                        // and numeric strings work; anything else throws FormatException inside
                        // the callback.
                        conf.TokenTimeoutSeconds = int.Parse(json["data"]["TokenTimeoutSeconds"].ToString());
                        conf.MaxArchivingLength = int.Parse(json["data"]["MaxArchivingLength"].ToString());
                        conf.SameDeviceAccessTimesThreshold = int.Parse(json["data"]["SameDeviceAccessTimesThreshold"].ToString());
                        conf.DifferentDeviceAccessTimesThreshold = int.Parse(json["data"]["DifferentDeviceAccessTimesThreshold"].ToString());
                        conf.MaxGetRankCount = int.Parse(json["data"]["MaxGetRankCount"].ToString());
                    }
                    else{
                        Debug.LogError("错误" + (int)json["status"]);
                    }
                        
                }
                // resultAct runs after conf is filled, so callbacks can read the new limits.
                resultAct(result);
			});
    }

    public string GetNoticeByStatus(int status)
    {
        // Any status without a case here returns the unknown-error text with the number appended.
        switch((GameDataCloudRequestStatus)status)
        {
            case GameDataCloudRequestStatus.AccessTimesLimit:
                return "找回次数已达上限";
            case GameDataCloudRequestStatus.DeviceError:
                return "存档已在其他设备绑定，此设备无法继续存档";
            case GameDataCloudRequestStatus.EmptyParam:
                return "参数不可为空";
            case GameDataCloudRequestStatus.InternalError:
                return "服务器异常";
            case GameDataCloudRequestStatus.InvalidAction:
                return "无效的行为";
            case GameDataCloudRequestStatus.InvalidToken:
                return "无效的token";
            case GameDataCloudRequestStatus.TokenExpired:
                return "token已过期";
            default:
                return "未知错误" + status;
        }
    }

    private static string dicTostr(Dictionary<string, string> dic)
    {
        // Joins the pairs in the dictionary's enumeration order. Example: {gameid:"2",
        // account:"a"} builds "gameid=2&account=a&", and Remove drops the trailing & to give
        // "gameid=2&account=a". An empty dictionary would make Remove(-1) throw
        // ArgumentOutOfRangeException; every caller adds fields first.
        string ret = string.Empty;
        foreach(KeyValuePair<string, string> kvp in dic)
        {
            ret += kvp.Key + "=" + kvp.Value + "&";
        }
        ret = ret.Remove(ret.Length - 1);
        return ret;
    }

    private static string GetMyToken(string str)
    {
        // The characters are sorted before hashing, so the token depends on which characters
        // appear and how often, not on their order. For example, "b1a" and "ab1" both become "1ab"
        // before MD5.
        char[] sortArray = str.ToCharArray();
        Array.Sort(sortArray);
        string sortStr = new string(sortArray);

        byte[] dataToEncrypt = Encoding.UTF8.GetBytes(sortStr);
        return Md5(dataToEncrypt, 0, dataToEncrypt.Length);
    }

    private static string Md5(byte[] data, int offset, int count)
    {
        // Returns the MD5 of count bytes starting at offset as lowercase hex; 16 hash bytes give
        // 32 characters, which matches the builder's starting capacity.
        byte[] hashData;
        using (MD5 algorithm = new MD5CryptoServiceProvider())
        {
            hashData = algorithm.ComputeHash(data, offset, count);
        }

        StringBuilder sb = new StringBuilder(32);
        foreach (byte b in hashData)
        {
            sb.Append(b.ToString("x2"));
        }
        return sb.ToString();
    }

    private static long ConvertToTimestamp()
    {
        // Counts UTC ticks since the Unix epoch. A tick is 100 ns, so dividing by 10,000,000 gives
        // whole seconds, truncated. Example: 1.5 s after the epoch is 15,000,000 ticks, which
        // gives 1.
        long ticks = TimeUtil.GetNowTime().ToUniversalTime().Ticks - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;
        long ret = ticks / 10000000;
        return ret;
    }
}

/// <summary>
/// One save record as the server returns it; ToGameArchiving overwrites the public fields in place.
/// </summary>
public class GameArchiving
{
	public System.Int64 ID;
	public System.Int64 GameID;
	public string Account;
	public string Name;
	public string Device;
	public System.DateTime CreationTime;
	public System.DateTime LastWriteTime;
	public System.DateTime LastAccessTime;
	public int SameDeviceAccessTimes;
	public int DifferentDeviceAccessTimes;

	public GameArchiving (){
	}

    private DateTime ConvertFromTimestamp(long timestamp)
    {
        // Reverses ConvertToTimestamp: it turns Unix seconds into the device's local time, so 0
        // becomes the epoch shifted into the local time zone.
        return new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds((double)timestamp).ToLocalTime();
    }

    public void ToGameArchiving(JsonData json)
    {
        // Reads the server's snake_case keys. Numeric fields go through ToString and Parse, so
        // JSON numbers or numeric strings both work, while account, name and device are cast and
        // must be JSON strings. A failure part way leaves the fields before it already
        // overwritten.
        this.ID = Int64.Parse(json["id"].ToString());
        this.GameID = Int64.Parse(json["gameid"].ToString());
        this.Account = (string)json["account"];
        this.Name = (string)json["name"];
        this.Device = (string)json["device"];
        this.CreationTime = ConvertFromTimestamp(Int64.Parse(json["creation_time"].ToString()));
        this.LastWriteTime = ConvertFromTimestamp(Int64.Parse(json["last_write_time"].ToString()));
        this.LastAccessTime = ConvertFromTimestamp(Int64.Parse(json["last_access_time"].ToString()));
        this.SameDeviceAccessTimes = int.Parse(json["same_device_access_times"].ToString());
        this.DifferentDeviceAccessTimes = int.Parse(json["diff_device_access_times"].ToString());
    }
}

public class Configuration
{
    /// <summary>
    /// Server limits loaded by GetConfiguration; the setters are internal, so code outside the
    /// assembly can only read them.
    /// </summary>
    public Configuration()
    {
    }

    // in seconds
    public int TokenTimeoutSeconds { get; internal set; }
    public int MaxArchivingLength { get; internal set; }
    public int SameDeviceAccessTimesThreshold { get; internal set; }
    public int DifferentDeviceAccessTimesThreshold { get; internal set; }
    public int MaxGetRankCount { get; internal set; }
}
