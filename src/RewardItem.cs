/*
 * Fills one reward slot of a FairyGUI component from a Reward. Init caches the name and
 * description labels inside the tvchoose child. Refresh sets the icon, count text and optional
 * labels, and the quality and piece controllers.
 */
using FairyGUI;

// 显示一个物品
public class RewardItem : GPanelBase
{
    public Reward reward;
    GObject destext;
    GObject nameText;
    public RewardItem()
    {
    }

    public override void Init(GComponent _c)
    {
        base.Init(_c);
        destext = _c.GetChild("tvchoose").asCom.GetChild("des");
        nameText = _c.GetChild("tvchoose").asCom.GetChild("name");
        
        if (_c.GetTransition("tvchoose") != null)
        {
            // Makes the tvchoose transition invalidate batching every frame, so its animation
            // still updates under fairyBatching.
            _c.GetTransition("tvchoose").invalidateBatchingEveryFrame = true;
        }

    }
    //showcount 2 正规的带 数目显示 1 不显示数目但是带背景 0 不显示数目也不显示背景
    public void Refresh(Reward _reward,int showcount = 2)
    {
        reward = _reward;
        if (showcount != 2)
        {
            SetControllerState("c3", showcount);
        }
        if (gcom.GetChild("pubName") != null)
        {
            gcom.GetChild("pubName").text = "[color=#FFFFFF,#FFD500]" + reward.GetName() + "[/color]";
        }
        if (nameText != null)
        {
            nameText.text = reward.GetName();
        }
        if (destext != null)
        {
            destext.text = reward.GetDesSmall();
        }
        
        gcom.icon = reward.GetIconUrl();
        gcom.text = reward.GetCountStr();
        if (gcom.GetChild("titleRight") != null)
        {
            gcom.GetChild("titleRight").text = reward.GetCountStr();
        }
            // c2 is reset before the type checks, so a slot reused after a piece reward goes back
            // to the normal page.
            SetControllerState("c2", 0);


        SetControllerState("quality", (int)reward.GetQuality());
        // Coin and Diamond overwrite the quality page just set, with the fixed values 1 and 5.
        if (reward.type == RewardType.Coin)
        {
            SetControllerState("quality", 1);
        }
        else if (reward.type == RewardType.Diamond)
        {
            SetControllerState("quality", 5);
        }
        else if (reward.type == RewardType.EquipPiece)
        {
            SetControllerState("c2", 1);
        }
        else if (reward.type == RewardType.HeroPiece)
        {
            SetControllerState("c2", 1);

        }


    }
}
