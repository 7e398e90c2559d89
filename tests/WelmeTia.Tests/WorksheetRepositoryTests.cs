/*
 * Integration tests that run the LiteDB data context through a method's copy, a worksheet's full
 * file life, sample patterns and custom ETF/ETFX files. EvteRiaStore gives each test its own temp
 * folder, logger and data context, and a helper fills worksheet rows. Every test creates its store
 * with using, so the store's Dispose closes the database and logger and then removes the folder.
 */
using WelmeTia.Devices;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Devices.EvteRia.Repository;
using WelmeTia.Devices.EvteRia.Worksheet;
using WelmeTia.Logging;
using Xunit;

namespace WelmeTia.Tests;

/// <summary>
/// A LiteDB data folder under a temp path, opened as App's ConfigureServices opens it. Test classes
/// using it share one collection: LiteDB's global mapper is not safe for two stores mapping the
/// same types for the first time at once, which the program, holding one store, never does.
/// </summary>
internal sealed class EvteRiaStore : IDisposable
{
    /// <summary>
    /// Passed as the timeout argument to every async call of the data context in these tests.
    /// </summary>
    public const int Timeout = 60000;
    /// <summary>
    /// A GUID in "N" form gives 32 hex digits with no hyphens, so each store gets its own folder.
    /// Logs and data both sit under it, so one recursive delete removes everything.
    /// </summary>
    public string Root { get; } = Path.Combine(Path.GetTempPath(), "EvteRia-" + Guid.NewGuid().ToString("N"));
    public WelmeTiaLogger Logger { get; }
    public DataContextEvteRiaForLocal Db { get; }
    public Device26002700 Device { get; } = new();

    public EvteRiaStore()
    {
        Logger = WelmeTiaLogger.Create(Path.Combine(Root, "Logs"));
        // Create returns null on failure and explains why in errInfo.
        Db = DataContextEvteRiaForLocal.Create(Root, Logger.GetLogger(typeof(DataContextEvteRiaForLocal))!, out string errInfo);
        // If the assert below throws, the using statement never receives the store and Dispose
        // never runs, so the logger and folder must be cleaned up here.
        if (Db == null) { Logger.Dispose(); Directory.Delete(Root, true); }
        Assert.True(Db != null, errInfo);
    }

    public async Task<OpenedWorksheetObject> CreateWorksheetAsync(string methodName, string name)
    {
        // A fixed operator and description, which the first test checks again after the worksheet
        // is reopened.
        var created = await Db.CreateWorksheetAsync(methodName, name, "Ann", "river water", Device.AutoSamplerDevice, Device, Timeout);
        Assert.NotNull(created.Worksheet);
        return created;
    }

    /// <summary>
    /// Appends a row as the worksheet editor does. With a height, the row gets a Gaussian peak
    /// (sigma 15 readings, on a 0.5 V baseline) and is finished as a run finishes it.
    /// </summary>
    public static SyrelorWorksheetItem AddRow(SyrelorWorksheet ws, string sampleName, double height = double.NaN, int peakAt = 300, int count = 600)
    {
        var item = ws.CreateSyrelorWorksheetItem(ws.CalibrationSettings, ws.ParametersDetectPeak?.PresetPeakAreaPositions, null, null,
                                                 25, 25, 1, 1, 1, 0, sampleName, ws.CustomizedQCSettingsPage?.RegularSample_QC_Settings);
        // A refused append fails the test with the worksheet's own error message.
        Assert.True(ws.AppendWorksheetItem(item, out string errorMsg), errorMsg);
        if (!double.IsNaN(height))
        {
            // Each reading i is 0.5 + height·exp(-((i-peakAt)/15)²/2). At i = peakAt it is 0.5 +
            // height. At peakAt ± 15 it is about 0.5 + 0.607·height. With the default 600 readings
            // and a peak at 300, the ends lie 20 sigma away, so they are at the baseline.
            item.AddReadingDataArray(Enumerable.Range(0, count).Select(i => 0.5 + height * Math.Exp(-Math.Pow((i - peakAt) / 15.0, 2) / 2)).ToArray());
            ws.ProcessFinishingAWorksheetItemWithDefaultPeakDetectingMethod(item);
        }
        return item;
    }

    public void Dispose()
    {
        // Db is disposed before Logger because Db was given one of Logger's loggers. The folder is
        // deleted only after both are disposed.
        Db.Dispose();
        Logger.Dispose();
        Directory.Delete(Root, true);
    }
}

