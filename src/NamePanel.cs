/*
 * Singleton panel where the player enters or rolls a nickname. Show(true) builds the "ui/nickname"
 * package on demand, and Init wires the buttons and TV-remote focus list. On first use Init loads,
 * from an SQLite file in StreamingAssets, a list of banned substrings and three lists of name
 * parts, then rolls a random name. Ok saves a non-empty name that contains no banned substring,
 * then hides the panel and runs overAct. Hiding removes the package and clears all lists through
 * Dispose, so the next Show reloads everything from the database.
 */
using FairyGUI;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class NamePanel : GPanelBase
{
    public System.Action overAct;
    private GObject SureBtn;
    private GObject RandomBtn;
    private GObject InputText;


    private static NamePanel _instance;
    public static NamePanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new NamePanel();
        }
        return _instance;
    }

    string filename = "sgrydata.db";
    List<string> name01list = new List<string>();
    List<string> name02list = new List<string>();
    List<string> name03list = new List<string>();

    List<string> wrongnamelist = new List<string>();

	bool firstRandom = true;

    public override void Init(GComponent c)
    {
        base.Init(c);
        ControlUITVG ctg = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        SureBtn = gcom.GetChild("SureBtn");
        RandomBtn = gcom.GetChild("RandomBtn");
        InputText = gcom.GetChild("input").asCom.GetChild("title");

        SureBtn.onClick.Add(Ok);
        RandomBtn.onClick.Add(RandName);
        List<TVBtnG> tvbtnglist = new List<TVBtnG>();
        InputText.onClick.Add(InputBtn);
        TVBtnG tvbtng = UIManager.GetInstance().AddTvBtnG(gcom.GetChild("input"));
        tvbtng.btntype = TVBtnG.btnType.INPUT;
        var gt = InputText.asTextInput;
        gt.onFocusOut.Add(OnFocusOut);
        gt.onFocusIn.Add(RefreshColor);
        tvbtnglist.Add(tvbtng);
        tvbtnglist.Add(UIManager.GetInstance().AddTvBtnG(RandomBtn));
        tvbtnglist.Add(UIManager.GetInstance().AddTvBtnG(SureBtn));
        tvbtnglist.Add(UIManager.GetInstance().AddTvBtnG(SureBtn));
        ctg.isGetOldBut = false;
        // The focus table holds the input, RandomBtn and SureBtn entries in that order.
        ctg.refreshButtonsTable(tvbtnglist, tvbtnglist.Count, 2, 0, 1, 0);
        if (name01list.Count == 0)
        {
            LoadName();
        }

        // Init runs inside Show when the panel has to be rebuilt, and it resets overAct. A
        // callback must therefore be assigned after Show(true) for it to survive.
        overAct = null;
    }
    void RefreshColor()
    {
        gcom.GetChild("input").asCom.GetController("c1").selectedIndex = 0;
    }
    /// <summary>
    /// Switches the input's c1 controller to state 1 only when the text is empty; typing focus
    /// (RefreshColor) puts it back to state 0.
    /// </summary>
    void RefreshGreyColor()
    {
        if (InputText.text.Equals(string.Empty))
        {
            gcom.GetChild("input").asCom.GetController("c1").selectedIndex = 1;
        }
    }
    void InputBtn()
    {
        InputText.asTextInput.RequestFocus();
    }
    void OnFocusOut()
    {
        Debug.Log("输入文字为：" + InputText.text);
        RefreshGreyColor();
    }

    /// <summary>
    /// WrongName is read before Name because IsNameOK filters every name part against
    /// wrongnamelist. Each of the three part columns is filtered on its own, so a row can add to
    /// some lists and not to others.
    /// </summary>
    void LoadName()
    {
        SQLiteDB dbaccess = new SQLiteDB();

        string loadDBpath = string.Empty;
        loadDBpath = System.IO.Path.Combine(Application.streamingAssetsPath, filename);

        //读取db  
        WWW www = new WWW(loadDBpath);
        // Spins until WWW finishes, so the file read blocks the calling frame.
        while (!www.isDone) {}
        if (www.bytes.Length > 0)
        {
            MemoryStream stream = new MemoryStream();
            stream.Write(www.bytes, 0, www.bytes.Length);
            // The downloaded bytes are copied into a MemoryStream and opened as an in-memory
            // database; nothing is read from the file path directly.
            dbaccess.OpenStream("stream2", stream);
            SQLiteQuery qr = new SQLiteQuery(dbaccess, "SELECT * FROM WrongName");
            while (qr.Step())
            {
                wrongnamelist.Add(qr.GetString("Name"));
            }
            qr.Release();

            qr = new SQLiteQuery(dbaccess, "SELECT * FROM Name");
            while (qr.Step())
            {
                if (IsNameOK(qr.GetString("Name01")))
                    name01list.Add(qr.GetString("Name01"));
                if (IsNameOK(qr.GetString("Name02")))
                    name02list.Add(qr.GetString("Name02"));
                if (IsNameOK(qr.GetString("Name03")))
                    name03list.Add(qr.GetString("Name03"));
            }
            qr.Release();
            dbaccess.Close();
            stream.Dispose();
        }else{
            Debug.LogError("没有找到data");
        }

        dbaccess.Close();
        www.Dispose();
        RandName();
    }
    /// <summary>
    /// Does nothing unless all three part lists have entries. Otherwise it joins one random entry
    /// from each list (for example part1[2] + part2[0] + part3[5]), writes it to the input and sets
    /// the normal text style.
    /// </summary>
    void RandName()
    {
        if (name01list.Count == 0 || name02list.Count == 0 || name03list.Count == 0)
        {
            return;
        }
        string newname = name01list[Random.Range(0, name01list.Count)] + name02list[Random.Range(0, name02list.Count)] + name03list[Random.Range(0, name03list.Count)];
        InputText.text = newname;
        RefreshColor();
    }

    private void Ok()
    {
        // Trimming is used only for the emptiness test; the saved nickname keeps any leading or
        // trailing spaces.
        if (!string.IsNullOrEmpty(InputText.text.Trim()))
        {
            if (IsNameOK(InputText.text))
            {
                GameManager.savedata.SetNickName(InputText.text);

                Show(false);
                if (overAct != null)
                {
                    overAct();
                }
            }
            else
            {
                NoticePanel.GetInstance().Refresh("包含非法字符!", false, null);
            }
        }
        else
        {
            NoticePanel.GetInstance().Refresh("昵称不能为空!", false, null);
        }
    }
    /// <summary>
    /// Rejects str if any banned entry appears anywhere inside it as a case-sensitive substring.
    /// With an empty banned list every string passes.
    /// </summary>
    private bool IsNameOK(string str)
    {
        for (int i = 0; i < wrongnamelist.Count; i++)
        {
            if (str.Contains(wrongnamelist[i]))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Emptying name01list is what makes the next Init call LoadName again.
    /// </summary>
    public override void Dispose()
    {
        name01list.Clear();
        name02list.Clear();
        name03list.Clear();
        wrongnamelist.Clear();
        base.Dispose();
    }

    public override void Show(bool b)
    {
        // A missing component or transform means the panel was disposed or never built, so the
        // package is added and the panel rebuilt before the base show runs.
        if(gcom == null || transform == null){
            UIPackage.AddPackage("ui/nickname");
            GComponent gc = UIPackage.CreateObject("nickname", "NamePanel").asCom;
		    GRoot.inst.AddChild(gc);
            Init(gc);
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
            UIControlG.GetInstance().closeUI(this.transform.gameObject);
            UIPackage.RemovePackage("ui/nickname");
            Dispose();
            // After closing, the guide check runs only when the game is not in INTERNET mode.
            if (GameManager.GetInstance().gamenettype != GameNetType.INTERNET)
            {
                GameManager.GetInstance().CheckGuide();
            }
        }
    }
}
