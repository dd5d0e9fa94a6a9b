/*
 * Lists an account's character slots so the player can pick or create a character. Refresh shows
 * the panel and creates maxcount slots: the first list.Count hold existing characters and the rest
 * are empty. All slots go into one TV focus table. A slot that gains focus calls chooseItem to
 * scroll itself into view. The close button disconnects from the server before hiding, and hiding
 * disposes the panel, so the next Refresh builds it again.
 */
using System.Collections.Generic;
using FairyGUI;
using CyvaTec.Games.Entity;

public class CharacterListPanel : GPanelBase
{
    private ControlUITVG control;
    private GList listui;
    private List<CharacterIcon> characterlist = new List<CharacterIcon>();

    private static CharacterListPanel _instance;

    public static CharacterListPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new CharacterListPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject button = c.GetChild("CloseBtn");
        button.onClick.Add(() => {
            NetManager.Disconnect();
            Close();
        });
        control.backBtn = UIManager.GetInstance().AddTvBtnG(button);
        listui = c.GetChild("n2").asList;
    }
    public override void Dispose()
    {
        base.Dispose();
        characterlist.Clear();
    }

    public void chooseItem(CharacterIcon icon)
    {
        listui.ScrollToView(listui.GetChildIndex(icon.gcom), true, false);

    }
    public void Refresh(string accountname,List<CharacterData> list,int maxcount)
    {
        Show(true);
        // Controller c2 uses page 0 for WX logins and page 1 for every other login type.
        if (NetManager.logintype == LoginType.WX)
        {
            SetControllerState("c2", 0);
        }
        else
        {
            SetControllerState("c2", 1);
        }
			
        gcom.GetChild("accountname").asTextField.text = accountname;
        List<TVBtnG> btns = new List<TVBtnG>();
        // The slot count comes from maxcount, not from the list. With maxcount 3 and one character
        // you get one filled slot and two empty ones; characters past maxcount are not shown.
        for (int i = 0; i < maxcount; i++)
        {
            GComponent com = UIPackage.CreateObjectFromURL(listui.defaultItem).asCom;
            CharacterIcon item = new CharacterIcon();
            item.Init(com);
            btns.Add(item.tvbtnG);
            if (i < list.Count)
            {
                item.Refresh(list[i]);
            }
            else
            {
                item.Refresh(null);
            }
            listui.AddChild(com);
        }
        control.refreshButtonsTable(btns, btns.Count, 1, btns.Count, 0, 0);
    }


    override public void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            // This Show does not add the start package, so that package must already be loaded.
            GComponent g1 = UIPackage.CreateObject("start", "CharacterListPanel").asCom;
            GRoot.inst.AddChild(g1);
            Init(g1);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b)
        {
            UIControlG.GetInstance().addUI(this);
        }
        else
        {
			UIControlG.GetInstance ().closeUI (transform.gameObject);
            Dispose();
        }
    }
}
