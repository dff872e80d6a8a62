namespace PeldaRel
{
    /// <summary>
    /// Told the program window's new size.
    /// </summary>
    public delegate void OnProgramResolutionChanged(int width, int height);
}
