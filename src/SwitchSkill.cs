//满足血量条件时释放的技能(SELFHPLOW TARGETHPLOW TARGETHPHIGH)
public class SwitchSkill
{
    private Role role;
    private SkillInfo skillinfo;

    public SwitchSkill(Role r, SkillInfo info)
    {
        role = r;
        skillinfo = info;
    }
}
