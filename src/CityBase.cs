/*
 * Cities on the contested map, each a panel bound to a remote-control button, with focus calling
 * onchoose and a click calling onclick. City shows a CountryFightSave with its name, level and
 * robbed state, while SpecialCity shows a CountrySpecialFightSave and stays hidden while it is
 * missing, new or has a nonzero bad, until StartAni reveals it with transition t0. GetSave returns
 * whichever save is attached, or null in the base class. Both hide and show their minimap point
 * together with the city.
 */
using System;
using FairyGUI;
using UnityEngine;

//争夺地图上的城池 遥控器按位置在城池间移动
//citytype 0普通城池(City) 1特殊事件(SpecialCity)
public class CityBase : GPanelBase
{
    /// <summary>
    /// 0 by default; only the SpecialCity constructor sets it to 1.
    /// </summary>
    public int citytype;
    public int tvIndex;
    public TVBtnG tvbtn;
    //小地图上的点
    public GComponent point;
    //城池中心在地图上的位置
    public Vector2 centerpos;
    //选中时地图滚动到的区域
    public Rect visrect;
    //找相邻城池时临时用的角度和距离
    public float tempAngle;
    public float tempDistance;
    public Action onchoose;
    public Action onclick;

    public override void Init(GComponent c)
    {
        base.Init(c);
        tvbtn = UIManager.GetInstance().AddTvBtnG(c);
        // The null checks let onchoose and onclick be assigned or replaced after Init.
        tvbtn.tvonchoose = () =>
        {
            if (onchoose != null)
            {
                onchoose();
            }
        };
        gcom.onClick.Add(() =>
        {
            if (onclick != null)
            {
                onclick();
            }
        });
    }

    public virtual object GetSave()
    {
        return null;
    }

    //有存档才显示 小地图上的点跟着城池
    protected void SetShow(bool b)
    {
        // point must be assigned before any Refresh, because SetShow touches it.
        gcom.visible = b;
        point.visible = b;
    }
}

//普通城池 名字 等级 是否已被掠夺
public class City : CityBase
{
    public CountryFightSave fightsave;

    public void Refresh(CountryFightSave save)
    {
        fightsave = save;
        SetShow(save != null);
        if (save == null)
        {
            return;
        }
        gcom.text = save.GetAiInfo().name;
        gcom.GetChild("lv").text = "Lv." + save.lv;
        // The controller page is 1 only when bad equals 1, and any other value shows page 0.
        SetControllerState("bad", save.bad == 1 ? 1 : 0);
    }

    public override object GetSave()
    {
        return fightsave;
    }
}

//特殊事件城池 新出现的等镜头移过来(StartAni)才显示
public class SpecialCity : CityBase
{
    public CountrySpecialFightSave specialfightsave;

    public SpecialCity()
    {
        citytype = 1;
    }

    public void Refresh(CountrySpecialFightSave save)
    {
        specialfightsave = save;
        SetShow(save != null && save.bad == 0 && !save.isNew);
        if (save != null)
        {
            gcom.text = save.GetInfo().name;
        }
    }

    //出现动画
    public void StartAni()
    {
        // Plays only for a save with bad equal to 0 that is still hidden, so calling it again
        // after the reveal does nothing.
        if (specialfightsave == null || specialfightsave.bad != 0 || gcom.visible)
        {
            return;
        }
        SetShow(true);
        gcom.GetTransition("t0").Play();
    }

    public override object GetSave()
    {
        return specialfightsave;
    }
}
