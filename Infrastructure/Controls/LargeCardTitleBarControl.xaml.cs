/*
 * Larger card title bar with the same four dependency properties as the smaller card title bar: a
 * Canvas icon, a BitmapSource icon, title text and a Prism DelegateCommand. Once
 * InitializeComponent has loaded the XAML, the constructor sets the control as its own
 * DataContext, so inner bindings resolve against these properties.
 */
using Prism.Commands;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Infrastructure.Controls
{
    /// <summary>
    /// Interaction logic for LargeCardTitleBarControl.xaml
    /// </summary>
    public partial class LargeCardTitleBarControl : UserControl
    {
        public static readonly DependencyProperty IconCanvasProperty = DependencyProperty.Register("IconCanvas", typeof(Canvas), typeof(LargeCardTitleBarControl));
        public Canvas IconCanvas
        {
            get { return (Canvas)GetValue(IconCanvasProperty); }
            set { SetValue(IconCanvasProperty, value); }
        }

        public static readonly DependencyProperty CustomIconProperty = DependencyProperty.Register("CustomIcon", typeof(BitmapSource), typeof(LargeCardTitleBarControl));
        public BitmapSource CustomIcon
        {
            get { return (BitmapSource)GetValue(CustomIconProperty); }
            set { SetValue(CustomIconProperty, value); }
        }

        public static readonly DependencyProperty TitleTextProperty = DependencyProperty.Register("TitleText", typeof(string), typeof(LargeCardTitleBarControl));
        public string TitleText
        {
            get { return (string)GetValue(TitleTextProperty); }
            set { SetValue(TitleTextProperty, value); }
        }

        /// <summary>
        /// Null by default, so nothing runs from this property until a command is set or bound.
        /// </summary>
        public static readonly DependencyProperty OpenDetailViewProperty = DependencyProperty.Register("OpenDetailView", typeof(DelegateCommand), typeof(LargeCardTitleBarControl), new PropertyMetadata(null));
        public DelegateCommand OpenDetailView
        {
            get { return (DelegateCommand)GetValue(OpenDetailViewProperty); }
            set { SetValue(OpenDetailViewProperty, value); }
        }

        public LargeCardTitleBarControl()
        {
            InitializeComponent();
            // From here on, a binding placed on this control from outside, with no explicit
            // source, reads from the control instead of the inherited DataContext.
            this.DataContext = this;
        }
    }
}
