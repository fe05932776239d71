// Stand-in for the ReactiveUI.WPF package: lets WhenAnyValue/Bind observe DependencyProperty changes on WPF objects.
using System;
using System.ComponentModel;
using Expression = System.Linq.Expressions.Expression;
using System.Reactive.Linq;
using System.Reflection;
using System.Windows;

namespace ReactiveUI
{
    /// <summary>
    /// Observes a DependencyProperty (found as the static field <c>NameProperty</c>) through its property descriptor.
    /// </summary>
    public class DependencyObjectObservableForProperty : ICreatesObservableForProperty
    {
        /// <inheritdoc />
        public int GetAffinityForObject(Type type, string propertyName, bool beforeChanged = false)
        {
            if (beforeChanged || !typeof(DependencyObject).GetTypeInfo().IsAssignableFrom(type.GetTypeInfo()))
            {
                return 0;
            }

            return FindDependencyProperty(type, propertyName) != null ? 4 : 0;
        }

        /// <inheritdoc />
        public IObservable<IObservedChange<object, object>> GetNotificationForProperty(object sender, Expression expression, string propertyName, bool beforeChanged = false, bool suppressWarnings = false)
        {
            var target = (DependencyObject)sender;
            var property = FindDependencyProperty(sender.GetType(), propertyName)
                ?? throw new ArgumentException($"{sender.GetType().FullName}.{propertyName} is not a DependencyProperty.");
            var descriptor = DependencyPropertyDescriptor.FromProperty(property, sender.GetType());

            return Observable.Create<IObservedChange<object, object>>(observer =>
            {
                EventHandler handler = (s, e) => observer.OnNext(new ObservedChange<object, object>(sender, expression, target.GetValue(property)));
                descriptor.AddValueChanged(target, handler);
                return () => descriptor.RemoveValueChanged(target, handler);
            });
        }

        private static DependencyProperty FindDependencyProperty(Type type, string propertyName)
        {
            for (var current = type; current != null; current = current.BaseType)
            {
                var field = current.GetField(propertyName + "Property", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (field?.GetValue(null) is DependencyProperty property)
                {
                    return property;
                }
            }

            return null;
        }
    }
}
