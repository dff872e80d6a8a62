/*
 * Drives an account sign-in window that hosts an embedded browser page and turns the page's
 * callbacks into a signed-in user. Login starts a coroutine that waits for CreateElements and the
 * browser, shows the window and navigates to the sign-in URL. Each page load registers JavaScript
 * functions through which the page reports the login result, stores or requests the remembered
 * password and the auto-login token, and reports a timeout. The instance State and the static
 * SigninedUser are shared with callers, who can poll WaitNotAtLoginState until the attempt leaves
 * Loging.
 */
using Evravel;
using QualaDex;
using QualaDex.Serializable;
using System;
using System.Collections;
using System.Xml;
using UnityEngine;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using PeldaRel;
using PeldaRel.Common;
using PeldaRel.UI;
using PeldaRel.UI.Common;
using ZenFulcrum.EmbeddedBrowser;

public class Loginwindow : UGUILayout
{

    /// <summary>
    /// Loging while an attempt is open; Logout after abort, timeout, hiding mid-attempt or LogOut;
    /// Online only after WelcomeLogin.
    /// </summary>
    public AccountLoginState State;
    public readonly BrowserEwb browser;
    private static string host = "www.account-portal.example/signin";
    /// <summary>
    /// Name of the page function that getremberpasswd calls to hand the stored password back to the
    /// page.
    /// </summary>
    private static string set_pwd_event = "window.clientSetRememeberPassword";

    /// <summary>
    /// Static, so every instance and caller sees the same user; set by WelcomeLogin and cleared by
    /// LogOut.
    /// </summary>
    public static Evravel.Account.User SigninedUser { get; private set; } = null;

    /// <summary>
    /// 是否已经创建了UI
    /// </summary>
    private bool isRunCreateElement=false;
    internal LoginwindowUI Component { get; private set; } = null;

    private EditorSetting Setting => AM3D.program.Setting;

    private Button closeButton;
    public Loginwindow() : base()
    {

        browser = new BrowserEwb("BwComponent", UGUILayoutOptions.Padding(0,0,0,0));

        this.AddElements(browser);



        // The close button hides the window and forces State to Logout, which ends any wait in
        // WaitNotAtLoginState.
        closeButton = new Button("", ResMgr.Load<Sprite>("CloseWindow"),()=> abortLogin(), default(Vector2), false
            , UGUILayoutOptions.Size(24, 24, UGUILayoutOption.Align.TopRight, -5, -5));//用户已取消登录
        closeButton.Transition = ButtonColorBlock.Transparent;
        var c = ResMgr.Load<ColorProfile>("Settings/CloseButtonColors");
        if (c != null)
        {
            closeButton.Foreground = new ButtonColorBlock()
            {
                Deactived = c["Deactived"],
                Actived = c["Actived"],
                Hovered = c["Hovered"],
                Normal = c["Normal"]
            };
        }
        this.AddElements(closeButton);

        

        this.name = "evravel.login.main";
        
        // Registers Login and LoginLater under the names "login" and "loginLater"; both start the
        // same open sequence.
        AM3D.program.App.ExposeEvent(Login,"login");
        AM3D.program.App.ExposeEvent(LoginLater, "loginLater");
    }

    private void abortLogin()
    {

        ((UnityEngine.Component)this.Element).gameObject.SetActive(false);
        this.State = AccountLoginState.Logout;
    }

    protected override IEnumerator AfterCheckUI()
    {

        browser.Browser.BrowserLoaded = onLoginBrowserLoaded;


        


        // onContentLoaded runs on every page load, so the page functions are registered again
        // after each navigation.
        browser.Browser.onLoad = onContentLoaded;
        yield return null;
    }

    private void onContentLoaded(JSONNode arg)
    {
        var b = browser.Browser.Browser;
        b.RegisterFunction("window.wczhLogin", zhLoginCallback);
        b.RegisterFunction("window.setAutologinToken", autoLoginTokenCallback);
        b.RegisterFunction("window.setRememberPassword", remenberPasswdCallback);
        b.RegisterFunction("window.getRememberPassword", getremberpasswd);
        b.RegisterFunction("window.asLoadTimedOut", timeoutException);
    }

