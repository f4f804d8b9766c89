// Stand-in for the FluentWPF package, which is not served: the two classes that the toolbar's XAML
// names, as a plain WPF window and a plain popup without the acrylic look.
using System.Windows;
using System.Windows.Controls.Primitives;

namespace SourceChord.FluentWPF
{
    public class AcrylicWindow : Window
    {
    }

    public class AcrylicPopup : Popup
    {
    }
}
