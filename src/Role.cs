/*
 * Every frame while the battle is FIGHTING, each living unit ticks its buffs, runs its
 * once-a-second effects, then finds a target, walks toward it until it is within range, and
 * attacks on a cooldown timer. Attacks and skills compute damage with the static GetDamage and
 * apply it through LoseHp. LoseHp credits the damage and any kill to the owning hero's attribute
 * and calls Die when hp reaches 0. Each buff keeps the recover delegate returned by
 * attribute.AddBuff, and that delegate runs when the buff expires, is cleansed, or its holder
 * dies, undoing the stat change. Rage (sp) builds from attacking and being hit, and at 100 it
 * fires skillist[0].
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//战斗单位(武将、士兵、战车) 属性和阵营;在玩家循环里走向最近的敌人、普攻、放技能、结算buff
public class Role : MonoBehaviour
{
    /// <summary>
    /// Holds hp, sp and every combat stat read here; buffs change it in place and undo their change
    /// through their recover delegates.
    /// </summary>
    public Attribute attribute = new Attribute();
    public TeamType teamtype;
    //所属武将(武将就是自己) 士兵的输出和击杀记在武将身上
    public Hero hero;
    //站位 0-5武将(0-2前排 3-5后排 i和i+3同一行) 6-8战车
    public int pos;
    //在战场上的横坐标 己方在负半边 敌方在正半边
    public float x;
    /// <summary>
    /// Update closes the gap to the target until the distance is at most this value, and only then
    /// counts toward an attack.
    /// </summary>
    public float range = 1;
    public Role target;

    /// <summary>
    /// Seconds spent in range since the last attack. Walking does not reset it, so time built up
    /// before the unit left range carries over when it returns.
    /// </summary>
    private float attacktime;
    /// <summary>
    /// Leftover fraction of a second; each whole second taken from it runs OnSecond once.
    /// </summary>
    private float second;
    private List<Buff> buffs = new List<Buff>();

    /// <summary>
    /// skill is the source of the buff, time is the seconds left, and recover undoes what
    /// attribute.AddBuff applied.
    /// </summary>
    private class Buff
    {
        public SkillInfo skill;
        public float time;
        public Action recover;
    }

    public bool IsDead()
    {
        return attribute.hp <= 0;
    }

    void Update()
    {
        if (BattleManager.GetInstance().progress != BattleProgress.FIGHTING || IsDead())
        {
            return;
        }
        float dt = Time.deltaTime;
        // Buffs tick first, so a stun that runs out this frame no longer blocks the moving and
        // attacking steps below.
        UpdateBuff(dt);
        second += dt;
        // A long frame can run several seconds at once: dt 2.3 with second at 0 runs OnSecond
        // twice and leaves 0.3. The loop stops early if damage over time kills the unit.
        while (second >= 1 && !IsDead())
        {
            second -= 1;
            OnSecond();
        }
        // The stun check comes after OnSecond, so poison and burn still tick on a stunned unit.
        // OnSecond itself stops the skill cooldowns while the unit is stunned.
        if (IsDead() || attribute.Stun)
        {
            return;
        }
        if (target == null || target.IsDead())
        {
            // A new target is searched only when the old one is gone or dead. A null result leaves
            // the unit idle this frame.
            target = BattleManager.GetInstance().FindTarget(this);
            if (target == null)
            {
                return;
            }
        }
        for (int i = 0; i < attribute.switchskillist.Count; i++)
        {
            attribute.switchskillist[i].Check(target);
        }
        float dis = Mathf.Abs(target.x - x);
        if (dis > range)
        {
            // The step is speed*dt, capped at dis-range, so the unit stops exactly at its range.
            // Example: x -3, target x 2, range 1, speed 2, dt 0.5 gives dis 5 and a step of min(1,
            // 4), so x becomes -2.
            x += Math.Sign(target.x - x) * Math.Min(attribute.speed * dt, dis - range);
            return;
        }
        attacktime += dt;
        if (attacktime >= attribute.GetAttCD())
        {
            attacktime = 0;
            Attack();
        }
    }

    //普攻 战车一次打attnum个目标(第一个是当前目标 其余随机) 打中加怒气 怒气满放第一个技能
    private void Attack()
    {
        // attnum hits in one attack. The first hit goes to the current target and each later hit
        // goes to a RandomEnemy pick; the loop ends early if no enemy is returned.
        for (int i = 0; i < attribute.attnum; i++)
        {
            Role t = i == 0 ? target : BattleManager.GetInstance().RandomEnemy(this);
            if (t == null)
            {
                break;
            }
            t.LoseHp(GetDamage(attribute, t.attribute, 100, false), this);
            // Random.Range(0,100) on ints returns 0..99, so StunPer 30 gives a 30% chance per hit
            // of a one-second stun built from a throwaway SkillInfo.
            if (!t.IsDead() && UnityEngine.Random.Range(0, 100) < attribute.StunPer)
            {
                SkillInfo stun = new SkillInfo();
                stun.bufftype = BuffType.STUN;
                stun.bufftime = 1;
                t.AddBuff(stun);
            }
        }
        // Rage is gained once per attack, no matter how many hits attnum made.
        AddSp(10);
        // Enemy units release the rage skill on their own; player units do so only when
        // BattleManager.Auto() is true. Otherwise rage stays at 100 until it is spent elsewhere.
        if (attribute.sp >= 100 && attribute.skillist.Count > 0 && (teamtype == TeamType.ENEMY || BattleManager.GetInstance().Auto()))
        {
            attribute.sp = 0;
            CastSkill(attribute.skillist[0], target);
        }
    }

    //伤害:攻击*percent%,防御按100/(100+防御)减免(普攻算防御,技能算技能抗性),加最终伤害和受伤提升,暴击150%+暴伤,再加攻击附带的真实伤害
    //无敌不掉血;命中率减闪避之外的部分打空
    public static int GetDamage(Attribute a, Attribute b, int percent, bool skill)
    {
        // An invincible defender takes 0, and LoseHp ignores 0. Otherwise the attack misses when a
        // roll of 0..99 is at least attsuccess-DodgePer, so attsuccess 100 against DodgePer 20
        // misses on rolls 80..99, which is 20%.
        if (b.god || (!a.ingoreDodge && UnityEngine.Random.Range(0, 100) >= a.attsuccess - b.DodgePer))
        {
            return 0;
        }
        int def = Math.Max(0, skill ? b.GetDef2() : b.GetDef());
        // Example: attack 200, percent 100 and defence 100 give 200*100/200 = 100. Negative
        // defence is raised to 0 so it cannot increase damage.
        float dmg = a.GetAtt() * percent / 100f * 100f / (100 + def);
        // FinalDmgPer 20 and LoseHpPer 10 turn 100 into 100*1.2*1.1 = 132. LoseHpPer below -100
        // makes the taken-damage factor 0 rather than negative.
        dmg = dmg * (100 + a.FinalDmgPer) / 100f * Math.Max(0, 100 + b.LoseHpPer) / 100f;
        if (UnityEngine.Random.Range(0, 100) < a.CritalPer)
        {
            // A crit multiplies by 150% plus CritalDmgPer, so CritalDmgPer 30 gives 180%.
            dmg = dmg * (150 + a.CritalDmgPer) / 100f;
        }
        // A hit always deals at least 1 before the extra damage is added. The extra is
        // attack*AttackLoseHpPer/100 in integer division, so attack 250 with 10 adds 25.
        return Math.Max(1, (int)dmg) + a.GetAtt() * a.AttackLoseHpPer / 100;
    }

    /// <summary>
    /// Damage is capped at the remaining hp, so dps counts only hp actually lost. A null source, as
    /// with poison, burn and LOSEHP buffs, credits nobody. A non-null source must have its hero
    /// set.
    /// </summary>
    public void LoseHp(int value, Role from)
    {
        if (IsDead() || value <= 0)
        {
            return;
        }
        value = Math.Min(value, attribute.hp);
        attribute.hp -= value;
        AddSp(5);
        if (from != null)
        {
            from.hero.attribute.dps += value;
        }
        if (IsDead())
        {
            if (from != null)
            {
                from.hero.attribute.defeat++;
            }
            Die();
        }
    }

    public void Recover(int value)
    {
        if (!IsDead())
        {
            // Healing is scaled by RecoverPer, a negative result becomes 0, and hp is capped at
            // maxhp. Example: 100 with RecoverPer 50 heals 150.
            attribute.hp = Math.Min(attribute.maxhp, attribute.hp + Math.Max(0, value * (100 + attribute.RecoverPer) / 100));
        }
    }

    private void AddSp(float value)
    {
        // Gain is scaled by SpPer and capped at 100; 10 with SpPer 50 adds 15.
        attribute.sp = Math.Min(100, attribute.sp + value * (100 + attribute.SpPer) / 100f);
    }

    //阵亡时放死亡技能 身上的buff还原
    private void Die()
    {
        // All buffs are undone before the list is cleared, so the dead unit's attribute goes back
        // to its unbuffed values.
        for (int i = 0; i < buffs.Count; i++)
        {
            if (buffs[i].recover != null)
            {
                buffs[i].recover();
            }
        }
        buffs.Clear();
        // The scan starts at 1 because index 0 is the rage skill cast from Attack. Each DEAD-use
        // skill after it is cast at the current target.
        for (int i = 1; i < attribute.skillist.Count; i++)
        {
            if (attribute.skillist[i].usetype == UseType.DEAD)
            {
                CastSkill(attribute.skillist[i], target);
            }
        }
    }

    //技能:对目标造成伤害或回血(施放者攻击*damagevalue%),再给活着的目标加buff
    public void CastSkill(SkillInfo skill, Role t)
    {
        // Damage skills use the skill percent and the skill defence (GetDef2). Heals are the
        // caster's attack*damagevalue/100, so attack 300 with 50 heals 150 before RecoverPer.
        List<Role> targets = BattleManager.GetInstance().GetSkillTargets(this, skill, t);
        for (int i = 0; i < targets.Count; i++)
        {
            if (skill.damagetype == DamageType.DAMAGE)
            {
                targets[i].LoseHp(GetDamage(attribute, targets[i].attribute, skill.damagevalue, true), this);
            }
            else if (skill.damagetype == DamageType.RECOVER)
            {
                targets[i].Recover(attribute.GetAtt() * skill.damagevalue / 100);
            }
            // The buff comes after the damage and is skipped for targets that the damage just
            // killed.
            if (skill.bufftype != BuffType.NULL && !targets[i].IsDead())
            {
                targets[i].AddBuff(skill);
            }
        }
    }

    //同一技能的buff只刷新时间;bufftime为0的持续整场;净化去掉坏buff;真实伤害直接扣buffvalue%最大生命
    public void AddBuff(SkillInfo skill)
    {
        // Cleansing walks backward so that RemoveAt does not shift an unvisited entry into the
        // slot just checked.
        if (skill.bufftype == BuffType.CLEARDEBUFF)
        {
            for (int i = buffs.Count - 1; i >= 0; i--)
            {
                if (!buffs[i].skill.IsGoodBuff())
                {
                    RemoveBuff(i);
                }
            }
            return;
        }
        if (skill.bufftype == BuffType.LOSEHP)
        {
            // Instant damage of maxhp*buffvalue/100, for example 1000 with 10 gives 100. It is not
            // stored as a buff and credits no attacker.
            LoseHp(attribute.maxhp * skill.buffvalue / 100, null);
            return;
        }
        // Reapplying the same skill id and buff type only resets the timer. The stat change is
        // applied once and does not stack.
        Buff buff = buffs.Find(b => b.skill.id == skill.id && b.skill.bufftype == skill.bufftype);
        if (buff == null)
        {
            buff = new Buff();
            buff.skill = skill;
            buff.recover = attribute.AddBuff(skill.bufftype, skill.buffvalue);
            buffs.Add(buff);
        }
        // A bufftime of 0 is never removed by UpdateBuff, so the buff lasts until it is cleansed
        // or its holder dies.
        buff.time = skill.bufftime;
    }

    private void RemoveBuff(int i)
    {
        if (buffs[i].recover != null)
        {
            buffs[i].recover();
        }
        buffs.RemoveAt(i);
    }

    private void UpdateBuff(float dt)
    {
        for (int i = buffs.Count - 1; i >= 0; i--)
        {
            buffs[i].time -= dt;
            // time drops for every buff, but only buffs with a positive bufftime expire.
            if (buffs[i].skill.bufftime > 0 && buffs[i].time <= 0)
            {
                RemoveBuff(i);
            }
        }
    }

    //每秒:中毒、烧伤掉buffvalue%最大生命;cd技能倒数,到0对当前目标施放
    private void OnSecond()
    {
        for (int i = 0; i < buffs.Count && !IsDead(); i++)
        {
            if (buffs[i].skill.bufftype == BuffType.POISON || buffs[i].skill.bufftype == BuffType.BURN)
            {
                // Each second deals maxhp*buffvalue/100 with a minimum of 1. Example: maxhp 500 at
                // 1% deals 5; maxhp 50 at 1% rounds to 0 and deals 1.
                LoseHp(Math.Max(1, attribute.maxhp * buffs[i].skill.buffvalue / 100), null);
            }
        }
        // Cooldown skills count down one per second and pause while the unit is stunned. At 0 the
        // counter resets to usevalue and the skill fires at the current target.
        for (int i = 0; i < attribute.cdskilllist.Count && !IsDead() && !attribute.Stun; i++)
        {
            CDSkill cd = attribute.cdskilllist[i];
            cd.timecounting--;
            if (cd.timecounting <= 0)
            {
                cd.timecounting = cd.skillinfo.usevalue;
                CastSkill(cd.skillinfo, target);
            }
        }
    }
}
