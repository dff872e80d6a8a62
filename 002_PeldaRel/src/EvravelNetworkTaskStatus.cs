/// <summary>
/// Lists network task states, covering sending, querying, downloading, decoding, completion and
/// error.
/// </summary>
public enum EvravelNetworkTaskStatus
{
      None,
      Sending,
      Send,
      query,
      downloading,
      downloaded,
      decoding,
      done,
      error
}
