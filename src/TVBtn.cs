/*
 * Makes a UI element selectable by remote or keypad. Choose(true/false) shows or hides a selection
 * frame, scales the element and fires selection callbacks. Depending on btntype, it also lifts an
 * object by chooseAddY or turns an InputField on and off. When the element has no child named
 * choose, UIControl's single shared indicator is moved onto it instead. tvOnClick performs the
 * confirm action, either through tvonclick or as a simulated pointer click, and openChoosePanel
 * and CloseChoosePanel swap child visuals while a small panel is open.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

//tv控制ui按钮组件
public class TVBtn : MonoBehaviour
{
    //按钮类型
    public enum btnType
    {
        //空
        NULL,
        //改变y坐标使用
        ChangePos,
        //输入框
        INPUT,
    }

    /// <summary>
    /// ChangePos moves chooseAddYObj while the button is selected. INPUT needs an InputField on
    /// this object, which Awake fetches.
    /// </summary>
    public btnType btntype;
    
    //是否是不管选中不选中都得离按钮适当距离的按钮
    public bool isStaticBtn;
    //选择UI对象(注意，一个ui的选择图形一般是一样的，全都共享一个选择图形性能比较好)
    private GameObject chooseEffect;
    //是否两端循环
    public bool canEndToEnd;
    //ui控制组件
    public ControlUITV myControlUITV;
    //选择时是否按确认键
    public bool touchToOnClick;
    
    //指向哪个按钮
    public GameObject OnClickToOtherBtn;

    //x的位置
    public int IndexX;
    //y的位置
    public int IndexY;
    //按钮的index
    public int btnIndex;
    //input输入框能输入按下确认键按钮时要输入的
    public bool IsAnyKey;
    
    //是否选中
    private bool isOnChoose;
    //在onchoose独有的，是否发送消息
    public bool isonChooseSendMessage;
    //点击执行的方法
    public Action<System.Object> tvonclick;
    //选中执行的方法
    public Action<System.Object> tvonchoose;
    //选中false执行的方法
    public Action<System.Object> tvchoosefalse;
    
    //改变的y坐标
    public float chooseAddY;
    //是否获取到初始位置
    private bool getmyinitpos;
    //需要改变位置的物体
    public GameObject chooseAddYObj;

    //手机用,选中之后立即当选中选中
    private bool chooseNow;
    //当小面板打开时,按钮属于不可选中状态
    public bool canchoose = true;
    
    //小面板控制,选中之后打开
    public bool hasOpenChoosePanel;
    //在选中的情况下,点击按钮,改变物体的位置
    public float hasChangePosY;

    //选择的放大缩小比例
    public float chooseScale = 1;

    //自己的缩放 大小
    public float mylocalScale = 1;

    //input类型的组件
    private InputField inputfield;
    
    /// <summary>
    /// 特定左右指向的按钮
    /// </summary>
    public int AppointLeftBtn = -1;
    /// <summary>
    /// 特定左右指向的按钮
    /// </summary>
    public int AppointRightBtn = -1;
    /// <summary>
    /// 特定左右指向的按钮
    /// </summary>
    public int AppointUpBtn = -1;
    /// <summary>
    /// 特定左右指向的按钮
    /// </summary>
    public int AppointDownBtn = -1;
    
    /// <summary>
    /// 自己的初始位置
    /// </summary>
    private Vector3 myinitpos = Vector3.zero;

    /// <summary>
    /// A child named choose becomes this button's own frame; otherwise setChooseUIActive falls back
    /// to the shared indicator. btntype must already be INPUT here for inputfield to be fetched.
    /// </summary>
    void Awake()
    {
        //找选择ui
        if (transform.Find("choose"))
        {
            chooseEffect = transform.Find("choose").gameObject;
        }
        
        //如果需要改变物体的位置但没有获取该物体则把自己作为改变物体
        if (chooseAddYObj == null)
        {
            chooseAddYObj = transform.gameObject;
        }

        //设置inputfield
        if (btntype == btnType.INPUT)
        {
            inputfield = GetComponent<InputField>();
        }
    }
    
    // Use this for initialization
    private void Start () 
	{
	}

    // Update is called once per frame
	private void Update () 
	{
    }

    public void tvOnClick()
    {
        // A set tvonclick replaces the default. Otherwise a pointer click event goes to this
        // object's IPointerClickHandler components, such as a Button, as if it were tapped.
        if (tvonclick != null)
        {
            //点击执行的方法即特定类型的按钮,如itemicon类型按钮焦点在其上按下确认键之后会执行的方法
            tvonclick(this);
        }
        else
        {
            //虚函数调用方法
            ExecuteEvents.Execute(gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        }
    }

    /// <summary>
    /// 立即选中或取消选中
    /// </summary>
    /// <param name="open"></param>
    public void ChooseNow(bool open)
    {
        Choose(open);
    }

    /// <summary>
    /// 选择时改变设置图标(即在有选中UI的设置对象上关闭它，去掉选中效果UI)
    /// </summary>
    /// <param name="open"></param>
    public void Choose(bool open)
    {
        //调用特效并改变特效位置:启用或者关闭选择物品的选框
        setChooseUIActive(open);
        
        if (open)    //选中特效
        {

        }
        if (!open)   //非选中特效
        {
            
        }
        
        //调整本对象的缩放大小,即当非静态ui被选中的时候,改变他的大小
        if (open && !isStaticBtn)
        {
            //选中的放大缩小比例在scale中设置
            if (chooseScale != 0)
            {
                // Selected, non-static buttons grow to chooseScale in x and y.
                transform.localScale = new Vector3(chooseScale, chooseScale);
            }
        }
        else
        {
            // Reached on deselect and also for static buttons on select, so those keep
            // mylocalScale, or 1 when mylocalScale is 0. A chooseScale of 0 skips scaling in
            // either case.
            if (chooseScale != 0)
            {		
                //不选中的话恢复原来的大小
                if (mylocalScale != 0)
                {
                    transform.localScale = new Vector3(mylocalScale, mylocalScale);
                }
                else
                {
                    transform.localScale = Vector3.one;
                }
            }		
        }
        
        // isOnChoose still holds the old state here. onChoose relies on this to click only when
        // the button changes from unselected to selected.
        if (open)
        {
            //当调用时为选中时
            onChoose();           
        }
        else
        {
            if (tvchoosefalse != null)
            {
                tvchoosefalse(this);
            }
            
            if (btntype == btnType.ChangePos)
            {
                //如果没获取属性的物体,就自己是改变位置的物体
                if (chooseAddYObj == null)
                {
                    chooseAddYObj = transform.gameObject;
                }
                
                //如果没获取自己的初始位置为未获取
                if (!getmyinitpos && chooseAddYObj != null)
                {
                    // The first select or deselect records the resting position; later calls
                    // compare against it.
                    getmyinitpos = true;
                    myinitpos = chooseAddYObj.transform.localPosition;
                }
                
                if (getmyinitpos)
                {
                    //当获取初始位置并且和现在的位置不一样的,(如选中时候加y,非选中加y后减y的减y部分),设置初始位置
                    if (myinitpos.y != chooseAddYObj.transform.localPosition.y && chooseAddYObj != null)
                    {
                        // Only y is restored; x and z keep any movement made since.
                        chooseAddYObj.transform.localPosition = new Vector3(chooseAddYObj.transform.localPosition.x,
                            myinitpos.y, chooseAddYObj.transform.localPosition.z);
                    }
                }
            }
            else if (btntype == btnType.INPUT && inputfield)
            {
                //隐藏输入框
                inputfield.enabled = false;
            }
        }
        
        // Written last, so a repeated Choose(true) does not fire the touchToOnClick click again.
        isOnChoose = open;
    }
 
    
    /// <summary>
    /// 当选中的方法,即上面调用touchToOnClick和oschoose时,还有的就是有以下特性的按钮
    /// </summary>
    private void onChoose()
    {
        //选中时发送点击消息
        if (touchToOnClick)
        {
            // With touchToOnClick, Choose(true) on an unselected button clicks it, but a second
            // Choose(true) does not. tvonchoose is used only when touchToOnClick is false.
            if (!isOnChoose)
            {
                if (gameObject.activeInHierarchy)
                {
                    //该变量作用空,只是被赋值了
                    isonChooseSendMessage = true;
                    //虚函数调用方法
                    ExecuteEvents.Execute(gameObject, new PointerEventData(EventSystem.current),
                        ExecuteEvents.pointerClickHandler);
                    // isonChooseSendMessage is true only while this simulated click is being
                    // dispatched.
                    isonChooseSendMessage = false;
                }
            }
        }
        else if (tvonchoose != null)
        {
            if (gameObject.activeInHierarchy)
            {
                tvonchoose(this);
            }
        }
        
        //选中特效处理，执行完相应的“选中”代码
        if (btntype == btnType.ChangePos)
        {
            if (chooseAddYObj == null)
            {
                chooseAddYObj = transform.gameObject;
            }
				
            if (!getmyinitpos && chooseAddYObj != null)
            {
                getmyinitpos = true;
                myinitpos = chooseAddYObj.transform.localPosition;
            }
				
            if (getmyinitpos)
            {
                //还在初始位置时才加y
                if (myinitpos.y == chooseAddYObj.transform.localPosition.y && chooseAddYObj != null)
                {
					
                    // The object is lifted only while y equals the rest y. With rest 0 and
                    // chooseAddY 10, y becomes 10; a second select sees 10, not 0, and adds
                    // nothing.
                    chooseAddYObj.transform.localPosition = new Vector3(chooseAddYObj.transform.localPosition.x, chooseAddYObj.transform.localPosition.y + chooseAddY, chooseAddYObj.transform.localPosition.z);
                }
            }

        }
        else if (btntype == btnType.INPUT)
        {
            inputfield.enabled = true;
            // Focuses the field so typed input goes to it.
            inputfield.ActivateInputField();
        }
    }
    
    
    /// <summary>
    /// 激活或关闭选择物品时的选框UI
    /// </summary>
    /// <param name="Active"></param>
    private void setChooseUIActive(bool Active)
    {
        // With its own frame, activation also hides the shared indicator through ChooseBtn(null).
        // Without one, only activation moves the shared indicator here, and deactivation leaves it
        // in place until another ChooseBtn call.
        if (chooseEffect)
        {
            //改变选中ui的状态
            chooseEffect.SetActive(Active);
            //只调用一次
            if (Active)
            {
                UIControl.GetInstance().ChooseBtn(null);
            }
        }
        else if (Active)
        {
            //使用共享的选中ui,移动到本按钮的位置
            UIControl.GetInstance().ChooseBtn(transform);
        }
    }
    

    public void SetBtnIndex(int x, int y,int index)
    {
        //设置本按钮的x和y
        IndexX = x;
        IndexY = y;
        btnIndex = index;
    }

    public int[] GetBtnIndex()
    {
        int[] temp = {IndexX,IndexY};
        // Returns a new two-item array, {IndexX, IndexY}, on each call.
        return temp;
    }

    public void SetMyControlUITV(ControlUITV uitv,float scrollsiewintX,float scrollviewintY)
    {
        // The two scroll values are not stored.
        myControlUITV = uitv;
    }
    
    /// <summary>
    /// 弹出小面板的时候出现的一些特效
    /// </summary>
    /// <returns></returns>
    public bool openChoosePanel()
    {
        //点击一个确认键的时候会弹出一个小窗口
        bool temp = false;

        //启动：选择物品时的选框时一定是启动的
        setChooseUIActive(true);
        //如果选中ui不为空且选中ui中有名字为choosep("选项")的子物体
        if (chooseEffect != null)
        {
            // The sprite children are hidden only when a choosep child exists; without it, only
            // the frame is shown and NOChoosePanel is handled.
            if (chooseEffect.transform.Find("choosep"))
            {
                //会出现的小面板
                chooseEffect.transform.Find("choosep").gameObject.SetActive(true);
                //蓝底的选中效果
                if (chooseEffect.transform.Find("Sprite (1)"))
                {
                    chooseEffect.transform.Find("Sprite (1)").gameObject.SetActive(false);
                }

                //白底的选中效果
                if (chooseEffect.transform.Find("Sprite"))
                {
                    chooseEffect.transform.Find("Sprite").gameObject.SetActive(false);
                }
            }
        }

        //本对象有名字为"NOChoosePanel"的子物体(会提示小面板打开之后不能用的面板)
        if (transform.Find("NOChoosePanel") != null)
        {
            if (transform.Find("NOChoosePanel").gameObject.activeSelf)
            {
                transform.Find("NOChoosePanel").gameObject.SetActive(false);
            }
        }

        // temp is never changed, so the result is always false.
        return temp;
    }
    
    /// <summary>
    /// 关掉小面板的时候出现的一些特效
    /// </summary>
    public void CloseChoosePanel()
    {
        //选中ui不为空并且 选中ui中有名字为"choosep"的子物体
        if (chooseEffect != null)
        {
            // Reverses openChoosePanel: hides choosep, shows both sprites and reactivates
            // NOChoosePanel.
            if (chooseEffect.transform.Find("choosep"))
            {
                //"choosep"的子物体关闭
                chooseEffect.transform.Find("choosep").gameObject.SetActive(false);
                //"Sprite (1)"的子物体打开
                if (chooseEffect.transform.Find("Sprite (1)"))
                {
                    chooseEffect.transform.Find("Sprite (1)").gameObject.SetActive(true);
                }

                //"Sprite"的子物体打开
                if (chooseEffect.transform.Find("Sprite"))
                {
                    chooseEffect.transform.Find("Sprite").gameObject.SetActive(true);
                }
            }
        }

        //本对象有名字为"NOChoosePanel"的子物体且该子物体没启用,打开它
        if (transform.Find("NOChoosePanel") != null)
        {
            if (!transform.Find("NOChoosePanel").gameObject.activeSelf)
            {
                transform.Find("NOChoosePanel").gameObject.SetActive(true);
            }
        }
    }
   
    
}
