//国家和国战
public partial class GameManager
{
    //阵营的名字,不限阵营时为空
    public string GetCountryDes(Country country)
    {
        // The cases follow Country numbers 1 to 4; All, or any other number, falls through to
        // string.Empty.
        switch (country)
        {
            case Country.Shu:
                return "蜀国";
            case Country.Wei:
                return "魏国";
            case Country.Wu:
                return "吴国";
            case Country.Qun:
                return "群雄";
        }
        return string.Empty;
    }
}
