/*
 * Selects whether a window list includes or excludes windows.
 */
namespace WindowTopUI.Logic
{
    public enum WindowBlacklistMode { WhiteList, BlackList };
}
