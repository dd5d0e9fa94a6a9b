/// <summary>
/// Serializable asset holding the release type and flags for touch input and skipping the guide.
/// </summary>
[System.Serializable]
public class GameConfig : UnityEngine.ScriptableObject
{
	[EnumLabel("发布类型")]
	public GameType gameType;
	[UnityEngine.Header("可以手机操作")]
	public bool touchable;
	[UnityEngine.Header("是否跳过引导")]
	public bool skipguide;
}
