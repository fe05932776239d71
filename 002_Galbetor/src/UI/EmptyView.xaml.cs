/*
 * Empty placeholder view for ReactiveUI routing; its view model reports the root segment "/" and
 * no host screen, and the view only loads its XAML.
 */
using ReactiveUI;
using Splat;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Reactive.Linq;
using Legion;
using System.Reactive.Concurrency;

namespace Galbetor.UI
{
    /// <summary>
    /// EmptyView.xaml 的交互逻辑
    /// </summary>
    public partial class EmptyView : ReactiveUserControl<EmptyViewModel>
    {
        public EmptyView()
        {
            InitializeComponent();
        }
    }

    public class EmptyViewModel : ReactiveObject, IRoutableViewModel
    {
        public string UrlPathSegment => "/";

        public IScreen HostScreen => null;
    }
}
