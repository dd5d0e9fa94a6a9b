//战斗中的武将(含战车) 挂在武将预制体上
public class Hero : Role
{
    public HeroInfo info;
}
