/*
 * Simulates an opponent search for an arena match, then hands the chosen AI opponent to
 * AIReadyPanel. Show(true) enables input, registers with UIControlG and calls RefreshMyself, which
 * fills the player's side and starts the GoFinding coroutine. After a random delay, the coroutine
 * marks an AI battle in the save data, locks input and picks an opponent near the player's rank
 * from GameManager.localdata.ais. The t1 transition then leads to StartBattleAni, which disposes
 * this panel and passes the opponent on. Closing before the delay ends stops the coroutine.
 */
using UnityEngine;
using System.Collections;
using FairyGUI;
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

public class ChooseEnemyPanel : GPanelBase
{
    private Coroutine findingCor;
    private MonoComponent mono;
    private ControlUITVG control;
    private RankUI myRankUI = new RankUI();
    private RankUI enemyRankUI = new RankUI();
    private static ChooseEnemyPanel _instance;
    private AiInfo enemyInfo;

    public ChooseEnemyPanel() : base()
    {
    }

    public static ChooseEnemyPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new ChooseEnemyPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject closeBtnO = c.GetChild("CloseBtn");
        closeBtnO.onClick.Add(CloseOnClick);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtnO);

        myRankUI.Init(gcom.GetChild("playerRank").asCom);
        enemyRankUI.Init(gcom.GetChild("enemyRank").asCom);
        gcom.fairyBatching = true;
        mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
        // t1 follows Time.timeScale instead of ignoring it.
        gcom.GetTransition("t1").ignoreEngineTimeScale = false;

    }

    private void CloseOnClick()
    {
        this.Close();
    }

    private void RefreshMyself()
    {
        myRankUI.Refresh(true, 2);
        AccountUI accountUI = new AccountUI();
        accountUI.Init(gcom.GetChild("player").asCom);
        accountUI.Refresh();
        findingCor = mono.StartCoroutine(GoFinding());
    }

    private IEnumerator GoFinding()
    {
        // Range with int arguments excludes the upper bound, so the wait is 3, 4 or 5 seconds.
        yield return new WaitForSeconds(UnityEngine.Random.Range(3, 6));

        GameManager.savedata.SetAIBattling(true, false, false);
        // Input is locked once the search ends, so the panel takes no touches while the opponent
        // is revealed.
        gcom.touchable = false;
        if (control)
        {
            control.StopReceivingTouch = true;
        }

        RefreshEnemy();
        AudioManager.GetInstance().PlaySound("ui_stamp");
    }

    private void RefreshEnemy()
    {
        // The target rank is the player's rank, lowered by one when Range(1, 11) returns 9 or 10
        // (2 of 10 values) and the rank is above 1. For example, rank 5 searches rank 4 about one
        // time in five.
        enemyInfo = GetEnemyInfo(GameManager.savedata.account.rank + ((UnityEngine.Random.Range(1, 11) > 8 && GameManager.savedata.account.rank > 1) ? -1 : 0));
        if (enemyInfo != null)
        {
            // The opponent's displayed star count is random, from 0 to 2.
            enemyRankUI.Refresh(enemyInfo.rank, UnityEngine.Random.Range(0, 3), true, 2);

            // Shuffle runs before GetBestHero and GetFightPower are read.
            enemyInfo.Shuffle();
            AccountUI accountUI = new AccountUI();
            accountUI.Init(gcom.GetChild("enemy").asCom);
            accountUI.Refresh(enemyInfo.GetBestHero().icon, enemyInfo.name, enemyInfo.GetFightPower());
            gcom.GetTransition("t1").Play(StartBattleAni);
            this.SetControllerState("c1", 1);
        }
        else
        {
            Debug.Log("寻找对手出错！");
        }
    }

    private void StartBattleAni()
    {
        Show(false);
        AIReadyPanel.GetInstance().Refresh(enemyInfo);
    }

    private AiInfo GetEnemyInfo(int rank)
    {
        // Candidates are the AIs at exactly this rank. Once the player's rank is above 3, each AI
        // at rank + 1 is also added with a 50% chance, decided per AI.
        List<AiInfo> list = new List<AiInfo>();
        for (int i = 0; i < GameManager.localdata.ais.Count; ++i)
        {
            if (GameManager.localdata.ais[i].rank == rank)
            {
                list.Add(GameManager.localdata.ais[i]);
            }

            if (GameManager.savedata.account.rank > 3 && GameManager.localdata.ais[i].rank == rank + 1 && UnityEngine.Random.Range(0, 100) < 50) //同等rank，后继rank+1
            {
                list.Add(GameManager.localdata.ais[i]);
            }
        }

        if (list.Count > 0)
        {
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
        else
        {
            // With no candidates, this falls back to every AI that shares the rank of the first
            // entry. null is returned only when ais is empty.
            for (int i = 0; i < GameManager.localdata.ais.Count; ++i)
            {
                if (GameManager.localdata.ais[i].rank == GameManager.localdata.ais[0].rank)
                {
                    list.Add(GameManager.localdata.ais[i]);
                }
            }

            if (list.Count > 0)
            {
                return list[UnityEngine.Random.Range(0, list.Count)];
            }
        }

        return null;
    }

    public override void Show(bool b)
    {
        if (gcom == null || this.transform == null)
        {
            // Creates the component from the arena package without loading it, so ArenaPanel must
            // have added that package first.
            GComponent go = UIPackage.CreateObject("arena", "ChooseEnemyPanel").asCom;
            GRoot.inst.AddChild(go);
            Init(go);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }
        base.Show(b);

        if (b)
        {
            gcom.touchable = true;
            if (control)
            {
                control.StopReceivingTouch = false;
            }
            UIControlG.GetInstance().addUI(this);
            RefreshMyself();
        }
        else
        {
            // findingCor is set only once RefreshMyself has run.
            if (findingCor != null)
            {
                mono.StopCoroutine(findingCor);
            }
            UIControlG.GetInstance().closeUI(this.transform.gameObject);
            Dispose();
        }
    }
}
