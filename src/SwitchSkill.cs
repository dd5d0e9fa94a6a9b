//满足血量条件时释放的技能(SELFHPLOW自身 TARGETHPLOW/TARGETHPHIGH目标 血量百分比低于/高于usevalue)
//条件从不满足变为满足时放一次,条件不再满足后可以再次触发
public class SwitchSkill
{
    private Role role;
    private SkillInfo skillinfo;
    /// <summary>
    /// State from the previous Check; it starts false, so a condition that already holds on the
    /// first Check casts once.
    /// </summary>
    private bool on;

    public SwitchSkill(Role r, SkillInfo info)
    {
        role = r;
        skillinfo = info;
    }

    public void Check(Role target)
    {
        float hp = skillinfo.usetype == UseType.SELFHPLOW ? role.attribute.GetHpPercent() : target.attribute.GetHpPercent();
        // TARGETHPHIGH tests for hp above usevalue and every other usetype tests for below, so an
        // hp equal to usevalue never counts as met.
        bool b = skillinfo.usetype == UseType.TARGETHPHIGH ? hp > skillinfo.usevalue : hp < skillinfo.usevalue;
        if (b && !on)
        {
            role.CastSkill(skillinfo, target);
        }
        on = b;
    }
}
