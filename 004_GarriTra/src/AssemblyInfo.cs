using System.Windows;

// Themes/Generic.xaml holds the SpeedBall control's template.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
