// Stand-in for Syncfusion's skin manager (no registry serves it): it holds the theme set on each object.
using System.Windows;

namespace Syncfusion.SfSkinManager;

public class Theme
{
    public Theme(string themeName) => ThemeName = themeName;

    public string ThemeName { get; }
}

public static class SfSkinManager
{
    public static readonly DependencyProperty ThemeProperty = DependencyProperty.RegisterAttached("Theme", typeof(Theme), typeof(SfSkinManager),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

    public static bool ApplyStylesOnApplication { get; set; }

    public static void SetTheme(DependencyObject element, Theme theme) => element.SetValue(ThemeProperty, theme);

    public static Theme GetTheme(DependencyObject element) => (Theme)element.GetValue(ThemeProperty);
}
