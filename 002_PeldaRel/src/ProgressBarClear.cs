/// <summary> Hides the progress bar </summary>
public delegate void ProgressBarClear();
