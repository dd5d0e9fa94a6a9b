/*
 * Drives the start screen: it builds the FairyGUI panel, picks which start or login buttons appear
 * and which one gets focus for key navigation, and carries a player from login through character
 * selection to the main menu. Show(true) builds the UI on first use and calls Init, then
 * RefreshUIandBtnByAccount picks a layout. In INTERNET mode that fetches the server config, which
 * sets NetManager's login address before any login is sent. Login buttons pass an account name,
 * login type and birth timestamp to login and SendLoginMsg, and server replies come back through
 * the ClientCommand callbacks set in Init. EnterGameCheck validates the downloaded entities,
 * waiting in a coroutine until they are complete, before it restores the save and starts the game.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using GSDKUnityLib;
using LitJson;
using CyvaTec.Games.Entity;
using CyvaTec.Games.Runtime.Security;
using CyvaTec.Games.Proxy;
using UnityEngine.Events;
using FairyGUI;
using DG.Tweening;

/// <summary>
/// Singleton panel: GetInstance creates it lazily, and Show creates its FairyGUI component whenever
/// gcom or transform is missing.
/// </summary>
public class StartPanel : GPanelBase
{
    /// <summary>
    /// Added in Init only in INTERNET mode. It forwards OnGUI calls to GUIUpdate and hosts the
    /// checkData coroutine.
    /// </summary>
    private MonoComponent mono;

    /// <summary>
    /// Reset to null by every SendLoginMsg. If it is non-null when EnterGameCheck passes, the
    /// server save matching its ID and Account is removed before the game starts.
    /// </summary>
    public GameArchiving bindingSaveData = null;
    /// <summary>
    /// Keys typed so far toward keycodeArr. GUIUpdate empties it on the first mismatch and after a
    /// full match.
    /// </summary>
    private List<KeyCode> keydownlist = new List<KeyCode>();
    /// <summary>
    /// Twelve-key sequence of four Up, four Down and four Right presses that GUIUpdate compares
    /// keydownlist against.
    /// </summary>
    private KeyCode[] keycodeArr = new KeyCode[] { KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.UpArrow,
        KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow,KeyCode.DownArrow,KeyCode.RightArrow,KeyCode.RightArrow,KeyCode.RightArrow,KeyCode.RightArrow
    };

    private static StartPanel _instance;

    private GObject startbtn;
    private GObject startBtn2;
    private GObject findBackBtn;
    private GObject privatebtn;

    private ControlUITVG control;

    public StartPanel()
    {

    }

    /// <summary>
    /// Lazy singleton: the first call creates the panel, and later calls return that same object.
    /// </summary>
    public static StartPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new StartPanel();
        }
        return _instance;
    }

    /// <summary>
    /// Clearing LoginAct stops login responses from reaching a panel that has been hidden.
    /// Show(false) calls this.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        ClientCommand.LoginAct = null;
    }

    /// <summary>
    /// Wires every button and loads the background scene. Login-specific wiring and server
    /// callbacks are set up only when the game runs in INTERNET mode.
    /// </summary>
    public override void Init(GComponent c)
    {
        base.Init(c);
        this.IngoreTouchable = true;
        // The ControlUITVG added here receives the button tables built later by the Set...Btn
        // methods and TryGetServerConfig.
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        GObject closeBtn = c.GetChild("CloseBtn");
        closeBtn.onClick.Add(Quit);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtn);

        startbtn = c.GetChild("StartBtn");
        startBtn2 = c.GetChild("startBtn2");

        // Both start buttons call the same Start method. Which one is shown and focused depends on
        // the layout chosen in SetHaveSaveBtn or SetNoSaveBtn.
        startbtn.onClick.Add(Start);
        startBtn2.onClick.Add(Start);
        privatebtn = c.GetChild("privatebtn");
        // Opening the policy from this button passes nf false, so no announcement fetch follows
        // it.
        privatebtn.onClick.Add(() =>
        {
            ShowPrivateLaw(false);
        });

        findBackBtn = c.GetChild("findBackBtn");
        findBackBtn.onClick.Add(() =>
        {
            SettingPanel.GetInstance().GetListBtn();
        });
        // Shows the channel name directly followed by the package version, with no separator.
        gcom.GetChild("channel").asTextField.text = GSDK.Instance.GSDKChannelName + GSDK.Instance.PackageVersionName;
        // The login scene prefab is instantiated, scaled, and wrapped in a GoWrapper so it renders
        // inside the "back" graph of the FairyGUI component.
        GameObject obj =GameObject.Instantiate(Resources.Load("sgry/scene/login")) as GameObject;
        obj.transform.localScale = new Vector3(102f, 100f, 1f);
        GoWrapper go3 = new GoWrapper(obj);
        gcom.GetChild("back").asGraph.SetNativeObject(go3);

        // The age notice is kept visible only on the konkaTV channel.
        if (GSDK.Instance.GSDKChannelName != "konkaTV")
        {
            gcom.GetChild("agenotice").visible = false;
        }

        if (GameManager.GetInstance().gamenettype == GameNetType.INTERNET)
        {
            
            c.GetChild("annoucebtn").onClick.Add(() =>
            {
                GetAnnouceList(true);
            });
            c.GetChild("accountlogin").onClick.Add(AccountLogin);
            c.GetChild("wxlogin").onClick.Add(WXLogin);
            c.GetChild("changewxlogin").onClick.Add(() =>
            {
                GSDK.Instance.ChangeWXLoginUUID();
                WXLogin();
            });
            c.GetChild("visitorlogin").onClick.Add(VisitorLogin);

            // Server replies to enter-game and login requests are routed to this panel. LoginAct
            // is cleared again in Dispose.
            ClientCommand.EnterGameAct = EnterGameResponse;
            ClientCommand.LoginAct = LoginResponse;
            
            mono = transform.gameObject.AddComponent<MonoComponent>();
            mono.OnGUIAct = GUIUpdate;
                
            // PlayerPrefs.GetInt returns 0 when LastLogin was never stored, so 0 means no earlier
            // login. A stored value is a LoginType cast to int, as written by EnterGameCheck.
            int lastloginint = PlayerPrefs.GetInt("LastLogin");
        
            if(lastloginint > 0)
            {
                switch((LoginType)lastloginint)
                {
                    case LoginType.Vistor:
                        // Switches the c1 controller of the last-used login button to page 1 to
                        // mark it. An unmatched stored value changes nothing.
                        c.GetChild("visitorlogin").asCom.GetController("c1").selectedIndex = 1;
                        break;
                    case LoginType.Phone:
                        c.GetChild("accountlogin").asCom.GetController("c1").selectedIndex = 1;
                        break;
                    case LoginType.WX:
                        c.GetChild("wxlogin").asCom.GetController("c1").selectedIndex = 1;
                        break;
                }
            }
            // The login buttons and StartBtn are made non-touchable for pointer input. The same
            // login buttons are later put into control's button table by TryGetServerConfig.
            c.GetChild("accountlogin").touchable = false;
            c.GetChild("wxlogin").touchable = false;
            c.GetChild("changewxlogin").touchable = false;
            c.GetChild("visitorlogin").touchable = false;
            c.GetChild("StartBtn").touchable = false;
            
            // The age field stays visible only on the dev channel. WXLogin reads its text as an
            // age in the editor and in debug builds.
            if(GSDK.Instance.GSDKChannelName != "dev")
            {
                c.GetChild("age").visible = false;
            }
        }
    }

    /// <summary>
    /// Called from OnGUI through mono. Each key press is appended and the whole list is compared
    /// position by position with keycodeArr. For example, Up, Up, Down fails at index 2 and clears
    /// the list. Twelve correct keys in a row set pass and trigger the channel switch.
    /// </summary>
    private void GUIUpdate()
    {
        if (Input.anyKeyDown)
        {
            Event e = Event.current;
            if (e.isKey)
            {
                keydownlist.Add(e.keyCode);
                bool pass = true;
                for (int i = 0; i < keycodeArr.Length; i++)
                {
                    // Positions the player has not reached yet only mean the sequence is
                    // incomplete, so pass becomes false but the list is kept.
                    if (i < keydownlist.Count)
                    {

                        if (keycodeArr[i] != keydownlist[i])
                        {
                            pass = false;
                            // Clearing drops the wrong key as well, so a new attempt must start
                            // with an Up press after the mismatch.
                            keydownlist.Clear();
                            break;
                        }
                    }
                    else
                    {
                        pass = false;
                    }
                }
                if (pass)
                {
                    keydownlist.Clear();
                    // With the channel set to dev, Init no longer hides the age field.
                    GSDK.Instance.GSDKChannelName = "dev";
                    NetManager.BacktoStart();
                }
            }
        }
    }

    /// <summary>
    /// Shows the privacy policy as a single-entry announcement list. With nf true,
    /// GetAnnouceList(false) is passed to AnnoucePanel as the follow-up action. With nf false, the
    /// action is null and only the policy is shown.
    /// </summary>
    private void ShowPrivateLaw(bool nf)
    {
        List<Annouce> list = new List<Annouce>();
        Annouce a = new Annouce();
        a.title = "隐私政策";
        a.content = "示例科技重视用户的隐私。您在使用我们的服务时，我们可能会收集和使用您的相关信息。我们希望通过本《隐私政策》向您说明，在使用我们的服务时，我们如何收集、使用、储存、分享这些信息，以及我们为您提供的访问、更新、控制和保护这些信息的方式。信息安全可靠。我们致力于维持您对我们的信任，恪守以下原则，保护您的个人信息：权责一致原则、目的明确原则、选择同意原则、最少够用原则、确保安全原则、主体参与原则、公开透明原则等。同时，我们承诺，我们将按业界成熟的安全标准，采取相应的安全保护措施来保护您的个人信息。\n本《隐私政策》与您所使用的示例科技服务息息相关，请在使用我们服务，仔细阅读并了解本《隐私政策》。如果您不同意本隐私政策的任何内容，您应立即停止使用我们服务。当您使用我们提出的任一服务时，即代表您已同意我们按照本隐私政策来收集、使用、储存、分享和保护您的个人信息。\n一、我们收集哪些信息\n为了向您提供我们的服务，我们将在法律允许的范围内和当且仅使用某些功能或者服务时，根据本政策规定收集您的个人信息和用户信息。如果您不提供这些信息，我们可能无法向您提供我们的产品或服务。\n1.您提供给我们的信息： 在您使用我们的服务时，我们可能会建议您注册一个帐号，以方便您充分利用我们的服务及其优势。当您注册帐号时，我们会收集您所提供的可识别您身份的信息，这些信息包括您的帐号名称、移动电话号码等注册帐号所必须的信息。\n2.设备信息: 当您在终端设备上使用我们的服务时，我们收集与您设备相关的信息。例如，国际移动电话设备识别码（“IMEI”）、广告标识符（“IDFA”与“IDFV”）、集成电路卡识别码（“ICCID”）和介质访问控制（“MAC”）地址、设备型号与设备分辨率，方便我们统计使用我们产品与服务的设备数量并进行设备机型数据分析与图形适配分析。\n3.网络信息: 当您在连网状态下使用我们的服务时，我们收集您所使用的运营商名称与网络类型，目的是为了解用户的运营商和网络分布的情况，此外，我们还收集接入WIFI名称与WIFI接入时间以了解您使用服务的用户场景。\n4.日志信息: 当您使用某些我们的服务，包括参与、生成、浏览与我们的服务相关的内容时，我们将会自动收集我们的应用程序产品内某些相关的日志信息，这些信息包括：(1)关于您的使用时间与使用频率的细节；(2)设备统计信息、关键操作路径、错误日志、崩溃记录、语言和时区等。这些日志信息能够帮助我们更好的了解和改善我们的服务，并非用于识别任何特定的个人。\n5.图片信息: 当您选择使用我们的服务中的个人头像功能时，需要获取您的相册权限，以便上传图片作为头像，以满足用户的您的个性化头像展示需求。\n6.元数据: 元数据通常是与用户内容相关联的技术数据，简而言之，它是描述数据的数据。正常情况下，这些元数据无法用于识别任何特定的个人。这些元数据是为了改进服务目的，并非用于识别任何特定的个人。 \n7.笔记展示信息: 我们的应用程序提供面向公众的笔记展示服务。请知悉，如果您在应用程序上公开发布了信息，任何登录我们的应用程序的用户都将可以阅读到您的信息，或收集、使用。您可以自己在我们的应用程序内删除或选择“仅自己可见”。有时，我们可能无法删除您的个人信息，在这种情况下我们会将这一情况及其原因告知于您。\n8.位置信息，指您开启设备定位功能并使用我们基于位置提供的相关服务时，收集的有关您位置的信息，包括：您通过具有定位功能的移动设备使用我们的服务时，通过GPS或WiFi等方式收集的您的地理位置信息；您或其他用户提供的包含您所处地理位置的实时信息，例如您提供的账户信息中包含的您所在地区信息，您或其他人上传的显示您当前或曾经所处地理位置的共享信息，您或其他人共享的照片包含的地理标记信息；您可以通过关闭定位功能，停止对您的地理位置信息的收集。\n9.广告信息：我们可能在服务中放映广告并且可能出于追踪广告目的收集并使用有关您的信息，例如您的设备标识符、MAC地址、IMEI、地理位置及IP地址。这些信息是为了用于创建内部用户编号以帮助我们更好地计数和追踪基于语言、地理位置和其他细节的广告。我们不会将这些信息出售给第三方。\n10.第三方服务收集的信息: 我们提供的服务可能包括属于我们的服务供应商的第三方追踪工具。该第三方可能会在我们提供的服务中使用cookies、APIs（应用程序编程接口）及SDKs（软件程序开发包），由此代表我们收集并分析用户信息。第三方可能会访问诸如您的设备标识符、MAC（媒体访问控制）地址、IMEI（移动设备国际身份码）、区域（使用给定语言的特定地点）、地理位置信息及IP地址等信息，旨在实现在其各自隐私政策下提供服务。我们的隐私政策不会覆盖到第三方追踪工具的使用。我们没有权限访问或控制这些第三方。\n11.用户体验计划收集的信息: 我们可能在我们的产品中发布相应的用户体验计划，旨在帮助改善产品技术与服务、提升用户体验。当您同意参与相应产品的用户体验计划之后，我们将根据相应用户体验计划收集您的信息。这些信息为了帮助我们更好的了解和改善我们的技术和服务，并非用于识别任何特定的个人。\n12.其他信息: 我们还可能收集其他各类与个人没有关联的信息。例如，操作系统类型与版本号以了解系统升级情况、系统语言以用于语言适配、应用列表以了解用户的兴趣偏好等。收集此类信息的目的在于改善我们向您提供的服务。\n二、我们如何使用信息\n收集用户信息和个人信息的目的在于向您提供我们的产品和服务，并且保证我们遵守适用法律。在“我们收集哪些信息”章节基础上，我们将您的用户信息与个人信息用于下列目的：\n1. 产品服务。提供、处理、维护、改善、开发我们提供给您的服务，包括客户支持，以及通过设备或网站提供的其他服务。\n2. 统计分析。分析和开发与我们产品及我们的服务的使用相关的统计信息，以更好地改进我们的产品和服务。\n3. 创建您的账号。在通过我们的服务创建账号时收集的个人信息用于建立用户的个人账户和资料页。\n4. 方便您使用笔记展示信息。与笔记有关的个人信息可能被用于个人资料页面展示、与其他用户互动、发布信息。\n5. 改善用户体验。某些选择性加入功能，例如用户体验计划，允许我们的用户如何使用我们产品和服务的数据，以改善用户体验。\n6.提供推送服务。账号和设备信息可能用于提供我们的推送服务，以评估广告表现和软件更新或新产品发布的通知。您可以随时通过更改“设置”项下的偏好选项来关闭这一功能。\n7.验证用户身份。帐号登录时短信验证，确保未经授权的人员无法登录。\n8.收集用户反馈。您的反馈意见对帮助我们改进服务而言极为珍贵。为了跟踪您的反馈，我们可能会使用您所提供的个人信息与您联系，并保留记录。\n9. 其他《用户协议》中约定的使用情形及储存并维护与您相关的信息，用于我们运营业务或履行法律义务。\n三、信息分享与披露\n我们不会将任何个人信息出售给第三方。除非下列情形发生时，我们无权向第三方共享和/或披露您的全部或部分个人信息：\n1. 为保护他人的人身或财产安全。\n2. 为防止或解决网络欺诈。\n3. 维护示例科技的合法权利及权益。\n4. 实现“我们收集哪些信息”部分所述目的，前提条件为该等披露接收方应同等接受本政策约束并可以提供信息充分保护。\n5.根据法律、法规的规定，或遵从政府部门、司法机关的要求；通常前述要求都是为了保护网络安全和保护我们、我们的用户和第三方的权利、财产和安全。\n6.其他《用户协议》中约定的分享与披露情形。\n四、信息安全保障\n我们使用合理措施，以防信息的丢失、不当使用、未经授权阅览或披露。例如，在某些服务中，我们将利用加密技术（例如SSL）来保护您的个人信息。但请您理解（在互联网行业）即便竭尽所能加强安全措施，也不可能始终保证信息百分之百的安全。您需要了解，您接入我们的服务所用的系统和通讯网络，有可能因我们可控范围外的因素而出现问题。\n五、隐私政策的更新\n1.公司有权随时修改本协议的任何条款，一旦本协议的内容发生变动，公司将会在其所属的产品上公布修改之后的协议内容，公司也可选择通过其他适当方式（比如系统通知）向用户通知修改内容。\n2.如果不同意公司对本协议相关条款所做的修改，用户有权停止使用公司服务。如果用户继续使用公司服务，则视为用户接受公司对本协议相关条款所做的修改。\n六、其它\n1.法律适用\n            1.1 本协议的订立、执行和解释及争议的解决均应适用中华人民共和国大陆地区法律并受中国大陆地区法院管辖。\n            1.2 如双方就本协议内容或其执行发生任何争议，双方应尽量友好协商解决；协商不成时，任何一方均可向人民法院提起诉讼。\n2. 其他规定\n2.1 本协议构成双方对本协议之约定事项及其他有关事宜的完整协议，除本协议规定的之外，未赋予本协议各方其他权利。\n2.2 如本协议中的任何条款无论因何种原因完全或部分无效或不具有执行力，本协议的其余条款仍应有效并且有约束力。\n2.3 本协议中的标题仅为方便而设，在解释本协议时应被忽略，不能作为本协议条款解释的依据。";
        list.Add(a);
        Action action = () =>
        {
            GetAnnouceList(false);
        };
        if (!nf)
        {
            action = null;
        }
        AnnoucePanel.GetInstance().Refresh(list, nf, action);
    }

    /// <summary>
    /// Fetches announcements over HTTP unless the platform is an internal-network one or stores no
    /// server save data. The click flag separates a manual request from an automatic one.
    /// </summary>
    public void GetAnnouceList(bool click)
    {
        if (!GSDK.Instance.IsInternalNetworkPlatform() && !PlatformConfig.isNoServerSaveData())
        {
            HttpLoadingPanel.GetInstance().Show(true);
            testHttp.GetInstance().GetAnnouce((result) =>
            {
                List<Annouce> annoucelist = new List<Annouce>();

                // Each element of the response's data array supplies one title and content pair.
                for (int i = 0; i < result["data"].Count; i++)
                {
                    string content = (string)result["data"][i]["content"];
                    string title = (string)result["data"][i]["title"];
                    Annouce a = new Annouce();
                    a.title = title;
                    a.content = content;
                    annoucelist.Add(a);
                }
                if (annoucelist.Count > 0)
                {
                    AnnoucePanel.GetInstance().Refresh(annoucelist, false);
                }
                else
                {
                    // An empty list produces a message only when the user asked by clicking.
                    // Automatic checks stay silent.
                    if (click)
                    {
                        NoticePanel.GetInstance().Refresh("目前没有公告",false);
                    }
                }
            });
        }
    }

    /// <summary>
    /// Requests the server config. On success it builds the INTERNET login button table and focuses
    /// the last-used login method. On failure it offers a retry through this same method.
    /// </summary>
    private void TryGetServerConfig()
    {
        GetServerConfig((b) =>
        {
            if (b)
            {
                // The c1 page depends on whether visitor login is enabled: 3 when it is on, 4 when
                // it is off.
                if(NetManager.OpenVistorLogin())
                {
                    SetControllerState("c1", 3);
                }
                else
                {
                    SetControllerState("c1", 4);
                }
                
                // The order here fixes the indexes used for loginindex: optional privatebtn,
                // optional visitorlogin, then accountlogin, wxlogin, changewxlogin and annoucebtn.
                List<TVBtnG> list = new List<TVBtnG>();
                if (GSDK.Instance.GSDKChannelName.Equals("andTV"))
                {
                    list.Add(UIManager.GetInstance().AddTvBtnG(privatebtn));
                }
                if (NetManager.OpenVistorLogin())
                {
                    list.Add(UIManager.GetInstance().AddTvBtnG(gcom.GetChild("visitorlogin")));
                }
                list.Add(UIManager.GetInstance().AddTvBtnG(gcom.GetChild("accountlogin")));
                list.Add(UIManager.GetInstance().AddTvBtnG(gcom.GetChild("wxlogin")));
                list.Add(UIManager.GetInstance().AddTvBtnG(gcom.GetChild("changewxlogin")));
                list.Add(UIManager.GetInstance().AddTvBtnG(gcom.GetChild("annoucebtn")));

                // loginindex is computed as the position in list of the last-used login button,
                // starting from a layout with visitor and no privatebtn (visitor 0, phone 1, WX 2)
                // and defaulting to WX. For example, a last Phone login on andTV with visitor
                // disabled gives 1 + 1 - 1 = 1, which is accountlogin in [privatebtn,
                // accountlogin, ...].
                int loginindex = 2;
                int lastloginint = PlayerPrefs.GetInt("LastLogin");
                
                if (lastloginint > 0)
                {
                    switch ((LoginType)lastloginint)
                    {
                        case LoginType.Vistor:
                            // A stored visitor login keeps the WX default when visitor login is
                            // disabled. The later decrement then still points at wxlogin.
                            if (NetManager.OpenVistorLogin())
                            {
                                loginindex = 0;
                            }
                            break;
                        case LoginType.Phone:
                            loginindex = 1;
                            break;
                        case LoginType.WX:
                            loginindex = 2;
                            break;
                    }
                }
                if (GSDK.Instance.GSDKChannelName.Equals("andTV"))
                {
                    loginindex++;
                }
                if (!NetManager.OpenVistorLogin())
                {
                    loginindex--;
                }
                control.refreshButtonsTable(list, list.Count, list.Count, 1, loginindex);
                // INTERNET mode runs CheckAnnouce here, after the config arrives, because Show
                // calls it only for other modes.
                SetControllerState("c2", 0);
                CheckAnnouce();
            }
            else
            {
                // TryGetServerConfig is passed as the retry action and QuitGame as confirmaction,
                // so the loop continues until a fetch succeeds or the game exits.
                NoticePanel.GetInstance().Refresh("服务器连接失败\n是否再次尝试?", true, TryGetServerConfig, confirmaction: GameManager.GetInstance().QuitGame);
            }
        });
    }

    /// <summary>
    /// Shows the loading panel, requests the config, and reports through overAct exactly once on
    /// each path: true only after a valid status, non-empty loginip and parsable numbers have been
    /// stored in NetManager.
    /// </summary>
    public void GetServerConfig(Action<bool> overAct)
    {
        HttpLoadingPanel.GetInstance().Show(true);
        testHttp.GetInstance().GetServerConfig((result) =>
        {
            // The HTTP helper signals failure with the literal string "Error". Any other text is
            // parsed as JSON.
            if (result.Equals("Error"))
            {
                overAct(false);
                return;
            }
            try
            {
                JsonData data = JsonMapper.ToObject(result);
                bool b = (bool)data["status"];
                if (b)
                {
                    JsonData json = data["data"]["platform"];
                    Debug.Log(data.ToJson());
                    
                    string ip = json["loginip"].ToString();
                    // int.Parse, ushort.Parse and long.Parse throw on malformed values, and a
                    // game_port above 65535 overflows ushort. All of these land in the catch and
                    // report false.
                    int vistortype = int.Parse(json["vistortype"].ToString());
                    ushort port = ushort.Parse(json["game_port"].ToString());
                    // The server timestamp and the local realtimeSinceStartup are recorded
                    // together, giving matching reference points for the two clocks.
                    NetManager.loginTimeStamp = long.Parse(data["data"]["time"].ToString());
                    TimeUtil.LoginRealTime = Time.realtimeSinceStartup;
                    Debug.Log("服务器时间:" + NetManager.loginTimeStamp);
                    // The login address, port and visitor type are committed only when ip is
                    // non-empty. Otherwise NetManager keeps its earlier values.
                    if (ip != null && !ip.Equals(string.Empty))
                    {
                        NetManager.loginIP = ip;
                        NetManager.loginPort = port;
                        NetManager.visitoryType = vistortype;
                        overAct.Invoke(true);
                    }
                    else
                    {
                        overAct(false);
                    }
                }
                else
                {
                    overAct(false);
                }
            }
            catch (System.Exception e)
            {
                // Any exception, such as a missing key, a wrong type or a parse failure, becomes a
                // false result instead of propagating.
                Debug.LogError(e.Message);
               overAct(false);
            }
        });
    }

    private void CheckAnnouce()
    {
        // On andTV the privacy policy is shown once per install, tracked by the ShowPrivate
        // preference. Announcements then follow through the policy's follow-up action. On later
        // runs and on other channels, announcements load directly.
        if (GSDK.Instance.GSDKChannelName == "andTV")
        {
            gcom.GetChild("privatebtn").visible = true;
            int key = PlayerPrefs.GetInt("ShowPrivate", 0);
            if (key == 0)
            {
                ShowPrivateLaw(true);
                PlayerPrefs.SetInt("ShowPrivate", 1);
            }
            else
            {
                GetAnnouceList(false);
            }
        }
        else
        {
            gcom.GetChild("privatebtn").visible = false;
            GetAnnouceList(false);
        }
    }

    //根据是否有存档而刷新ui和按钮
    private void RefreshUIandBtnByAccount()
    {
        // INTERNET mode always uses the server-config layout. The editor always gets the have-save
        // layout. Elsewhere, platforms without server saves get the no-save layout, and the rest
        // choose by the account fields.
        if (GameManager.GetInstance().gamenettype == GameNetType.INTERNET)
        {
            if (GSDK.Instance.IsInternalNetworkPlatform() || GSDK.Instance.GSDKChannelName == "cyberTV")
            {
                SetInternetNoSaveBtn();
            }
            else
            {
                SetInternetNoSaveBtn();
            }
        }else if (UnityEngine.Application.platform == RuntimePlatform.WindowsEditor)
        {
            SetHaveSaveBtn();
        }
        else
        {
            if ( GSDK.Instance.IsInternalNetworkPlatform() || PlatformConfig.isNoServerSaveData() )
            {
                SetNoSaveBtn();
            }
            else
            {
                // A saveaccount of "0" or a saveid of 0 selects the have-save layout. Any other
                // pair selects the no-save layout.
                if ( GameManager.savedata.account.saveaccount == "0" || GameManager.savedata.account.saveid == 0 )
                {
                    SetHaveSaveBtn();
                }
                else
                {
                    SetNoSaveBtn();
                }
            }            
        }
    }

    /// <summary>
    /// Shows c1 page 4 with five buttons and sets the table's last argument to 2, which is wxlogin
    /// in this list.
    /// </summary>
    private void SetInternetHaveSaveBtn()
    {
        SetControllerState("c1", 4);

        List < TVBtnG > list = new List<TVBtnG>();
        list.Add(UIManager.GetInstance().AddTvBtnG(gcom.GetChild("visitorlogin")));
        list.Add(UIManager.GetInstance().AddTvBtnG(gcom.GetChild("accountlogin")));
        list.Add(UIManager.GetInstance().AddTvBtnG(gcom.GetChild("wxlogin")));
        list.Add(UIManager.GetInstance().AddTvBtnG(gcom.GetChild("changewxlogin")));
        list.Add(UIManager.GetInstance().AddTvBtnG(findBackBtn));

        control.refreshButtonsTable(list, list.Count, list.Count, 1, 2);
    }

    private void SetInternetNoSaveBtn()
    {
        // c2 page 1 and c1 page 3 are shown while the config loads. TryGetServerConfig sets c2
        // back to 0 and c1 to 3 or 4 once it succeeds.
        SetControllerState("c2", 1);
        SetControllerState("c1", 3);
        TryGetServerConfig();
    }

    /// <summary>
    /// The last argument to refreshButtonsTable is startBtn2's index: 1 after privatebtn on andTV,
    /// 0 otherwise.
    /// </summary>
    private void SetHaveSaveBtn()
    {
        SetControllerState("c1", 1);

        List<TVBtnG> list = new List<TVBtnG>();

        if (GSDK.Instance.GSDKChannelName == "andTV")
        {
            list.Add(UIManager.GetInstance().AddTvBtnG(privatebtn));
            list.Add(UIManager.GetInstance().AddTvBtnG(startBtn2));
            list.Add(UIManager.GetInstance().AddTvBtnG(findBackBtn));
            control.refreshButtonsTable(list, list.Count, list.Count, 1, 1);
        }
        else
        {
            list.Add(UIManager.GetInstance().AddTvBtnG(startBtn2));
            list.Add(UIManager.GetInstance().AddTvBtnG(findBackBtn));
            control.refreshButtonsTable(list, list.Count, list.Count, 1, 0);
        }
    }

    private void SetNoSaveBtn()
    {
        List<TVBtnG> list = new List<TVBtnG>();
        if (GSDK.Instance.GSDKChannelName == "andTV")
        {
            SetControllerState("c1", 2);
            list.Add(UIManager.GetInstance().AddTvBtnG(privatebtn));
            list.Add(UIManager.GetInstance().AddTvBtnG(startBtn2));
            control.refreshButtonsTable(list, list.Count, list.Count, 1, 1);
        }
        else
        {
            SetControllerState("c1", 0);
            list.Add(UIManager.GetInstance().AddTvBtnG(startbtn));
            control.refreshButtonsTable(list, list.Count, list.Count, 1, 0);
            // With startbtn as the only button, every direction action also calls Start, so any
            // arrow input begins the game.
            control.upAction = control.downAction = control.leftAction = control.rightAction = Start;
        }
    }

    /// <summary>
    /// Uses the platform's own exit flow when the SDK provides one and quits only if that flow
    /// confirms. Otherwise it asks through NoticePanel, passing the platform's quit-default
    /// setting.
    /// </summary>
    public void Quit()
    {
        if (GSDK.Instance.hasPlatformExitGame())
        {
            GSDK.Instance.platformExitGame((exit) =>
            {
                if (exit)
                {
                    GameManager.GetInstance().QuitGame();
                }
            });
        }
        else
        {
            NoticePanel.GetInstance().Refresh("是否退出游戏？",true, GameManager.GetInstance().QuitGame, PlatformConfig.isQuitDefaultNo());
        }
    }

    private void Start()
    {
        // Outside NormalPlay, builds other than the editor show TestLoginPanel first. NormalPlay,
        // and any game type in the editor, go straight to TrueStart.
        if(GameManager.GetInstance().gameType != GameType.NormalPlay && UnityEngine.Application.platform != RuntimePlatform.WindowsEditor)
        {
            TestLoginPanel.GetInstance().Show(true);
        }
        else
        {
            TrueStart();
        }
    }

    /// <summary>
    /// Hides this panel, then either goes through a fake loading screen to the main menu, or leaves
    /// the next step to CheckGuide.
    /// </summary>
    public void TrueStart()
    {
        Debug.Log("即将进入游戏");
        GameManager.GetInstance().CheckSkip();
        // Show(false) also removes the ui/start package and calls Dispose, which clears
        // ClientCommand.LoginAct.
        Show(false);
        // A non-zero first guide entry skips the guide check. Otherwise the menu loads only when
        // CheckGuide returns false, and when it returns true nothing more happens here.
        if (GameManager.savedata.account.guide[0] != 0)
        {
            LoadingPanel.GetInstance().LoadingFake(() =>
            {
                MainMenu.GetInstance().Show(true); 
            });
        }
        else
        {
           if(! GameManager.GetInstance().CheckGuide())
            {
                LoadingPanel.GetInstance().LoadingFake(() =>
                {
                    MainMenu.GetInstance().Show(true);
                });
            }
            
        }
        
    }

    private void VisitorLogin()
    {
        // The uid "0" marks an account with no visitor id, so a new GUID is stored first. Later
        // visitor logins reuse it.
        if (GameManager.savedata.account.uid == "0")
        {
            GameManager.savedata.SetUID(Guid.NewGuid().ToString());
        }
        // The visitor age is 50 when visitoryType is 3 and 12 otherwise. SendLoginMsg sends the
        // birth timestamp only for derived ages 1 to 29, so only the age-12 case includes it.
        login(GameManager.savedata.account.uid, LoginType.Vistor, NetManager.AgeToTimeStamp(NetManager.visitoryType == 3 ? 50 : 12));
    }

    private void AccountLogin()
    {
        // Phone login through the SDK. Any status other than success ends silently after logging.
        GSDK.Instance.StartLoginAsnyc( (result) => 
        {
            if (result.Status != GSDKUnityLib.Account.Login.ELoginResultStatus.LoginResultSucc)
            {
                Debug.Log("登录失败" + result.Status.ToString());
                return;
            }
            Debug.Log("手机号登录结果:" + result.AccountInfo.UID);
            int age = result.AccountInfo.ExtraJson["Age"].AsInt;
            Debug.Log("年龄:" + age);
            string body = string.Empty;
            // miTV and leTV insert the channel name into the account name. For example, UID 123 on
            // miTV becomes P_miTV_123, and on other channels it becomes P_123.
            if(GSDK.Instance.GSDKChannelName == "miTV" || GSDK.Instance.GSDKChannelName == "leTV")
            {
                body = GSDK.Instance.GSDKChannelName + "_";
            }
            login("P_" + body + result.AccountInfo.UID, LoginType.Phone, NetManager.AgeToTimeStamp(age));
        });
        
    }

    private void RestorePass()
    {
        // Starts the SDK's password-restore flow with an empty callback, so its result is not
        // used.
        GSDK.Instance.StartRestorePassAsync((result) =>
        {
        });
    }

    private void WXLogin()
    {
        // In the editor the SDK is skipped. The account is fixed to wx_18, and the age comes from
        // the age field, or 99 when that text is not an integer.
        if (UnityEngine.Application.platform == RuntimePlatform.WindowsEditor)
        {
            int age;
            if(int.TryParse(gcom.GetChild("age").text,out age))
            {
                login("wx_" + 18, LoginType.WX, NetManager.AgeToTimeStamp(age));
            }else
            {
                login("wx_" + 18, LoginType.WX, NetManager.AgeToTimeStamp(99));
            }
            return;

        }
        GSDK.Instance.StartWXLoginWithGUI((result) =>
      {
          if (result.Status != GSDKUnityLib.Account.WXLogin.EWXLoginResultStatus.Succ)
          {
              Debug.Log("登录失败" + result.Status.ToString());
              return;
          }
          Debug.Log("微信号登录结果:" + result.wxAccountInfo.AccountID);
          int age = result.wxAccountInfo.ExtraJson["Age"].AsInt;
          Debug.Log("年龄:" + age);
          int fakeage = 0;
          // Debug builds replace the SDK age with a number typed into the age field. Release
          // builds always use the SDK value.
          if(Debug.isDebugBuild && int.TryParse(gcom.GetChild("age").text,out fakeage))
          {
              Debug.Log("使用fake age:" + age);
              age = fakeage;
          }
          login("wx_" + result.wxAccountInfo.AccountID, LoginType.WX, NetManager.AgeToTimeStamp(age));
      });
    }

    /// <summary>
    /// Sends an enter-game request for the character already stored in NetManager.character.
    /// </summary>
    private void EnterGame()
    {
        EnterGameRequest request = new EnterGameRequest();
        request.Id = NetManager.character.Id; //选择第一个角色登录
        Debug.Log("EnterGame,角色id:" + request.Id);
        NetManager.Session.EnterGame(request);
    }

    private void CreateData()
    {
        // Asks the server to create a "money" entity with content "1000" for the logged-in user.
        GameEntityData data = new GameEntityData();
        //请求创建游戏登录用户所属的游戏数据
        data.Name = "money";
        data.Content = "1000";
        NetManager.Session.GameEntityCreated(data);
    }

    private void UpdateData()
    {
        if (ClientCommand.gameEntities.Count > 0)
        {
            Debug.Log("更新数据");
            // Takes the entity whose key comes first in the dictionary's key order and gives it a
            // random content from 1 to 999, since the maximum of Random.Range for ints is
            // exclusive.
            GameEntityData data = ClientCommand.gameEntities[ClientCommand.gameEntities.Keys.First()];
            data.Content = UnityEngine.Random.Range(1, 1000).ToString();
            NetManager.Session.GameEntityUpdated(data);
        }
        else
        {
            Debug.Log("没有数据");
        }
        
    }

    /// <summary>
    /// Fetches the server config first if no login IP is known yet. After a successful fetch, or
    /// when the IP is already cached, it sends the login message with NetManager's stored address
    /// and port.
    /// </summary>
    private void login(string accountname,LoginType logintype,long birthTime)
    {
        if (NetManager.loginIP == null || NetManager.loginIP.Equals(string.Empty))
        {
            GetServerConfig((b) =>
            {
                if (b)
                {
                    SendLoginMsg(accountname, logintype, NetManager.loginIP, NetManager.loginPort,birthTime);
                }
                else
                {
                    NoticePanel.GetInstance().Refresh("服务器配置获取失败",false);
                }
            });
        }
        else
        {
            SendLoginMsg(accountname,logintype, NetManager.loginIP,NetManager.loginPort, birthTime);
        }
    }

    private void SendLoginMsg(string accountname, LoginType logintype,string ip, ushort port, long birthTime)
    {
        // Clearing bindingSaveData here means a binding set before this login is not acted on by
        // EnterGameCheck.
        bindingSaveData = null;

        EndpointData endpoint = new EndpointData();
        endpoint.Address = ip;
        endpoint.Port = port; 

        /*********通行证加密算法及登录示例代码*********/
        ClientCredentials clientCredentials = new ClientCredentials(accountname, "YOUR_CLIENT_SECRET");
        // The credentials object produces the account name, timestamp and token that the server
        // checks, so all three must come from the same authorization.
        IAuthorization authorization = clientCredentials.Create();
        LoginRequest request = new LoginRequest();
        request.GameId = 2; //指示登录游戏系统服务器编号为2
        request.Name = authorization.Account;
        request.Timestamp = authorization.Timestamp;
        request.Token = authorization.Token;

        request.IsVisitor = logintype == LoginType.Vistor ? true : false;

        int canLoginAge = NetManager.TimeStampConvertToAge(birthTime);
        Debug.Log("登录年龄:" + canLoginAge);
        // The birth timestamp is sent only for ages 1 to 29. For example, an age-12 visitor sends
        // it, while ages of 50 or 99 leave BirthTimestamp unset.
        if (canLoginAge > 0 && canLoginAge < 30)
        {
            request.BirthTimestamp = birthTime;
        }

        // A fresh ClientCommand is passed with each login, and replies reach this panel through
        // the static LoginAct and EnterGameAct set in Init.
        NetManager.Login(endpoint, request, new ClientCommand(), logintype);
    }

    /// <summary>
    /// 进入游戏
    /// </summary>

    private void EnterGameResponse()
    {
        // Called through ClientCommand.EnterGameAct once the server accepts the chosen character.
        // All validation happens in EnterGameCheck.
        EnterGameCheck();
    }



    /// <summary>
    /// 用户登录,登录游戏系统反馈
    /// </summary>

    private void LoginResponse(GameLoginResponse req)
    {
        Debug.Log(string.Format("服务器配置可建立最大角色数:{0}", req.GameRule.MaxCharacterCount));
        // An account with no characters goes to NetManager's new-character flow. Visitors, and
        // accounts limited to one character that already have one, enter with the first character.
        // Everyone else picks from CharacterListPanel.
        if (req.Characters.Count == 0)
        {
            NetManager.NewCharacterCheck();
        }
        else
        {
            Debug.Log(string.Format("取得角色数据{0}个", req.Characters.Count));
            if (NetManager.logintype.Equals(LoginType.Vistor)
               || (req.GameRule.MaxCharacterCount < 2 && req.Characters.Count == 1))
            {
                NetManager.character = req.Characters.First();
                EnterGameRequest request = new EnterGameRequest();
                request.Id = NetManager.character.Id; //选择第一个角色登录
                NetManager.Session.EnterGame(request);
            }
            else
            {
                CharacterListPanel.GetInstance().Refresh(NetManager.Account, req.Characters, req.GameRule.MaxCharacterCount);
            }
            
        }
    }

    /// <summary>
    /// Checks that every name in NetManager.namelist has a server entity whose content parses as
    /// JSON, and that Account is not empty. Each failure is re-uploaded through autoUploadData.
    /// Only a fully clean pass restores the save, records LastLogin and starts the game.
    /// </summary>
    private void EnterGameCheck()
    {
        Debug.Log("开始检查服务器数据是否正确...");
        bool check = true;
        foreach (string s in NetManager.namelist)
        {
            if (!ClientCommand.gameEntities.ContainsKey(s))
            {
                Debug.Log(string.Format("字段{0}不存在，即将重新上传", s));
                NetManager.autoUploadData(s);
                check = false;
            }
            else
            {
                try
                {
                    JsonData json = JsonMapper.ToObject(ClientCommand.gameEntities[s].Content);
                    // Only the Account entry is also checked for emptiness. Other entries need
                    // only to parse.
                    if (s == "Account" && json.ToJson().Equals(string.Empty))
                    {
                        Debug.Log(string.Format("字段{0}数据为空，即将更新", s));
                        NetManager.autoUploadData(s);
                        check = false;
                    }
                }
                catch (Exception)
                {
                    Debug.Log(string.Format("字段{0}数据校验错误，即将更新", s));
                    NetManager.autoUploadData(s);
                    check = false;
                }
            }
        }

        // The save is restored from the server data and its local database reset before the game
        // starts, so Start sees the downloaded state.
        if (check)
        {
            GameManager.savedata.RestoreSave(NetManager.GetAllSaveData());
            GameManager.savedata.ResetSavedataDB();
            if (bindingSaveData != null)
            {
                // With a binding pending, the matching server save is removed first, and LastLogin
                // is recorded and Start called only in the removal callback.
                ServerSaveData.GetInstance().RemoveSaveData((s) =>
                {
                    PlayerPrefs.SetInt("LastLogin", (int)NetManager.logintype);
                    Start();
                }, bindingSaveData.ID, bindingSaveData.Account);
            }
            else
            {
                PlayerPrefs.SetInt("LastLogin", (int)NetManager.logintype);
                Start();
            }
        }
        else
        {
            // Any earlier checkData coroutine is stopped so that only one waiter re-runs
            // EnterGameCheck.
            mono.StopAllCoroutines();
            mono.StartCoroutine(checkData());
        }
    }

    private IEnumerator checkData()
    {
        // Waits frame by frame until there are at least as many entities as names, then polls
        // checkDataFull once per second. After that it re-runs EnterGameCheck, which may start
        // this coroutine again if a check still fails.
        while(ClientCommand.gameEntities.Count<NetManager.namelist.Length)
        {
            yield return new WaitForEndOfFrame();
        }
        
        while(true)
        {
            bool canentergame = NetManager.checkDataFull();
            if(canentergame)
            {
                break;
            }
            else
            {
                yield return new WaitForSeconds(1f);
            }
        }
        EnterGameCheck();
    }

    public override void Show(bool b)
    {
        // The component is rebuilt whenever gcom or transform is missing, which is how the panel
        // comes back after Show(false) disposed it.
        if (gcom == null || this.transform == null)
        {
            UIPackage.AddPackage("ui/start");
            GComponent c = UIPackage.CreateObject("start", "StartPanel").asCom;
            GRoot.inst.AddChild(c);
            Init(c);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b)
        {
            // Each time the panel is shown, the button layout is chosen again from the current
            // network mode, platform and save.
            RefreshUIandBtnByAccount();
            UIControlG.GetInstance().changeUIImmediatly(this);
            // Non-INTERNET modes check announcements right away. INTERNET mode does so after the
            // server config arrives in TryGetServerConfig.
            if (GameManager.GetInstance().gamenettype != GameNetType.INTERNET)
            {
                CheckAnnouce();
            }
        }
        else
        {
            // Hiding unloads the ui/start package and disposes the panel, so the next Show(true)
            // goes through Init again.
            UIPackage.RemovePackage("ui/start");
            Dispose();
        }
    }
}
