/// <summary> Shows a progress bar: title, message, progress 0..1 </summary>
public delegate void ProgressBarEvent(string title, string msg, float progress);
