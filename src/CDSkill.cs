//按cd释放的技能 timecounting为剩余的秒数(Role每秒减1,到0施放后重置为usevalue)
public class CDSkill
{
    public SkillInfo skillinfo;
    /// <summary>
    /// Seconds left before the next cast.
    /// </summary>
    public int timecounting;
}
