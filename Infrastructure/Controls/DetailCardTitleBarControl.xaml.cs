/*
 * Detail-view title bar that takes a Canvas icon, a BitmapSource icon and title text as dependency
 * properties, with no command property. After loading its XAML the control becomes its own
 * DataContext, so its inner bindings find these properties directly.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Infrastructure.Controls
{
    /// <summary>
    /// Interaction logic for DetailCardTitleBarControl.xaml
    /// </summary>
    public partial class DetailCardTitleBarControl : UserControl
    {
        public static readonly DependencyProperty IconCanvasProperty = DependencyProperty.Register("IconCanvas", typeof(Canvas), typeof(DetailCardTitleBarControl));
        public Canvas IconCanvas
        {
            get { return (Canvas)GetValue(IconCanvasProperty); }
            set { SetValue(IconCanvasProperty, value); }
        }

        public static readonly DependencyProperty CustomIconProperty = DependencyProperty.Register("CustomIcon", typeof(BitmapSource), typeof(DetailCardTitleBarControl));
        public BitmapSource CustomIcon
        {
            get { return (BitmapSource)GetValue(CustomIconProperty); }
            set { SetValue(CustomIconProperty, value); }
        }

        public static readonly DependencyProperty TitleTextProperty = DependencyProperty.Register("TitleText", typeof(string), typeof(DetailCardTitleBarControl));
        public string TitleText
        {
            get { return (string)GetValue(TitleTextProperty); }
            set { SetValue(TitleTextProperty, value); }
        }

        public DetailCardTitleBarControl()
        {
            InitializeComponent();
            // Because DataContext is the control itself, outer bindings on it need an explicit
            // Source, ElementName or RelativeSource to reach the parent's data.
            this.DataContext = this;
        }
    }
}
