/*
 * Runs one battle at a time through a shared instance: each StartBattle overload hands teams and
 * an end callback to Load, which ends any earlier battle, loads the battle scene and then has
 * Create spawn heroes, soldiers and chariots under one root object. Fight begins when CheckDialog
 * finds the READY state with a root present, casting opening skills and buffs. Update, hooked to
 * the root's MonoComponent, then counts time and calls the stored callback once a side is wiped
 * out or time runs out. The callbacks write stars, rewards and daily-task counters to
 * GameManager.savedata and open result panels, while FindTarget, RandomEnemy and GetSkillTargets
 * all query the shared units list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//战斗管理 开始/结束战斗 战斗中的武将
//战斗场景由LoadingPanel加载;双方武将(带士兵)和战车在玩家循环里自己打,一方全灭或超时(算输)结束,再按战斗类型结算
public class BattleManager
{
    //刚拿到星的关卡 选关界面播放星星动画后置为-1
    public int starLevelID = -1;

    /// <summary>
    /// READY until Fight, FIGHTING while Update checks for the end, END once the callback has
    /// fired; EndBattle sets it back to READY.
    /// </summary>
    public BattleProgress progress = BattleProgress.READY;

    //战斗时长上限(秒)
    public float maxtime = 90;
    /// <summary>
    /// Battle seconds so far; it adds Time.deltaTime, which Time.timeScale scales, so at speed 2
    /// the 90-second limit passes in 45 real seconds.
    /// </summary>
    private float time;

    //本场战斗的武将(双方)
    private List<Hero> herolist = new List<Hero>();
    //全部单位(武将、士兵、战车)
    private List<Role> units = new List<Role>();
    /// <summary>
    /// Parent of every unit; a non-null root means a battle is loaded, which CheckDialog requires.
    /// </summary>
    private GameObject root;
    /// <summary>
    /// Result callback for the current battle, set by Create and called once with true only for a
    /// win.
    /// </summary>
    private Action<bool> onend;

    //剧情战斗的双方
    private static readonly List<HeroIDLV> storyself = new List<HeroIDLV> { new HeroIDLV(101, 10, 1), new HeroIDLV(0, 0, 0), new HeroIDLV(0, 0, 0), new HeroIDLV(201, 10, 1) };
    private static readonly List<HeroIDLV> storyenemy = new List<HeroIDLV> { new HeroIDLV(601, 1, 1), new HeroIDLV(602, 1, 1), new HeroIDLV(0, 0, 0), new HeroIDLV(604, 1, 1) };

    private static BattleManager _instance;

    public static BattleManager GetInstance()
    {
        if (_instance == null)
        {
            _instance = new BattleManager();
        }
        return _instance;
    }

    /// <summary>
    /// Ends any running battle and drops the instance, so the next GetInstance starts from a fresh
    /// manager.
    /// </summary>
    public static void Dispose()
    {
        if (_instance != null)
        {
            _instance.EndBattle();
        }
        _instance = null;
    }

    //剧情战斗
    public void StartBattle()
    {
        Load(storyself, storyenemy, new List<HeroIDLV>(), win => BestHeroPanel.GetInstance().Open());
    }

    //竞技场
    public void StartBattle(AiInfo ai)
    {
        Load(null, ai.teamlist, ai.specialherolist, win =>
        {
            // Every arena fight counts toward the daily task; a victory also counts as a win, and
            // progress is saved before a result panel opens.
            GameManager.savedata.dailytaskprogress.arenafight++;
            if (win)
            {
                GameManager.savedata.dailytaskprogress.arenavictory++;
            }
            GameManager.savedata.SaveDailyTaskProgress();
            if (win)
            {
                AIWinPanel.GetInstance().Show(true);
            }
            else
            {
                AILosePanel.GetInstance().Show(true);
            }
        });
    }

    //争夺 saveid为城池存档id
    public void StartBattle(AiInfo ai, int saveid)
    {
        Load(null, ai.teamlist, ai.specialherolist, win => CountryEnd(win, () => GameManager.savedata.CountryFightSuccess(saveid)));
    }

    //特殊事件
    public void StartBattle(CountrySpecialFightInfo info, int saveid)
    {
        Load(null, info.teamlist, info.specialherolist, win => CountryEnd(win, () => GameManager.savedata.CountrySpecialFightSuccess(saveid)));
    }

    //关卡 赢了按阵亡武将数给星(0个3星 1个2星 更多1星)和掉落
    public void StartBattle(LevelInfo level)
    {
        Load(null, level.teamlist, level.specialherolist, win =>
        {
            if (!win)
            {
                Lose();
                return;
            }
            // Only self heroes with pos below 6 count, so a lost chariot never costs a star: 1
            // dead hero gives 3 - 1 = 2 stars.
            int star = 3 - Math.Min(2, herolist.FindAll(h => h.teamtype == TeamType.SELF && h.pos < 6 && h.IsDead()).Count);
            LevelSave save = GameManager.savedata.GetLevelSave(level.id);
            // starLevelID is set only when the star count beats the saved one, so the level-select
            // star animation plays only for an improvement.
            if (save == null || save.star < star)
            {
                starLevelID = level.id;
            }
            ShowReward(GameManager.localdata.GetLevelReward(level.id));
            if (level.isDaily)
            {
                GameManager.savedata.UpdateDailyLevelSave(level.id, star);
                GameManager.savedata.dailytaskprogress.challengediffonce[(int)level.hardLevel] = 1;
                GameManager.savedata.SaveDailyTaskProgress();
            }
            else
            {
                GameManager.savedata.UpdateLevelSave(level.id, star);
            }
        }, !level.isDaily && GameManager.savedata.account.guide[3] == 0 && GameManager.savedata.account.guide[0] >= 2);
    }

    //测试战斗 对手为enemylist
    public void StartBattleTest(List<HeroIDLV> enemylist)
    {
        Load(null, enemylist, new List<HeroIDLV>(), win =>
        {
            if (win)
            {
                BestHeroPanel.GetInstance().Open();
            }
            else
            {
                Lose();
            }
        });
    }

    //战斗前的提示和对话结束后开战
    public void CheckDialog()
    {
        if (progress == BattleProgress.READY && root != null)
        {
            Fight();
        }
    }

    //结束战斗 清掉武将和战斗界面
    public void EndBattle()
    {
        for (int i = 0; i < herolist.Count; i++)
        {
            // The Unity bool test skips heroes whose GameObjects are already destroyed.
            if (herolist[i])
            {
                UnityEngine.Object.Destroy(herolist[i].gameObject);
            }
        }
        herolist.Clear();
        // Soldiers and chariots are children of root, so destroying it removes every remaining
        // unit.
        if (root)
        {
            UnityEngine.Object.Destroy(root);
        }
        root = null;
        units.Clear();
        //结算界面已接管遥控器 战斗界面直接释放(包留着,下次Show时还在)
        BattlePanel.GetInstance().Dispose();
        progress = BattleProgress.READY;
        // Resets the speed that BattlePanel's speed button may have set to 2.
        Time.timeScale = 1;
    }

    //按输出从高到低
    public List<Hero> GetDpsHeroList()
    {
        // Sorts a copy, so herolist keeps its spawn order for the other queries.
        List<Hero> list = new List<Hero>(herolist);
        list.Sort((a, b) => b.attribute.dps.CompareTo(a.attribute.dps));
        return list;
    }

    //己方玩家的武将放怒气技能要开着自动
    public bool Auto()
    {
        return BattlePanel.GetInstance().auto;
    }

    //加载战斗场景后摆好双方;self为空时是存档里上阵的武将和出战的战车;unlock时先提示解锁倍速和自动
    private void Load(List<HeroIDLV> self, List<HeroIDLV> enemy, List<HeroIDLV> enemyspecial, Action<bool> end, bool unlock = false)
    {
        // Clears any previous battle before loading, so units and heroes never mix across battles.
        EndBattle();
        //主界面在战斗后由MainMenu.Show(true)重建
        if (MainMenu.GetInstance().transform != null)
        {
            MainMenu.GetInstance().Dispose();
        }
        AudioManager.GetInstance().ChangeBGM("bg_battle");
        LoadingPanel.GetInstance().LoadScene("battle", () =>
        {
            Create(self, enemy, enemyspecial, end);
            //加载界面暂停了音乐
            AudioManager.GetInstance().ContinueBGM();
            BattlePanel.GetInstance().Show(true);
            if (unlock)
            {
                UnlockSpAndAutoPanel.GetInstance().Refresh(UnlockBtnType.Speed);
            }
            else
            {
                // Without the unlock panel the fight starts as soon as the scene is ready; with
                // it, that panel is expected to call CheckDialog.
                CheckDialog();
            }
        });
    }

    //摆好双方 战斗结束时调用end(是否赢了)
    public void Create(List<HeroIDLV> self, List<HeroIDLV> enemy, List<HeroIDLV> enemyspecial, Action<bool> end)
    {
        onend = end;
        root = new GameObject("battle");
        MonoComponent mono = root.AddComponent<MonoComponent>();
        // Update runs through the root's component, so it stops when EndBattle destroys root.
        mono.OnUpdate = Update;
        time = 0;
        if (self == null)
        {
            // The saved team's index is the position, and 0 marks an empty slot.
            List<int> team = GameManager.savedata.account.teamlist;
            for (int i = 0; i < team.Count; i++)
            {
                if (team[i] > 0)
                {
                    AddHero(GameManager.localdata.GetHeroInfo(team[i]), null, TeamType.SELF, i);
                }
            }
            // Chariot slots 1 to 3 go to positions 6 to 8, and only when switched on in the save.
            for (int i = 1; i <= 3; i++)
            {
                SpecialHeroSave sh = GameManager.savedata.GetSpecialHeroSave(i);
                if (sh != null && sh.on)
                {
                    AddSpecial(sh.lv, sh.step, TeamType.SELF, 5 + i);
                }
            }
        }
        else
        {
            AddTeam(self, new List<HeroIDLV>(), TeamType.SELF);
        }
        AddTeam(enemy, enemyspecial, TeamType.ENEMY);
    }

    private void AddTeam(List<HeroIDLV> team, List<HeroIDLV> special, TeamType type)
    {
        for (int i = 0; i < team.Count; i++)
        {
            // Entries with id 0 are empty slots: in the story team, positions 1 and 2 stay free.
            if (team[i].id > 0)
            {
                AddHero(GameManager.localdata.GetHeroInfo(team[i].id), team[i], type, i);
            }
        }
        for (int i = 0; i < special.Count; i++)
        {
            // Enemy chariots with star 0 are skipped; the rest take positions from 6 upward in
            // list order.
            if (special[i].star > 0)
            {
                AddSpecial(special[i].lv, special[i].star, type, 6 + i);
            }
        }
    }

    //武将:玩家的按存档算(idlv为空),其余按等级星级固定装备;带soldiercount个士兵,士兵有武将1/5的生命和攻击
    private void AddHero(HeroInfo info, HeroIDLV idlv, TeamType type, int pos)
    {
        Hero hero = NewHero(info);
        if (idlv == null)
        {
            hero.attribute.Init(hero, info);
        }
        else
        {
            hero.attribute.Init(hero, info, idlv.lv, idlv.star, idlv.additionList);
        }
        hero.attribute.attackcd = info.attackcd;
        Place(hero, hero, type, pos);
        SoldierType soldiertype = GameManager.localdata.GetSoldierInfo(info.soldierid).type;
        for (int i = 0; i < info.soldiercount; i++)
        {
            // Enemy soldiers use the prefab 5 numbers higher: soldier id 1 gives soldier01 for the
            // player and soldier06 for the enemy.
            GameObject go = UnityEngine.Object.Instantiate(Resources.Load("sgry/soldier0" + (info.soldierid + (type == TeamType.SELF ? 0 : 5)))) as GameObject;
            Role soldier = go.AddComponent<Role>();
            Attribute a = hero.attribute;
            // With maxhp 1000 and att 200, each soldier gets 200 hp and 40 attack but the hero's
            // full defence, speed and cooldown.
            soldier.attribute.Init(a.maxhp / 5, a.att / 5, a.def, a.def2, a.speed, a.attackcd);
            Place(soldier, hero, type, pos);
        }
        if (soldiertype == SoldierType.BOW || soldiertype == SoldierType.MAGIC)
        {
            // The range is set after the soldiers are placed, so it reaches the hero and all his
            // soldiers.
            units.FindAll(u => u.hero == hero).ForEach(u => u.range = 6);
        }
    }

    //战车:step阶的武将(1001-1003),攻击按战车等级,一次打attNum个目标,不移动,打得到全场
    private void AddSpecial(int lv, int step, TeamType type, int pos)
    {
        HeroInfo info = GameManager.localdata.GetHeroInfo(GameManager.GetInstance().GetSpecialHeroID(step));
        SpecialHeroInfo special = GameManager.localdata.specialherolist[0];
        Hero hero = NewHero(info);
        // HP grows by lvhp for each level above 1: hp 500, lvhp 50 and lv 3 give 600; speed 0
        // keeps the chariot still.
        hero.attribute.Init(info.hp + info.lvhp * (lv - 1), (int)GameManager.GetInstance().GetSpecialHeroAtt(lv, step, false), info.def, info.def2, 0, special.attackcd);
        hero.attribute.lv = lv;
        hero.attribute.star = step;
        // step is 1-based, so step 1 reads attNum[0].
        hero.attribute.attnum = special.attNum[step - 1];
        Place(hero, hero, type, pos);
        hero.range = 20;
    }

    private Hero NewHero(HeroInfo info)
    {
        GameObject go = UnityEngine.Object.Instantiate(Resources.Load("sgry/hero0" + info.id)) as GameObject;
        Hero hero = go.GetComponent<Hero>();
        hero.attribute = new Attribute();
        hero.info = info;
        herolist.Add(hero);
        return hero;
    }

    //前排在±2 后排在±4 战车在±6 士兵站在武将前面半格
    private void Place(Role r, Hero hero, TeamType type, int pos)
    {
        r.hero = hero;
        r.teamtype = type;
        r.pos = pos;
        // The conditional covers the whole offset: position 6 or higher sits exactly at ±6 with no
        // soldier shift, while self position 4 puts the hero at -4 and his soldiers at -3.5.
        r.x = (pos >= 6 ? 6 : 2 + 2 * (pos / 3) - (r == hero ? 0 : 0.5f)) * (type == TeamType.SELF ? -1 : 1);
        r.transform.parent = root.transform;
        units.Add(r);
    }

    //开战:开场技能、同国家技能(同国武将数不少于usevalue)和更多目标buff
    private void Fight()
    {
        progress = BattleProgress.FIGHTING;
        for (int i = 0; i < herolist.Count; i++)
        {
            Hero hero = herolist[i];
            List<SkillInfo> skills = hero.attribute.skillist;
            // Index 0 is skipped; skills from index 1 fire here only if their condition holds at
            // the start.
            for (int j = 1; j < skills.Count; j++)
            {
                // The same-country count covers every hero on the caster's side, the caster and
                // chariots included.
                if (skills[j].usetype == UseType.STARTBATTLE || (skills[j].usetype == UseType.SAMECOUNTRY && herolist.FindAll(h => h.teamtype == hero.teamtype && h.info.country == hero.info.country).Count >= skills[j].usevalue))
                {
                    hero.CastSkill(skills[j], null);
                }
            }
            for (int j = 0; j < hero.attribute.targetskillList.Count; j++)
            {
                hero.AddBuff(hero.attribute.targetskillList[j]);
            }
        }
    }

    private void Update()
    {
        if (progress != BattleProgress.FIGHTING)
        {
            return;
        }
        time += Time.deltaTime;
        // Soldiers count as living units, so a side lasts while any of its units lives.
        bool self = units.Exists(u => u.teamtype == TeamType.SELF && !u.IsDead());
        bool enemy = units.Exists(u => u.teamtype == TeamType.ENEMY && !u.IsDead());
        if (!self || !enemy || time >= maxtime)
        {
            progress = BattleProgress.END;
            Time.timeScale = 1;
            // A timeout with both sides alive, or both sides wiped out, reports a loss.
            onend(self && !enemy);
        }
    }

    //争夺赢了:破坏城池,得到抢来的铜钱体力和经验
    private void CountryEnd(bool win, Func<List<Reward>> success)
    {
        if (!win)
        {
            Lose();
            return;
        }
        GameManager.savedata.dailytaskprogress.countryvictory++;
        GameManager.savedata.SaveDailyTaskProgress();
        // The save method runs only on a win and both applies the capture and returns the rewards
        // to show.
        ShowReward(success());
    }

    //奖励播完后展示输出最高的武将
    private void ShowReward(List<Reward> list)
    {
        // With no rewards the best-hero panel opens at once instead of after the reward display.
        if (list == null || list.Count == 0)
        {
            BestHeroPanel.GetInstance().Open();
            return;
        }
        ShowAllRewardManager.GetInstance().SetOverCallBack(() => BestHeroPanel.GetInstance().Open());
        ShowAllRewardManager.GetInstance().BeginShow(list);
    }

    //输了:提示后回到进战斗前的界面(GameManager.backtype)
    private void Lose()
    {
        NoticePanel.GetInstance().Refresh("战斗失败", false, () =>
        {
            EndBattle();
            LoadingPanel.GetInstance().UnloadScene(() => MainMenu.GetInstance().Show(true));
        });
    }

    //普攻目标:最近的敌人,同距离先打同一行的
    public Role FindTarget(Role r)
    {
        Role best = null;
        float bestdis = 0;
        for (int i = 0; i < units.Count; i++)
        {
            Role u = units[i];
            if (u.teamtype != r.teamtype && !u.IsDead())
            {
                // Rows are pos % 3, and each row of difference adds 0.1: at equal distance 4, a
                // same-row enemy scores 4.0 and one two rows away 4.2. The strict < keeps the
                // first unit found on an exact tie.
                float dis = Mathf.Abs(u.x - r.x) + Mathf.Abs(u.pos % 3 - r.pos % 3) * 0.1f;
                if (best == null || dis < bestdis)
                {
                    best = u;
                    bestdis = dis;
                }
            }
        }
        return best;
    }

    public Role RandomEnemy(Role r)
    {
        List<Role> list = units.FindAll(u => u.teamtype != r.teamtype && !u.IsDead());
        // Returns null when no enemy unit is alive.
        return list.Count == 0 ? null : list[UnityEngine.Random.Range(0, list.Count)];
    }

    //技能目标 部队=武将和他的士兵
    public List<Role> GetSkillTargets(Role r, SkillInfo skill, Role t)
    {
        List<Role> allies = units.FindAll(u => u.teamtype == r.teamtype && !u.IsDead());
        List<Role> enemies = units.FindAll(u => u.teamtype != r.teamtype && !u.IsDead());
        // A missing or dead target is replaced by the nearest enemy, which may still be null.
        if (t == null || t.IsDead())
        {
            t = FindTarget(r);
        }
        // The caster's own hero is left out here; the cases below add him back where needed.
        List<Hero> allyheros = herolist.FindAll(h => h.teamtype == r.teamtype && !h.IsDead() && h != r.hero);
        List<Hero> enemyheros = herolist.FindAll(h => h.teamtype != r.teamtype && !h.IsDead());
        switch (skill.targetype)
        {
            case TargetType.SELFHERO:
                return new List<Role> { r.hero };
            case TargetType.SELFTEAM:
                return allies;
            case TargetType.RANGE:
                return t == null ? new List<Role>() : enemies.FindAll(u => Mathf.Abs(u.x - t.x) <= skill.targetvalue);
            case TargetType.RANDSELFTEAM:
                allyheros.Add(r.hero);
                // The caster is added first, so he can be chosen too.
                return Troop(allies, allyheros[UnityEngine.Random.Range(0, allyheros.Count)]);
            case TargetType.RANDSELFTEAMBYSELF:
                // Another ally hero is preferred; the caster is chosen only when no other is
                // alive.
                return Troop(allies, allyheros.Count == 0 ? r.hero : allyheros[UnityEngine.Random.Range(0, allyheros.Count)]);
            case TargetType.RANDENEMYTEAM:
                // With no enemy hero left, all surviving enemy units are returned.
                return enemyheros.Count == 0 ? enemies : Troop(enemies, enemyheros[UnityEngine.Random.Range(0, enemyheros.Count)]);
            case TargetType.FRONTTEAM:
            case TargetType.BACKTEAM:
                bool front = skill.targetype == TargetType.FRONTTEAM;
                // Positions below 3 are the front row, so chariots at 6 to 8 count as back; an
                // empty row falls back to all enemies.
                List<Role> row = enemies.FindAll(u => (u.pos < 3) == front);
                return row.Count > 0 ? row : enemies;
            case TargetType.ROW:
                // Rows match by pos % 3, so a chariot at 7 shares a row with position 1.
                return enemies.FindAll(u => u.pos % 3 == r.pos % 3);
            case TargetType.RANDENEMYHERO:
                return enemyheros.Count == 0 ? new List<Role>() : new List<Role> { enemyheros[UnityEngine.Random.Range(0, enemyheros.Count)] };
            case TargetType.TARGETHERO:
                return t == null || t.hero.IsDead() ? new List<Role>() : new List<Role> { t.hero };
            case TargetType.LOWHPTEAM:
                allyheros.Add(r.hero);
                allyheros.Sort(new HeroComparerRecoverHp());
                // The caster is included, and the first hero after sorting with
                // HeroComparerRecoverHp gets the effect with his soldiers.
                return Troop(allies, allyheros[0]);
            case TargetType.TARGETTEAM:
                return t == null ? new List<Role>() : Troop(enemies, t.hero);
        }
        return new List<Role>();
    }

    private List<Role> Troop(List<Role> list, Hero hero)
    {
        // A troop is every unit whose hero field is that hero, so it includes the hero himself.
        return list.FindAll(u => u.hero == hero);
    }
}
