namespace PeldaRel
{
    /// <summary>
    /// One target hit by a ray and the distance from the ray's origin to the hit.
    /// </summary>
    public class RayCastResult<T>
    {
        public T item;

        public float HitDistance;
    }
}
