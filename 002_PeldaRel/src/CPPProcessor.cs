/*
 * Callback type receiving one log string and the Process that emitted it.
 */
using System.Diagnostics;

public delegate void OnLogReceived(string log, Process process);
