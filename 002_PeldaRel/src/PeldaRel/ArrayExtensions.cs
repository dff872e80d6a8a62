namespace PeldaRel
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// True for a null array or one without items.
        /// </summary>
        public static bool EmptyOrNull<T>(this T[] array)
        {
            return array == null || array.Length == 0;
        }
    }
}
