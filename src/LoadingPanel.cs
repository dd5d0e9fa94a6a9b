/*
 * Shows a full-screen loading screen while a scene is loaded additively or unloaded, then runs a
 * caller-supplied callback and tears the screen down. LoadScene and UnloadScene first drop the
 * scene named in loadname and free unused assets, forcing a garbage collection unless skiploading
 * is set. Show(true) builds the UI on demand and ChooseLoading picks one of two illustration
 * layouts. A coroutine on the attached MonoComponent then drives the timing: it sets controller c1
 * to page 0, then to loadingIndex, waits, invokes the action and calls Show(false). Show(false)
 * removes the UI package and disposes the panel, so each later Show(true) rebuilds it.
 */
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using FairyGUI;
using LitJson;
using UnityEngine.Networking;

public class LoadingPanel : GPanelBase
{
    /// <summary>
    /// Added to the panel's GameObject in Init and used to start every coroutine this panel runs.
    /// </summary>
    private MonoComponent mono;
    private static LoadingPanel _instance;
    /// <summary>
    /// Page for controller c1 once the half-second blank page has passed: RefreshHeroLoading sets
    /// it to 1 and RefreshSpecialHeroLoading sets it to 2.
    /// </summary>
    public int loadingIndex=0;

    private RewardItem material;
    private float loadingSpeed = 2f;
    public string loadname=string.Empty;

