/*
 * Shows a paid diamond or coin pack from a PayProp and, on click, asks for confirmation before
 * handing the pack to GSDKpay's payment call. Refresh formats the amount and the price with its
 * currency name; OnClick builds a confirmation message whose inline image and amount depend on
 * whether the pack adds coins or diamonds.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using FairyGUI;
using GSDKUnityLib;

public class ShopIcon : GPanelBase {
	public int Index;
	public PayProp payprop;
	GObject propNum;
	GObject price;
	public override void Init(GComponent c)
	{
		base.Init(c);
		propNum = gcom.GetChild("item");
		price = gcom.GetChild("price");
		
		gcom.onClick.Add(OnClick);
	}

	static Action<GSDKUnityLib.Pay.PayInfo,GSDKUnityLib.Pay.PayResultInfo> zj;

	public void Refresh(PayProp _payprop)
	{
		payprop = _payprop;
		if (payprop.addDiamond > 0){
			int nu = 50;
			// Slot index 3 splits 50 off the diamond amount into the addItem child: 300 diamonds
			// show 250 plus 50.
			propNum.text = "[color=#FFFFFF,#FFD500]"+(Index==3?payprop.addDiamond-nu:payprop.addDiamond) +"[/color]";
			if (Index == 3)
				gcom.GetChild("addItem").text = "[color=#FFFFFF,#FFD500]"+nu +"[/color]";
		} else if (payprop.addCoin > 0){
			int nu = 50000;
			// Coin amounts are shown in units of 10000 with integer division; slot 6 splits off
			// 50000, so 200000 shows 15 plus 5.
			propNum.text = "[color=#FFFFFF,#FFD500]"+(Index==6?(payprop.addCoin - nu)/10000:payprop.addCoin/10000) +"万[/color]";
			if (Index == 6)
				gcom.GetChild("addItem").text = "[color=#FFFFFF,#FFD500]"+nu/10000 +"万[/color]";
		}
		price.text = payprop.ExchangePrice + 
			" " + payprop.ExchangeName;
	}
	
	void OnChoose()
	{
		
	}

	private void OnClick()
	{
		// Nothing happens before Refresh has set a pack.
		if(payprop == null)
			return;
		
		// A pack with coins uses the coin message; any other uses the diamond one, filling in
		// price, currency name and the full amount.
		if(payprop.addCoin > 0)
		{
			NoticePanel.GetInstance().Refresh(string.Format("是否花费{0}{1}购买\n<img src = 'ui://Lib/UI_zjm_tqb' width='40' height='40'/>x{2}", payprop.ExchangePrice, payprop.ExchangeName, payprop.addCoin), true, () => {
				PayYes();
			});
		}
		else
		{
			NoticePanel.GetInstance().Refresh(string.Format("是否花费{0}{1}购买\n<img src = 'ui://Lib/UI_zjm_ybb' width='40' height='40'/>x{2}",payprop.ExchangePrice, payprop.ExchangeName, payprop.addDiamond), true, () => {
				PayYes();
			});	
		}
	}

	void PayYes(){
		
		GSDKpay.GetInstance().trueCallPay(payprop,(info,result) => {
			
		});
	}
}
