using System.Windows;
using System.Windows.Controls;

namespace Galbetor.UI.Mouse
{
    /// <summary>
    /// One DPI level: a check that makes it the active level, its title, and a slider for its
    /// value. Value and IsChecked bind two-way.
    /// </summary>
    public partial class DPISelectControl : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(int), typeof(DPISelectControl),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(
            nameof(IsChecked), typeof(bool), typeof(DPISelectControl),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// The level's DPI.
        /// </summary>
        public int Value
        {
            get => (int)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// True when this is the active level.
        /// </summary>
        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public DPISelectControl()
        {
            InitializeComponent();
        }
    }
}
