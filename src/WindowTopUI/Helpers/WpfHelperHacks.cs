using System.Reflection;
using System.Windows;

namespace WindowTopUI.Helpers
{
    public static class WpfHelperHacks
    {
        /// <summary>
        /// Popups follow the system's handedness setting, which on a right-handed tablet setup opens
        /// them to the left of their target. Clearing WPF's cached menu drop alignment makes them
        /// open below and aligned with their button.
        /// </summary>
        public static void SetAlignment()
        {
            FieldInfo menuDropAlignment = typeof(SystemParameters).GetField("_menuDropAlignment", BindingFlags.NonPublic | BindingFlags.Static);
            if (SystemParameters.MenuDropAlignment && menuDropAlignment != null)
                menuDropAlignment.SetValue(null, false);
        }
    }
}
