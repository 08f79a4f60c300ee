/*
 * Contract for color state: a current color, standard and recent color collections that raise
 * change notifications, and three settable colors.
 */
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace Infrastructure.Interfaces
{
    public interface IColorManager
    {
        Color CurrentColor { get; set; }

        ObservableCollection<Color> StandardColors { get; }

        ObservableCollection<Color> RecentColors { get; }

        Color First { get; set; }

        Color Second { get; set; }

        Color Third { get; set; }
    }
}
