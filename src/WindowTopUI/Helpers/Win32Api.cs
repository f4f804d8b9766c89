/*
 * Named Win32 constants: three mouse message ids and the SetWindowPos flags, three of which
 * Win32Wrapper.WinMove combines.
 */
namespace WindowTopUI.Helpers
{
    /// <summary>
    /// Win32 message ids and SetWindowPos flags.
    /// </summary>
    public static class Win32Api
    {
        public const uint WM_MOUSEMOVE = 0x0200;
        public const uint WM_LBUTTONDOWN = 0x0201;
        public const uint WM_LBUTTONUP = 0x0202;

        /// <summary>
        /// Each flag is a single bit, so they are joined with |.
        /// </summary>
        public const uint SWP_NOSIZE = 0x0001;
        public const uint SWP_NOMOVE = 0x0002;
        public const uint SWP_NOZORDER = 0x0004;
        public const uint SWP_NOACTIVATE = 0x0010;
    }
}
