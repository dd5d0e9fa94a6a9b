//平台相关的小工具
public static class Util
{
    //是否运行在Windows上
    public static bool IsPlatformWindows()
    {
        // Checks, at run time, the operating system the process is running on.
        return System.OperatingSystem.IsWindows();
    }
}
