/// <summary> Shows a progress bar with a cancel button when cancelable is true </summary>
public delegate void CancelableProgressBarEvent(string title, string msg, float progress, bool cancelable);
