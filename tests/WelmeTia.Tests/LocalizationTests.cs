using System.ComponentModel;
using System.Globalization;
using EvteRia.Localization;
using Xunit;

namespace WelmeTia.Tests;

public class LocalizationTests
{
    /// <summary>
    /// Switching the culture refreshes every binding of the shared resources object, and the texts
    /// come from the lang table of that culture: zh-CN reads its satellite, en-CA the English one.
    /// </summary>
    [Fact]
    public void CultureSwitchRefreshesBindingsAndGivesThatCulturesText()
    {
        var ui = Thread.CurrentThread.CurrentUICulture;
        var culture = Thread.CurrentThread.CurrentCulture;
        try
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("zh-CN");
            var resources = new LocalizationResources();
            var changed = new List<string?>();
            resources.PropertyChanged += (_, e) => changed.Add(e.PropertyName);

            LocalizationResources.ChangeCurrentThreadCulture(new CultureInfo("zh-CN"));
            Assert.Equal("zh-CN", Thread.CurrentThread.CurrentUICulture.Name);
            Assert.Equal([string.Empty], changed);
            Assert.Equal("取消", LocalizationConstant.ButtonCancel);

            resources.Language = "en-CA";
            Assert.Equal("en-CA", Thread.CurrentThread.CurrentUICulture.Name);
            Assert.Equal("en-CA", Thread.CurrentThread.CurrentCulture.Name);
            Assert.Equal(2, changed.Count);
            Assert.Equal("Cancel", LocalizationConstant.ButtonCancel);

            resources.Language = "en-CA";
            Assert.Equal(2, changed.Count);
        }
        finally
        {
            Thread.CurrentThread.CurrentUICulture = ui;
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }
}
