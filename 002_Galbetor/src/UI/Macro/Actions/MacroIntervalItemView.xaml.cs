using System.Reactive.Disposables;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using ReactiveUI;

namespace Galbetor.UI.Macro.Actions
{
	/// <summary>
	/// MacroIntervalItemView.xaml 的互動邏輯
	/// </summary>
	public partial class MacroIntervalItemView : ReactiveUserControl<MacroIntervalItemViewModel>
    {
		public MacroIntervalItemView()
		{
			InitializeComponent();
			this.WhenActivated(disposables =>
			{
				// Two-way binding between the text and the uint Interval property.
				this.Bind(ViewModel, m => m.Interval, v => v.TextInterval.Text)
                    .DisposeWith(disposables);
			});
		}

		private void TextInterval_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			// Typed text containing any non-digit is rejected, so keystrokes can only add digits.
			Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }
	}
}
