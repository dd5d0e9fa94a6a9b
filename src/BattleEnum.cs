//战斗用的枚举 顺序即配置表里的数值

//buff类型
public enum BuffType
{
    /// <summary>
    /// NULL takes 0, so real buff types start at 1 in the tables.
    /// </summary>
    NULL,
    HPUP,
    ATTUP,
    DEFUP,
    DEF2UP,
    SHIELD,
    GOD,
    INGOREDODGE,
    DMGUP,
    ATTSPEEDUP,
    CRITALUP,
    CRITALDMGUP,
    DODGEUP,
    ATTDOWN,
    DEFDOWN,
    DEF2DOWN,
    LOSEHPUP,
    ATTSPEEDDOWN,
    RECOVERDOWN,
    POISON,
    MISS,
    STUN,
    BURN,
    SP,
    MORETARGER,
    CLEARDEBUFF,
    LOSEHP,
    STUNPER,
    ATTLOSEHP,
}

//技能作用目标
public enum TargetType
{
    SELFHERO,
    SELFTEAM,
    RANGE,
    RANDSELFTEAM,
    RANDENEMYTEAM,
    FRONTTEAM,
    BACKTEAM,
    ROW,
    RANDENEMYHERO,
    TARGETHERO,
    LOWHPTEAM,
    TARGETTEAM,
    RANDSELFTEAMBYSELF,
}

//技能使用条件
public enum UseType
{
    /// <summary>
    /// NULL is 0, so a skill with no use condition has value 0 in the tables.
    /// </summary>
    NULL,
    CD,
    DEAD,
    SAMECOUNTRY,
    SELFHPLOW,
    TARGETHPLOW,
    TARGETHPHIGH,
    STARTBATTLE,
}

//技能效果
public enum DamageType
{
    NULL,
    DAMAGE,
    BUFF,
    RECOVER,
}

//训练场武器
public enum WeaponType
{
    BOW,
    LINE,
}

//攻击距离类型
public enum FightType
{
    /// <summary>
    /// Set to 2 explicitly, so it keeps the table value 2 though it is the only member.
    /// </summary>
    FAR2 = 2,
}

//阵营
public enum TeamType
{
    /// <summary>
    /// SELF is 0, so a TeamType field left unset means the player's side.
    /// </summary>
    SELF,
    ENEMY,
}

//战斗阶段
public enum BattleProgress
{
    /// <summary>
    /// READY is 0 and is the state EndBattle restores, which CheckDialog needs before it starts a
    /// fight.
    /// </summary>
    READY,
    FIGHTING,
    END,
}

//方向
public enum Dir
{
    Up,
    Down,
    Left,
    Right,
}

//音效名
public enum SoundName
{
    equip_uplevel,
    hit_burn,
    z_effect_xuanyun,
    hit_poison,
    yxSkill1010,
}
