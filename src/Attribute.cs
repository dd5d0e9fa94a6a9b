/*
 * Holds one combat unit's numbers. Init fills the base stats from GameManager's hero data,
 * AddTypeValue and AddTypeValuePercent add flat or percent growth, and AddBuff applies a buff and
 * returns an Action that undoes it. Buff percentages such as AttPer, DefPer and AttSpeedPer are
 * kept apart from the base values and only folded in by GetAtt, GetDef, GetDef2 and GetAttCD, so
 * undoing a buff never has to recompute base stats. Set also sorts the hero's skills into
 * cooldown, condition-triggered and multi-target lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//基础的属性类
[Serializable]
public class Attribute
{
	public int hp;
	public int maxhp;
	[Header("移动速度")]
	public float speed = 1;
	public float sp;
	public int lv ;
    [Header("星数")]
    public int star;
	
	//先做方便写东西的数值设定，方便公式计算
	[Header("攻击")]
    public int att;
	[Header("防御")]
	public int def;
	[Header("技能抗性")]
	public int def2;
	
	public int dps;
	public int defeat;

    [Header("战斗力")]
    public int fightpower;

    [Header("命中率")]
    public int attsuccess = 100;
    
    [Header("攻击加成")]
    public int AttPer ;
    [Header("防御加成")]
    public int DefPer ;
    [Header("技能抗性加成")]
    public int Def2Per ;
    [Header("受到伤害提升")]
    public int LoseHpPer;
    [Header("最终伤害浮动")]
    public int FinalDmgPer ;
    [Header("暴击率")]
    public int CritalPer;
    [Header("造成眩晕概率")]
    public int StunPer;
    [Header("暴击伤害提升")]
    public int CritalDmgPer;
    [Header("攻击速度提升")]
    public int AttSpeedPer ;
    [Header("闪避提升")]
    public int DodgePer ;
    [Header("治疗效果提升")]
    public int RecoverPer ;
    [Header("怒气加成提升")]
    public int SpPer ;
    [Header("技能目标数提升(不用了）")]
    public int TargetAddPer ;
    [Header("攻击附带真实伤害")]
    public int AttackLoseHpPer ;
    [Header("无敌")]
    public bool god;
    [Header("必中")]
    public bool ingoreDodge;
    [Header("中毒")]
    public bool Poison;
    [Header("烧伤")]
    public bool Burn;
    [Header("眩晕")]
    public bool Stun;
		

	
	[Header("普攻cd")]
	public float attackcd = 1.5F;
	[Header("普通攻击数量（特殊并）")]
	public int attnum = 1;
	
	//绑定的技能列表
	public List<SkillInfo> skillist = new List<SkillInfo>();

	/// <summary>
	/// Filled by Set from skillist. Set only appends and never clears these lists, so running Init
	/// again on the same object adds further entries.
	/// </summary>
	public List<CDSkill> cdskilllist = new List<CDSkill>();
	public List<SwitchSkill> switchskillist = new List<SwitchSkill>();
	public List<SkillInfo> targetskillList = new List<SkillInfo>();

	/// <summary>
	/// 初始化属性
	/// </summary>
	public void Init(Role r, HeroInfo info)
	{
		// Reads the stored attribute for this hero id and copies it in through Set.
		Attribute attribute = GameManager.GetInstance().GetHeroAttribute(info.id);
		Set(r,attribute);
	}

    public void Init(Role r, HeroInfo info, int l, int st, List<int> addlist)
    {
        Attribute attribute = GameManager.GetInstance().GetHeroAttribute(info.id, l, st,false, addlist);
        Set(r,attribute);
    }

    /// <summary>
    /// Copies the base numbers from finalattribute, refills hp to the new maxhp, resets sp to 0 and
    /// CritalPer to 10, and then splits the skills.
    /// </summary>
    private void Set(Role r,Attribute finalattribute)
    {
	    CritalPer = 10;
	    hp = maxhp = finalattribute.maxhp;
	    att = finalattribute.att;
	    def = finalattribute.def;
	    def2 = finalattribute.def2;
	    speed = finalattribute.speed;
	    star = finalattribute.star;
	    lv = finalattribute.lv;
        fightpower = finalattribute.fightpower;
        sp = 0;
	    // skillist now refers to the same List object as finalattribute, so the removals below
	    // change that object's list too. Each loop walks backward so RemoveAt does not shift items
	    // still to be visited. Each loop stops at index 1, so the skill at index 0 always stays in
	    // skillist.
	    skillist = finalattribute.skillist;

	    //控制了,有独立的使用条件
	    for (int i = skillist.Count - 1; i >= 1; i--) //用后还要还要删除
	    {
	        //技能条件是有CD的
	        if (skillist[i].usetype == UseType.CD)
	        {
	        	//初始化技能
	            CDSkill item = new CDSkill();//cdskill类型对象
	            // The cooldown counter starts at the skill's usevalue.
	            item.skillinfo = skillist[i];
	            item.timecounting = skillist[i].usevalue;
	            skillist.RemoveAt(i);
	            cdskilllist.Add(item);
	        }
	    }
	    
	    //switchskillist使用具体条件使用的技能
	    //每种切换技能意味一个单独的响应技能
	    for (int i = skillist.Count - 1; i >= 1; i--)
	    {
	    	// Skills triggered by the unit's own low HP or by a target HP threshold each get a
	    	// SwitchSkill bound to this role.
	    	if (skillist[i].usetype == UseType.SELFHPLOW ||
	    		skillist[i].usetype==UseType.TARGETHPLOW||
	    		skillist[i].usetype==UseType.TARGETHPHIGH)
	    	{
		    	SwitchSkill item = new SwitchSkill(r,skillist[i]);
		    	skillist.RemoveAt(i);
		    	switchskillist.Add(item);
	    	}
	    }
	      
	    //==========================targetskillList使用具体目标使用的技能
	    for (int i = skillist.Count - 1; i >= 1; i--) //用后还要还要删除
	    {
	        // Skills with the MORETARGER buff type move to targetskillList; whatever is left stays
	        // in skillist.
	        if (skillist[i].bufftype == BuffType.MORETARGER)
	        {
	            targetskillList.Add(skillist[i]);
	            skillist.RemoveAt(i);
	        }
	    }

    }//

    /// <summary>
    /// Flat growth adds add straight to the base value. HP raises only maxhp, not current hp. Types
    /// not listed are ignored.
    /// </summary>
    public void AddTypeValue(AddType type, int add)
    {
        switch (type)
        {
                case AddType.HP:
                    maxhp += add;
                 break;
                case AddType.ATT:
                    att += add;
                 break;
            case AddType.DEF1:
                def += add;
                break;
            case AddType.DEF2:
                def2 += add;
                break;
            case AddType.LOSEHPDOWN:
                LoseHpPer += add;
                break;
            case AddType.DMGUP:
                FinalDmgPer += add;
                break;
            case AddType.CRITALUP:
                CritalPer += add;
                break;
            case AddType.CRITALDMGUP:
                CritalDmgPer += add;
                break;
        }
    }
    
    //百分比属性加算，是每个百分比相加的()
    public void AddTypeValuePercent(AddType type, int add)
    {
        // Each call scales the current value, so two +10 calls on att 100 give 110 and then 121,
        // not 120. The (int) cast drops fractions, so att 15 with +10 gives 15 + 1 = 16. HP again
        // moves only maxhp.
        switch (type)
        {
            case AddType.HP:
                maxhp += (int) (maxhp * add* 0.01f);
                break;
            case AddType.ATT:
                att += (int) (att * add * 0.01f);
                break;
            case AddType.DEF1:
                def += (int) (def * add * 0.01f);
                break;
            case AddType.DEF2:
                def2 +=(int) (def2 * add * 0.01f);
                break;
            case AddType.LOSEHPDOWN:
                LoseHpPer += (int) (LoseHpPer * add * 0.01f);
                break;
            case AddType.DMGUP:
                FinalDmgPer += (int) (FinalDmgPer * add * 0.01f);
                break;
            case AddType.CRITALUP:
                CritalPer += (int) (CritalPer * add * 0.01f);
                break;
            case AddType.CRITALDMGUP:
                CritalDmgPer += (int) (CritalDmgPer * add * 0.01f);
                break;
        }
    }

    /// <summary>
    /// 测试用
    /// </summary>
	public void Init(int h, int a, int d, int d2, float s, float atcd)
	{
		// Sets the stats directly, without GameManager, skills, star or a CritalPer reset.
		hp = maxhp = h;
		att = a;
		def = d;
		def2 = d2;
		speed = s;
		
		sp = 0;
		
		this.attackcd = atcd;
	}

    /// <summary>
    /// 叠加属性返回还原属性的方法
    /// </summary>
    public Action AddBuff(BuffType type,int value)
	{

        // Percent buffs go into the Per fields rather than the base values, and state buffs set
        // flags such as god or Stun to true. Types not listed change nothing.
        switch (type)
		{
            
            //加普通属性
			case BuffType.HPUP:
                // HPUP raises both current and max hp. GetRecoverBuff returns no undo for it, so
                // the gain stays after the buff ends.
                hp += value;
                maxhp += value;
                break;
			case BuffType.ATTUP:
			    AttPer += value;
				break;
			case BuffType.DEFUP:
                DefPer += value;
				break;
			case BuffType.DEF2UP:
                Def2Per += value;
				break;
            //加最终属性（百分比）
			case BuffType.SHIELD:
                // A shield lowers LoseHpPer, the damage-taken increase, by value; LOSEHPUP raises
                // it.
                LoseHpPer -= value;//这里是减
				break;
            case BuffType.GOD:
                god = true;
                break;
			
            //下面都是最终属性
                case BuffType.INGOREDODGE:
                	ingoreDodge = true;
                break;
                case BuffType.DMGUP:
                FinalDmgPer +=value;
                break;
                case BuffType.ATTSPEEDUP:
                	AttSpeedPer+=value;//攻击速度提升
                break;
                case BuffType.CRITALUP:
                	CritalPer +=value;
                break;
                case BuffType.CRITALDMGUP:
                	CritalDmgPer +=value;
                break;
                case BuffType.DODGEUP:
                	DodgePer +=value;
                break;
            
            //下面是降低属性
            case BuffType.ATTDOWN:
                AttPer -=value;
                break;
            case BuffType.DEFDOWN:
                DefPer -=value;
                break;
             case BuffType.DEF2DOWN:
                Def2Per -=value;
                break;
             case BuffType.LOSEHPUP:
                LoseHpPer +=value;//这里时加
                break;
            case BuffType.ATTSPEEDDOWN:
                AttSpeedPer -=value;
                break;
            case BuffType.RECOVERDOWN:
                RecoverPer -= value;
                break;
            
            //debuff
            case BuffType.POISON:
                Poison = true;
                break;
            case BuffType.MISS:
                attsuccess -= value;
                break;
            case BuffType.STUN:
                Stun = true;
                break;
            case BuffType.BURN:
                Burn = true;
                break;

            case BuffType.SP:
                SpPer += value;
                break;
            case BuffType.MORETARGER:
                TargetAddPer += value;
                break;
            case BuffType.STUNPER:
                StunPer += value;
                break;
            case BuffType.ATTLOSEHP:
                AttackLoseHpPer += value;
                break;
		}
		// The caller keeps this Action and runs it once to reverse the buff. It is null for HPUP
		// and for unlisted types.
		return GetRecoverBuff(type, value);
	}

    //返回对应buff还原属性的方法
    public Action GetRecoverBuff(BuffType type, int value)
    {
        // Each lambda captures value and applies the opposite change, so stacked buffs of one type
        // unwind separately: two ATTUP 10 buffs make AttPer 20, and undoing one leaves 10. Flag
        // undos set the flag to false outright, so ending one of two STUN buffs clears Stun.
        switch (type)
        {
			case BuffType.HPUP:
                break;
			case BuffType.ATTUP:
			    return () => AttPer -= value;
			case BuffType.DEFUP:
			    return () => DefPer -= value;
			case BuffType.DEF2UP:
			    return () => Def2Per -= value;
			case BuffType.SHIELD:
                return () => LoseHpPer += value;
			case BuffType.GOD:
                return () => god = false;
			case BuffType.INGOREDODGE:
                return () => ingoreDodge = false;
			case BuffType.DMGUP:
                return () => FinalDmgPer -= value;
			case BuffType.ATTSPEEDUP:
                return () => AttSpeedPer -= value;
			case BuffType.CRITALUP:
                return () => CritalPer -= value;
			case BuffType.CRITALDMGUP:
                return () => CritalDmgPer -= value;
			case BuffType.DODGEUP:
                return () => DodgePer -= value;
            case BuffType.ATTDOWN:
                return () => AttPer += value;
            case BuffType.DEFDOWN:
                return () => DefPer += value;
            case BuffType.DEF2DOWN:
                return () => Def2Per += value;
            case BuffType.LOSEHPUP:
                return () => LoseHpPer -= value;
            case BuffType.ATTSPEEDDOWN:
                return () => AttSpeedPer += value;
            case BuffType.RECOVERDOWN:
                return () => RecoverPer += value;
            case BuffType.POISON:
                return () => Poison = false;
            case BuffType.MISS:
                return () => attsuccess += value;
            case BuffType.STUN:
                return () => Stun = false;
            case BuffType.BURN:
                return () => Burn = false;

            case BuffType.SP:
                return () => SpPer -= value;
            case BuffType.MORETARGER:
                return () => TargetAddPer -= value;
            case BuffType.STUNPER:
                return () => StunPer -= value;
            case BuffType.ATTLOSEHP:
                return () => AttackLoseHpPer -= value;
            
        }
        // Reached by HPUP and by any type without a case.
        return null;
    }

    public int GetAtt()
	{
	    // Base att scaled by AttPer percent: att 200 with AttPer 25 gives 200 * 125 * 0.01 = 250.
	    // AttPer of -100 or lower gives 0 or less.
	    return (int)(att * (100 + AttPer) * 0.01f);
	}
	
	public int GetDef()
	{
		// Same scaling as GetAtt, using DefPer.
		return (int)(def * (100 + DefPer) * 0.01f);
	}
	
	public int GetDef2()
	{
		return (int)(def2 * (100 + Def2Per) * 0.01f);
	}

    public float GetAttCD()
    {
        // attackcd 1.5 with AttSpeedPer 20 gives 1.5 - 0.3 = 1.2 seconds. AttSpeedPer 100 gives 0,
        // and anything above 100 gives a negative value.
        return attackcd - attackcd * AttSpeedPer * 0.01f;
    }


    public float GetHpPercent()
	{
	    // hp at or below zero reports 0 instead of a negative percent; otherwise hp 50 of maxhp
	    // 200 gives 25.
	    if (hp <= 0)
	    {
	        return 0;
	    }
        return ((float)hp / maxhp) * 100;
    }

    public float GetSpPercent()
    {
        // Equals sp itself, so sp is read as already being on a 0–100 scale.
        return (sp/100f) * 100;
    }


}
