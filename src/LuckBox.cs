/*
 * Drives one lucky-draw card that shows either a prize or a bomb. Refresh stores the server result
 * as isOpen/isBad plus the reward, and sets up the face to match. SetTurn then flips the card,
 * either animated or instantly. When a bomb is revealed, LeiAni plays the bomb animation, spawns
 * an explosion and hands key focus back to LuckDrawPanel, all on a coroutine. The owning panel is
 * told about focus and clicks only through the onchoose and onclick delegates.
 */
using FairyGUI;
using System.Collections;
using UnityEngine;
using CyvaTec.Games.Entity;

public class LuckBox : GPanelBase
{
    /// <summary>
    /// Index of this card on the panel; this class never reads it, so its meaning rests with the
    /// caller.
    /// </summary>
    public int tvIndex;
    public TVBtnG tvbtn;
    public System.Action onchoose;
    public System.Action onclick;
    /// <summary>
    /// Set only by Refresh; SetTurn reads it to decide whether to mark the reward as collected.
    /// </summary>
    public bool isOpen;
    public bool isBad;
    public Reward reward;

    private GObject icon;
    private GObject rewarditem;
    private RewardItem item;
    private GObject faceobj;
    private GObject paiobj;
    private GObject fx;
    private Card card;
    /// <summary>
    /// The Spine bomb instance; LeiAniAction keeps the explosion instance separately.
    /// </summary>
    private GameObject bomb;
    /// <summary>
    /// Coroutine host, because this panel is not itself a MonoBehaviour.
    /// </summary>
    private MonoComponent mono;

    public override void Init(GComponent c)
    {
        base.Init(c);
        // TV remote focus is routed through tvbtn, so choosing this card with the remote calls
        // onChoose, which calls the onchoose delegate.
        tvbtn = UIManager.GetInstance().AddTvBtnG(c);
        tvbtn.tvonchoose = onChoose;

        gcom.onClick.Add(onClick);
        faceobj = c.GetChild("face");
        paiobj = c.GetChild("pai");
        icon = paiobj.asCom.GetChild("icon");
        rewarditem = faceobj.asCom.GetChild("reward");
        fx = faceobj.asCom.GetChild("fx");

        item = new RewardItem();
        item.Init(rewarditem.asCom);

        card = new Card();
        card.Init(c);
        card.SetPerspective();

        // The Spine bomb is built once per card and parented into the "lei" graph; it is scaled up
        // 80x because GoWrapper shows it in UI space.
        bomb = Object.Instantiate(Resources.Load<GameObject>("sgry/ui/bomb"));
        bomb.transform.localScale = new Vector3(80, 80, 80);
        GoWrapper go = new GoWrapper(bomb);
        faceobj.asCom.GetChild("lei").asGraph.SetNativeObject(go);

        mono = transform.gameObject.AddComponent<MonoComponent>();
    }

    /// <summary>
    /// Resets isBad and reward but leaves isOpen unchanged.
    /// </summary>
    public void clear()
    {
        isBad = false;
        reward = null;
    }

    public void Turn()
    {
        card.Turn();
    }

    /// <summary>
    /// Key control stays off until the coroutine finishes, so remote input cannot move focus
    /// mid-explosion.
    /// </summary>
    public void LeiAni()
    {
        UIControlG.CanResponseKeyControlUITV = false;
        bomb.GetComponent<Spine.Unity.SkeletonAnimation>().state.SetAnimation(0, "animation", false);

        mono.StartCoroutine(LeiAniAction());
    }

    /// <summary>
    /// Each wait is 25 fixed-update steps, about 0.5 s at Unity's default 0.02 s step. The first
    /// wait lets the bomb animation play before the explosion appears; the second lets the
    /// explosion play before the panel takes over again.
    /// </summary>
    IEnumerator LeiAniAction()
    {
        for (int i = 0; i < 25; i++)
        {
            yield return new WaitForFixedUpdate();
        }
        GameObject explode = Object.Instantiate(Resources.Load<GameObject>("sgry/fx/ui/2D_AirExplode_01"));
        explode.transform.localScale = new Vector3(145, 145, 145);
        explode.transform.position = Vector3.zero;
        GoWrapper go = new GoWrapper(explode);
        fx.asGraph.SetNativeObject(go);
        fx.visible = true;

        for (int i = 0; i < 25; i++)
        {
            yield return new WaitForFixedUpdate();
        }

        UIControlG.CanResponseKeyControlUITV = true;
        UIControlG.GetInstance().changeUIInPanel(LuckDrawPanel.GetInstance().btncontrol.gameObject);
        LuckDrawPanel.GetInstance().bg.visible = true;
        LuckDrawPanel.GetInstance().TipsText.text = "下次再来挑战吧！";
        LuckDrawPanel.GetInstance().showall();
    }

    /// <summary>
    /// A callback or ani=true selects the animated DoOpen; only act==null with ani=false snaps the
    /// card instantly via SetOpen. A _stat of -1 opens the card face-down; any other value opens it
    /// face-up. For example, SetTurn(1, null, true, false) calls SetOpen(true), then sets c4 to 1
    /// if the last Refresh marked the card open and not bad.
    /// </summary>
    public void SetTurn(int _stat,System.Action<bool> act = null,bool get = true , bool ani = true)
    {
        if (act != null || ani)
        {
            if (_stat == -1)
            {
                card.DoOpen(false, act);
            }
            else
            {
                card.DoOpen(true,act);
            }
        }
        else
        {
            if (_stat == -1)
            {
                card.SetOpen(false);
            }
            else
            {
                card.SetOpen(true);
            }
        }
        // Reads state set by Refresh, so Refresh must run first or this check uses stale values.
        if(get && isOpen && !isBad)
        {
            rewarditem.asCom.GetController("c4").selectedIndex = 1;
        }
    }

    /// <summary>
    /// -1 means unopened, 0 means bomb, and any other value means a prize. The prize branch calls
    /// reward.GetName and GetQuality, so _reward must be non-null for positive values.
    /// </summary>
    public void Refresh(int _stat,Reward _reward)
    {
        reward = _reward;
        if (_stat == -1)
        {
            isOpen = false;
            isBad = false;
        }else if(_stat == 0)
        {
            isOpen = true;
            isBad = true;
            rewarditem.visible = false;
            faceobj.asCom.GetController("c1").selectedIndex = 1;
        }
        else
        {
            isOpen = true;
            isBad = false;
            rewarditem.visible = true;
            faceobj.asCom.GetController("c1").selectedIndex = 0;
            item.Refresh(reward,2);
            faceobj.asCom.GetChild("title").text = reward.GetName();
            faceobj.asCom.GetController("quality").selectedIndex = (int)reward.GetQuality();
        }
    }

    void onChoose()
    {
        if(onchoose != null)
        {
            onchoose();
        }
    }

    void onClick()
    {
        if(onclick != null)
        {
            onclick();
        }
    }

}