    public bool[] loadingBoolList = new bool[8];
    /// <summary>
    /// Threshold out of 10 used by ChooseLoading: a roll of 1..10 at or below it picks the hero
    /// layout, so 7 gives 70%. It becomes 9 (90%) after the special layout has been picked once.
    /// </summary>
    private int heroLoadingRate = 7;
    public List<int> loadingTipIndex = new List<int>();
    /// <summary>
    /// Lazily creates the single instance; its UI is not built here but on the first Show.
    /// </summary>
    public static LoadingPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new LoadingPanel();
        }
        return _instance;
    }
    /// <summary>
    /// Attaches MonoComponent and ControlUITVG to the root display object and wraps child
    /// "material" in the RewardItem that the special-hero layout fills.
    /// </summary>
    public override void Init(GComponent c)
    {
        base.Init(c);

        mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
        ControlUITVG t_control1 = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        material = new RewardItem();
        material.Init(gcom.GetChild("material").asCom);
    }
    /// <summary>
    /// Unloads the scene loaded before, if any, and then records the new name, so loadname names
    /// only the latest additive scene.
    /// </summary>
    public void LoadScene(string sn, UnityAction action = null)
    {
        if (loadname != string.Empty)
        {
            SceneManager.UnloadScene(loadname);
            loadname = string.Empty;
        }

        loadname = sn;
        Show(true);
        Resources.UnloadUnusedAssets();
        if (!GameManager.GetInstance().skiploading)
        {
            System.GC.Collect();
        }

        // Must come after Show(true), because when the panel has been disposed, Show rebuilds it
        // and Init creates a fresh mono.
        mono.StartCoroutine(AsyncLoading(action));
    }
    /// <summary>
    /// Runs the normal loading-screen timing without loading or unloading any scene, then calls
    /// action.
    /// </summary>
    public void LoadingFake(UnityAction action = null)
    {
        Show(true);
        mono.StartCoroutine(Loading(action));
    }
    /// <summary>
    /// Does nothing when no scene is recorded: the screen is not shown and action is never called.
    /// </summary>
    public void UnloadScene(UnityAction action = null)
    {
        if (loadname != string.Empty)
        {
            SceneManager.UnloadScene(loadname);
            loadname = string.Empty;
            Resources.UnloadUnusedAssets();

            if (!GameManager.GetInstance().skiploading)
            {
                System.GC.Collect();
            }
            Show(true);
            mono.StartCoroutine(Loading(action));
        }
    }
    /// <summary>
    /// Timing: page 0 for 0.5s, then the chosen layout for 5s (skipped when skiploading is set),
    /// then action, then hide. That is 5.5s normally and 0.5s when skipping.
    /// </summary>
    private IEnumerator Loading(UnityAction action = null)
    {
        SetControllerState("c1", 0);

        yield return new WaitForSeconds(0.5f);

        SetControllerState("c1", loadingIndex);
        if (GameManager.GetInstance().skiploading)
        {

        }
        else {
            yield return new WaitForSeconds(5f);
        }
        

        if (action != null)
        {
            action();
        }
        Show(false);
    }

    /// <summary>
    /// With skiploading the scene loads synchronously. Otherwise it loads asynchronously with
    /// activation held back, stays on screen for at least 4.5s, and then polls once per fixed
    /// update.
    /// </summary>
    private IEnumerator AsyncLoading(UnityAction action = null)
    {
        SetControllerState("c1", 0);

        yield return new WaitForSeconds(0.5f);

        SetControllerState("c1", loadingIndex);
        if (GameManager.GetInstance().skiploading)
        {
            SceneManager.LoadScene(loadname, LoadSceneMode.Additive);
        }
        else
        {
            AsyncOperation operation = SceneManager.LoadSceneAsync(loadname, LoadSceneMode.Additive);
            // While activation is disallowed, Unity's AsyncOperation.progress stops at 0.9, which
            // is why the loop below treats 90 as done.
            operation.allowSceneActivation = false;
            yield return new WaitForSeconds(4.5f);
            while (true)
            {

                float targetvalue = operation.progress * 100f;
                // Example: progress 0.9 gives 90, which is raised to 100, so activation is allowed
                // and the loop exits. Progress 0.4 gives 40, so the loop waits another fixed step.
                if (targetvalue >= 90)
                {
                    targetvalue = 100;
                }
                if (targetvalue != 100)
                {
                    yield return new WaitForFixedUpdate();
                }
                else
                {
                    operation.allowSceneActivation = true;
                    break;
                }
            }
        }
        // The action runs half a second after activation was allowed, not after it is confirmed
        // finished.
        yield return new WaitForSeconds(0.5f);
        if (action != null)
        {
            action();
        }
        Show(false);
    }
    /// <summary>
    /// Picks a random hero from GetHeroLoading. For the first four loads, counted under key "Load"
    /// in the account action JSON (0 when the key is missing), it uses the fixed order 101, 201,
    /// 108, 409 and bumps the counter. Example: Load = 2 gives hero 108.
    /// </summary>
    private void RefreshHeroLoading()
    {
        loadingIndex = 1;

        var list= GameManager.GetInstance().GetHeroLoading();
        int heroid = list[Random.Range(0, list.Count)].id;

        int t_loaddCount = 0;
        JsonData t_loadData = JsonMapper.ToObject(GameManager.savedata.account.action);
        if (t_loadData.Keys.Contains("Load"))
        {
            t_loaddCount = int.Parse(t_loadData["Load"].ToString());
        }
        if (t_loaddCount < 4)
        {
            switch (t_loaddCount)
            {
                case 0:
                    heroid = 101;
                    break;
                case 1:
                    heroid = 201;
                    break;
                case 2:
                    heroid = 108;
                    break;
                case 3:
                    heroid = 409;
                    break;
            }

            GameManager.savedata.AddLoadCount();
        }



        // Prefab path is "sgry/hero0" plus the id, so hero 101 loads "sgry/hero0101". The root
        // copy is destroyed once its skeleton has been handed to the GoWrapper.
        GameObject obj = Object.Instantiate(Resources.Load("sgry/hero0" + heroid)) as GameObject;
 

        SkeletonAnimation skeleton = obj.transform.Find("skeleton").GetComponent<SkeletonAnimation>();
       skeleton.transform.localScale = new Vector3(100, 100, 100);
        skeleton.state.SetAnimation(0, "run", true);
        // Advances the looping run animation by 0.2 seconds before it is displayed.
        skeleton.state.Update(0.2f);
        GoWrapper host2 = new GoWrapper(skeleton.gameObject);
        gcom.GetChild("hero").asGraph.SetNativeObject(host2);
        Object.Destroy(obj);

        HeroInfo info = GameManager.localdata.GetHeroInfo(heroid);
        gcom.GetChild("heroName").text = info.name;
        // When a codex description exists, it is shown with a leading indent. Otherwise a fixed
        // message says the hero is not configured in that table.
        if (!string.IsNullOrEmpty(GameManager.localdata.GetDicInfoByHeroID(heroid).destext))
        {
            gcom.GetChild("heroDes").text = "       " + GameManager.localdata.GetDicInfoByHeroID(heroid).destext;
            

        }
        else
        {
            gcom.GetChild("heroDes").text = "图鉴表里未配置该武将！";  

        }

        gcom.GetChild("tips").text = "小贴士:" + GameManager.localdata.GetTips();
    }
    /// <summary>
    /// Shows an upgrade pair of special heroes: 1001 next to 1002, or 1002 next to 1003. The pair
    /// moves up when IsFullSpecialHero(2) holds or on a 50% roll. _index (1 or 2) picks the
    /// material id from the first special hero entry, and controller c2, the two names and the tip
    /// follow the same choice.
    /// </summary>
    private void RefreshSpecialHeroLoading()
    {
        loadingIndex = 2;
        int heroid = 1001;
        int _index = 1;
        if (GameManager.GetInstance().IsFullSpecialHero(2) || Random.Range(0, 2) == 0)
        {
            heroid += 1;
            _index+=1;
        }
        if (heroid == 1001)
        {
            SetControllerState("c2", 0);
            gcom.GetChild("leftName").text = "弓箭车";
            gcom.GetChild("rightName").text = "投石车";
            gcom.GetChild("tips").text = "弓箭车升至10级可进阶成投石车！";
        }
        else
        {
            SetControllerState("c2", 1);
            gcom.GetChild("leftName").text = "投石车";
            gcom.GetChild("rightName").text = "火炮车";
            gcom.GetChild("tips").text = "投石车升至20级可进阶成火炮车！";
        }

        int m_id = GameManager.localdata.specialherolist[0].GetMaterialID(_index);
        material.Refresh(new Reward(RewardType.Material, m_id, 1),2);


        GameObject obj = Object.Instantiate<GameObject>(Resources.Load<GameObject>("sgry/hero0" + heroid));
        var skeleton = obj.GetComponentInChildren<SkeletonAnimation>();
        skeleton.transform.localScale = new Vector3(120, 120, 120);
        GoWrapper host1 = new GoWrapper(skeleton.gameObject);
        gcom.GetChild("hero1").asGraph.SetNativeObject(host1);
        Object.Destroy(obj);


        // The right-hand prefab is always the id after heroid, e.g. 1002 loads "sgry/hero01003".
        obj = Object.Instantiate<GameObject>(Resources.Load<GameObject>("sgry/hero0" + (heroid + 1)));
        skeleton = obj.GetComponentInChildren<SkeletonAnimation>();
        skeleton.transform.localScale = new Vector3(120, 120, 120);
        GoWrapper host2 = new GoWrapper(skeleton.gameObject);
        gcom.GetChild("hero2").asGraph.SetNativeObject(host2);
        Object.Destroy(obj);
     

    }
    /// <summary>
    /// Until guide[1] reaches 2, the hero layout is always used. After that, IsFullSpecialHero(3)
    /// forces the hero layout; otherwise it wins with heroLoadingRate out of 10 and the special
    /// layout takes the rest.
    /// </summary>
    private void ChooseLoading()
    {
        if (GameManager.savedata.account.guide[1] >= 2)
        {
            if (GameManager.GetInstance().IsFullSpecialHero(3) || Random.Range(1, 11) <= heroLoadingRate)
            {
                RefreshHeroLoading();
            }
            else
            {
                heroLoadingRate = 9;
                RefreshSpecialHeroLoading();
            }
        }
        else
        {
            RefreshHeroLoading();
        }


    }

    /// <summary>
    /// Shows the screen for five seconds, then hides it and opens MainMenu and TestPanel.
    /// </summary>
    public void TestOpen()
    {
        Show(true);
        mono.StartCoroutine(WaitClose());
    }
    private IEnumerator WaitClose()
    {
        yield return new WaitForSeconds(5);
        Show(false);
        UIControlG.GetInstance().addUI(MainMenu.GetInstance());
        UIControlG.GetInstance().addUI(TestPanel.GetInstance());
    }
    /// <summary>
    /// Rebuilds from package "ui/loading" whenever gcom or transform is missing, which is the case
    /// after each Show(false) disposes the panel. Sorting order 498 places it above GRoot children
    /// with lower orders.
    /// </summary>
    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/loading");
            GComponent tgc = UIPackage.CreateObject("loading", "LoadingPanel").asCom;
            GRoot.inst.AddChild(tgc);
            tgc.sortingOrder = 498;
            Init(tgc);
            gcom.fairyBatching = true; 
            gcom.MakeFullScreen();
        }

        if (b)
        {
            // Switches UI immediately and pauses the background music; nothing in this method
            // resumes it.
            UIControlG.GetInstance().changeUIImmediatly(this);
            AudioManager.GetInstance().PauseBGM();

            ChooseLoading();

            base.Show(b);
        }
        
      
        else
        {
            // Resets c1 to the blank page before the package is removed and the panel disposed.
            SetControllerState("c1", 0);
            base.Show(b);
            UIPackage.RemovePackage("ui/loading");
            Dispose();
        }
    }
}
