using System;
using System.Collections.Generic;
using UnityEngine;

//战斗管理 开始/结束战斗 战斗中的武将
public class BattleManager
{
    //刚拿到星的关卡 选关界面播放星星动画后置为-1
    public int starLevelID = -1;

    //本场战斗的武将(双方)
    private List<Hero> herolist = new List<Hero>();

    private static BattleManager _instance;

    public static BattleManager GetInstance()
    {
        if (_instance == null)
        {
            _instance = new BattleManager();
        }
        return _instance;
    }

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
        throw new NotImplementedException();
    }

    //竞技场
    public void StartBattle(AiInfo ai)
    {
        throw new NotImplementedException();
    }

    //争夺 saveid为城池存档id
    public void StartBattle(AiInfo ai, int saveid)
    {
        throw new NotImplementedException();
    }

    //特殊事件
    public void StartBattle(CountrySpecialFightInfo info, int saveid)
    {
        throw new NotImplementedException();
    }

    //关卡
    public void StartBattle(LevelInfo level)
    {
        throw new NotImplementedException();
    }

    //测试战斗 对手为enemylist
    public void StartBattleTest(List<HeroIDLV> enemylist)
    {
        throw new NotImplementedException();
    }

    //战斗中的对话
    public void CheckDialog()
    {
        throw new NotImplementedException();
    }

    //结束战斗 清掉武将
    public void EndBattle()
    {
        for (int i = 0; i < herolist.Count; i++)
        {
            if (herolist[i])
            {
                UnityEngine.Object.Destroy(herolist[i].gameObject);
            }
        }
        herolist.Clear();
        Time.timeScale = 1;
    }

    //按输出从高到低
    public List<Hero> GetDpsHeroList()
    {
        List<Hero> list = new List<Hero>(herolist);
        list.Sort((a, b) => b.attribute.dps.CompareTo(a.attribute.dps));
        return list;
    }
}
