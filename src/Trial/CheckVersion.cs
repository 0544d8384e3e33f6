namespace DimIQ.Trial
{
    public static class CheckVersion
    {
        /// <summary>
        /// The version of the installed add-in, which is this assembly.
        /// </summary>
        public static string FindInstalledVersion(string appName)
        {
            return typeof(CheckVersion).Assembly.GetName().Version.ToString();
        }
    }
}
