/*
 * Plain data holder with five settable properties; nothing here reads or validates them.
 */
using System.Net.Http;

public class TTSService
{
    public string name { get; set; }
    public string code { get; set; }
    public string deduction { get; set; }
    public string notice { get; set; }
    public bool has_expire_role { get; set; }
}
