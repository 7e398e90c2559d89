using EvteRia.Model;
using EvteRia.Utilities;
using Xunit;

namespace WelmeTia.Tests;

public class LicenseTests
{
    /// <summary>A clock fixed at noon, local time, of the given day.</summary>
    private sealed class FixedClock(DateTime localNoon) : TimeProvider
    {
        public override TimeZoneInfo LocalTimeZone => TimeZoneInfo.Local;
        public override DateTimeOffset GetUtcNow() => new DateTimeOffset(localNoon, TimeZoneInfo.Local.GetUtcOffset(localNoon)).ToUniversalTime();
    }

    private static readonly DateTime Today = new(2025, 6, 15);
    private static readonly FixedClock Clock = new(Today.AddHours(12));

    /// <summary>A licence runs to the end of its expiry day; then 30 days of grace follow, counted in whole days.</summary>
    [Fact]
    public void ExpiryAndGracePeriodFollowTheCalendarDay()
    {
        Assert.False(AppTools.IsLicenseDateExpired(Today, Clock));
        Assert.False(AppTools.IsExpirationDateWithinGracePeriod(Today.AddDays(1), Clock));

        Assert.True(AppTools.IsLicenseDateExpired(Today.AddDays(-1), Clock));
        Assert.True(AppTools.IsExpirationDateWithinGracePeriod(Today.AddDays(-1), Clock));
        Assert.True(AppTools.IsExpirationDateWithinGracePeriod(Today.AddDays(-AppTools.EvteRiaLicenseGracePeriodDays), Clock));

        Assert.True(AppTools.IsLicenseDateExpired(Today.AddDays(-AppTools.EvteRiaLicenseGracePeriodDays - 1), Clock));
        Assert.False(AppTools.IsExpirationDateWithinGracePeriod(Today.AddDays(-AppTools.EvteRiaLicenseGracePeriodDays - 1), Clock));
    }

    /// <summary>A key that does not decode gives no licence information, and counts as no licence at all.</summary>
    [Theory]
    [InlineData("")]
    [InlineData("QUJDREVGR0hJSktMTU5PUA==")]
    public void KeyThatDoesNotParseIsRefused(string key)
    {
        Assert.False(AppTools.ParseLicenseKey(key, out var required, out _));
        Assert.Null(required);

        var detail = new LicenseDetailInformation(key);
        Assert.True(detail.IsEmpty);
        Assert.Equal(LicenseTypes.LicenseStatus.NoLicense, detail.LicenseStatus);
        Assert.Equal(DateTime.MinValue, detail.ExpirationDate);
        Assert.Equal(string.Empty, detail.ExpirationDateString);
    }
}
