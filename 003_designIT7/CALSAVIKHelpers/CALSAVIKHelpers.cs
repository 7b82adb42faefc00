namespace CALSAVIKHelpers
{
    /// <summary>
    /// The app's image lookup under the name this namespace's callers use.
    /// </summary>
    public static class CALSAVIKImagery
    {
        public static bool ImageExists(string name) => designIT7.CALSAVIKImagery.ImageExists(name);
    }
}
