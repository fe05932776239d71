/*
 * Loading placeholder view for ReactiveUI routing; the view only loads its XAML, and its model
 * reports segment "/" with no host screen.
 */
using Legion;
using ReactiveUI;
using Splat;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;

namespace Galbetor.UI
{
    /// <summary>
    /// LoadingView.xaml 的交互逻辑
    /// </summary>
    public partial class LoadingView : ReactiveUserControl<LoadingViewModel>
    {
        public LoadingView()
        {
            InitializeComponent();
        }
    }

    public class LoadingViewModel : ReactiveObject, IRoutableViewModel
    {
        public string UrlPathSegment => "/";

        public IScreen HostScreen => null;
    }

    
}
