namespace EvteRia.Properties
{
    /// <summary>
    /// Names of the interface languages, each written in its own language so that it reads the
    /// same whichever language is current.
    /// </summary>
    public static class Resources
    {
        public static string English => "English";
        public static string SimpliedChinese => "简体中文";
    }
}
