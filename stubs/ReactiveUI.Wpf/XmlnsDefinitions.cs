// Stand-in for the ReactiveUI.WPF package: maps the XAML namespace http://reactiveui.net to the CLR namespace ReactiveUI.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://reactiveui.net", "ReactiveUI")]
[assembly: XmlnsPrefix("http://reactiveui.net", "rxui")]
