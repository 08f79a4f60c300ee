/*
 * Contract that returns the app logo paired with its AppLogoType, and a bitmap icon for a given
 * IconType.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Infrastructure.Enums;

namespace Infrastructure.Interfaces
{
    public interface ICustomResourceManager
    {
        KeyValuePair<AppLogoType, BitmapSource> AppLogo();

        BitmapSource GetCustomIcon(IconType type);
    }
}
