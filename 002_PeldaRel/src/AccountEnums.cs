/// <summary>
/// Three enums of account values: login progress, login or registration state, and account type.
/// </summary>
public enum AccountLoginState
{
    Unknow = 0,
    Loging = 1,
    Online = 2,
    Logout = 3,
}

public enum AccountState
{
    未登录 = -1,
    登陆中 = 0,
    已登录 = 1,
    注册中 = 2,
}

public enum AccountType
{
    试用版 = -1,
    免费版 = 0,
    个人版 = 1,
    专业版 = 2,
    教育版 = 3,
    企业版 = 4,
    LTS = 5,
}
