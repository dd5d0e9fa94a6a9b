/*
 * One character slot. Refresh stores a character, or null for an empty slot, and switches
 * controller c1 between the empty and filled pages. Focusing a slot scrolls the character list to
 * it. Clicking an empty slot starts character creation; clicking a filled one makes it the current
 * character and sends an EnterGameRequest with its id.
 */
using FairyGUI;
using CyvaTec.Games.Entity;

public class CharacterIcon : GPanelBase
{
    public TVBtnG tvbtnG;
    private CharacterData _data;
    override public void Init(GComponent c)
    {
        base.Init(c);
        tvbtnG = UIManager.GetInstance().AddTvBtnG(gcom);
        gcom.onClick.Add(this.OnClick);
        tvbtnG.tvonchoose = this.OnChoose;
    }
    public void Refresh(CharacterData data)
    {
        _data = data;
        if (_data==null)
        {
            SetControllerState("c1", 0);
        }
        else
        {
            SetControllerState("c1", 1);
            gcom.GetChild("nickname").asTextField.text = data.Name;
            gcom.GetChild("time").asTextField.text = "ID:" + data.Id;
        }
    }
    void OnChoose()
    {
        CharacterListPanel.GetInstance().chooseItem(this);
    }
    void OnClick()
    {
        if (_data==null)
        {
            NetManager.NewCharacterCheck();//创建角色
        }
        else
        {
            // The current character is set before the request is sent.
            NetManager.character = _data;
            EnterGameRequest req = new EnterGameRequest();
            req.Id = NetManager.character.Id;
            NetManager.Session.EnterGame(req);
        }
    }
        
}
