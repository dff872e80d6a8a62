using System;
using System.Collections.Generic;
using System.Xml;
using RestSharp;
using RestSharp.Serializers;
using System.Threading;

namespace Obsolute
{
    /// <summary>
    /// 默认的<see cref="IEvravelAccount"/>接口服务器实现
    /// </summary>
    public class EvravelAccount : IEvravelAccount
    {
        /// <summary>
        /// 使用<see cref="LoginAddr"/>和<see cref="RegisterAddr"/>代替
        /// </summary>
		[Obsolete("Using LoginAddr and RegisterAddr instead.", true)]
        public string ServerAddr { private get; set; }
        public readonly RestClient client = new RestClient();

        /// <summary>
        /// 用户信息
        /// </summary>
        public EvravelUser User { get; private set; }

        /// <summary>
        /// 账号状态
        /// </summary>
        public AccountState AccountState { get; private set; }

        /// <inheritdoc/>
        public string Email { get; set; }

        /// <inheritdoc/>
        public string passwd { private get; set; }

        internal void SetUser(EvravelUser user)
        {
            // Only code in this assembly replaces the profile; Logout swaps in an empty one
            // instead of null.
            User = user;
        }
        static readonly string rcpass = "不能从此处获取";

        /// <inheritdoc/>
        public EvravelAccount()
        {
            // A new account always starts signed out until SetAccountState is called.
            AccountState = AccountState.未登录;
        }

        /// <inheritdoc/>
        public AccountState GetAccountState()
        {
            return AccountState;
        }

        /// <inheritdoc/>
        public AccountType GetAccountType()
        {
            // Plan is parsed by name into AccountType; a null User, a null Plan or a name that
            // matches no member throws here.
            return (AccountType)Enum.Parse(typeof(AccountType), User.Plan);
        }

        /// <inheritdoc/>
        public string GetEmailAddr()
        {
            return User.Email;
        }

        /// <inheritdoc/>
        public string GetState()
        {
            return GetAccountState().ToString();
        }

        /// <inheritdoc/>
        public void Login(Action<int, string> onloginResponse)
        {
        }

        internal void SetAccountState(AccountState state)
        {
            AccountState = state;
        }

        /// <inheritdoc/>
		[Obsolete("弃用了", true)]
        public void Login(Action<int, string> onloginResponse, string email, string passwd)
        {
            Email = email;
            this.passwd = passwd;
            Login(onloginResponse);
        }

        /// <inheritdoc/>
		[Obsolete("弃用了", true)]
        public void Register(Action<int, string> onregisterResponse)
        {
            // Registration runs on a background thread, so the callback is invoked on that thread,
            // not Unity's main thread; callers must marshal any UI work back themselves.
            new Thread(() =>
            {
                // State stays at the registering value for the whole blocking request; it is reset
                // to signed-out after the reply is parsed, or when the request or the parse fails.
                AccountState = AccountState.注册中;
                try
                {
                // The reply is parsed twice: the outer document's first node carries a text value
                // that is itself an XML document.
                XmlDocument xmlDocument = new XmlDocument();
                // Clearing the resolver stops either parse from fetching external entities or DTDs
                // named in the reply.
                xmlDocument.XmlResolver = null;
                xmlDocument.LoadXml(RegisterXml);
                string data = xmlDocument.FirstChild.ChildNodes[0].Value;

                XmlDocument xmlDocument2 = new XmlDocument();
                xmlDocument2.XmlResolver = null;
                xmlDocument2.LoadXml(data);
                // The status and message are read from the last top-level node of the inner
                // document, which must contain Status and Message child elements.
                XmlNode Response = xmlDocument2.LastChild;

                // A non-numeric Status throws here, and the callback then gets -1 and the error.
                int response = int.Parse(Response["Status"].InnerText);
                string message = (Response["Message"]).InnerText;

                AccountState = AccountState.未登录;
                onregisterResponse.Invoke(response, message);
                }
                catch (Exception e)
                {
                    AccountState = AccountState.未登录;
                    onregisterResponse.Invoke(-1, e.Message);
                }
            })
            { IsBackground = true }.Start();
        }

        /// <inheritdoc/>
		[Obsolete("弃用", true)]
        public void Register(Action<int, string> onregisterResponse, string email, string passwd)
        {
            Email = email;
            this.passwd = passwd;
            Register(onregisterResponse);
        }
        /// <summary>
        /// Explicit implementation returns the raw Plan string, while GetAccountType parses the
        /// same string into an enum.
        /// </summary>
        string IEvravelAccount.GetType()
        {
            return User.Plan;
        }

        private string LoginXml
        {
            get
            {
                return string.Empty;
            }
        }
        
