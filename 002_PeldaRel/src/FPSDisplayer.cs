/// <summary>
/// Settings of the on-screen frame-rate display: UIScale is the scale factor of the UI it is
/// drawn over, kept up to date by the UI policy.
/// </summary>
public static class FPSDisplayer
{
    public static float UIScale { get; set; } = 1f;
}
