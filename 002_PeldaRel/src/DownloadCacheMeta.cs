/// <summary>
/// The meta file written beside a downloaded file: its base64 source url, ETag, extension and
/// cache name.
/// </summary>
public class DownloadCacheMeta
{
    public string destination;
    public string etag;
    public string formats;
    public string md5;
}
