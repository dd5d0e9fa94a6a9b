/*
 * Sets up one page of a book component. render attaches a Typer to the page's "content" text
 * field, then handles two kinds of page. Pages below 5 get empty text, a typing speed, and
 * registration with StoryPanel's typerList. Pages 5 to 10 get a fixed year caption instead.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

class BookPage : GComponent {
    public Typer typer;

    public BookPage() {
    }

    public override void ConstructFromXML(XML xml) {
        base.ConstructFromXML(xml);
    }

    public void render(int pageIndex) {
        // AddComponent runs on each call, so every render adds a further Typer to this page's
        // GameObject.
        typer = displayObject.gameObject.AddComponent<Typer>();
        typer.SetComponent(GetChild("content").asTextField, null, false);
        if (pageIndex < 5) //注释页
        {
            GetChild("content").text = string.Empty;
            // Only pages below 5 get a speed and join StoryPanel's typerList; year pages keep the
            // Typer's default settings and are not added to the list.
            typer.speedTime = 0.12f;
            StoryPanel.GetInstance().typerList.Add(typer);
        } else //年份页
          {
            switch (pageIndex) {
                case 5:
                    GetChild("content").text = "184年 黄巾之乱";
                    break;

                case 6:
                    GetChild("content").text = "190年 反董卓联盟";
                    break;
                case 7:
                    GetChild("content").text = "195年 群雄割据";
                    break;
                case 8:
                    GetChild("content").text = "200年 官渡之战";
                    break;
                case 9:
                    GetChild("content").text = "208年 赤壁之战";
                    break;

                case 10:
                    GetChild("content").text = "222年 三国鼎立";
                    break;
                // Indices above 10 land here and show an empty page.
                default:
                    GetChild("content").text = string.Empty;
                    break;
            }
        }
    }
}
