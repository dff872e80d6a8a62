namespace PeldaRel
{
    public partial class PeldaRelProgram
    {
        /// <summary>
        /// Makes the assets of a Resources folder loadable by their name alone.
        /// </summary>
        void AddBuildinAssets(string folder)
        {
            ResMgr.AddBuildinFolder(folder);
        }
    }
}