/// <summary>
/// xUnit runs tests that share a collection one at a time, including tests from other classes that
/// use the same name.
/// </summary>
[Collection(nameof(EvteRiaStore))]
public class WorksheetRepositoryTests
{
    private static readonly string[] RowNames = ["Calblk", "Std_1.0ng/L", "Sample A"];

    /// <summary>
    /// A null worksheet throws here and fails the test.
    /// </summary>
    private static List<string> Names(SyrelorWorksheet? ws) => ws!.Items.Select(a => a.SampleName).ToList();

    /// <summary>Method save-as, then a worksheet's life as the main window's commands lead it.</summary>
    [Fact]
    public async Task WorksheetIsCreatedSavedReopenedRenamedExportedImportedAndDeleted()
    {
        using var store = new EvteRiaStore();
        var db = store.Db;

        var method = db.GetMethodByMethodName("EPA_1631")!;
        string methodName = method.GetNewUniqueMethodNameFromMethodType(null);
        method.SetUniqueMethodName(methodName);
        Assert.True((await db.CreateConfigurationAsync(method.MethodType, method, EvteRiaStore.Timeout)).IsSuccess);
        // On a fresh store, the first unique name made from EPA_1631 gets the "(01)" suffix.
        Assert.Equal("EPA_1631(01)", methodName);
        Assert.Contains(db.GetAllMethods().Values, a => a.UniqueName == methodName);

        var created = await store.CreateWorksheetAsync(methodName, "run1");
        string path = created.WorksheetUriPath;
        foreach (var name in RowNames) EvteRiaStore.AddRow(created.Worksheet!, name);
        Assert.True((await db.UpdateWorksheetAsync(path, created.Worksheet!, EvteRiaStore.Timeout)).IsSuccess);
        await db.CloseOpenedWorksheetAsync(path, EvteRiaStore.Timeout);
        // The path must be closed before it is reopened below.
        Assert.False(db.IsWorksheetBeingOpened(path));

        var reopened = (await db.OpenWorksheetAsync(path, EvteRiaStore.Timeout)).Worksheet;
        // A new worksheet already holds a "Clean" row, and the appended rows follow it.
        Assert.Equal(["Clean", .. RowNames], Names(reopened));
        Assert.Equal(("Ann", "river water", methodName), (reopened!.Operator, reopened.Description, reopened.MethodName));

        // A name already taken: a second "run1" gets its own file, and a rename onto it is refused.
        var second = await store.CreateWorksheetAsync(methodName, "run1");
        // A second worksheet with a name that is already taken is stored under that name with
        // "_NewCopy" added.
        Assert.Equal("run1_NewCopy", second.WorksheetNameWithoutExtension);
        // Everything is closed first, so the rename below is refused only because the target
        // exists.
        await db.CloseAllOpenedWorksheetAsync(EvteRiaStore.Timeout);
        Assert.False(db.RenameWorksheet(path, second.WorksheetUriPath).IsSuccess);
        // Four items are the "Clean" row plus three rows, which shows the refused rename left the
        // file unchanged.
        Assert.Equal(4, (await db.OpenWorksheetAsync(path, EvteRiaStore.Timeout, true)).Worksheet!.Items.Count);

        string renamed = Path.Combine(Path.GetDirectoryName(path)!, "batch7." + EvteRiaDbContextUtilities.ExtensionOfWorksheet);
        Assert.True(db.RenameWorksheet(path, renamed).IsSuccess);
        // A window one hour either side of now covers both worksheets made in this test. Order()
        // makes the check independent of listing order.
        var listed = db.GetSyrelorWorksheetListByUniqueMethodName(methodName, method.FriendlyName, DateTimeOffset.Now.AddHours(-1), DateTimeOffset.Now.AddHours(1));
        Assert.Equal(["batch7", "run1_NewCopy"], listed.Select(a => a.WorksheetFileNameWithoutExtension).Order());

        // Export copies the stored file out, as the export command does after its save dialog.
        var exported = db.ExportWorksheet("batch7", methodName);
        // Export only reports where the stored file lives, which is the renamed path.
        Assert.Equal(renamed, exported.ExportedUri);
        string outside = Path.Combine(store.Root, "batch7." + EvteRiaDbContextUtilities.ExtensionOfWorksheetToExport);
        File.Copy(exported.ExportedUri, outside);

        var imported = db.ImportWorksheet(outside, methodName);
        Assert.True(imported.IsSuccess, imported.ErrorMessage);
        // "batch7" is still in the store, so the import is stored under a new file name.
        Assert.True(imported.SameNameTargetExisted);
        string importedPath = Path.Combine(Path.GetDirectoryName(path)!, imported.NewWorksheetFileName);
        var copy = (await db.OpenWorksheetAsync(importedPath, EvteRiaStore.Timeout)).Worksheet;
        Assert.Equal(Names(reopened), Names(copy));
        // The imported worksheet's name follows its new file name, not the name it was exported
        // with.
        Assert.Equal(Path.GetFileNameWithoutExtension(importedPath), copy!.SyrelorWorksheetName);

        await db.CloseAllOpenedWorksheetAsync(EvteRiaStore.Timeout);
        // Worksheets are closed first, then the file itself is removed.
        Assert.True(db.DeleteWorksheet(renamed).IsSuccess);
        Assert.False(File.Exists(renamed));
        Assert.True((await db.DeleteConfigurationDbAsync(methodName, EvteRiaStore.Timeout)).IsSuccess);
        Assert.DoesNotContain(db.GetAllMethods().Values, a => a.UniqueName == methodName);
    }

