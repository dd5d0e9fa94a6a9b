/*
 * Gates start-up behind a typed code. Show builds the panel from the start package and registers
 * it with UIControlG, and Init puts the input field and the confirm button into a TV button table.
 * Ok hides and disposes this panel and then starts the game through StartPanel once the code
 * matches.
 */
using UnityEngine;
using FairyGUI;

public class TestLoginPanel : GPanelBase
{
    private GObject SureBtn;
    private GObject RandomBtn;
    private GObject InputText;
    private static TestLoginPanel _instance;

    public TestLoginPanel()
    {
    }

    public static TestLoginPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new TestLoginPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        ControlUITVG control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        SureBtn = this.gcom.GetChild("SureBtn");
        // The title child of the input component holds the text that Ok checks.
        InputText = gcom.GetChild("input").asCom.GetChild("title");
        SureBtn.onClick.Add(Ok);
        System.Collections.Generic.List<TVBtnG> list = new System.Collections.Generic.List<TVBtnG>();
        InputText.onClick.Add(InputBtn);
        TVBtnG btninput = UIManager.GetInstance().AddTvBtnG(gcom.GetChild("input"));
        // Given the INPUT button type, unlike the confirm button.
        btninput.btntype = TVBtnG.btnType.INPUT;
        GTextInput inputText = InputText.asTextInput;
        list.Add(btninput);
        list.Add(UIManager.GetInstance().AddTvBtnG(SureBtn));
        control.isGetOldBut = false;
        control.refreshButtonsTable(list, list.Count, 1, 2, 0, 1);
    }
    private void InputBtn()
    {
        // Moves focus into the text field so the player can type.
        InputText.asTextInput.RequestFocus();
    }
    private void Ok()
    {
        // Blank or whitespace-only input does nothing, and a wrong code does nothing either. The
        // match uses the untrimmed text, so surrounding spaces make it fail.
        if (!string.IsNullOrEmpty(InputText.text.Trim()))
        {
            if (InputText.text == "YOUR_TEST_PASSCODE")
            {
                // The panel is hidden and disposed before TrueStart runs.
                Show(false);
                StartPanel.GetInstance().TrueStart();
            }
        }
        else
        {

        }
    }

    public override void Show(bool b)
    {
        if (this.gcom == null || base.transform == null)
        {
            GComponent c = ((GComponent)UIPackage.CreateObject("start", "TestLoginPanel"));
            GRoot.inst.AddChild(c);
            this.Init(c);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b)
        {
            UIControlG.GetInstance().addUI(this);
        }
        else
        {
            UIControlG.GetInstance().closeUI(base.transform.gameObject);
            this.Dispose();
        }
    }
}
