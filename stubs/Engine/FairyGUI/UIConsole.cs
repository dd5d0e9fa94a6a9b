// Stand-in for FairyGUI: the console's view of the UI tree (tree, click, type). Owned by the FairyGUI stand-in.
namespace FairyGUI
{
    public static class UIConsole
    {
        public static string Tree() { throw new System.NotImplementedException(); }
        public static string Click(string path) { throw new System.NotImplementedException(); }
        public static string Type(string path, string text) { throw new System.NotImplementedException(); }
    }
}
