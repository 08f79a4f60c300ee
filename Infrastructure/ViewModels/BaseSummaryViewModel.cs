/*
 * Abstract base for summary view models: at construction it fetches the icon for the given type
 * from the resource manager and exposes it read-only.
 */
using Infrastructure.Enums;
using Infrastructure.Interfaces;
using Prism.Mvvm;
using System.Windows.Media.Imaging;

namespace Infrastructure.ViewModels
{
    public abstract class BaseSummaryViewModel : BindableBase
    {
        public BitmapSource CustomIconSource { get; private set; }

        public BaseSummaryViewModel(ICustomResourceManager resourceManager, IconType iconType)
        {
            CustomIconSource = resourceManager.GetCustomIcon(iconType);
        }
    }
}