        /// <summary>
        /// 未埋点完成
        /// </summary>
        private string RegisterXml
        {
            get
            {
                RestRequest request;
                request = new RestRequest("", Method.Post);
                // Email and password go as encoded umail and upass parameters of a POST to the
                // client's base address with an empty resource path.
                request.AddParameter("umail", Email, true);
                request.AddParameter("upass", passwd, true);
                // Execute blocks until the server replies, which is why the getter is only called
                // from the registration thread.
                var response = client.Execute(request);
                return response.Content;
            }
        }

        /// <inheritdoc/>
        public void Logout()
        {
            AccountState = AccountState.未登录;
            // An empty profile avoids null in User, but its Plan and Email are null, so
            // GetAccountType and GetEmailAddr still fail after logout.
            User = new EvravelUser();
        }
    }

    /// <summary>
    /// 用户数据
    /// </summary>
    [Serializable]
    public class EvravelUser
    {
        /// <summary>
        /// 用户Id
        /// </summary>
        public int ID { get; internal set; }

        /// <summary>
        /// 用户电子邮箱
        /// </summary>
        public string Email { get; internal set; }

        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName { get; internal set; }

        /// <summary>
        /// 用户名
        /// </summary>
        public string uName { get; internal set; }

        /// <summary>
        /// 自定义认证链接
        /// </summary>
        public string Url { get; internal set; }

        /// <summary>
        /// SStatus D 是否启用 Yes
        /// Int16 ," 登录状态："+(用户.Status == 1 ? "启用" : "禁用")
        /// </summary>
        public short Status { get; internal set; }

        /// <summary>
        /// SType PA 用户类型 Yes
        /// Int32 用户类型：1=管理员，2=创作者，3=普通用户 "用户组:"+用户.Type.ToString()
        /// </summary>
        public int Type { get; internal set; }

        /// <summary>
        /// SMaxSpace Yes
        /// Int64 最大存储空间大小 "空间上限:"+用户.MaxSpace+"B"</summary>
        public string MaxSpace { get; internal set; }

        /// <summary>
        /// SSpace Yes
        /// Int64 用户已用存储空间大小 "目前已用:"+用户.Space+"B"
        /// </summary>
        public string Space { get; internal set; }

        /// <summary>
        /// Simage Yes
        /// Byte [] 个人头像 byte数组
        /// </summary>
        public string uImage { get; internal set; }

        /// <summary>
        /// DT D 注册时间 Yes
        /// DateTime "注册时间:"+用户.RegistrationDate
        /// </summary>
        public DateTime RegistrationDate { get; internal set; }

        /// <summary>
        /// SMaxBookCount Yes
        /// Int Int32 最大存书数，为-2代表无限制 "总计数量:"+(用户.MaxBookCount==-2?"无限":用户.MaxBookCount.ToString())
        /// </summary>
        public int MaxBookCount { get; internal set; }

        /// <summary>
        /// SMonthBookCount Yes
        /// Int Int32 每月产出数，为-2代表无限制 "月产出量:"+(用户.MonthBookCount==-2?"无限":用户.MonthBookCount.ToString())
        /// </summary>
        public int MonthBookCount { get; internal set; }

        /// <summary>
        /// SBookCount Yes
        /// Int Int32 目前书籍数量 "目前书籍:"+用户.BookCount
        /// </summary>
        public int BookCount { get; internal set; }

        /// <summary>
        /// SMaxOutput Yes
        /// Int Int32 最大发行量，为-2代表无限制 "单本产出量:"+(用户.MaxOutput==-2?"无限":用户.MaxOutput.ToString())
        /// </summary>
        public int MaxOutput { get; internal set; }

        /// <summary>
        /// SRealName Yes
        /// String 真实姓名，以便找回密码之类 "真实姓名:"+用户.RealName
        /// </summary>
        public string RealName { get; internal set; }

        /// <summary>
        /// 不再使用
        /// STelephone Yes
        /// String 联系电话 "手机号:"+用户.Telephone
        /// </summary>
        public string Telephone { get; internal set; }

        /// <summary>
        /// SAddr Yes
        /// String 通识地址 "联系地址:"+用户.Addr
        /// </summary>
        public string Addr { get; internal set; }

        /// <summary>
        /// SList D UserOutList 产出列表 Yes
        /// </summary>
        public string List { get; internal set; }

        /// <summary>
        /// 局域网中唯一标识符
        /// </summary>
        public string UserKey { get; internal set; }

        /// <summary>
        /// 标记为空
        /// </summary>
        public string Plan { get; internal set; }

        /// <summary>
        /// 默认为空
        /// </summary>
        public string access { get; internal set; }

        /// <summary>
        /// !!未适用!!
        /// </summary>
        public string[] Accesses { get; internal set; }

        /// <inheritdoc/>
        public override string ToString()
        {
            try
            {
                // Interpolation formats a null UserName as empty text, so the fallback branch is
                // only for an exception raised while formatting.
                return $"{ UserName } { ID }";
            }
            catch
            {
                return this != null ? UserName : "null";
            }
        }
    }
}
