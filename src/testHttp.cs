using GSDKUnityLib;
using LitJson;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
internal struct HttpGetStringQueueInfo
{
	public WebRequest request;
	public Action<string> action;
	public string html;
	public HttpGetStringQueueInfo(WebRequest rs, Action<string> a)
	{
		this.action = a;
		this.request = rs;
		this.html = string.Empty;
	}
}
public class testHttp
{
	private MonoComponent mono;
	private Queue<HttpGetStringQueueInfo> httpgetstringqueue = new Queue<HttpGetStringQueueInfo>();
	private string baseurl = "http://gateway.game.example/";
	private string key = "YOUR_SIGN_KEY";
	private static testHttp _instance;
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
	public void Get(string url, Action<string> action)
	{
		WebRequest webRequest = WebRequest.Create(url);
		webRequest.Timeout = 5000;
		webRequest.Method = "GET";
		AsyncCallback callback = new AsyncCallback(this.GetResponseCallback);
		HttpGetStringQueueInfo state = new HttpGetStringQueueInfo(webRequest, action);
		webRequest.BeginGetResponse(callback, state);
	}
	public bool Post(string url, string param, Action<string> action)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(param);
		WebRequest webRequest = WebRequest.Create(url);
		webRequest.ContentType = "application/x-www-form-urlencoded";
		webRequest.ContentLength = (long)bytes.Length;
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
			if (remaining == 0 && HttpLoadingPanel.GetInstance().transform != null)
			{
				HttpLoadingPanel.GetInstance().Show(false);
			}
			httpGetStringQueueInfo.action(httpGetStringQueueInfo.html);
		}
	}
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
	public static int ConvertDateTimeInt(DateTime time)
	{
		DateTime d = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
		return (int)(time - d).TotalSeconds;
	}
	public static DateTime ConvertUnixToDateTime(long LongTime)
	{
		long ticks = LongTime * 10000000L;
		DateTime d = new DateTime(1970, 1, 1, 8, 0, 0);
		long ticks2 = d.Ticks;
		long ticks3 = ticks2 + ticks;
		return new DateTime(ticks3);
	}
	public static string GetMD5HashFromFile(string input)
	{
		MD5 mD = MD5.Create();
		byte[] bytes = Encoding.UTF8.GetBytes(input);
		byte[] array = mD.ComputeHash(bytes);
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 0; i < array.Length; i++)
		{
			stringBuilder.Append(array[i].ToString("X2"));
		}
		return stringBuilder.ToString().ToLower();
	}
	public void GetServerConfig(Action<string> backAction)
	{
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
		string text = Guid.NewGuid().ToString() + string.Empty;
		if (GameManager.savedata.account.cdk_uid != null && GameManager.savedata.account.cdk_uid != string.Empty && GameManager.savedata.account.cdk_uid != "0")
		{
			text = GameManager.savedata.account.cdk_uid;
		}
		else
		{
			GameManager.savedata.SetCdkUid(text);
		}
		try
		{
			testHttp.GetInstance().getsave(text, delegate(JsonData doc)
			{
				if ((int)doc["staut"] == 1)
				{
					string text2 = (string)doc["AccountID"];
					if (text2 == "-1")
					{
						testHttp.GetInstance().CreateNewCharacter(text, delegate(JsonData doc1)
						{
							if ((int)doc1["staut"] == 1)
							{
								string text4 = (string)doc1["AccountID"];
								if (text4 != "-1")
								{
									GameManager.savedata.SetAccountID(text4);
									getback(GameManager.savedata.account.AccountID);
								}
							}
						});
					}
					else
					{
						GameManager.savedata.SetAccountID(text2);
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
			testHttp.GetInstance().Init();
			int num = testHttp.ConvertDateTimeInt(TimeUtil.GetNowTime());
			string text = this.key;
			JsonData jsonData = JsonMapper.ToJson(new Dictionary<string, string>
			{
				{
					"AccountName",
					accountName
				}
			});
			string input = string.Concat(new object[]
			{
				"account",
				jsonData.ToString(),
				num,
				text
			});
			string text2 = testHttp.GetMD5HashFromFile(input);
			string url = string.Concat(new object[]
			{
				this.baseurl,
				"api/getdata1?TableName=account&Where=",
				jsonData.ToString(),
				"&time=",
				num,
				"&token=",
				text2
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
				int num2 = (int)jsonData2["status"];
				if (num2 != 1)
				{
					Debug.Log("获取帐号失败");
					backAction(returndate);
				}
				else
				{
					returndate["staut"] = 1;
					if (jsonData2["data"].Count > 0)
					{
						string text3 = jsonData2["data"][0]["AccountID"].ToString();
						returndate["AccountID"] = text3;
						Debug.Log("该账户已存在:" + text3);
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
			int num = testHttp.ConvertDateTimeInt(TimeUtil.GetNowTime());
			string timeStr = num.ToString();
			string mD5HashFromFile = testHttp.GetMD5HashFromFile(accoutName + timeStr + this.key);
			string url = string.Concat(new string[]
			{
				this.baseurl,
				"account/createrole?AccountName=",
				accoutName,
				"&time=",
				timeStr,
				"&token=",
				mD5HashFromFile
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
				int num2 = (int)jsonData["status"];
				returndate["staut"] = num2;
				if (num2 == 1)
				{
					string text = jsonData["data"]["accountID"].ToString();
					returndate["AccountID"] = text;
					backAction(returndate);
				}
				else if (num2 == -2)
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
