/*
 * A confirmation dialog: the OK and Cancel buttons set DialogResult to true or false. The
 * constructor adds the window to the caller's CompositeDisposable, so disposing that group marks
 * the dialog as cancelled if it is still unanswered.
 */
using System;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;

namespace Galbetor.UI.Macro {
	/// <summary>
	/// DeleteMacroView.xaml 的交互逻辑
	/// </summary>
	public partial class DeleteMacroView : Window,IDisposable {
		public DeleteMacroView(CompositeDisposable disposable) {
			InitializeComponent();
			this.DisposeWith(disposable);
		}

		private void OkButton_Click(object sender ,RoutedEventArgs e) {
			this.DialogResult = true;
		}

		private void CancelButton_Click(object sender ,RoutedEventArgs e) {
			this.DialogResult = false;
		}

		#region Implementation of IDisposable

		/// <inheritdoc />
		public void Dispose() {
			if (!DialogResult.HasValue) {
				this.DialogResult = false;
			}
		}

		#endregion

	}
}
