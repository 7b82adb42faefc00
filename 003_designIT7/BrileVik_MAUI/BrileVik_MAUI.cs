namespace BrileVik_MAUI
{
    /// <summary>
    /// The app's image lookup under the name this namespace's callers use.
    /// </summary>
    public static class CALSAVIKImagery
    {
        public static byte[] GetImageBytes(string name, int country, bool b = false, float width = -1, int height = -1, int scale = 1)
            => designIT7.CALSAVIKImagery.GetImageBytes(name, country, b, width, height, scale);
    }
}
