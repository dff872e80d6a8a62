/*
 * Plain data holders for account records: every member is an auto-property with no logic,
 * validation or conversion, and EvravelUser adds two string properties on top of User.
 */
using System;
namespace Evravel.Account
{
public class User
{
    public int ID { get; set; }
    public string Email { get; set; }
    public string userName { get; set; }
    public string uName { get; set; }
    public string Url { get; set; }
    public string Status { get; set; }
    public string Type { get; set; }
    public string uimage { get; set; }
    public DateTime RegistrationDate { get; set; }
    public DateTime ExpirationDate { get; set; }
    public string surename { get; set; }
    public string tel { get; set; }
    public string addr { get; set; }
    public string List { get; set; }
    public string Plan { get; set; }
    public long Timestamp { get; set; }
    public int AdditionalInformation { get; set; }
}
    /// <summary>
    /// Internal, so only code in this assembly can use it.
    /// </summary>
    class EvravelUser : User
    {
        public string access { get; set; }
        public string userkey { get; set; }
    }
}
