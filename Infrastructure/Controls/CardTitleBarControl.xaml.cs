/*
 * Card title bar that takes its icon (a Canvas or a BitmapSource), its title text and a Prism
 * DelegateCommand through dependency properties, so each can be set or bound where the control is
 * placed. The constructor loads the XAML, then makes the control its own DataContext, so bindings
 * inside that XAML read these properties by plain path.
 */
using Prism.Commands;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Infrastructure.Controls
{
    /// <summary>
    /// Interaction logic for CardTitleBarControl.xaml
    /// </summary>
    public partial class CardTitleBarControl : UserControl
    {
        public static readonly DependencyProperty IconCanvasProperty = DependencyProperty.Register("IconCanvas", typeof(Canvas), typeof(CardTitleBarControl));
        public Canvas IconCanvas
        {
            get { return (Canvas)GetValue(IconCanvasProperty); }
            set { SetValue(IconCanvasProperty, value); }
        }

        public static readonly DependencyProperty CustomIconProperty = DependencyProperty.Register("CustomIcon", typeof(BitmapSource), typeof(CardTitleBarControl));
        public BitmapSource CustomIcon
        {
            get { return (BitmapSource)GetValue(CustomIconProperty); }
            set { SetValue(CustomIconProperty, value); }
        }

        public static readonly DependencyProperty TitleTextProperty = DependencyProperty.Register("TitleText", typeof(string), typeof(CardTitleBarControl));
        public string TitleText
        {
            get { return (string)GetValue(TitleTextProperty); }
            set { SetValue(TitleTextProperty, value); }
        }

        /// <summary>
        /// Defaults to null, so no command is attached until a caller sets or binds one.
        /// </summary>
        public static readonly DependencyProperty OpenDetailViewProperty = DependencyProperty.Register("OpenDetailView", typeof(DelegateCommand), typeof(CardTitleBarControl), new PropertyMetadata(null));
        public DelegateCommand OpenDetailView
        {
            get { return (DelegateCommand)GetValue(OpenDetailViewProperty); }
            set { SetValue(OpenDetailViewProperty, value); }
        }

        public CardTitleBarControl()
        {
            InitializeComponent();
            // A binding written on this control in a parent's XAML without an explicit source now
            // resolves against the control, not against the parent's data.
            this.DataContext = this;
        }
    }
}
