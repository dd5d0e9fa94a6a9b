//按cd释放的技能 timecounting为剩余的cd
public class CDSkill
{
    public SkillInfo skillinfo;
    public int timecounting;
}
