namespace WindowTopUI.Helpers
{
    /// <summary>
    /// Reads INI values, falling back to a default where the value is missing or does not parse.
    /// </summary>
    public static class Utils
    {
        public static int GetAsInt(string value, int defaultValue)
        {
            return int.TryParse(value, out int result) ? result : defaultValue;
        }

        /// <summary>
        /// Takes "1" and "0" as well as true and false.
        /// </summary>
        public static bool GetAsBool(string value, bool defaultValue)
        {
            if (value == "1")
                return true;
            if (value == "0")
                return false;
            return bool.TryParse(value, out bool result) ? result : defaultValue;
        }
    }
}
