/*
 * Sells fixed in-game currency packs through the GSDK payment API and grants their rewards. Init
 * builds the channel-specific shop from the prop table, decides whether pending orders are
 * tracked, and registers returnCheckOrder. trueCallPay checks the monthly spending caps and hands
 * one purchase at a time to onpay. The async result from onpay then drives BuySuccess and the
 * caller's callback. The single payinfo instance is reused for every purchase, and
 * returnCheckOrder records against it too, so it describes the most recent purchase started.
 */
using GSDKUnityLib;
using GSDKUnityLib.Pay;
using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// One shop item parsed from a row of the prop table; price is in hundredths of the main unit, as
/// strToPayProp divides it by 100 for the "元" display.
/// </summary>
public class PayProp
{
	public int id;
	public int price;
	public string Name;
	public string Des;
	public int addDiamond;
	public int addCoin;
	public string ExchangeName;
	public float ExchangePrice;
}
public class GSDKpay
{
	private PayInfo payinfo = new PayInfo();
	/// <summary>
	/// When set, every payment result on Windows is forced to Failed inside onpay.
	/// </summary>
	private static bool openWindowsCheckOrder;
	/// <summary>
	/// When above zero, onpay swaps the chosen item for the myPayPropList entry whose id equals
	/// this value.
	/// </summary>
	public static int openTestPay;
	/// <summary>
	/// Cleared when a payment starts and set again when the SDK result arrives or BuySuccess runs,
	/// blocking a second purchase meanwhile except on two channels in trueCallPay.
	/// </summary>
	private bool cancontrol = true;
	private static GSDKpay _instance;
	public List<PayProp> myPayPropList = new List<PayProp>();
	/// <summary>
	/// Entries are 1-based row positions in prop, not item ids: 9 and 10 select the rows with ids
	/// 15 and 16. This list is used for any channel not matched in GetPropList.
	/// </summary>
	private int[] propIDList1 = new int[]
	{
		1,
		2,
		3,
		4,
		5,
		6,
		9,
		10
	};
	private int[] propIDList2 = new int[]
	{
		1,
		2,
		7,
		4,
		5,
		8
	};
	/// <summary>
	/// Repeated positions put the same row in the shop twice.
	/// </summary>
	private int[] propIDList3 = new int[]
	{
		1,
		2,
		2,
		4,
		5,
		5
	};
	/// <summary>
	/// Columns are id, price, name, description, diamonds added and coins added, all parsed by
	/// strToPayProp.
	/// </summary>
	public string[][] prop = new string[][]
	{
		new string[]
		{
			"001",
			"500",
			"50元宝",
			"购买",
			"50",
			"0"
		},
		new string[]
		{
			"002",
			"1000",
			"100元宝",
			"购买",
			"100",
			"0"
		},
		new string[]
		{
			"003",
			"2000",
			"250元宝",
			"购买",
			"250",
			"0"
		},
		new string[]
		{
			"004",
			"500",
			"5万铜钱",
			"购买",
			"0",
			"50000"
		},
		new string[]
		{
			"005",
			"1000",
			"10万铜钱",
			"购买",
			"0",
			"100000"
		},
		new string[]
		{
			"006",
			"2000",
			"25万铜钱",
			"购买",
			"0",
			"250000"
		},
		new string[]
		{
			"007",
			"1500",
			"200元宝",
			"购买",
			"200",
			"0"
		},
		new string[]
		{
			"008",
			"1500",
			"20万铜钱",
			"购买",
			"0",
			"200000"
		},
		new string[]
		{
			"015",
			"10",
			"1元宝",
			"购买",
			"1",
			"0"
		},
		new string[]
		{
			"016",
			"100",
			"10元宝",
			"购买",
			"10",
			"0"
		}
	};
	public Action<PayInfo, PayResultInfo> payCallback;
	public string[][] myShopList;
	/// <summary>
	/// Whether order ids are stored locally until the payment is confirmed; set in Init.
	/// </summary>
	public static bool IsCheckOrder = false;
	public static GSDKpay GetInstance()
	{
		if (GSDKpay._instance == null)
		{
			GSDKpay._instance = new GSDKpay();
		}
		return GSDKpay._instance;
	}
	public static bool IsInited()
	{
		return GSDKpay._instance != null;
	}
	public void Init()
	{
		Debug.Log("GSDKChannelName:" + GSDK.Instance.GSDKChannelName);
		Debug.Log("IsInternalNetworkPlatform:" + GSDK.Instance.IsInternalNetworkPlatform());
		// This must run before any purchase, since onpay's test swap and BuySuccess both search
		// myPayPropList.
		this.GetShopList();
		if (PlatformConfig.isOnlyKeyUp())
		{
			ControlUITVG.iscyber = true;
		}
		GSDKpay.IsCheckOrder = GSDK.Instance.GetIsOpenCheckOrder();
		// The GSDK setting is overridden to off whenever the game runs in INTERNET mode.
		if (GameManager.GetInstance().gamenettype == GameNetType.INTERNET)
		{
			GSDKpay.IsCheckOrder = false;
		}
		Debug.Log("GSDK.Instance.GetIsOpenCheckOrder() :: " + GSDKpay.IsCheckOrder);
		if (GSDKpay.IsCheckOrder)
		{
			GSDK.Instance.SetReturnCheckOrder(new Action<string>(this.returnCheckOrder));
		}
	}
	/// <summary>
	/// Records an order id reported by the SDK against the shared payinfo; null or empty ids are
	/// ignored.
	/// </summary>
	public void returnCheckOrder(string checkorder)
	{
		Debug.Log("gsdkpay returnCheckOrder:" + checkorder);
		if (!string.IsNullOrEmpty(checkorder))
		{
			PayResultInfo payResultInfo = new PayResultInfo();
			payResultInfo.OrderIDStr = checkorder;
			GSDKpay.RecordPayStr(this.payinfo, payResultInfo);
		}
	}
	/// <summary>
	/// Stores an order as pending in save data with hasSendMessage false; onpay deletes it on
	/// success. Skipped unless order checking is on or the game runs in the Windows editor, and
	/// skipped for an empty order id.
	/// </summary>
	public static void RecordPayStr(PayInfo payInfo, PayResultInfo payResult)
	{
		if (!GSDKpay.IsCheckOrder && Application.platform != RuntimePlatform.WindowsEditor)
		{
			return;
		}
		if (payResult.OrderIDStr == string.Empty)
		{
			return;
		}
		paystrInfo paystrInfo = new paystrInfo();
		paystrInfo.hasSendMessage = false;
		paystrInfo.orderid = payResult.OrderIDStr;
		paystrInfo.propid = payInfo.PropID;
		Debug.Log("记录订单号" + payResult.OrderIDStr + "订单字符串长度" + payResult.OrderIDStr.Length);
		GameManager.savedata.InsertPayStr(paystrInfo);
	}
	public int[] GetPropList()
	{
		int[] array = this.propIDList1;
		if (GSDK.Instance.GSDKChannelName == "HneGameTV")
		{
			array = this.propIDList2;
		}
		else if (GSDK.Instance.GSDKChannelName == "AheGameTV1")
		{
			array = this.propIDList3;
		}
		return array;
	}
	/// <summary>
	/// Indexes prop by position propid - 1; ids 1 to 8 match their positions, while ids 15 and 16
	/// sit at positions 9 and 10.
	/// </summary>
	public PayProp getProp(int propid)
	{
		return this.strToPayProp(this.prop[propid - 1]);
	}
	public PayProp strToPayProp(string[] strs)
	{
		PayProp payProp = new PayProp();
		payProp.id = int.Parse(strs[0]);
		payProp.price = int.Parse(strs[1]);
		payProp.Name = strs[2];
		payProp.Des = strs[3];
		payProp.addDiamond = int.Parse(strs[4]);
		payProp.addCoin = int.Parse(strs[5]);
		// With exchange name "Currency" the price is shown in 元, so price 500 gives ExchangePrice
		// 5. Otherwise GSDK supplies both the name and the converted price.
		if (GSDK.Instance.GetExchangeName() == "Currency")
		{
			payProp.ExchangeName = "元";
			payProp.ExchangePrice = (float)payProp.price / 100f;
		}
		else
		{
			payProp.ExchangeName = GSDK.Instance.GetExchangeName();
			payProp.ExchangePrice = GSDK.Instance.GetExchangePrice((float)payProp.price);
		}
		return payProp;
	}
	/// <summary>
	/// Rebuilds myShopList and myPayPropList in the same order, clearing the old list first so
	/// repeated calls don't duplicate items.
	/// </summary>
	private void GetShopList()
	{
		int[] propList = this.GetPropList();
		this.myShopList = new string[propList.Length][];
		this.myPayPropList.Clear();
		for (int i = 0; i < propList.Length; i++)
		{
			this.myShopList[i] = this.prop[propList[i] - 1];
			PayProp item = this.strToPayProp(this.myShopList[i]);
			this.myPayPropList.Add(item);
		}
	}
	public void trueCallPay(PayProp payprop, Action<PayInfo, PayResultInfo> Callback)
	{
		// An empty string means the purchase is allowed; anything else is the message shown to the
		// player.
		string text = this.CanPay(payprop);
		if (text.Equals(string.Empty))
		{
			Debug.Log("can pay");
			// A purchase already in flight stops here silently, except on the two named channels
			// where the guard is skipped.
			if (!this.cancontrol && !(GSDK.Instance.GSDKChannelName == "leTV") && !(GSDK.Instance.GSDKChannelName == "miTV"))
			{
				return;
			}
			this.cancontrol = false;
			this.payCallback = Callback;
			this.onpay(payprop);
		}
		else if (NetManager.logintype == LoginType.Vistor)
		{
			NoticePanel.GetInstance().Refresh(text, true, delegate
			{
				BindPanel.GetInstance().Show(true);
			}, false, false, null);
		}
		else
		{
			NoticePanel.GetInstance().Refresh(text, false, null, false, false, null);
		}
	}
	/// <summary>
	/// Returns an empty string when the price fits the player's monthly cap, else a message.
	/// Offline modes are never limited. Visitor type 1 and players under 8 are refused outright.
	/// Visitor type 2 and ages 8 to 15 are capped at 20000, ages 16 and 17 at 40000, and others at
	/// int.MaxValue. Visitor type 3 or any other type is unlimited.
	/// </summary>
	public string CanPay(PayProp payprop)
	{
		if (GameManager.GetInstance().gamenettype != GameNetType.INTERNET)
		{
			return string.Empty;
		}
		long price = (long)payprop.price;
		int loginAge = NetManager.GetLoginAge();
		if (NetManager.logintype == LoginType.Vistor)
		{
			if (NetManager.visitoryType == 1)
			{
				return "游客无法充值\n绑定帐号后可继续充值";
			}
		}
		else if (loginAge < 8)
		{
			return "年龄未满8周岁,无法充值";
		}
		int num = 2147483647;
		string result = string.Empty;
		if (NetManager.logintype == LoginType.Vistor)
		{
			switch (NetManager.visitoryType)
			{
			case 2:
				num = 20000;
				break;
			case 3:
			default:
				return string.Empty;
			}
			result = "本月充值已达上限\n绑定帐号后可继续充值";
		}
		else
		{
			if (loginAge >= 8 && loginAge < 16)
			{
				num = 20000;
			}
			else if (loginAge >= 16 && loginAge < 18)
			{
				num = 40000;
			}
			result = "根据防沉迷规定\n本月充值已达上限";
		}
		// Summed as long so an int.MaxValue cap can't overflow. Example: at age 12 with 19500
		// spent this month, price 1000 gives 20500, which is over 20000, so the message is
		// returned.
		if ((long)NetManager.GetPayMoneyOfMonth() + price <= (long)num)
		{
			return string.Empty;
		}
		return result;
	}
	private void onpay(PayProp payprop)
	{
		if (GSDKpay.openTestPay > 0)
		{
			payprop = this.myPayPropList.Find((PayProp p) => p.id == GSDKpay.openTestPay);
		}
		this.payinfo.PropID = payprop.id.ToString();
		this.payinfo.PriceInCurrency = payprop.price;
		if (GSDK.Instance.GSDKChannelName == "AheGameTV")
		{
			this.payinfo.PropName = "三国荣耀_" + payprop.Name;
		}
		else
		{
			this.payinfo.PropName = payprop.Name;
		}
		this.payinfo.PropDesc = payprop.Des;
		// Account fields are set only in INTERNET mode; otherwise they keep what an earlier
		// purchase left in the shared payinfo.
		if (GameManager.GetInstance().gamenettype == GameNetType.INTERNET)
		{
			this.payinfo.UserID = NetManager.character.Id.ToString();
			this.payinfo.ServerID = "11001";
			this.payinfo.UserAccount = NetManager.Account;
		}
		GSDK.Instance.StartPayAsync(this.payinfo, delegate(PayResultInfo payResult)
		{
			// Runs when the SDK reports a result and re-enables purchases whatever the outcome.
			this.cancontrol = true;
			if (Util.IsPlatformWindows() && GSDKpay.openWindowsCheckOrder)
			{
				Debug.Log("补单测试,使支付失败！");
				payResult.Status = EPayResultStatus.Failed;
			}
			if (payResult.Status == EPayResultStatus.Success)
			{
				Debug.Log("支付成功~~");
				this.BuySuccess(this.payinfo);
				// Removes the pending record for this order id once the goods have been granted.
				GameManager.savedata.DeletePayStr(payResult.OrderIDStr);
				if (this.payCallback != null)
				{
					// The callback is invoked only on success and then cleared, so it fires at
					// most once.
					this.payCallback(this.payinfo, payResult);
					this.payCallback = null;
				}
			}
			else if (payResult.Status == EPayResultStatus.Cancel)
			{
				Debug.Log("支付取消~~");
			}
			else
			{
				Debug.Log("支付失败~~");
			}
			// Drops the callback after cancel or failure too, so a later purchase can't trigger
			// it.
			if (this.payCallback != null)
			{
				this.payCallback = null;
			}
		});
	}
	/// <summary>
	/// Grants a confirmed purchase: finds the item by payinfo.PropID in myPayPropList, adds whole
	/// currency units to the pay count, and delivers the diamonds and coins.
	/// </summary>
	public void BuySuccess(PayInfo info)
	{
		this.cancontrol = true;
		PayProp payProp = this.myPayPropList.Find((PayProp p) => p.id == int.Parse(info.PropID));
		if (payProp == null)
		{
			Debug.LogError("商品列表没有此商品" + info.PropID);
			return;
		}
		// Integer division gives whole units, so price 1000 counts 10. Id 15 costs 10, which would
		// round down to 0, so it counts as 1.
		int num = payProp.price / 100;
		if (payProp.id == 15)
		{
			num = 1;
		}
		int addDiamond = payProp.addDiamond;
		int addCoin = payProp.addCoin;
		Debug.Log(string.Concat(new object[]
		{
			"充值成功 PropID = ",
			info.PropID,
			" rmb(分)= ",
			payProp.price,
			" getDiamond:",
			addDiamond,
			" getCoin:",
			addCoin
		}));
		GameManager.savedata.AddPayCount(num);
		List<Reward> list = new List<Reward>();
		if (addDiamond > 0)
		{
			Reward item = new Reward(RewardType.Diamond, 0, addDiamond);
			list.Add(item);
		}
		if (addCoin > 0)
		{
			Reward item2 = new Reward(RewardType.Coin, 0, addCoin);
			list.Add(item2);
		}
		if (list.Count > 0)
		{
			// In the Windows editor or with no network the rewards are granted and shown at once;
			// otherwise only a notice is displayed.
			if (Application.platform.Equals(RuntimePlatform.WindowsEditor) || GameManager.GetInstance().gamenettype == GameNetType.NONE)
			{
				Debug.Log("Editor模式直接发货");
				List<RewardProcess> rewardprocess = GameManager.GetInstance().ToGetReward(list, true);
				ShowAllRewardManager.GetInstance().BeginShow(rewardprocess, false, null, false);
			}
			else
			{
				NoticePanel.GetInstance().Refresh("购买成功\n请前往邮箱领取奖励", false, null, false, false, null);
			}
		}
		// Saves even when the item gave no rewards.
		MainMenu.GetInstance().SaveGame();
	}
}
