/*
 * Shows a color picker whose six history buttons draw the color list kept in the first
 * ColorHistory record of the user configuration LiteDB file, creating that record when the
 * collection is empty. Picking a base color, or confirming the advanced dialog, appends the color
 * to the history, invokes the record's Updata delegate, redraws the buttons and closes with true.
 * A recent color closes with true and leaves the history unchanged. Cancelling closes with false,
 * as does disposing the registered CompositeDisposable when no result was set.
 */
using Legion;
using Galbetor.Database;
using Galbetor.Utility;
using LiteDB;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Button = System.Windows.Controls.Button;
using Color = System.Windows.Media.Color;
using MessageBox = System.Windows.MessageBox;

namespace Galbetor.UI
{
    /// <summary>
    /// ColorPickDialog.xaml 的交互逻辑
    /// </summary>
    ///
    public partial class ColorPickDialogView : Window, IDisposable
    {
        /// <summary>
        /// Kept so the advanced dialog opened from ButtonMore_Click receives the same
        /// CompositeDisposable.
        /// </summary>
        CompositeDisposable Disposables;

        public ColorPickDialogView(CompositeDisposable disposables)
        {
            InitializeComponent();

            this.Disposables = disposables;
            // Disposing the composite calls Dispose below, which gives an unanswered dialog a
            // false result.
            this.DisposeWith(disposables);

            //获取 recenc color
            string databsePath = CommonPath.GetFilePath("legion_user_configuration.db");
            var db = new LiteDatabase(databsePath);
            // LiteDB keeps its write handle (shared for reading only) until disposed: release it with the dialog, or
            // the next opening cannot write the history on Windows.
            Closed += (s, e) => db.Dispose();
            var coll = db.GetCollection<ColorHistory>();
            var enumerator = coll.FindAll();

            // Only the first record is read; on an empty collection FirstOrDefault gives null, and
            // a fresh record is created and upserted below.
            history = enumerator.FirstOrDefault();

            if (history == null)
            {
                history = new ColorHistory();
                BaseModel.EnableOpeartion(coll, history);
                history.Upsert.Invoke();
            }
            else
            {
                BaseModel.EnableOpeartion(coll, history);
            }

            // Index order matters: history entry 0, the oldest, is drawn on HistoryButton5, and
            // entry 5 is drawn on HistoryButton0.
            historyButtons = new List<Button>()
            {
                HistoryButton5,HistoryButton4,HistoryButton3,HistoryButton2,HistoryButton1,HistoryButton0
            };

            UpdateHistoryColor();
        }

        /// <summary>
        /// 放到记录首位。
        /// </summary>
        public void PushColor(Color c)
        {
            // The newest color goes to the end and the oldest drops off past six. With [c0..c5]
            // stored, pushing c gives [c1..c5, c], so c lands on HistoryButton0. With two colors
            // stored, a third gives three entries drawn on HistoryButton5 to HistoryButton3.
            var his = new Queue<System.Windows.Media.Color>(history.History);

            his.Enqueue(c);
            if (his.Count > 6)
                his.Dequeue();

            history.History = his.ToList();
            history.Updata.Invoke();

            UpdateHistoryColor();
        }

        public void UpdateHistoryColor()
        {
            for (int i = 0; i < 6; i++)
            {
                // Past the list end ElementAtOrDefault gives a default Color with A = 0. Missing
                // entries and stored fully transparent colors therefore leave their button as it
                // was, and no button is hidden here.
                Color p = history.History.ElementAtOrDefault(i);
                if (p.A != 0)
                {
                    historyButtons[i].Visibility = Visibility.Visible;
                    historyButtons[i].Background = new SolidColorBrush(p);
                }
            }
        }

        /// <summary>
        /// 当前选定颜色。
        /// </summary>
        public Color SelectedColor { get; set; }

        /// <summary>
        /// 基础颜色按钮。
        /// </summary>
        private void Color_Button_Click(object sender, RoutedEventArgs e)
        {
            // Assumes the sender is a Button with a SolidColorBrush background whose color is the
            // picked color.
            var b = (sender as Button).Background as SolidColorBrush;

            SelectedColor = b.Color;

            PushColor(SelectedColor);

            this.DialogResult = true;
        }

        /// <summary>
        /// 最近按钮。
        /// </summary>
        private void RecentColor_Click(object sender, RoutedEventArgs e)
        {
            var b = (sender as Button).Background as SolidColorBrush;
            // A recent color is not pushed again, so the history order stays as it is.
            SelectedColor = b.Color;
            this.DialogResult = true;
        }

        /// <summary>
        /// 取消。
        /// </summary>
        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// 打开高级选项卡。
        /// </summary>
        private void ButtonMore_Click(object sender, RoutedEventArgs e)
        {
            var vm = new ColorPickAdvanceDialogViewModel(SelectedColor);

            var window = new ColorPickAdvanceDialogView(Disposables)
            {
                Owner = this,
                ViewModel = vm
            };

            // The advanced dialog starts from the current SelectedColor, and its view model's
            // color is used only when it returns true.
            var result = window.ShowDialog();
            if (result.HasValue && result.Value == true)
            {
                SelectedColor = vm.SelectedColor;
                PushColor(SelectedColor);
                this.DialogResult = true;
            }
            else
            {
                // A cancelled advanced dialog also ends this dialog, with a false result.
                Visibility = Visibility.Visible;
                this.DialogResult = false;
            }
        }

        public void Dispose()
        {
            // Only an unanswered dialog gets false, so a confirmed color keeps its true result.
            if (DialogResult == null)
            {
                DialogResult = false;
            }
        }

        private List<Button> historyButtons = default;
        private ColorHistory history;
    }
}
