namespace PeldaRel.Timelines.Magnetic
{
    /// <summary>
    /// The snapping points of a timeline row that dragged clips stick to; a row fills its pins in
    /// UpdateMagneticPins.
    /// </summary>
    public class MagneticSnapPins
    {
    }
}
