/*
 * Enums for toolbar arrow placement and the menu buttons.
 */
namespace WindowTop.UI
{
    /// <summary>
    /// Center starts at 1, which the arrow's cast relies on.
    /// </summary>
    public enum ToolbarArrowPosMode { Center = 1, Left, Right };
    public enum ToolbarMenuButtons { SetTop, Shrink, Opacity, Glass, SetDark };
}
