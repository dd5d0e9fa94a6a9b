/*
 * Builds the shop screen, wires six product buttons and a resend-orders button into a
 * remote-control navigation grid, and works out top-up prompts. Init lays out the grid in one of
 * two shapes, chosen by the channel name. BuDan resubmits pending saved orders to the pay SDK for
 * verification, and callback either grants the product through BuySuccess or records the failure.
 * GetNoticeWord and GetTargetAct choose a pack by the same rule, so the prompt text matches the
 * purchase it starts. Hiding the shop unloads its package and disposes the panel.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using GSDKUnityLib.Pay;
using UnityEngine;

public class ShopPanel : GPanelBase
{
	private GObject buDanBtn;

	private static ShopPanel _instance;

	public static ShopPanel GetInstance()
	{
		if (ShopPanel._instance == null)
		{
			ShopPanel._instance = new ShopPanel();
		}
		return ShopPanel._instance;
	}

	public override void Init(GComponent c)
	{
		base.Init(c);
		ControlUITVG controlUITVG = c.displayObject.gameObject.AddComponent<ControlUITVG>();
		GObject gObject = c.GetChild("CloseBtn");
		gObject.onClick.Add(new EventCallback0(this.Close));
		// The close button also serves as the grid's back button.
		TVBtnG tVBtnG = UIManager.GetInstance().AddTvBtnG(gObject);
		controlUITVG.backBtn = tVBtnG;
		List<TVBtnG> list = new List<TVBtnG>();
		this.buDanBtn = this.gcom.GetChild("budan");
		TVBtnG tVBtnG2 = UIManager.GetInstance().AddTvBtnG(this.buDanBtn);
		tVBtnG2.AppointUpBtn = 7;
		tVBtnG2.noAniFlag = true;
		this.buDanBtn.onClick.Add(new EventCallback0(this.BuDan));
		// Button i shows pay prop i-1, so myPayPropList needs at least six entries.
		for (int i = 1; i <= 6; i++)
		{
			GObject gObject2 = this.gcom.GetChild("button" + i);
			TVBtnG tvbtng = UIManager.GetInstance().AddTvBtnG(gObject2);
			ShopIcon shopIcon = new ShopIcon();
			shopIcon.Index = i;
			shopIcon.Init(gObject2.asCom);
			shopIcon.Refresh(GSDKpay.GetInstance().myPayPropList[i - 1]);
		}
		// For this channel the list has eight entries, matching the 4 and 2 passed to
		// refreshButtonsTable. Buttons 3 and 6 are left out, the resend button fills the final
		// four cells, and controller c2 is set to 1.
		if (GSDKUnityLib.GSDK.Instance.GSDKChannelName == "QuanoTraTV1")
		{
			this.SetControllerState("c2", 1);
			list.Add(this.gcom.GetChild("button" + 4).displayObject.gameObject.GetComponent<TVBtnG>());
			list.Add(this.gcom.GetChild("button" + 5).displayObject.gameObject.GetComponent<TVBtnG>());
			list.Add(this.gcom.GetChild("button" + 1).displayObject.gameObject.GetComponent<TVBtnG>());
			list.Add(this.gcom.GetChild("button" + 2).displayObject.gameObject.GetComponent<TVBtnG>());
			list.Add(tVBtnG2);
			list.Add(tVBtnG2);
			list.Add(tVBtnG2);
			list.Add(tVBtnG2);
			controlUITVG.refreshButtonsTable(list, list.Count, 4, 2, 0, 0);
		}
		else
		{
			// In every other case there are twelve entries, matching 4 and 3. Buttons 3 and 6
			// appear twice, and the resend button again fills the final four cells.
			list.Add(this.gcom.GetChild("button" + 3).displayObject.gameObject.GetComponent<TVBtnG>());
			list.Add(this.gcom.GetChild("button" + 6).displayObject.gameObject.GetComponent<TVBtnG>());
			list.Add(this.gcom.GetChild("button" + 2).displayObject.gameObject.GetComponent<TVBtnG>());
			list.Add(this.gcom.GetChild("button" + 1).displayObject.gameObject.GetComponent<TVBtnG>());
			list.Add(this.gcom.GetChild("button" + 3).displayObject.gameObject.GetComponent<TVBtnG>());
			list.Add(this.gcom.GetChild("button" + 6).displayObject.gameObject.GetComponent<TVBtnG>());
			list.Add(this.gcom.GetChild("button" + 5).displayObject.gameObject.GetComponent<TVBtnG>());
			list.Add(this.gcom.GetChild("button" + 4).displayObject.gameObject.GetComponent<TVBtnG>());
			list.Add(tVBtnG2);
			list.Add(tVBtnG2);
			list.Add(tVBtnG2);
			list.Add(tVBtnG2);
			controlUITVG.refreshButtonsTable(list, list.Count, 4, 3, 0, 0);
		}
		// The resend group is shown when the SDK reports order checking, or when running in the
		// Windows editor with the GardeRel game type.
		bool flag = Application.platform == RuntimePlatform.WindowsEditor && GameManager.GetInstance().gameType == GameType.GardeRel;
		if (!GSDKpay.IsCheckOrder && !flag)
		{
			this.gcom.GetChild("budanGroup").visible = false;
		}
		else
		{
			this.gcom.GetChild("budanGroup").visible = true;
		}
		// Registering the account bar with UIManager lets RefreshAccount in Show update it.
		AccountUI accountUI = new AccountUI();
		accountUI.Init(this.gcom.GetChild("account").asCom);
		UIManager.GetInstance().accountlist.Add(accountUI);
	}

	/// <summary>
	/// Walks the saved pay records from last to first. Each record that is not yet sent, has a
	/// count below 3 and has a non-empty order id is marked in progress with UpdatePayStatus(true),
	/// and an asynchronous check is started that reports to callback. Records that fail any of
	/// these tests are skipped and left unchanged.
	/// </summary>
	private void BuDan()
	{
		Debug.Log("点击补单~~~~~~~" + GameManager.savedata.paystrList.Count);
		for (int i = GameManager.savedata.paystrList.Count - 1; i >= 0; i--)
		{
			if (!GameManager.savedata.paystrList[i].hasSendMessage)
			{
				if (GameManager.savedata.paystrList[i].count < 3)
				{
					if (!string.IsNullOrEmpty(GameManager.savedata.paystrList[i].orderid))
					{
						Debug.Log("开始补单~~~orderid:" + GameManager.savedata.paystrList[i].orderid);
						GameManager.savedata.UpdatePayStatus(GameManager.savedata.paystrList[i].orderid, true);
						GSDKUnityLib.GSDK.Instance.StartCheckOrderAsync(GameManager.savedata.paystrList[i].orderid, new Action<GSDKUnityLib.Pay.CheckOrder.CheckOrderResultInfo>(this.callback));
					}
				}
			}
		}
	}

	/// <summary>
	/// The in-progress mark is cleared first, whatever the result. On OK with a non-empty order,
	/// the product id is read from the matching saved record before that record is deleted; if no
	/// record matches, BuySuccess gets an empty PropID. Any other status keeps the record and
	/// passes 1 to UpdatePayStr.
	/// </summary>
	private void callback(GSDKUnityLib.Pay.CheckOrder.CheckOrderResultInfo result)
	{
		Debug.Log(string.Concat(new object[]
		{
			"收到回调",
			result.Status,
			"订单号",
			result.Order
		}));
		GameManager.savedata.UpdatePayStatus(result.Order, false);
		if (result.Status == GSDKUnityLib.Pay.CheckOrder.ECheckOrderResultStatus.OK)
		{
			Debug.Log("验证成功，发货: " + result.Order);
			if (result.Order != string.Empty)
			{
				string propId = string.Empty;
				foreach (paystrInfo paystrInfo in GameManager.savedata.paystrList)
				{
					if (paystrInfo.orderid == result.Order)
					{
						propId = paystrInfo.propid;
						break;
					}
				}
				GameManager.savedata.DeletePayStr(result.Order);
				PayInfo payInfo = new PayInfo();
				payInfo.PropID = propId;
				GSDKpay.GetInstance().BuySuccess(payInfo);
			}
		}
		else
		{
			GameManager.savedata.UpdatePayStr(result.Order, 1);
			Debug.Log(string.Format("验证失败 {0} {1}", result.Status, (int)result.Status));
		}
	}

	/// <summary>
	/// Type 1 builds a coin-shortage prompt and any other type a diamond-shortage prompt, each
	/// giving the price, currency name and amount of the chosen pack.
	/// </summary>
	public string GetNoticeWord(int type, int cha)
	{
		string result = string.Empty;
		if (type == 1)
		{
			// Looks among the first six entries for the smallest addCoin that is at least cha,
			// with entry 5 as the fallback. With addCoin 10, 50, 100, 200, 500, 1000 and cha 120,
			// entry 3 (200) wins; with cha 2000 nothing qualifies and entry 5 stays.
			PayProp payProp = GSDKpay.GetInstance().myPayPropList[5];
			for (int i = 0; i < GSDKpay.GetInstance().myPayPropList.Count; i++)
			{
				if (i < 6 && GSDKpay.GetInstance().myPayPropList[i].addCoin >= cha && GSDKpay.GetInstance().myPayPropList[i].addCoin < payProp.addCoin)
				{
					payProp = GSDKpay.GetInstance().myPayPropList[i];
				}
			}
			result = string.Concat(new object[]
			{
				"铜钱不足\n是否花费",
				payProp.ExchangePrice,
				payProp.ExchangeName,
				"购买\n<img src = 'ui://Lib/UI_zjm_tqb'width='40' height='40'/>x",
				payProp.addCoin
			});
		}
		else
		{
			// The same rule is applied to addDiamond, but the fallback is entry 2, so when no pack
			// covers cha the chosen pack can give fewer diamonds than cha.
			PayProp payProp2 = GSDKpay.GetInstance().myPayPropList[2];
			for (int j = 0; j < GSDKpay.GetInstance().myPayPropList.Count; j++)
			{
				if (j < 6 && GSDKpay.GetInstance().myPayPropList[j].addDiamond >= cha && GSDKpay.GetInstance().myPayPropList[j].addDiamond < payProp2.addDiamond)
				{
					payProp2 = GSDKpay.GetInstance().myPayPropList[j];
				}
			}
			result = string.Concat(new object[]
			{
				"元宝不足\n是否花费",
				payProp2.ExchangePrice,
				payProp2.ExchangeName,
				"购买\n<img src='ui://Lib/UI_zjm_ybb'width='40' height='40'/>x",
				payProp2.addDiamond
			});
		}
		return result;
	}

	/// <summary>
	/// Returns a deferred purchase of the pack that GetNoticeWord names for the same arguments. The
	/// closure holds the chosen pack and ignores the pay result.
	/// </summary>
	public Action GetTargetAct(int type, int cha)
	{
		PayProp payprop = null;
		if (type == 1)
		{
			payprop = GSDKpay.GetInstance().myPayPropList[5];
			for (int i = 0; i < GSDKpay.GetInstance().myPayPropList.Count; i++)
			{
				if (i < 6 && GSDKpay.GetInstance().myPayPropList[i].addCoin >= cha && GSDKpay.GetInstance().myPayPropList[i].addCoin < payprop.addCoin)
				{
					payprop = GSDKpay.GetInstance().myPayPropList[i];
				}
			}
		}
		else
		{
			payprop = GSDKpay.GetInstance().myPayPropList[2];
			for (int j = 0; j < GSDKpay.GetInstance().myPayPropList.Count; j++)
			{
				if (j < 6 && GSDKpay.GetInstance().myPayPropList[j].addDiamond >= cha && GSDKpay.GetInstance().myPayPropList[j].addDiamond < payprop.addDiamond)
				{
					payprop = GSDKpay.GetInstance().myPayPropList[j];
				}
			}
		}
		Action result = delegate
		{
			GSDKpay.GetInstance().trueCallPay(payprop, delegate(PayInfo payinfo, PayResultInfo payresult)
			{
			});
		};
		return result;
	}

	public override void Show(bool b)
	{
		// A missing component or transform triggers a full rebuild from the shop package,
		// including Init.
		if (this.gcom == null || this.transform == null)
		{
			UIPackage.AddPackage("ui/shop");
			GComponent gcom = UIPackage.CreateObject("shop", "ShopPanel").asCom;
			GRoot.inst.AddChild(gcom);
			this.Init(gcom);
			this.gcom.fairyBatching = true;
			this.gcom.MakeFullScreen();
		}
		base.Show(b);
		if (b)
		{
			// The level detail panel's own account bar is hidden while the shop is open and shown
			// again when it closes, so only one bar is visible.
			if (LevelDetailPanel.GetInstance().transform != null)
			{
				LevelDetailPanel.GetInstance().gcom.GetChild("account").visible = false;
			}
			UIControlG.GetInstance().addUI(this);
			if (UIManager.GetInstance() != null)
			{
				UIManager.GetInstance().RefreshAccount();
			}
		}
		else
		{
			if (LevelDetailPanel.GetInstance().transform != null)
			{
				LevelDetailPanel.GetInstance().gcom.GetChild("account").visible = true;
			}
			// Hiding unregisters the panel from UIControlG, unloads the package and disposes the
			// panel, so the next Show(true) has to rebuild it.
			UIControlG.GetInstance().closeUI(this.transform.gameObject);
			UIPackage.RemovePackage("ui/shop");
			base.Dispose();
		}
	}
}
