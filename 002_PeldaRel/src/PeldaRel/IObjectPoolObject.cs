namespace PeldaRel
{
    /// <summary>
    /// An object that an ObjectPool hands out and takes back.
    /// </summary>
    public interface IObjectPoolObject
    {
        /// <summary>
        /// Once, when the pool creates the instance.
        /// </summary>
        void OnInstantiate();

        /// <summary>
        /// Each time the pool hands the instance out.
        /// </summary>
        void Prepare();

        /// <summary>
        /// When the instance goes back to the pool.
        /// </summary>
        void Recycle();
    }
}