    [Fact]
    public async Task SamplePatternAndCustomEtfFileAreAddedReadUpdatedAndDeleted()
    {
        using var store = new EvteRiaStore();
        var db = store.Db;
        var ws = (await store.CreateWorksheetAsync("EPA_1631", "run1")).Worksheet!;
        foreach (var name in RowNames) EvteRiaStore.AddRow(ws, name);

        // "Save as pattern" of selected rows, then the method settings' update and delete.
        Assert.True((await db.AddASamplePatternAsync(SamplePattern.Create("Daily", "", ws.Items.Skip(1))!, EvteRiaStore.Timeout)).IsSuccess);
        // Assert.Single returns the one matching pattern, and the test fails on none or several.
        int id = Assert.Single(db.GetCustomListOfSamplePatterns(), a => a.SamplePatternName == "Daily").SamplePatternId;
        var pattern = db.GetASamplePattern(id);
        Assert.Equal(RowNames, pattern.ItemsOfPattern.Select(a => a.SampleName));
        // Dropping the first row and renaming both must be kept by a single update.
        pattern.ItemsOfPattern.RemoveAt(0);
        pattern.SamplePatternName = "Daily short";
        Assert.True(db.UpdateSamplePatterns(pattern).IsSuccess);
        Assert.Equal(RowNames[1..], db.GetASamplePattern(id).ItemsOfPattern.Select(a => a.SampleName));
        Assert.Equal("Daily short", db.GetASamplePattern(id).SamplePatternName);
        Assert.True(db.DeleteSamplePatterns(pattern).IsSuccess);
        // A fresh store has no custom patterns, so deleting this one leaves the list empty.
        Assert.Empty(db.GetCustomListOfSamplePatterns());
        Assert.Null(db.GetASamplePattern(id));

        // Custom ETF/ETFX file of a method, as the ETF/ETFX editor keeps it.
        Assert.True((await db.Add_CustomETF_ETFX_FileByUploadingTextAsync("EPA_1631", "Slow.etf", "0 Flush", EvteRiaStore.Timeout)).IsSuccess);
        // Adding the same file name again, here through the synchronous call, is refused and the
        // reason is given in errInfo.
        Assert.False(db.Add_CustomETF_ETFX_FileByUploadingText("EPA_1631", "Slow.etf", "other", out string errInfo).IsSuccess);
        Assert.Contains("already exists", errInfo);
        Assert.Equal(["Slow.etf"], db.GetCustom_ETF_ETFX_List("EPA_1631"));
        Assert.True(db.Update_CustomETF_ETFX_FileByUpdatingText("EPA_1631", "Slow.etf", "0 Flush\n5 Heat").IsSuccess);
        // The text read back must match the updated text exactly, newline included.
        Assert.Equal("0 Flush\n5 Heat", await db.GetText_CustomETF_ETFX_FileAsync("EPA_1631", "Slow.etf", EvteRiaStore.Timeout));
        Assert.True(db.Delete_CustomETF_ETFX_File("EPA_1631", "Slow.etf").IsSuccess);
        // After the delete, the method has no custom files left.
        Assert.Empty(db.GetCustom_ETF_ETFX_List("EPA_1631"));
    }
}