    private void onLoginBrowserLoaded(ZenFulcrum.EmbeddedBrowser.Browser browser)
    {
        EvravelDebug.Log("登录页面已加载");
    }

    protected override IEnumerator CreateElements()
    {
        
        yield return null;

        // Setting isRunCreateElement at the end of this coroutine is what releases the first wait
        // in waitInitFinishedOpenLogin.
        this.Element = Component = CreateBlankInstance<LoginwindowUI>();
        UpdateGUIOptions();
        UGUILayoutOptions.Size(750, 540, UGUILayoutOption.Align.Center, 0, 20).Apply(this);

        this.isRunCreateElement = true;
        GlobalCanvas.SetGreyBackgroundActive(true);


    }


    private void WelcomeLogin(Evravel.Account.User user)
    {

        State = AccountLoginState.Online;
        SigninedUser = user;

        GlobalCanvas.Singleton.OnUserLogin();
        EvravelDebug.Log("欢迎使用," + SigninedUser.userName);


        SetVisible(false);
    }
    /// <summary>
    /// 等待非加载状态
    /// </summary>
    /// <returns></returns>
    public IEnumerator WaitNotAtLoginState()
    {
        // Polls once per frame; it returns as soon as State becomes Online or Logout by any path.
        while (State == AccountLoginState.Loging)
        {
            yield return new WaitForEndOfFrame();
        }

    }

    internal void LoginLater()
    {
        Login();
    }

    /// <summary>
    /// 外部调用的登录方法
    /// </summary>
    /// <returns></returns>
    internal void Login()
    {
        CoroutineProcessor.Begin(waitInitFinishedOpenLogin(), "等待登录");
    }

    internal void LogOut()
    {

        this.State = AccountLoginState.Logout;
        SigninedUser = null;
    }



    public override void SetVisible(bool v)
    {
        base.SetVisible(v);

        if (!v)
        {
            // WelcomeLogin sets Online before hiding, so only an unfinished attempt is turned into
            // Logout here.
            onSetInvisible();
        }
        else
        {
            onSetVisible();
        }
    }


    /// <summary>
    /// 设置窗口可见时
    /// </summary>
    private void onSetVisible()
    {

    }


    /// <summary>
    /// 设置窗口不可见时
    /// </summary>
    private void onSetInvisible()
    {

        if (this.State == AccountLoginState.Loging)
        {
            this.State = AccountLoginState.Logout;
        }
    }

    /// <summary>
    /// 打开登录窗口
    /// </summary>
    /// <returns></returns>
    private IEnumerator waitInitFinishedOpenLogin()
    {

        // Loging is set before any waiting, so WaitNotAtLoginState blocks for the whole open
        // sequence.
        this.State = AccountLoginState.Loging;
        while (!isRunCreateElement)
        {
            yield return new WaitForEndOfFrame();

        }

        // Waits until the inner browser object exists, since GoTo below needs it.
        while (!browser?.Browser){ yield return new WaitForEndOfFrame(); }
        if (this != null)
        {
            SetVisible(true);
        }

        
        yield return new WaitForEndOfFrame();
        // The URL is computed only after the window is shown, so it reads the current auto-login
        // setting.
        string fulurl = GetLoginUrl();
        browser.Browser.GoTo(fulurl);




    }

    private void timeoutException(ZenFulcrum.EmbeddedBrowser.JSONNode args)
    {
        this.State = AccountLoginState.Logout;

        EvravelDebug.TipsWarning("timeoutException");

        LogError("Timeout:" + args.AsJSON);
    }

    private void LogError(object obj)
    {

    }

    private void getremberpasswd(JSONNode args)
    {
        var pwd = AM3D.Config.GetLoginPwd();

        // Replies to the page's request by calling set_pwd_event with the password read from
        // config.
        this.browser.Browser.Browser.CallFunction(set_pwd_event, new JSONNode(pwd));
    }

    private void remenberPasswdCallback(JSONNode args)
    {
        // The raw JSON text of the arguments is stored as given, without parsing.
        var passwd = args.AsJSON;
        
        AM3D.Config.SetLoginPwd(passwd);


    }




