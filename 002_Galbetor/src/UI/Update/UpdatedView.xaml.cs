/*
 * Checks for updates on a background thread started by the constructor. The thread downloads a
 * text file, reads one chunk of it and takes the first "Evritra Legion Software Version a.b.c.d"
 * match. It compares that version with the executing assembly's version. Through the main-thread
 * scheduler it then shows UpToDataView or NewVersionView and closes this window with true. On an
 * exception or no match it closes with false and shows an error message window. Every scheduled
 * action first checks IsVisible, so a window cancelled meanwhile is left alone.
 */
using System;
using System.IO;
using System.Net;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

using Legion;

using ReactiveUI;
using System.Reflection;
using System.Net.NetworkInformation;

namespace Galbetor.UI.Update
{
    /// <summary>
    /// UpdateView.xaml 的交互逻辑
    /// </summary>
    ///
    public partial class UpdateView : Window
    {
        protected Thread CheckUpdataThread = default;

        public UpdateView()
        {

            InitializeComponent();

            CheckUpdataThread = new Thread(() =>
            {
                // This is the assembly version, which is compared here; the dialogs show the
                // file's product version string instead.
                var current_version = Assembly.GetExecutingAssembly().GetName().Version;
                #region Get newest version
                // Create a request for the URL.
                WebRequest request = WebRequest.Create("https://download.example/consumer/options/legion_m500_k500.txt");

                // Stays false unless a match was found and a dialog was scheduled; an exception or
                // a text with no match both lead to the error path below.
                bool success = false;
                try
                {
                    using (WebResponse response = request.GetResponse())
                    {
                        // Get the stream containing content returned by the server.
                        Stream dataStream = response.GetResponseStream();

                        // Only one read of at most 1024 bytes is made, so text past that chunk, or
                        // past what the first read returns, is not searched.
                        byte[] data = new byte[1024];
                        // The thread waits on this event until the read callback finishes, so the
                        // using block cannot dispose the response while the read is still running.
                        var readDone = new ManualResetEvent(false);
                        dataStream.BeginRead(data, 0, 1024, (ar) =>
                        {
                            if (ar.IsCompleted)
                            {
                                var r = dataStream.EndRead(ar);
                                // Decodes only the r bytes actually read; r = 0 gives an empty
                                // string and no match.
                                var str = System.Text.Encoding.UTF8.GetString(data, 0, r);

                                var regex = new Regex(@"Evritra Legion Software Version (\d+).(\d+).(\d+).(\d+)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                                foreach (Match match in regex.Matches(str))
                                {
                                    var groups = match.Groups;
                                    var m1_s = groups[1].Value;
                                    var m2_s = groups[2].Value;
                                    var m3_s = groups[3].Value;
                                    var m4_s = groups[4].Value;

                                    var m1 = int.Parse(m1_s);
                                    var m2 = int.Parse(m2_s);
                                    var m3 = int.Parse(m3_s);
                                    var m4 = int.Parse(m4_s);

                                    #region 查看是否已经是最新版本
                                    Version InternetVersion = new Version(m1, m2, m3, m4);

                                    var version_flag = current_version.CompareTo(InternetVersion);
                                    // Some wrong.
                                    if (version_flag < -1)
                                    {
                                        break;
                                    }

                                    // Have a newest version.
                                    if (version_flag >= 0)
                                    {
                                        // Windows may only be created and changed on the UI
                                        // thread, so the dialog work is queued to the main-thread
                                        // scheduler.
                                        Scheduler.Schedule(RxApp.MainThreadScheduler, () =>
                                        {
                                            if (!IsVisible) return;
                                            var window_nod = new UpToDataView()
                                            {
                                                Owner = Application.Current.MainWindow
                                            };
                                            // The queued action waits here until the user closes
                                            // the up-to-date dialog, then closes this window with
                                            // true.
                                            window_nod.ShowDialog();

                                            this.DialogResult = true;
                                        });

                                        success = true;
                                        break;
                                    }

                                    // Reached only when the comparison was negative, that is when
                                    // the offered version is newer.
                                    Scheduler.Schedule(RxApp.MainThreadScheduler, () =>
                                    {
                                        if (!IsVisible) return;
                                        var window = new NewVersionView(InternetVersion)
                                        {
                                            Owner = Application.Current.MainWindow
                                        };
                                        window.ShowDialog();
                                        this.DialogResult = true;
                                    });

                                    success = true;
                                    break;
                                    #endregion
                                }
                            }
                            // Set whether or not anything matched, so the waiting thread always
                            // resumes after the callback.
                            readDone.Set();
                        }, response);
                        readDone.WaitOne();
                    }
                }
                catch (Exception _)
                {
                    success = false;
                }

                // Also reached when the downloaded text held no matching line.
                if (!success)
                {

                    Scheduler.Schedule(RxApp.MainThreadScheduler, () =>
                    {
                        // A window already closed (cancelled) takes no result.
                        if (!IsVisible) return;
                        // This window closes before the message window opens; the message window
                        // is owned by the main window.
                        this.DialogResult = false;

                        // 错误窗口
                        var messageWindow = new LegionMessageWindow(null)
                        {
                            Owner = Application.Current.MainWindow,
                            TitleText = { Text = Legion.Pelvevo.Internationalization.FindString("Legion.Updata.UnableToCheckForUpdates") },
                            MessageText = { Text = Legion.Pelvevo.Internationalization.FindString("Legion.Updata.UnableToCheckForUpdatesTip") }
                        };

                        messageWindow.ShowDialog();

                    });
                }
                #endregion
            });

            // .NET cannot abort a thread: a cancelled check runs on in the background and its results are dropped.
            CheckUpdataThread.IsBackground = true;
            CheckUpdataThread.Start();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Ends the dialog at once; the running check later finds the window hidden and
            // returns.
            this.DialogResult = false;
        }
    }
}
