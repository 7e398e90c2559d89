using System.Globalization;
using Xunit;

namespace WelmeTia.Tests;

public class ResourcesTests
{
    /// <summary>The hidden strings' table is embedded under the name Resources.Designer.cs asks for.</summary>
    [Fact]
    public void ResourceTableIsEmbeddedUnderTheDesignerName()
        => Assert.NotNull(WelmeTia.Properties.Resources.ResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, false));
}
