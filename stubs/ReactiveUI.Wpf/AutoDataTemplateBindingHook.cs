// Stand-in for the ReactiveUI.WPF package: an ItemsControl whose ItemsSource is bound without a template shows each item's view.
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ReactiveUI
{
    /// <summary>
    /// When a binding targets <see cref="ItemsControl.ItemsSource"/> of a control without item template, gives it a
    /// template that hosts each item in a <see cref="ViewModelViewHost"/>.
    /// </summary>
    public class AutoDataTemplateBindingHook : IPropertyBindingHook
    {
        /// <summary>
        /// The template that shows an item through its registered view.
        /// </summary>
        public static DataTemplate DefaultItemTemplate { get; } = CreateTemplate();

        /// <inheritdoc />
        public bool ExecuteHook(object source, object target, Func<IObservedChange<object, object>[]> getCurrentViewModelProperties, Func<IObservedChange<object, object>[]> getCurrentViewProperties, BindingDirection direction)
        {
            var last = getCurrentViewProperties().LastOrDefault();
            if (last?.Sender is not ItemsControl itemsControl)
            {
                return true;
            }

            if ((last.Expression as MemberExpression)?.Member.Name != nameof(ItemsControl.ItemsSource))
            {
                return true;
            }

            if (itemsControl.ItemTemplate == null && itemsControl.ItemTemplateSelector == null && string.IsNullOrEmpty(itemsControl.DisplayMemberPath))
            {
                itemsControl.ItemTemplate = DefaultItemTemplate;
            }

            return true;
        }

        private static DataTemplate CreateTemplate()
        {
            var host = new FrameworkElementFactory(typeof(ViewModelViewHost));
            host.SetBinding(ViewModelViewHost.ViewModelProperty, new Binding());
            host.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch);
            var template = new DataTemplate { VisualTree = host };
            template.Seal();
            return template;
        }
    }
}