    private void autoLoginTokenCallback(ZenFulcrum.EmbeddedBrowser.JSONNode args)
    {
        try
        {
            // The arguments are parsed as a JSON array and element 0 is stored as the token; any
            // parse or cast failure is caught, and no token is saved.
            LogError("ApplyAutoLogin:" + (string)LitJson.JsonMapper.ToObject(args.AsJSON)[0]);
            AM3D.Config.SetAutoLoginToken((string)LitJson.JsonMapper.ToObject(args.AsJSON)[0]);

        }
        catch { LogError("NotAtoLogin:" + args.AsJSON); }
    }

    private void zhLoginCallback(ZenFulcrum.EmbeddedBrowser.JSONNode jnode)
    {
        // Element 0 must be a string with two '|'-separated parts: "a|b" sends "a" to
        // HandleLoginResA and "b" to HandleLoginResB; a string without '|' makes data[1] throw.
        var data = ((string)LitJson.JsonMapper.ToObject(jnode.AsJSON)[0]).Split('|');

        HandleLoginResA(data[0]);
        HandleLoginResB(data[1]);
    }

    private void HandleLoginResB(string v)
    {
        var debasekey = "<LOGIN_RESPONSE_KEY>";
        // The part is Base64-decoded and decrypted into XML text; the first child's first child of
        // that document holds a second XML document as its inner text.
        string xmlstr = tryDecodeContent1(v, debasekey);
        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
        // With no resolver, LoadXml does not fetch external entities or DTDs.
        doc.XmlResolver = null;
        doc.LoadXml(xmlstr);
        var cc = doc.ChildNodes.Count;
        var anyNode = doc.ChildNodes[0].ChildNodes[0];
        System.Xml.XmlDocument doc2 = new System.Xml.XmlDocument();
        doc2.XmlResolver = null;
        doc2.LoadXml(anyNode.InnerText);
        // Index 1 expects one node before the head element; its children 0, 1 and 2 must be state,
        // message and user info in that order.
        var head = doc2.ChildNodes[1];

        var stateNode = head.ChildNodes[0];
        var stateMsg = head.ChildNodes[1];

        var userInfo = head.ChildNodes[2];

        HandleUserLoginRequestStateNode(stateNode);
        HandleUserLoginResponseMsgNode(stateMsg);
        HandleUserInfoNode(userInfo);



    }

    private void HandleLoginResA(string v)
    {
       
    }

    private void HandleUserLoginResponseMsgNode(System.Xml.XmlNode xmlNode)
    {

    }

    private void HandleUserLoginRequestStateNode(System.Xml.XmlNode xmlNode)
    {

    }

    static string tryDecodeContent1(string content, string pwd)
    {
        // The key string builds the RC4 object, and Convert.FromBase64String throws on text that
        // is not valid Base64.
        var rc4 = new HinxCor.Security.RC4(pwd);
        var bbbb = Convert.FromBase64String(content);
        return rc4.Decrypt(bbbb);
    }
    private void HandleUserInfoNode(System.Xml.XmlNode xmlNode)
    {

        // The user is registered with AccountCenter before WelcomeLogin publishes it and sets
        // Online.
        var user = EvravelUtil.XmlToUser(xmlNode);
        PeldaRel.Common.AccountCenter.TouchUser(user);

        WelcomeLogin(user);
    }

    private string GetLoginUrl()
    {

        var usrToken = "";
        // A token is added only when auto-login is on and the stored token is neither empty nor
        // "false"; with auto-login off the URL carries only the app parameter.
        if (TryGetAutologinAuthStr(out usrToken) && !string.Equals("false", usrToken) &&
            !string.IsNullOrEmpty(usrToken))
        {
            return "https://" + host + "/?app=VisionMovieDirector&autologin=" + usrToken;
        }
        else
        {
            return "https://" + host + "/?app=VisionMovieDirector";
        }

    }

    private bool TryGetAutologinAuthStr(out string token)
    {
        token = "";

        try
        {
            // Returns true with the stored token whenever auto-login is on, even if that token is
            // empty; a failure while reading shows a message box and returns false.
            if (this.Setting.Autologin)
            {
                token = AM3D.Config.GetAutoLoginToken();
                return true;
            }
            else
            {
                return false;
            }
        }
        catch (Exception e)
        {
            GlobalCanvas.MessageBox(e.Message, "无法自动登录");
            return false;
        }



    }
    

}
