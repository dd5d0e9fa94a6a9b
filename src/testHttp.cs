/*
 * Sends HTTP GET and POST requests, and looks up or creates a player account on a game server.
 * Requests complete on background threads, where GetResponseCallback puts the body, or "Error" on
 * any failure, in a locked queue. Update drains that queue and runs each caller's action on the
 * main thread. Update is driven by a component that Init attaches to the Main Camera object, so
 * Init must run before any response is delivered. The account calls sign their query with an MD5
 * of the parameters, a timestamp and key.
 */
using GSDKUnityLib;
using LitJson;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
/// <summary>
/// Carries one request and its callback through the async response; html holds the body or "Error".
/// </summary>
internal struct HttpGetStringQueueInfo
{
	public WebRequest request;
	public Action<string> action;
	public string html;
	public HttpGetStringQueueInfo(WebRequest request, Action<string> action)
	{
		this.action = action;
		this.request = request;
		this.html = string.Empty;
	}
}
public class testHttp
{
	private MonoComponent mono;
	/// <summary>
	/// Shared between network callback threads and Update, so every access locks it.
	/// </summary>
	private Queue<HttpGetStringQueueInfo> httpgetstringqueue = new Queue<HttpGetStringQueueInfo>();
	private string baseurl = "http://gateway.game.example/";
	private string key = "YOUR_SIGN_KEY";
	private static testHttp _instance;
	/// <summary>
	/// Adds the component only once; later calls do nothing while mono is set.
	/// </summary>
	public void Init()
	{
		if (this.mono == null)
		{
			this.mono = GameObject.Find("Main Camera").AddComponent<MonoComponent>();
			this.mono.OnUpdate = new Action(this.Update);
		}
	}
	public static testHttp GetInstance()
	{
		if (testHttp._instance == null)
		{
			testHttp._instance = new testHttp();
		}
		return testHttp._instance;
	}
	/// <summary>
	/// Starts an asynchronous GET with a 5000 ms timeout; the action runs later from Update with
	/// the body or "Error".
	/// </summary>
	public void Get(string url, Action<string> action)
	{
		WebRequest webRequest = WebRequest.Create(url);
		webRequest.Timeout = 5000;
		webRequest.Method = "GET";
		AsyncCallback callback = new AsyncCallback(this.GetResponseCallback);
		HttpGetStringQueueInfo state = new HttpGetStringQueueInfo(webRequest, action);
		webRequest.BeginGetResponse(callback, state);
	}
	/// <summary>
	/// Writes the UTF-8 form body synchronously before starting the async response. If writing
	/// fails, the action is still queued with "Error" and false is returned; true means only that
	/// the request was sent.
	/// </summary>
	public bool Post(string url, string param, Action<string> action)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(param);
		WebRequest webRequest = WebRequest.Create(url);
		webRequest.ContentType = "application/x-www-form-urlencoded";
		webRequest.ContentLength = bytes.Length;
		webRequest.Timeout = 5000;
		webRequest.Method = "POST";
		try
		{
			using (Stream requestStream = webRequest.GetRequestStream())
			{
				requestStream.Write(bytes, 0, bytes.Length);
				requestStream.Close();
			}
		}
		catch (Exception arg)
		{
			HttpGetStringQueueInfo item;
			item = default(HttpGetStringQueueInfo);
			item.html = "Error";
			item.action = action;
			lock (this.httpgetstringqueue)
			{
				this.httpgetstringqueue.Enqueue(item);
			}
			Debug.Log("PostToHttp try fail:" + arg);
			return false;
		}
		AsyncCallback callback = new AsyncCallback(this.GetResponseCallback);
		HttpGetStringQueueInfo state = new HttpGetStringQueueInfo(webRequest, action);
		webRequest.BeginGetResponse(callback, state);
		return true;
	}
	/// <summary>
	/// Drains the whole queue each frame, dequeuing under the lock but running each action outside
	/// it, so callbacks can start new requests without holding the lock.
	/// </summary>
	private void Update()
	{
		while (true)
		{
			HttpGetStringQueueInfo httpGetStringQueueInfo;
			int remaining;
			lock (this.httpgetstringqueue)
			{
				if (this.httpgetstringqueue.Count == 0)
				{
					break;
				}
				httpGetStringQueueInfo = this.httpgetstringqueue.Dequeue();
				remaining = this.httpgetstringqueue.Count;
			}
			// The loading panel is hidden once the last pending response has been taken.
			if (remaining == 0 && HttpLoadingPanel.GetInstance().transform != null)
			{
				HttpLoadingPanel.GetInstance().Show(false);
			}
			httpGetStringQueueInfo.action(httpGetStringQueueInfo.html);
		}
	}
	/// <summary>
	/// Runs on a network thread; AsyncState holds a boxed copy of the struct, so html is set on the
	/// local copy that is then queued.
	/// </summary>
	private void GetResponseCallback(IAsyncResult asyncResult)
	{
		HttpGetStringQueueInfo httpGetStringQueueInfo = (HttpGetStringQueueInfo)asyncResult.AsyncState;
		try
		{
			WebRequest webRequest = httpGetStringQueueInfo.request;
			using (WebResponse webResponse = webRequest.EndGetResponse(asyncResult))
			{
				Stream responseStream = webResponse.GetResponseStream();
				StreamReader streamReader = new StreamReader(responseStream, Encoding.UTF8);
				string text = streamReader.ReadToEnd();
				responseStream.Close();
				httpGetStringQueueInfo.html = text;
			}
			lock (this.httpgetstringqueue)
			{
				this.httpgetstringqueue.Enqueue(httpGetStringQueueInfo);
			}
		}
		catch (Exception ex)
		{
			httpGetStringQueueInfo.html = "Error";
			lock (this.httpgetstringqueue)
			{
				this.httpgetstringqueue.Enqueue(httpGetStringQueueInfo);
			}
			Debug.LogError("GetResponseCallback " + ex.Message);
		}
	}
	/// <summary>
	/// Seconds between time and the Unix epoch taken as local midnight, truncated to int.
	/// </summary>
	public static int ConvertDateTimeInt(DateTime time)
	{
		DateTime d = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
		return (int)(time - d).TotalSeconds;
	}
	/// <summary>
	/// Adds LongTime seconds, at 10,000,000 ticks each, to 1970-01-01 08:00, so 0 gives 08:00 that
	/// day and 3600 gives 09:00.
	/// </summary>
	public static DateTime ConvertUnixToDateTime(long LongTime)
	{
		long ticks = LongTime * 10000000L;
		DateTime d = new DateTime(1970, 1, 1, 8, 0, 0);
		long epochTicks = d.Ticks;
		long resultTicks = epochTicks + ticks;
		return new DateTime(resultTicks);
	}
	/// <summary>
	/// Lower-case hex digest, 32 characters for MD5's 16 bytes.
	/// </summary>
	public static string GetMD5Hash(string input)
	{
		MD5 md5 = MD5.Create();
		byte[] bytes = Encoding.UTF8.GetBytes(input);
		byte[] hash = md5.ComputeHash(bytes);
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 0; i < hash.Length; i++)
		{
			stringBuilder.Append(hash[i].ToString("X2"));
		}
		return stringBuilder.ToString().ToLower();
	}
	public void GetServerConfig(Action<string> backAction)
	{
		// Passes the raw body through, including the "Error" text.
		string url = this.baseurl + "api/getgameinfo?version=1.0.0&platform=" + GSDK.Instance.GSDKChannelName;
		testHttp.GetInstance().Get(url, delegate(string doc)
		{
			backAction(doc);
		});
	}
	public void GetNotice(Action<JsonData> backAction)
	{
		string url = this.baseurl + "api/getannounce?";
		testHttp.GetInstance().Get(url, delegate(string doc)
		{
			// Errors and replies whose status is false are dropped without calling backAction.
			if (doc.Equals("Error"))
			{
				return;
			}
			JsonData obj = JsonMapper.ToObject(doc);
			if ((bool)obj["status"])
			{
				backAction(obj);
			}
		});
	}
	public void GetAnnouce(Action<JsonData> backAction)
	{
		string url = this.baseurl + "api/getannouncechannel?channel=" + GSDK.Instance.GSDKChannelName;
		testHttp.GetInstance().Get(url, delegate(string doc)
		{
			if (doc.Equals("Error"))
			{
				return;
			}
			JsonData obj = JsonMapper.ToObject(doc);
			if ((bool)obj["status"])
			{
				backAction(obj);
			}
		});
	}
	/// <summary>
	/// Resolves an account id in stages. It returns the saved AccountID if it is set and not "0",
	/// and "0" on any platform other than Android. Otherwise it looks up a saved or new uid on the
	/// server and creates an account when none exists. Failed lookups never call getback.
	/// </summary>
	public void toGetAccountID(Action<string> getback)
	{
		if (GameManager.savedata.account.AccountID != null && GameManager.savedata.account.AccountID != string.Empty && GameManager.savedata.account.AccountID != "0")
		{
			getback(GameManager.savedata.account.AccountID);
			return;
		}
		if (Application.platform != RuntimePlatform.Android)
		{
			getback("0");
			return;
		}
		// The uid is saved before any request, so retries look up the same account.
		string uid = Guid.NewGuid().ToString() + string.Empty;
		if (GameManager.savedata.account.cdk_uid != null && GameManager.savedata.account.cdk_uid != string.Empty && GameManager.savedata.account.cdk_uid != "0")
		{
			uid = GameManager.savedata.account.cdk_uid;
		}
		else
		{
			GameManager.savedata.SetCdkUid(uid);
		}
		// The catch covers only issuing the request; the response handlers run later from Update.
		try
		{
			testHttp.GetInstance().getsave(uid, delegate(JsonData doc)
			{
				if ((int)doc["staut"] == 1)
				{
					string accountId = (string)doc["AccountID"];
					// "-1" is getsave's marker for no matching account.
					if (accountId == "-1")
					{
						testHttp.GetInstance().CreateNewCharacter(uid, delegate(JsonData doc1)
						{
							if ((int)doc1["staut"] == 1)
							{
								string newAccountId = (string)doc1["AccountID"];
								if (newAccountId != "-1")
								{
									GameManager.savedata.SetAccountID(newAccountId);
									getback(GameManager.savedata.account.AccountID);
								}
							}
						});
					}
					else
					{
						GameManager.savedata.SetAccountID(accountId);
						getback(GameManager.savedata.account.AccountID);
					}
				}
			});
		}
		catch (Exception ex)
		{
			Debug.LogError(ex.Message);
		}
	}
	/// <summary>
	/// Queries the account table by AccountName and answers with staut 1 and the found AccountID,
	/// or AccountID "-1" when no row matches. On an internal-network platform nothing is sent and
	/// backAction never runs.
	/// </summary>
	public void getsave(string accountName, Action<JsonData> backAction)
	{
		if (GSDK.Instance.IsInternalNetworkPlatform())
		{
			return;
		}
		JsonData returndate = new JsonData();
		returndate["staut"] = -1;
		returndate["AccountID"] = "-1";
		try
		{
			// The reply is delivered only through Update, so the queue component must exist.
			testHttp.GetInstance().Init();
			int timestamp = testHttp.ConvertDateTimeInt(TimeUtil.GetNowTime());
			JsonData jsonData = JsonMapper.ToJson(new Dictionary<string, string>
			{
				{
					"AccountName",
					accountName
				}
			});
			// The token is the MD5 of "account", the where JSON, the timestamp and key,
			// concatenated.
			string input = string.Concat(new object[]
			{
				"account",
				jsonData.ToString(),
				timestamp,
				this.key
			});
			string token = testHttp.GetMD5Hash(input);
			string url = string.Concat(new object[]
			{
				this.baseurl,
				"api/getdata1?TableName=account&Where=",
				jsonData.ToString(),
				"&time=",
				timestamp,
				"&token=",
				token
			});
			Debug.Log(" getsave url:" + url);
			HttpLoadingPanel.GetInstance().Show(true);
			testHttp.GetInstance().Get(url, delegate(string doc)
			{
				Debug.Log(" getsave doc:" + doc);
				if (doc.Equals("Error"))
				{
					backAction(doc);
					return;
				}
				JsonData jsonData2 = JsonMapper.ToObject(doc);
				int status = (int)jsonData2["status"];
				// A status other than 1 leaves staut at -1.
				if (status != 1)
				{
					Debug.Log("获取帐号失败");
					backAction(returndate);
				}
				else
				{
					returndate["staut"] = 1;
					if (jsonData2["data"].Count > 0)
					{
						string accountId = jsonData2["data"][0]["AccountID"].ToString();
						returndate["AccountID"] = accountId;
						Debug.Log("该账户已存在:" + accountId);
						backAction(returndate);
					}
					else
					{
						Debug.Log("没有账号");
						backAction(returndate);
					}
				}
			});
		}
		catch (Exception ex)
		{
			Debug.LogError(ex.Message);
			backAction(returndate);
		}
	}
	/// <summary>
	/// Asks the server to create an account for accoutName, signed with the MD5 of name, timestamp
	/// and key. staut takes the server status; only status 1 fills AccountID from data.accountID,
	/// and -2 means the account already exists.
	/// </summary>
	public void CreateNewCharacter(string accoutName, Action<JsonData> backAction)
	{
		if (GSDK.Instance.IsInternalNetworkPlatform())
		{
			return;
		}
		JsonData returndate = new JsonData();
		returndate["staut"] = -1;
		returndate["AccountID"] = "-1";
		try
		{
			int timestamp = testHttp.ConvertDateTimeInt(TimeUtil.GetNowTime());
			string timeStr = timestamp.ToString();
			string token = testHttp.GetMD5Hash(accoutName + timeStr + this.key);
			string url = string.Concat(new string[]
			{
				this.baseurl,
				"account/createrole?AccountName=",
				accoutName,
				"&time=",
				timeStr,
				"&token=",
				token
			});
			Debug.Log("提交创建新角色" + url);
			HttpLoadingPanel.GetInstance().Show(true);
			testHttp.GetInstance().Get(url, delegate(string doc)
			{
				Debug.Log("CreateNewCharacter doc:" + doc);
				if (doc.Equals("Error"))
				{
					backAction(doc);
					return;
				}
				JsonData jsonData = JsonMapper.ToObject(doc);
				int status = (int)jsonData["status"];
				returndate["staut"] = status;
				if (status == 1)
				{
					string accountId = jsonData["data"]["accountID"].ToString();
					returndate["AccountID"] = accountId;
					backAction(returndate);
				}
				else if (status == -2)
				{
					Debug.Log("账户已存在");
					backAction(returndate);
				}
				else
				{
					backAction(returndate);
				}
			});
		}
		catch (Exception ex)
		{
			Debug.LogError(ex.Message);
			backAction(returndate);
		}
	}
}
