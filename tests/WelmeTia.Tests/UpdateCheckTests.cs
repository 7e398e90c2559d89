using System.Text.Json;
using EvteRia.Model;
using EvteRia.Utilities;
using Xunit;

namespace WelmeTia.Tests;

public class UpdateCheckTests
{
    private static string UpdateDocument(string latestVersion, string downloadUrl)
        => JsonSerializer.Serialize(new { LatestVersion = latestVersion, DownloadUrl = downloadUrl });

    /// <summary>An update is offered only when the document names a version above the running one.</summary>
    [Fact]
    public void UpdateIsOfferedOnlyForANewerVersion()
    {
        var current = AppTools.CurrentAppVersion;
        var newer = new AutoCheckForUpdate(UpdateDocument($"{current.Major + 1}.0.0.0", "http://127.0.0.1/EvteRia_x64.exe"));
        Assert.True(newer.IsUpdateAvailable);
        Assert.Equal("http://127.0.0.1/EvteRia_x64.exe", newer.DownloadUrl);

        Assert.False(new AutoCheckForUpdate(UpdateDocument(current.ToString(), "http://127.0.0.1/EvteRia_x64.exe")).IsUpdateAvailable);
    }

    /// <summary>A document without a download address, or no JSON at all, keeps nothing of it.</summary>
    [Theory]
    [InlineData("{\"LatestVersion\":\"99.0\",\"DownloadUrl\":\"\"}")]
    [InlineData("<html>not found</html>")]
    public void BrokenUpdateDocumentOffersNothing(string document)
    {
        var update = new AutoCheckForUpdate(document);
        Assert.Equal("0.0.0.0", update.LatestVersion);
        Assert.Equal(string.Empty, update.DownloadUrl);
        Assert.False(update.IsUpdateAvailable);
    }
}
