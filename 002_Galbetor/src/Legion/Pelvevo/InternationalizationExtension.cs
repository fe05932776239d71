namespace Legion.Pelvevo
{
    /// <summary>
    /// Extension form of <see cref="Internationalization.FindString(string)"/>.
    /// </summary>
    internal static class InternationalizationExtension
    {
        /// <summary>
        /// The localized text of <paramref name="key"/>, or the key itself when missing.
        /// </summary>
        public static string FindString(this string key)
        {
            return Internationalization.FindString(key);
        }
    }
}
