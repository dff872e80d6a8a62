/// <summary>
/// Callback type invoked with a single CalraRio.Unity.Record being purged.
/// </summary>
public delegate void PurgeCallback(CalraRio.Unity.Record record);
