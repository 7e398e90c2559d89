/*
 * Keeps EvteRia's local LiteDB storage: a configuration database per method, a folder of worksheet
 * databases per method, and three user-experience databases for autocomplete entries, sample
 * patterns and reporting units. Create runs InitDataContext, which registers the BSON mappings,
 * creates folders, rebuilds each method type's default configuration, registers every
 * configuration that opens in a map keyed by file path, and opens the user-experience files. Later
 * calls turn a method unique name into a file path and look up its handle in that map or in the
 * map of opened worksheets. Most operations have an Async twin that runs them on the thread pool
 * under a timeout, and Dispose closes the handles.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

using LiteDB;

using WelmeTia.Devices.AS;
using WelmeTia.Devices.EvteRia.Repository;
using WelmeTia.Devices.EvteRia.Worksheet;
using WelmeTia.Logging;
using WelmeTia.Properties;
using WelmeTia.Utilities;

namespace WelmeTia.Devices.EvteRia.Repository;
/// <summary>
/// Instances come only from Create, because the constructor is private. State lives in two
/// concurrent maps of open handles, one for configurations and one for worksheets, plus one handle
/// for each user-experience file. The lock and queue used by UpdateWorksheet are static, so every
/// instance in the process shares them.
/// </summary>
public class DataContextEvteRiaForLocal : IDisposable, IDataContextEvteRia
{
    /// <summary>
    /// LoadAutoComplete compares DataBaseErrorRetryCounter with this limit. The counter goes up on
    /// failures 1 through 30, so the 31st read failure in the life of one instance rethrows instead
    /// of recreating the file.
    /// </summary>
    private const int MaxDataBaseErrorRetryCounts = 30;

    #region Data Members
    /// <summary>
    /// Name of the collection in each configuration database that holds the EPA_Method document.
    /// OpenConfiguration and GetMethod read the first document in it, and
    /// InsertNewMethodToNewCreatedDatabase and UpdateMethod write to it.
    /// </summary>
    public const string MethodCollectionName = "method";

    /// <summary>
    /// Set by Dispose(bool) after the first cleanup, so a repeated Dispose neither closes handles
    /// again nor touches the temporary folder.
    /// </summary>
    private bool disposedValue = false;
    #endregion

    #region 1. Constructors & Initialization
    private DataContextEvteRiaForLocal()
    {
    }

    /// <summary>
    /// Returns null in two cases. If InitDataContext throws, errInfo is filled and logged as fatal.
    /// If InitDataContext returns false, errInfo stays empty. Callers must therefore test the
    /// returned reference, not errInfo. The logger may be null, because each log call in this class
    /// uses the null-conditional form.
    /// </summary>
    public static DataContextEvteRiaForLocal Create(string rootSavePath, ILogger<WelmeTiaLogger> logger, out string errInfo)
    {
        errInfo = string.Empty;

        // RootSavePath is init-only, so this object initializer is the one place it can be set.
        // Every folder and file path in the class is derived from it.
        var dataContext = new DataContextEvteRiaForLocal()
        {
            RootSavePath = rootSavePath,
            Logger = logger
        };
        try
        {
            if (dataContext.InitDataContext())
            {
                return dataContext;
            }
        }
        catch (Exception ex)
        {
            errInfo = $"A fatal error occurred, EvteRia cannot continue to proceed." +
                $"Please restart EvteRia.\n\n" +
                $"If this problem still exists after restart, " +
                $"please contact your system administrator or IT support.\n\n" +
                $"Information: {ex.Message}";

            // Only the exception message goes into errInfo and the log on this path. The stack
            // trace is not recorded.
            logger?.FATAL(errInfo);
        }

        return null;
    }

    /// <summary>
    /// Can be replaced through SetLogger at any time. While it is null, each log call in the class
    /// is skipped without error.
    /// </summary>
    internal ILogger<WelmeTiaLogger> Logger { get; private set; }

    public void SetLogger(ILogger<WelmeTiaLogger> logger) => Logger = logger;

    /// <summary>
    /// Logs e.ToString(), which includes the exception type and stack trace, unlike the
    /// message-only errors logged elsewhere. It is used where an exception is swallowed, such as in
    /// ForceCloseDatabase and the ETF/ETFX readers.
    /// </summary>
    public void RecordFatalExceptionLog(Exception e)
    {
        if (Logger != null && e != null)
        {
            Logger.FATAL($"{e}");
        }
    }

    [JsonIgnore]
    public const int CURRENT_USER_VERSION = 1;

    /// <summary>
    /// Root of the configurations, worksheets, user-experience and temporary folders. Because it is
    /// init-only, every path derived from it stays fixed for the life of the instance.
    /// </summary>
    protected string RootSavePath { get; init; } = string.Empty;

    /// <summary>
    /// Counts the delete-and-recreate recoveries that LoadAutoComplete performs, checked against
    /// MaxDataBaseErrorRetryCounts.
    /// </summary>
    [JsonIgnore]
    private int DataBaseErrorRetryCounter { get; set; }

    /// <summary>
    /// Maps each configuration file path to its open shared handle. Keys are the exact strings
    /// built by GetFilePathOfConfiguration or passed to OpenConfiguration, so a lookup by method
    /// name finds an entry only when both give the same path text.
    /// </summary>
    [JsonIgnore]
    private ConcurrentDictionary<string, LiteDatabase> _currentConfigurationDBs { get; } = [];

    /// <summary>
    /// Each read rescans the configurations folder and opens every file through
    /// CheckValidityOfConfigFile. Reading this property can therefore delete files that fail to
    /// open, and it returns only the files that remain.
    /// </summary>
    [JsonIgnore]
    public ReadOnlyCollection<string> ListOfConfigurationFilePath
    {
        get => GetAllValidConfigFiles(GetPathOfConfigurations()).AsReadOnly();
    }

    /// <summary>
    /// The steps run in a fixed order. A failed step is logged but does not stop the later ones,
    /// and the result is true only if every step succeeded. Exceptions are not caught here, so they
    /// reach Create, which reports them as a fatal error.
    /// </summary>
    protected virtual bool InitDataContext()
    {
        bool success;
        // Starts true, and each later step combines its own result into it with &=.
        bool allSuccess = true;

        // Runs before any database is opened, so the first documents read already use the global
        // BSON mapping and the custom DateTimeOffset and Version converters.
        RegisterCustomTypes();

        if (!Path.Exists(RootSavePath))
        {
            success = SystemTools.CreateFolder(RootSavePath, out var errInfo);
            if (!success)
            {
                Logger?.ERROR(errInfo);
            }

            // This is the first step that can fail, so plain assignment gives the same result as
            // the &= used by the later steps.
            allSuccess = success;
        }

        // One default configuration is rebuilt for each name returned here.
        var methodTypes = Types.GetAllMethodTypeNames();

        // Resources must exist before any default method is created, because
        // CreateConfigurationInternal passes them to EPA_Method.Create.
        _eTF_ETFX_Resources = new ETF_ETFX_Resources(this);

        // Created before the default configurations are written, because
        // CreateConfigurationInternal puts each new file in this folder.
        string pathOfConfigurations = GetPathOfConfigurations();
        if (!Path.Exists(pathOfConfigurations))
        {
            success = SystemTools.CreateFolder(pathOfConfigurations, out var errInfo);
            if (!success)
            {
                Logger?.ERROR(errInfo);
            }

            allSuccess &= success;
        }

        foreach (var methodType in methodTypes)
        {
            // This path is computed but not used. The default file path is built inside
            // CheckOrCreateDefaultConfigurationFile.
            string pathOfConfigurationFile = Path.Combine(pathOfConfigurations, methodType + "." + EvteRiaDbContextUtilities.ExtensionOfConfiguration);
            // The type is looked up from its name. CheckOrCreateDefaultConfigurationFile then
            // deletes any existing default file and creates a fresh one holding the default
            // method.
            success = CheckOrCreateDefaultConfigurationFile(Types.GetMethodTypeFromTypeName(methodType), out var errInfo);
            if (!success)
            {
                Logger?.ERROR(errInfo);
            }

            allSuccess &= success;
        }

        // Start-up registers every configuration that opens, after deleting any that fail.
        var allValidFiles = GetAllValidConfigFiles(pathOfConfigurations);
        // The defaults just registered by CreateConfigurationInternal are closed here along with
        // every other entry. OpenConfiguration then rebuilds the map from the scanned list, so
        // afterwards every entry has been registered by OpenConfiguration.
        GetAllConfigurationDBs(allValidFiles);

        foreach (var db in allValidFiles)
        {
            // A worksheet folder is named after the configuration file name without its extension,
            // which is the method unique name. For a file M(01) plus the configuration extension,
            // the folder is the worksheets root combined with M(01).
            string pathOfWorksheets = GetPathOfWorksheets(Path.GetFileNameWithoutExtension(db));

            if (!Path.Exists(pathOfWorksheets))
            {
                success = SystemTools.CreateFolder(pathOfWorksheets, out var errInfo);
                if (!success)
                {
                    Logger?.ERROR(errInfo);
                }

                allSuccess &= success;
            }
        }

        // The user-experience path is a folder that holds the three files opened below, so it must
        // exist before they are created.
        if (!Path.Exists(GetFilePathOfUserExperience()))
        {
            success = SystemTools.CreateFolder(GetFilePathOfUserExperience(), out var errInfo);
            if (!success)
            {
                Logger?.ERROR(errInfo);
            }

            allSuccess &= success;
        }

        string autocompleteFilePath = GetFilePathOfAutoCompleteFile();
        // Each of the three user-experience files is checked, deleted if it exists but cannot be
        // opened, and then opened, which creates it when it is missing.
        success = CheckOrCreateDefaultAutoCompleteFile(autocompleteFilePath, out var errInfo1);
        if (!success)
        {
            Logger?.ERROR(errInfo1);
        }

        allSuccess &= success;

        string samplePatternsFilePath = GetFilePathOfSamplePatternsFile();
        success = CheckOrCreateDefaultSamplePatternsFile(samplePatternsFilePath, out var errInfo2);
        if (!success)
        {
            Logger?.ERROR(errInfo2);
        }

        allSuccess &= success;

        string reportingUnitsFilePath = GetFilePathOfReportingUnitsFile();
        success = CheckOrCreateDefaultReportingUnitsFile(reportingUnitsFilePath, out var errInfo3);
        if (!success)
        {
            Logger?.ERROR(errInfo3);
        }

        allSuccess &= success;

        return allSuccess;
    }

    /// <summary>
    /// Always produces a fresh default file. The old file is deleted first, so the path is free and
    /// CreateConfigurationInternal writes the default method into a new database. If the old file
    /// cannot be deleted, for example because another process holds it, the method returns false
    /// without creating anything.
    /// </summary>
    protected virtual bool CheckOrCreateDefaultConfigurationFile(Types.MethodType methodType, out string errInfo)
    {
        errInfo = string.Empty;

        // This is the type's default method name. CreateConfigurationInternal compares the
        // method's UniqueName with the same name, so the default file never gets an index suffix.
        string methodFileName = Types.GetMethodName(methodType);
        string pathOfConfigurationFile = GenerateFilePathOfConfiguration(GenerateConfigurationFileName(methodFileName));
        // The default configuration for each method type is always deleted and recreated at
        // start-up, whether or not the file is valid.
        if (Path.Exists(pathOfConfigurationFile))
        {
            try
            {
                File.Delete(pathOfConfigurationFile);
            }
            catch (Exception ex)
            {
                errInfo = ex.Message;
                Logger?.ERROR($"Failed to delete invalid configuration file '{pathOfConfigurationFile}'. Error message: {errInfo}.");
                return false;
            }
        }

        // A null method makes CreateConfigurationInternal build the default method for this type.
        // The new database is also registered as an opened configuration.
        return CreateConfigurationInternal(methodType, null) != null;
    }

    /// <summary>
    /// Lists every file in the folder, with no extension filter, and keeps those that open.
    /// Validation goes through CheckValidityOfDatabaseFile, which deletes a file that exists but
    /// cannot be opened, so this scan also removes unreadable files. Directory.GetFiles throws when
    /// the folder does not exist.
    /// </summary>
    public List<string> GetAllValidConfigFiles(string configPath)
    {
        List<string> validFiles = [];
        List<string> list = Directory.GetFiles(configPath)
                                     .ToList();
        foreach (var f in list)
        {
            // The error text from the check is discarded, because CheckValidityOfDatabaseFile has
            // already logged the failure.
            if (!string.IsNullOrWhiteSpace(f)
                && CheckValidityOfConfigFile(f, out var errInfo))
            {
                validFiles.Add(f);
            }
        }

        return validFiles;
    }

    public async Task<List<string>> GetAllValidConfigFilesAsync(string configPath, int timeoutMilliseconds)
    {
        try
        {
            // WaitAsync only stops waiting when the timeout expires. The background work keeps
            // running and can still change files.
            return await Task.Run(() => GetAllValidConfigFiles(configPath))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            // The bare rethrow keeps the original exception. A TimeoutException from WaitAsync, or
            // any exception thrown by the scan, therefore reaches the caller unchanged. The other
            // Async wrappers in this class follow the same pattern.
            throw;
        }
    }

    /// <summary>
    /// CheckValidityOfDatabaseFile already deletes a file that exists but will not open. The delete
    /// here therefore runs only when that earlier delete failed and the file is still present.
    /// </summary>
    protected virtual bool CheckOrCreateDefaultAutoCompleteFile(string autocompleteFilePath, out string errInfo)
    {
        // A missing file skips the delete and is created by OpenAutoCompleteDB below.
        if (!CheckValidityOfAutoCompleteFile(autocompleteFilePath, out errInfo)
            && Path.Exists(autocompleteFilePath))
        {
            try
            {
                File.Delete(autocompleteFilePath);
            }
            catch (Exception ex)
            {
                errInfo = ex.Message;
                Logger?.ERROR($"Failed to delete invalid Autocomplete file '{autocompleteFilePath}'. Error message: {errInfo}.");
                return false;
            }
        }

        using var db = OpenAutoCompleteDB(GetFilePathOfAutoCompleteFile());
        return db != null;
    }

    /// <summary>
    /// Follows the same check, delete and reopen sequence as the autocomplete file. A newly created
    /// sample patterns database gets no default document.
    /// </summary>
    protected virtual bool CheckOrCreateDefaultSamplePatternsFile(string samplePatternsFilePath, out string errInfo)
    {
        if (!CheckValidityOfSamplePatternsFile(samplePatternsFilePath, out errInfo)
            && Path.Exists(samplePatternsFilePath))
        {
            try
            {
                File.Delete(samplePatternsFilePath);
            }
            catch (Exception ex)
            {
                errInfo = ex.Message;
                Logger?.ERROR($"Failed to delete invalid Sample Patterns file '{samplePatternsFilePath}'. Error message: {errInfo}.");
                return false;
            }
        }

        using var db = OpenSamplePatternsDB(GetFilePathOfSamplePatternsFile());
        return db != null;
    }

    /// <summary>
    /// Follows the same sequence. OpenReportingUnitDB inserts a default ReportingUnitSettings
    /// document only when the file did not exist before it was opened.
    /// </summary>
    protected virtual bool CheckOrCreateDefaultReportingUnitsFile(string reportingUnitFilePath, out string errInfo)
    {
        if (!CheckValidityOfReportingUnitsFile(reportingUnitFilePath, out errInfo)
            && Path.Exists(reportingUnitFilePath))
        {
            try
            {
                File.Delete(reportingUnitFilePath);
            }
            catch (Exception ex)
            {
                errInfo = ex.Message;
                Logger?.ERROR($"Failed to delete invalid Reporting Unit file '{reportingUnitFilePath}'. Error message: {errInfo}.");
                return false;
            }
        }

        using var db = OpenReportingUnitDB(GetFilePathOfReportingUnitsFile());
        return db != null;
    }

    /// <summary>
    /// Each check for one kind of file is virtual and forwards to CheckValidityOfDatabaseFile. A
    /// derived context can therefore change the rule for one kind of file without affecting the
    /// others.
    /// </summary>
    protected virtual bool CheckValidityOfConfigFile(string configFilePath, out string errInfo)
    {
        return CheckValidityOfDatabaseFile(configFilePath, out errInfo);
    }

    protected virtual bool CheckValidityOfWorksheetFile(string worksheetFilePath, out string errInfo)
    {
        return CheckValidityOfDatabaseFile(worksheetFilePath, out errInfo);
    }

    protected virtual bool CheckValidityOfAutoCompleteFile(string autocompleteFilePath, out string errInfo)
    {
        return CheckValidityOfDatabaseFile(autocompleteFilePath, out errInfo);
    }

    protected virtual bool CheckValidityOfSamplePatternsFile(string samplePatternsFilePath, out string errInfo)
    {
        return CheckValidityOfDatabaseFile(samplePatternsFilePath, out errInfo);
    }

    protected virtual bool CheckValidityOfReportingUnitsFile(string reportingUnitFilePath, out string errInfo)
    {
        return CheckValidityOfDatabaseFile(reportingUnitFilePath, out errInfo);
    }

    /// <summary>
    /// A file is valid when a shared connection with the password can be opened to it. The probe
    /// handle is disposed straight away. Only a LiteException counts as a failure to open; other
    /// exceptions from NewLiteDatabase propagate to the caller.
    /// </summary>
    protected virtual bool CheckValidityOfDatabaseFile(string dbFilePath, out string errInfo)
    {
        bool success = false;
        errInfo = string.Empty;

        // A missing file counts as invalid, which leads the CheckOrCreate callers to create it.
        if (!Path.Exists(dbFilePath))
        {
            errInfo = "DB file: '" + dbFilePath + "' does not exist.";
            Logger?.WARN(errInfo);
        }
        else
        {
            // Uses the same password as every other connection, so a file that this password
            // cannot open fails here and is deleted below.
            using var db = NewLiteDatabase(GetSharedConnectionString(dbFilePath), out var errInfo2);
            if (db != null)
            {
                success = true;
            }
            else
            {
                errInfo = $"Failed to open DB file: '{dbFilePath}'. {errInfo2}.";
                Logger?.ERROR(errInfo);

                // A file that exists but cannot be opened is deleted, so the caller can recreate
                // it.
                if (Path.Exists(dbFilePath))
                {
                    try
                    {
                        Logger?.INFO("Deleting invalid DB file: " + dbFilePath + "...");
                        File.Delete(dbFilePath);
                    }
                    catch (Exception ex)
                    {
                        errInfo = $"Failed to delete invalid DB file: '{dbFilePath}'. {ex.Message}.";
                        Logger?.ERROR(errInfo);
                    }
                }
            }
        }

        return success;
    }

    /// <summary>
    /// The map entry is removed before the handle is closed and the file deleted. If File.Delete
    /// then throws, the configuration is no longer registered but its file remains, and a later
    /// rescan of the folder registers it again.
    /// </summary>
    public DbOpsReturnValue DeleteConfigurationDb(string methodUniqueName)
    {
        Logger?.INFO("Deleting database of method ID: " + methodUniqueName + ".");

        // Built the same way as the map keys: the configurations folder combined with the unique
        // name, a dot and the configuration extension.
        string configurationFilePath = GenerateFilePathOfConfiguration(GenerateConfigurationFileName(methodUniqueName));

        // Only a registered configuration can be deleted. An unregistered file on disk is reported
        // as not open.
        if (_currentConfigurationDBs.TryRemove(configurationFilePath, out var db)
            && db != null)
        {
            // The handle must be closed before File.Delete, or the open shared database keeps the
            // file locked.
            CloseConfiguration(db);

            try
            {
                File.Delete(configurationFilePath);
                Logger?.INFO("Succeeded to delete database of method ID: " + methodUniqueName + ".");
                return new(true, string.Empty);
            }
            catch (Exception ex)
            {
                string errInfo = $"Failed to delete database of method ID: {methodUniqueName}. " +
                    $"It may be opened by other running EvteRia instance." + $"\n\n" +
                    $"Information: {ex.Message}";

                Logger?.ERROR(errInfo);
                return new(false, errInfo);
            }
        }

        // Reached when the path has no entry or its value is null. The file on disk, if any, is
        // left untouched.
        string errInfo2 = "Database of method ID: " + methodUniqueName +
            " has not been open or does not exist for some unexpected reasons.";
        Logger?.ERROR(errInfo2);

        return new(false, errInfo2);
    }

    public async Task<DbOpsReturnValue> DeleteConfigurationDbAsync(
        string methodUniqueName, int timeoutMilliseconds)
    {
        try
        {
            return await Task.Run(() => DeleteConfigurationDb(methodUniqueName))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Moves each worksheet file from the source method's folder into the target method's folder,
    /// then removes the source folder if no move failed. File.Move does not create folders, so the
    /// target method's worksheet folder must already exist.
    /// </summary>
    public DbOpsReturnValue MoveWorksheetsFilesOfMethod(
        string sourceMethodUniqueName, string targetMethodUniqueName)
    {
        if (string.IsNullOrWhiteSpace(sourceMethodUniqueName)
            || string.IsNullOrWhiteSpace(targetMethodUniqueName))
        {
            return new(false, "Invalid method names");
        }

        string currentPath = GetPathOfWorksheets(sourceMethodUniqueName);
        string newPath = GetPathOfWorksheets(targetMethodUniqueName);

        string currentConfigurationsPath = GetFilePathOfConfiguration(sourceMethodUniqueName);

        string pathOfMyDoc = SystemTools.GetPathOfMyDocuments();
        string friendlyNameOfMyDoc = SystemTools.GetFriendlyNameOfMyDocuments();
        currentPath.Replace(pathOfMyDoc, friendlyNameOfMyDoc);
        newPath.Replace(pathOfMyDoc, friendlyNameOfMyDoc);
        currentConfigurationsPath.Replace(pathOfMyDoc, friendlyNameOfMyDoc);

        string errInfo = string.Empty;
        try
        {
            // Only files with the worksheet extension are moved. The recursive delete below also
            // removes anything else left in the source folder.
            var allFiles = Directory.GetFiles(currentPath, "*." + EvteRiaDbContextUtilities.ExtensionOfWorksheet);
            foreach (var sourceFile in allFiles)
            {
                string fileName = Path.GetFileName(sourceFile);
                string destinationFile = Path.Combine(newPath, fileName);
                try
                {
                    // File.Move without overwrite throws an IOException when the destination
                    // exists. That case is reported as a name clash, and the loop continues with
                    // the next file.
                    File.Move(sourceFile, destinationFile);
                }
                catch (IOException)
                {
                    errInfo = $"Failed to move file: Source file '{sourceFile}' " +
                              $"and target file '{destinationFile}' share the same filename. " +
                              $"Please manually move it.";
                    Logger?.ERROR(errInfo);
                }
                catch (Exception ex)
                {
                    errInfo = $"Failed to move Source file '{sourceFile}' to target folder '{destinationFile}'." +
                        $"\n" + $"Information: {ex.Message}";
                    Logger?.ERROR(errInfo);
                }
            }

            // The source folder is removed only if every file moved. Any failure leaves the
            // remaining files in place.
            if (errInfo == string.Empty)
            {
                Directory.Delete(currentPath, true);
                return new(true, string.Empty);
            }
        }
        catch (Exception ex)
        {
            errInfo = $"Failed to move files from" + $"\n\n" + $"'{currentPath}'" + $"\n\n" +
                $"to target folder\n\n" + $"'{newPath}'.\n\nPlease manually move them." +
                $"\n" + $"Information: {ex.Message}";
            Logger?.ERROR(errInfo);
        }

        // Every path that reaches here has set errInfo, so the result is a failure. It carries
        // only the last message; earlier messages appear only in the log.
        return new(string.IsNullOrWhiteSpace(errInfo), errInfo);
    }

    public async Task<DbOpsReturnValue> MoveWorksheetsFilesOfMethodAsync(
        string sourceMethodUniqueName, string targetMethodUniqueName, int timeoutMilliseconds)
    {
        try
        {
            return await Task.Run(() => MoveWorksheetsFilesOfMethod(sourceMethodUniqueName, targetMethodUniqueName))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Reads the method from the source file without registering it, then copies the file into the
    /// configurations folder under a new unique name. It then opens the copy, which registers it
    /// and creates its worksheet folder. Any exception, including a failed copy, becomes a failure
    /// result that carries the exception message.
    /// </summary>
    public DbOpsReturnValueImportMethod ImportMethod(string sourceDbUriPath)
    {
        try
        {
            // The source file is opened only to read its method. It is closed afterwards and is
            // not deleted if it fails to open.
            OpenConfiguration(sourceDbUriPath, out var errInfo, out EPA_Method method, isOpenForChecking: true);
            // method stays null when the source will not open. It also stays null when the source
            // path is already a registered configuration, because OpenConfiguration returns the
            // cached handle without reading the method. The second case fails with an empty
            // message.
            if (method == null)
            {
                return new(false, errInfo, null, string.Empty);
            }

            method.SetDataContext(this);

            // The copy always gets a new unique name, so an imported file never overwrites an
            // existing configuration.
            string uniqueMethodName = method.GetNewUniqueMethodNameFromMethodType();
            string configurationFilePath = Path.Combine(
                        GetPathOfConfigurations(),
                        uniqueMethodName + "." + EvteRiaDbContextUtilities.ExtensionOfConfiguration
                    );

            // File.Copy without overwrite throws if the target exists. The catch below turns that
            // exception into a failure result.
            File.Copy(sourceDbUriPath, configurationFilePath);

            // The copy is opened normally, which registers it and creates its worksheet folder.
            OpenConfiguration(configurationFilePath, out var errInfo2, out EPA_Method copiedMethod, isOpenForChecking: false);
            if (copiedMethod == null)
            {
                return new(false, errInfo2, null, string.Empty);
            }

            // copiedMethod is returned as stored in the file, so its UniqueName is still the
            // source's name. The new name is returned separately, and GetMethod replaces the
            // stored name with the file name on later reads.
            return new(true, string.Empty, copiedMethod, uniqueMethodName);
        }
        catch (Exception ex)
        {
            return new(false, ex.Message, null, string.Empty);
        }
    }

    public async Task<DbOpsReturnValueImportMethod> ImportMethodAsync(string sourceDbUriPath, int timeoutMilliseconds)
    {
        try
        {
            return await Task.Run(() => ImportMethod(sourceDbUriPath))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Only builds the path of the method's configuration file. It neither checks that the file
    /// exists nor closes the registered handle.
    /// </summary>
    public DbOpsReturnValueExportMethod ExportMethod(string uniqueMethodName)
    {
        return new(true, string.Empty, GetFilePathOfConfiguration(uniqueMethodName));
    }

    public async Task<DbOpsReturnValueExportMethod> ExportMethodAsync(string uniqueMethodName, int timeoutMilliseconds)
    {
        try
        {
            return await Task.Run(() => ExportMethod(uniqueMethodName))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// AsReadOnly wraps the live concurrent dictionary without copying it, so the view reflects
    /// later opens and closes.
    /// </summary>
    public ReadOnlyDictionary<string, LiteDatabase> CurrentConfigurationDBs
    {
        get => _currentConfigurationDBs.AsReadOnly();
    }

    /// <summary>
    /// A null list makes the method rescan the configurations folder, which also deletes files that
    /// fail to open. Each path is then opened in normal mode, which deletes any file that fails
    /// there as well.
    /// </summary>
    protected virtual ReadOnlyDictionary<string, LiteDatabase> GetAllConfigurationDBs(List<string> uriPathList)
    {
        // All currently registered configurations are closed and the map is rebuilt from the given
        // paths.
        CloseAllConfigurations();

        uriPathList ??= GetAllValidConfigFiles(GetPathOfConfigurations());

        foreach (var uriPath in uriPathList)
        {
            // The results are ignored. A path that fails to open simply has no entry in the
            // rebuilt map.
            OpenConfiguration(uriPath, out var _, out EPA_Method _, isOpenForChecking: false);
        }

        return CurrentConfigurationDBs;
    }

    protected virtual async Task<ReadOnlyDictionary<string, LiteDatabase>> GetAllConfigurationDBsAsync(
        List<string> uriPathList, int timeoutMilliseconds)
    {
        try
        {
            return await Task.Run(() => GetAllConfigurationDBs(uriPathList))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Returns false for a null handle or when the path is already registered. In that case the
    /// caller still owns the handle it passed and must close it.
    /// </summary>
    private bool AddOpenedConfiguration(string dbFilePath, LiteDatabase db)
    {
        return db != null
            && _currentConfigurationDBs.TryAdd(dbFilePath, db);
    }

    /// <summary>
    /// Looks only in the map and never opens a file. A configuration that exists on disk but is not
    /// registered therefore gives null and an error.
    /// </summary>
    protected virtual LiteDatabase GetOpenedConfigurationByMethodName(string methodName, out string errInfo)
    {
        errInfo = string.Empty;

        string configFilePath = GetFilePathOfConfiguration(methodName);

        if (!_currentConfigurationDBs.TryGetValue(configFilePath, out var db)
            || db == null)
        {
            errInfo = $"Method: {methodName} does not exits in the database.";
            Logger?.ERROR(errInfo);
        }

        return db;
    }

    protected virtual async Task<LiteDatabase> GetOpenedConfigurationByMethodNameAsync(string methodName, int timeoutMilliseconds)
    {
        try
        {
            // The error text is discarded, so the caller sees only a null handle for a
            // configuration that is not registered.
            return await Task.Run(() => GetOpenedConfigurationByMethodName(methodName, out var _))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// There are three outcomes. A path already registered returns its cached handle with method
    /// null. Checking mode opens the file, reads the first method and closes the file, without
    /// registering it or deleting it on failure. Normal mode registers the handle, reads the
    /// method, attaches this context and makes sure the worksheet folder exists. A missing file
    /// gives null, and no file is created.
    /// </summary>
    protected virtual LiteDatabase OpenConfiguration(
        string dbUriPath, out string errInfo, out EPA_Method method, bool isOpenForChecking)
    {
        errInfo = string.Empty;
        method = null;

        // A path already in the map returns the cached handle, and method stays null.
        if (!_currentConfigurationDBs.TryGetValue(dbUriPath, out LiteDatabase db))
        {
            if (Path.Exists(dbUriPath))
            {
                // A file that fails to open is deleted only in normal mode, so checking a file
                // chosen for import never removes it.
                db = OpenDatabase(GetSharedConnectionString(dbUriPath), out errInfo, deleteIfFailedToOpen: !isOpenForChecking);
                if (db != null)
                {
                    if (isOpenForChecking)
                    {
                        var methods = db.GetCollection<EPA_Method>(MethodCollectionName).FindAll();

                        if (methods.Any())
                        {
                            var currentMethod = methods.First();

                            if (currentMethod != null)
                            {
                                // If the collection holds several documents, only the first is
                                // used.
                                method = currentMethod;
                            }
                        }

                        // In checking mode the handle returned to the caller has already been
                        // disposed. Callers use only the method out value.
                        ForceCloseDatabase(db);
                    }
                    else
                    {
                        // Losing the TryAdd race closes this handle and returns the handle
                        // registered by the winner.
                        if (!AddOpenedConfiguration(dbUriPath, db))
                        {
                            ForceCloseDatabase(db);
                            // GetValueOrDefault can still return null if the winning entry was
                            // removed in the meantime, and this call then ends with a null handle.
                            db = _currentConfigurationDBs.GetValueOrDefault(dbUriPath);
                        }

                        if (db != null)
                        {
                            var methods = db.GetCollection<EPA_Method>(MethodCollectionName).FindAll();

                            if (methods.Any())
                            {
                                var currentMethod = methods.First();

                                if (currentMethod != null)
                                {
                                    // Opening a configuration makes sure its worksheet folder
                                    // exists.
                                    CreateWorksheetFolder(Path.GetFileNameWithoutExtension(dbUriPath), out var _);

                                    method = currentMethod;
                                    // Only normal mode attaches this context. The method returned
                                    // in checking mode stays detached.
                                    method.SetDataContext(this);
                                }
                            }
                        }
                    }
                }
                else
                {
                    Logger?.ERROR(errInfo);
                }
            }
            else
            {
                errInfo = "Database file '" + dbUriPath + "' cannot be opened, it does not exist.";
                Logger?.ERROR(errInfo);
            }
        }

        return db;
    }

    protected virtual async Task<LiteDatabase> OpenConfigurationAsync(string dbUriPath, int timeoutMilliseconds, bool isOpenForChecking)
    {
        try
        {
            // The method out value is discarded, so only the handle reaches the caller.
            return await Task.Run(() => OpenConfiguration(dbUriPath, out string _, out var _, isOpenForChecking))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// The key is found by a linear scan over all entries, so the cost grows with the number of
    /// open configurations.
    /// </summary>
    protected virtual void CloseConfiguration(LiteDatabase db)
    {
        if (db != null)
        {
            // The key is found by reference equality on the handle. A handle that is not
            // registered is still disposed.
            string dbFilePath = _currentConfigurationDBs.FirstOrDefault(a => a.Value == db).Key;

            if (!string.IsNullOrWhiteSpace(dbFilePath))
            {
                _currentConfigurationDBs.TryRemove(dbFilePath, out _);
            }

            ForceCloseDatabase(db);
        }
    }

    protected virtual async Task CloseConfigurationAsync(LiteDatabase db, int timeoutMilliseconds)
    {
        try
        {
            await Task.Run(() => CloseConfiguration(db))
                .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    protected virtual void CloseAllConfigurations()
    {
        // Enumerating a ConcurrentDictionary while removing entries from it does not throw. The
        // enumeration may or may not include the removals.
        foreach (var kvp in _currentConfigurationDBs)
        {
            CloseConfiguration(kvp.Value);
        }
    }

    protected virtual async Task CloseAllConfigurationsAsync(int timeoutMilliseconds)
    {
        try
        {
            await Task.Run(() => CloseAllConfigurations())
                .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    // This method will be called internally without proper object close, so 
    // it needs to be marked as 'private'.
    private bool CreateWorksheetFolder(string uniqueMethodName, out string errorInfo)
    {
        bool success = false;
        errorInfo = string.Empty;

        // Nothing is created when this folder already exists.
        string worksheetPathForCurrentMethod = GetPathOfWorksheets(uniqueMethodName);
        if (!Path.Exists(worksheetPathForCurrentMethod))
        {
            success = SystemTools.CreateFolder(worksheetPathForCurrentMethod, out var errInfo);
            if (success)
            {
                Logger?.INFO("Succeeded to create data folder for method ID: " + uniqueMethodName + ".");
            }
            else
            {
                Logger?.ERROR(errInfo);
            }
        }

        return success;
    }

    /// <summary>
    /// Writes one method into a configuration database and registers the database. A null method is
    /// replaced by the default for the type. A custom method whose file name is taken is written
    /// under the next free indexed name, while the default name keeps its path. The created handle
    /// is returned even when registration or insertion failed, so a non-null result does not by
    /// itself mean the method was stored.
    /// </summary>
    protected virtual LiteDatabase CreateConfigurationInternal(Types.MethodType methodType, EPA_Method method)
    {
        // When the caller supplies a method, this context is attached to the caller's own object.
        method ??= EPA_Method.Create(methodType, _eTF_ETFX_Resources);
        method.SetDataContext(this);

        string pathOfConfigurations = GetPathOfConfigurations();
        bool isTheDefaultMethodName = method.UniqueName.Equals(Types.GetMethodName(methodType));

        string currentConfigurationFilePath = Path.Combine(
                    pathOfConfigurations,
                    GenerateConfigurationFileName(method.UniqueName)
                );
        // A name clash only triggers renaming for custom methods. The default method name keeps
        // its path, which is why the old default file is deleted first at start-up.
        if (Path.Exists(currentConfigurationFilePath) && !isTheDefaultMethodName)
        {
            // For example, a custom method M whose file exists is written as M(01), or as M(02) if
            // M(01) is also taken. The method object keeps the name M, and GetMethod later reports
            // the file name instead.
            currentConfigurationFilePath = Path.Combine(
                        pathOfConfigurations,
                        GenerateConfigurationFileName(GetNewUniqueMethodName(
                                                              pathOfConfigurations,
                                                              method.UniqueName,
                                                              methodType))
                    );
        }

        if (!Path.Exists(currentConfigurationFilePath))
        {
            Logger?.INFO("Creating DB file '" + currentConfigurationFilePath + "'...");

            // There is no method(s) in the DB file.
        }

        // CreateLiteDatabase also opens an existing file, so if the path already exists the method
        // is inserted into the existing database.
        LiteDatabase db = CreateLiteDatabase(
            GetSharedConnectionString(currentConfigurationFilePath), out var errInfo);

        // InsertNewMethodToNewCreatedDatabase looks the handle up again in the map by path, so
        // after a successful registration it writes through the handle just added.
        if (db != null)
        {
            // If the path is already registered, TryAdd fails. The insert is skipped, but this
            // second handle is still returned, open and not registered.
            if (AddOpenedConfiguration(currentConfigurationFilePath, db)
                && InsertNewMethodToNewCreatedDatabase(currentConfigurationFilePath, method, out errInfo))
            {
                Logger?.INFO("Succeeded to create method ID: " + method.FriendlyAndUniqueName + ".");

                CreateWorksheetFolder(method.UniqueName, out _);
            }
            else
            {
                Logger?.ERROR("Failed to create method ID: " + method.FriendlyAndUniqueName + ".");
            }
        }
        else
        {
            Logger?.ERROR("Failed to create DB file: " + currentConfigurationFilePath);
        }

        return db;
    }

    protected virtual async Task<LiteDatabase> CreateConfigurationInternalAsync(
        Types.MethodType methodType, EPA_Method method, int timeoutMilliseconds)
    {
        try
        {
            return await Task.Run(() => CreateConfigurationInternal(methodType, method))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Wraps CreateConfigurationInternal and reports success whenever a handle came back. Whether
    /// the method was inserted is not reflected in the result.
    /// </summary>
    public async Task<DbOpsReturnValue> CreateConfigurationAsync(
        Types.MethodType methodType, EPA_Method method, int timeoutMilliseconds)
    {
        // This method is called by user from outside, so it is better to avoid
        // deadlocks to be caused insider.

        try
        {
            var db = await Task.Run(() => CreateConfigurationInternal(methodType, method))
                               .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));

            // The message is a fixed text. Details of the failure appear only in the log.
            return new(db != null, (db == null) ? "Failed to create configuration." : string.Empty);
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Returns true only for a registered, non-null handle. Otherwise it logs an error and db is
    /// null.
    /// </summary>
    protected virtual bool FindOpenedConfigurationDBByFilePath(string dbFilePath, out LiteDatabase db)
    {
        if (_currentConfigurationDBs.TryGetValue(dbFilePath, out db)
            && db != null)
        {
            return true;
        }
        else
        {
            if (db == null)
            {
                Logger?.ERROR("Database of '" + dbFilePath + "' is NULL in the database list.");
            }
            else
            {
                Logger?.ERROR("DB file: '" + dbFilePath + "' does not exist in the database list.");
            }

            return false;
        }
    }

    protected virtual bool FindOpenedConfigurationDBByMethodUniqName(string uniqueMethodName, out LiteDatabase db)
    {
        return FindOpenedConfigurationDBByFilePath(GetFilePathOfConfiguration(uniqueMethodName), out db);
    }

    /// <summary>
    /// GetMethod reads each entry fresh from its database, so every call returns new objects.
    /// SortedDictionary with the default string comparer orders the file-path keys by
    /// current-culture comparison.
    /// </summary>
    public virtual ReadOnlyDictionary<string, EPA_Method> GetAllMethods()
    {
        SortedDictionary<string, EPA_Method> tempDictionary = [];

        // Results are keyed by file path and sorted by it. Configurations with no method document
        // are skipped.
        foreach (var dbUriPath in _currentConfigurationDBs.Select(item => item.Key))
        {
            var method = GetMethod(dbUriPath, out _);

            if (method != null)
            {
                tempDictionary.Add(dbUriPath, method);
            }
        }

        return tempDictionary.AsReadOnly();
    }

    public virtual async Task<ReadOnlyDictionary<string, EPA_Method>> GetAllMethodsAsync(int timeoutMilliseconds)
    {
        try
        {
            return await Task.Run(() => GetAllMethods())
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    public virtual EPA_Method GetMethodByMethodName(string uniqueMethodName)
    {
        string configurationFilePath = GetFilePathOfConfiguration(uniqueMethodName);
        return GetMethod(configurationFilePath, out _);
    }

    public virtual async Task<EPA_Method> GetMethodByMethodNameAsync(string uniqueMethodName, int timeoutMilliseconds)
    {
        try
        {
            return await Task.Run(() => GetMethodByMethodName(uniqueMethodName))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Deserializes the first method document from the registered handle and prepares it for use.
    /// Its name is taken from the file, and the shared resources and this context are attached.
    /// Changes to the returned object stay in memory until UpdateMethod writes them.
    /// </summary>
    protected virtual EPA_Method GetMethod(string dbUriPath, out string errInfo)
    {
        EPA_Method method = null;
        errInfo = string.Empty;

        if (FindOpenedConfigurationDBByFilePath(dbUriPath, out var db)
            && db != null)
        {
            var methods = db.GetCollection<EPA_Method>(MethodCollectionName).FindAll();

            // MethodCollectionName should only have one method.
            if (methods.Any())
            {
                method = methods.First();
                // The stored unique name is replaced with the file name, so renaming the file
                // renames the method.
                method.SetUniqueMethodName(GetMethodNameFromFilePath(dbUriPath, method.MethodType));
                // Every method read here shares the single ETF_ETFX_Resources instance created by
                // InitDataContext.
                method.SetETF_ETFX_Resources(_eTF_ETFX_Resources);
                method.SetDataContext(this);
            }
            else
            {
                errInfo = "Failed to get method from: '" + dbUriPath + "'.";
                Logger?.ERROR(errInfo);
            }
        }
        else
        {
            errInfo = "Database of '" + dbUriPath + "' is NULL in the database list.";
            Logger?.ERROR(errInfo);
        }

        return method;
    }

    protected virtual async Task<EPA_Method> GetMethodAsync(string dbUriPath, int timeoutMilliseconds)
    {
        try
        {
            return await Task.Run(() => GetMethod(dbUriPath, out _))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Returns false with an empty errInfo when the path is not registered. Only the null-method
    /// branch and a failed insert set a message.
    /// </summary>
    protected virtual bool InsertNewMethodToNewCreatedDatabase(
        string dbFilePath, EPA_Method method, out string errInfo)
    {
        bool success = false;
        errInfo = string.Empty;
        if (FindOpenedConfigurationDBByFilePath(dbFilePath, out LiteDatabase db))
        {
            if (db != null && method != null)
            {
                // Insert returns the new document id, and a null id is treated as a failed insert.
                if (db.GetCollection<EPA_Method>(MethodCollectionName).Insert(method) != null)
                {
                    success = true;
                }
                else
                {
                    errInfo = "Filed to insert method: '" + dbFilePath + "'.";
                    Logger?.ERROR(errInfo);
                }
            }
            else if (method == null)
            {
                errInfo = "Cannot insert a NULL method.";
                Logger?.ERROR(errInfo);
            }
        }

        return success;
    }

    protected virtual async Task<bool> InsertNewMethodToNewCreatedDatabaseAsync(
        string dbFilePath, EPA_Method method, int timeoutMilliseconds)
    {
        try
        {
            // The error text is discarded, so the caller gets only the boolean result.
            return await Task.Run(() => InsertNewMethodToNewCreatedDatabase(dbFilePath, method, out string _))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// LiteDB matches the update on the document id, so the method must carry the id it was read
    /// with. For a method whose id is unknown, the file is left unchanged and the method returns
    /// failure.
    /// </summary>
    protected virtual DbOpsReturnValue UpdateMethod(
        string dbUriPath, EPA_Method method, out string errInfo)
    {
        errInfo = string.Empty;

        if (FindOpenedConfigurationDBByFilePath(dbUriPath, out LiteDatabase db))
        {
            if (db != null && method != null)
            {
                bool success = db.GetCollection<EPA_Method>(MethodCollectionName).Update(method);

                if (success)
                {
                    method.SetDataContext(this);
                    Logger?.INFO("Succeeded to update method ID: '" + method.FriendlyAndUniqueName + "'.");

                    return new(true, string.Empty);
                }
                else
                {
                    errInfo = "Failed to update method: '" + dbUriPath + "'.";
                    Logger?.ERROR(errInfo);
                }
            }
            else if (method == null)
            {
                errInfo = "Cannot update a NULL method.";
                Logger?.ERROR(errInfo);
            }
        }

        return new(false, errInfo);
    }

    protected virtual async Task<DbOpsReturnValue> UpdateMethodAsync(
        string dbUriPath, EPA_Method method, int timeoutMilliseconds)
    {
        try
        {
            return await Task.Run(() => UpdateMethod(dbUriPath, method, out string _))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Resolves the configuration path from the unique name and forwards to UpdateMethod. The name
    /// must match a registered file path exactly.
    /// </summary>
    public DbOpsReturnValue UpdateMethodByMethodName(
        string uniqueMethodName, EPA_Method method, out string errInfo)
    {
        return UpdateMethod(GetFilePathOfConfiguration(uniqueMethodName), method, out errInfo);
    }

    public async Task<DbOpsReturnValue> UpdateMethodByMethodNameAsync(
        string uniqueMethodName, EPA_Method method, int timeoutMilliseconds)
    {
        try
        {
            return await Task.Run(() => UpdateMethodByMethodName(uniqueMethodName, method, out var _))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }
    #endregion Method data operations

    #region ETF/ETFX operations
    /// <summary>
    /// Collection in each configuration database that stores the custom ETF/ETFX files, one
    /// document per file with its unique name and its text.
    /// </summary>
    private static string ETF_ETFX_FileCollectionName { get => "ETF_ETFX"; }

    /// <summary>
    /// Created once by InitDataContext with this context. It is then passed to default methods, to
    /// each method returned by GetMethod and to each worksheet cached in normal mode.
    /// </summary>
    private ETF_ETFX_Resources _eTF_ETFX_Resources { get; set; }

    /// <summary>
    /// Returns a clone of the method's sample-type settings. It returns null when the name is
    /// blank, the method cannot be read or the method has no settings. methodName must not be null,
    /// because it is trimmed before the blank check.
    /// </summary>
    public SampleType_ETF_ETFX_Settings GetSampleType_ETF_ETFX_Settings(string methodName)
    {
        methodName = methodName.Trim();

        if (!string.IsNullOrWhiteSpace(methodName))
        {
            var method = GetMethodByMethodName(methodName);
            if (method != null)
            {
                var settings = method.ETF_ETFX_File_Settings_ForSampleTypes;
                if (settings != null)
                {
                    return (SampleType_ETF_ETFX_Settings)settings.Clone();
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Lists the unique file names of the custom ETF/ETFX files in the method's configuration. Any
    /// exception empties the list and is logged with its stack trace.
    /// </summary>
    public List<string> GetCustom_ETF_ETFX_List(string methodName)
    {
        methodName = methodName.Trim();

        List<string> list = [];
        try
        {
            if (!string.IsNullOrWhiteSpace(methodName))
            {
                var db = GetOpenedConfigurationByMethodName(methodName, out var errInfo);

                if (db != null)
                {
                    var fileCollection = db.GetCollection<ETF_ETFX_File>(ETF_ETFX_FileCollectionName);
                    // Count scans the collection once before FindAll reads it again. An empty
                    // collection returns an empty list with no further reads.
                    if (fileCollection != null
                        && fileCollection.Count() > 0)
                    {
                        var fileCollections = fileCollection.FindAll();
                        // Iterate through all the files in the collection
                        if (fileCollections.Any())
                        {
                            foreach (var eftEtfxFile in fileCollections)
                            {
                                list.Add(eftEtfxFile.UniqueFileName);

                                // Entries with a blank name are still listed, but they are also
                                // deleted from the collection while the list is built.
                                if (string.IsNullOrWhiteSpace(eftEtfxFile.UniqueFileName))
                                {
                                    try
                                    {
                                        fileCollection.Delete(eftEtfxFile.Id);
                                    }
                                    catch (Exception ex)
                                    {
                                        DebugTools.HandleException(ex);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            list = [];
            RecordFatalExceptionLog(ex);
        }

        return list;
    }

    public async Task<List<string>> GetCustom_ETF_ETFX_ListAsync(string methodName, int timeoutMilliseconds)
    {
        try
        {
            return await Task.Run(() => GetCustom_ETF_ETFX_List(methodName))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Deletes the temporary folder recursively. Only Dispose calls it, after the handles have been
    /// closed.
    /// </summary>
    private void ClearAllTempFiles()
    {
        if (Directory.Exists(GetPathOfTemporary())) Directory.Delete(GetPathOfTemporary(), true);
    }

    /// <summary>
    /// Copies every custom ETF/ETFX file from one method into another by calling the add operation
    /// for each file, so the add rules apply to the target. A name already in the target, a
    /// reserved name or a blank name stops the copy, and each file's text is trimmed.
    /// </summary>
    public DbOpsReturnValue Copy_CustomETF_ETFX_Files_BetweenMethods(string sourceMethodName, string targetMethodName)
    {
        string errInfo = string.Empty;

        bool success = false;

        sourceMethodName = sourceMethodName.Trim();
        targetMethodName = targetMethodName.Trim();

        Logger?.INFO($"Copying ETF/ETFX files from method: '{sourceMethodName}' " +
            $"to method: '{targetMethodName}'....");

        if (!string.IsNullOrWhiteSpace(sourceMethodName)
            && !string.IsNullOrWhiteSpace(targetMethodName))
        {
            var sourceDb = GetOpenedConfigurationByMethodName(sourceMethodName, out var _);
            var targetDb = GetOpenedConfigurationByMethodName(targetMethodName, out var _);

            if (sourceDb != null && targetDb != null)
            {
                var fileCollectionDB = sourceDb.GetCollection<ETF_ETFX_File>(ETF_ETFX_FileCollectionName);

                if (fileCollectionDB != null)
                {
                    // success is set to true before the loop, so a source with no custom files
                    // counts as a successful copy.
                    success = true;
                    // Iterate through all the files in the collection
                    foreach (ETF_ETFX_File eftEtfxFile in fileCollectionDB.FindAll())
                    {
                        // Once one copy fails, short-circuit evaluation skips every later file.
                        // The target may already hold files copied before the failure.
                        success = success && Add_CustomETF_ETFX_FileByUploadingText(
                                        targetMethodName, eftEtfxFile.UniqueFileName,
                                        eftEtfxFile.TextOfTheFile, out var _).IsSuccess;
                    }
                }
                else
                {
                    errInfo = "ETF/ETFX File collection does not exist.";
                    Logger?.ERROR(errInfo);
                }
            }
            else
            {
                errInfo = $"Unable to find" +
                    $"source method: {sourceMethodName} and target method: {targetMethodName}.";
                Logger?.ERROR(errInfo);
            }
        }

        if (success)
        {
            Logger?.INFO($"Succeeded to copy ETF/ETFX files " +
                $"from method: {sourceMethodName} to method: {targetMethodName}.");

            return new(true, string.Empty);
        }

        errInfo = $"Failed to copy ETF/ETFX files " +
            $"from method: {sourceMethodName} to method: {targetMethodName}." +
            $"\n\n" + $"Please check logs to get more details.";

        Logger?.ERROR(errInfo);

        return new(false, errInfo);
    }

    public async Task<DbOpsReturnValue> Copy_CustomETF_ETFX_Files_BetweenMethodsAsync(
        string sourceMethodName, string targetMethodName, int timeoutMilliseconds)
    {
        try
        {
            return await Task.Run(() => Copy_CustomETF_ETFX_Files_BetweenMethods(sourceMethodName, targetMethodName))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Adds a custom file after four checks, in this order: the method can be read, the name is not
    /// reserved for the method type, the name is not already used, and the name is not blank. All
    /// three arguments are trimmed first, so none of them may be null. Every failure path goes
    /// through Exit, which logs the message and returns it.
    /// </summary>
    public DbOpsReturnValue Add_CustomETF_ETFX_FileByUploadingText(
        string methodName, string fileName, string fileText, out string errInfo)
    {
        errInfo = string.Empty;

        methodName = methodName.Trim();
        fileName = fileName.Trim();
        fileText = fileText.Trim();

        Logger?.INFO($"Adding new file '{fileName}' to method: '{methodName}'....");

        var method = GetMethodByMethodName(methodName);

        if (method != null)
        {
            // Built-in file names are reserved and are refused for add, update and delete.
            if (Types.IsOriginal_EFT_ETFX_File(method.MethodType, fileName))
            {
                errInfo = $"Filename '{fileName.Trim()}' for method '{methodName}' " +
                    $"is reserved for built-in ETF/ETFX files, " +
                    $"it is not allowed to be used for a custom ETF/ETFX file.";

                // goto Exit skips the database lookups. Exit logs errInfo and returns failure.
                goto Exit;
            }

            var db = GetOpenedConfigurationByMethodName(methodName, out var _);

            if (db != null)
            {
                var fileCollection = db.GetCollection<ETF_ETFX_File>(ETF_ETFX_FileCollectionName);

                if (fileCollection != null)
                {
                    // Check that the name of the file does not conflict with any existing files
                    if (!fileCollection.Exists(a => a.UniqueFileName.Equals(fileName)))
                    {
                        // Check that the file name is valid
                        if (!string.IsNullOrWhiteSpace(fileName))
                        {
                            ETF_ETFX_File file = new()
                            {
                                UniqueFileName = fileName,
                                TextOfTheFile = fileText,
                            };

                            try
                            {
                                // Insert assigns the document id. The name index is ensured
                                // afterwards, so the first insert into an empty collection also
                                // creates it.
                                fileCollection.Insert(file);
                                fileCollection.EnsureIndex("UniqueFileName");

                                Logger?.INFO("Succeeded to add ETF/ETFX file '" + fileName + "'.");
                                return new(true, string.Empty);
                            }
                            catch (Exception ex)
                            {
                                errInfo =
                                    $"Failed to add new file '{fileName}'." + $"\n\n" +
                                    $"Information: {ex.Message}";
                            }
                        }
                        else
                        {
                            errInfo = "Cannot add a file with null or whitespace filename.";
                        }
                    }
                    else
                    {
                        errInfo = "The filename '" + fileName +
                            "' already exists. Adding new file cannot be proceeded.";
                    }
                }
            }
            else
            {
                errInfo = "Unable to open database for method: " + methodName + ".";
            }
        }
        else
        {
            errInfo = "Unable to open database for method: " + methodName + ".";
        }

    Exit:
        Logger?.ERROR(errInfo);
        return new(false, errInfo);
    }

    public async Task<DbOpsReturnValue> Add_CustomETF_ETFX_FileByUploadingTextAsync(
        string methodName, string fileName, string fileText, int timeoutMilliseconds)
    {
        try
        {
            return await Task.Run(() => Add_CustomETF_ETFX_FileByUploadingText(methodName, fileName, fileText, out string _))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Replaces the text of a custom file, or adds the file when no file has that name. Reserved
    /// built-in names are refused before any lookup. All arguments are trimmed, so none of them may
    /// be null.
    /// </summary>
    public DbOpsReturnValue Update_CustomETF_ETFX_FileByUpdatingText(string methodName, string fileName, string fileText)
    {
        string errInfo = string.Empty;

        methodName = methodName.Trim();
        fileName = fileName.Trim();
        fileText = fileText.Trim();

        Logger?.INFO($"Updating ETF/ETFX file {fileName} for method: {methodName}....");

        var method = GetMethodByMethodName(methodName);
        if (method != null)
        {
            if (Types.IsOriginal_EFT_ETFX_File(method.MethodType, fileName))
            {
                errInfo =
                    $"Filename '{fileName.Trim()}' for method '{methodName}' " +
                    $"is reserved for built-in ETF/ETFX files, " +
                    $"it is not allowed to be used for a custom ETF/ETFX file.";

                Logger?.ERROR(errInfo);
                goto Exit;
            }

            var db = GetOpenedConfigurationByMethodName(methodName, out var _);
            if (db != null)
            {
                var fileCollection = db.GetCollection<ETF_ETFX_File>(ETF_ETFX_FileCollectionName);
                if (fileCollection != null)
                {
                    // Try to locate the file
                    var query = fileCollection.Find(a => a.UniqueFileName.Equals(fileName));
                    // Updating a name that does not exist adds it instead. If the add fails, the
                    // error falls through to the failure return.
                    if (!query.Any())
                    {
                        // The file does not exist, add it
                        var result = Add_CustomETF_ETFX_FileByUploadingText(methodName, fileName, fileText, out errInfo);
                        if (result.IsSuccess)
                        {
                            return result;
                        }
                    }
                    else
                    {
                        try
                        {
                            // Only the first match is updated. Any other documents with the same
                            // name keep their old text.
                            var file = query.FirstOrDefault();

                            if (file != null)
                            {
                                file.TextOfTheFile = fileText;
                                fileCollection.Update(file);
                            }

                            Logger?.INFO("Succeeded to update ETF/ETFX file '" + fileName + "'.");
                            return new(true, string.Empty);
                        }
                        catch (Exception ex)
                        {
                            errInfo =
                                $"Failed to update file '{fileName}'." + $"\n\n" +
                                $"Information: {ex.Message}";
                        }
                    }
                }
                else
                {
                    errInfo = "File collection does not exist.";
                }
            }
            else
            {
                errInfo = "Unable to open database for method: " + methodName + ".";
            }
        }
        else
        {
            errInfo = "Unable to open database for method: " + methodName + ".";
        }

    Exit:
        Logger?.ERROR(errInfo);
        return new(false, errInfo);
    }

    public async Task<DbOpsReturnValue> Update_CustomETF_ETFX_FileByUpdatingTextAsync(
        string methodName, string fileName, string fileText, int timeoutMilliseconds)
    {
        try
        {
            return await Task.Run(() => Update_CustomETF_ETFX_FileByUpdatingText(methodName, fileName, fileText))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Removes a custom file by name after the reserved-name check, so this method can never delete
    /// a reserved built-in name.
    /// </summary>
    public DbOpsReturnValue Delete_CustomETF_ETFX_File(string methodName, string fileName)
    {
        string errInfo = string.Empty;

        methodName = methodName.Trim();
        fileName = fileName.Trim();

        Logger?.INFO($"Deleting ETF/ETFX file {fileName} for method: {methodName}....");

        var method = GetMethodByMethodName(methodName);
        if (method != null)
        {
            if (Types.IsOriginal_EFT_ETFX_File(method.MethodType, fileName))
            {
                errInfo =
                    $"Filename '{fileName.Trim()}' for method '{methodName}'" +
                    $" is reserved for built-in ETF/ETFX files," +
                    $" it cannot be deleted.";

                goto Exit;
            }

            var db = GetOpenedConfigurationByMethodName(methodName, out var _);

            if (db != null)
            {
                var fileCollection = db.GetCollection<ETF_ETFX_File>(ETF_ETFX_FileCollectionName);

                if (fileCollection != null)
                {
                    try
                    {
                        // Every file with this exact name is deleted. Deleting zero files counts
                        // as a failure.
                        if (fileCollection.DeleteMany(a => a.UniqueFileName.Equals(fileName)) > 0)
                        {
                            Logger?.INFO("Succeeded to delete ETF/ETFX file '" + fileName + "'.");
                            return new(true, string.Empty);
                        }
                        else
                        {
                            errInfo = "Failed to delete ETF/ETFX file '" + fileName + "'.";
                        }
                    }
                    catch (Exception ex)
                    {
                        errInfo =
                            $"Failed to delete ETF/ETFX file '{fileName}' for method: {methodName}." +
                            $"\n\n" + $"Information: {ex.Message}";
                    }
                }
                else
                {
                    errInfo = "ETF/ETFX File collection does not exist.";
                }
            }
            else
            {
                errInfo = "Unable to open database for method: " + methodName;
            }
        }
        else
        {
            errInfo = "Unable to open database for method: " + methodName;
        }

    Exit:

        Logger?.ERROR(errInfo);
        return new(false, errInfo);
    }

    public async Task<DbOpsReturnValue> Delete_CustomETF_ETFX_FileAsync(
        string methodName, string fileName, int timeoutMilliseconds)
    {
        try
        {
            return await Task.Run(() => Delete_CustomETF_ETFX_File(methodName, fileName))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Returns the stored text of a custom file, or an empty string. Blank arguments return an
    /// empty string without a message. An exception also returns an empty string, with errInfo left
    /// empty and the exception logged with its stack trace.
    /// </summary>
    public string GetText_CustomETF_ETFX_File(string methodName, string fileName, out string errInfo)
    {
        errInfo = string.Empty;

        if (string.IsNullOrWhiteSpace(methodName) || string.IsNullOrWhiteSpace(fileName))
        {
            return string.Empty;
        }

        methodName = methodName.Trim();
        fileName = fileName.Trim();

        try
        {
            var db = GetOpenedConfigurationByMethodName(methodName, out var _);

            if (db != null)
            {
                var fileCollection = db.GetCollection<ETF_ETFX_File>(ETF_ETFX_FileCollectionName);

                // The lookup uses the exact trimmed name. If several files match, the first one is
                // used.
                var query = fileCollection.Find(a => a.UniqueFileName.Equals(fileName));

                if (query.Any())
                {
                    var file = query.First();

                    // A stored file with blank text is reported as missing.
                    if (file != null && !string.IsNullOrWhiteSpace(file.TextOfTheFile))
                    {
                        return file.TextOfTheFile;
                    }
                    else
                    {
                        errInfo = $"ETF/ETFX file {fileName} does not exist in method: {methodName}.";
                        Logger?.ERROR(errInfo);
                    }
                }
                else
                {
                    errInfo = $"ETF/ETFX file {fileName} does not exist in method: {methodName}.";
                    Logger?.ERROR(errInfo);
                }
            }
            else
            {
                errInfo = "Unable to open database for method: " + methodName + ".";
                Logger?.ERROR(errInfo);
            }
        }
        catch (Exception ex)
        {
            RecordFatalExceptionLog(ex);
        }

        return string.Empty;
    }

    public async Task<string> GetText_CustomETF_ETFX_FileAsync(string methodName, string fileName, int timeoutMilliseconds)
    {
        try
        {
            return await Task.Run(() => GetText_CustomETF_ETFX_File(methodName, fileName, out var _))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }
    #endregion
    #region Static data

    /// <summary>
    /// Process-wide flag that RegisterCustomTypes reads and sets. Because it is static, a second
    /// context created in the same process skips the mapper setup.
    /// </summary>
    [JsonIgnore]
    private static bool HasCustomTypesRegistered { get; set; } = false;
    #endregion

    #region IO operations
    /// <summary>
    /// Returns the folder under RootSavePath that holds the autocomplete, sample patterns and
    /// reporting units databases. InitDataContext creates it as a folder.
    /// </summary>
    private string GetFilePathOfUserExperience()
    {
        return Path.Combine(RootSavePath, EvteRiaDbContextUtilities.RelativePathOfUserExperience);
    }

    private string GetFilePathOfAutoCompleteFile()
    {
        return Path.Combine(GetFilePathOfUserExperience(),
                            EvteRiaDbContextUtilities.FilenameOfAutoComplete);
    }

    private string GetFilePathOfReportingUnitsFile()
    {
        return Path.Combine(GetFilePathOfUserExperience(),
                            EvteRiaDbContextUtilities.FilenameOfReportingUnit);
    }

    private string GetFilePathOfSamplePatternsFile()
    {
        return Path.Combine(GetFilePathOfUserExperience(),
                            EvteRiaDbContextUtilities.FilenameOSamplePatterns);
    }

    /// <summary>
    /// Both helpers return the worksheets root combined with the method unique name. For a method
    /// M, the folder is RootSavePath, then the worksheets relative path, then M.
    /// </summary>
    private string GetPathOfWorksheets(string methodUniqueName)
    {
        return _GetPathOfWorksheetsOfMethod(methodUniqueName);
    }

    private string _GetPathOfWorksheetsOfMethod(string methodUniqueName)
    {
        return Path.Combine(GetRootPathOfWorksheet(), methodUniqueName);
    }

    private string GetRootPathOfWorksheet()
    {
        return Path.Combine(RootSavePath, EvteRiaDbContextUtilities.RelativePathOfWorksheets);
    }

    /// <summary>
    /// Path.Combine drops earlier segments when a later one is rooted. With a rooted RootSavePath,
    /// the inner path therefore replaces the worksheets root, and the result is the method's
    /// worksheet folder plus the given file name.
    /// </summary>
    private string GetFilePathOfWorksheet(string methodUniqueName, string filenameWithExtensionOfWorksheet)
    {
        return Path.Combine(_GetPathOfWorksheetsOfMethod(GetPathOfWorksheets(methodUniqueName)),
                            filenameWithExtensionOfWorksheet);
    }

    /// <summary>
    /// Appends a dot and the worksheet extension, so the name passed in must not already end with
    /// it.
    /// </summary>
    private static string AddFileExtentensionForWorksheetName(string fileNameWithoutExtension)
    {
        return fileNameWithoutExtension + "." + EvteRiaDbContextUtilities.ExtensionOfWorksheet;
    }

    private string GetPathOfConfigurations()
    {
        return Path.Combine(RootSavePath, EvteRiaDbContextUtilities.RelativePathOfConfigurations);
    }

    /// <summary>
    /// This is the key format of _currentConfigurationDBs: the configurations folder combined with
    /// the unique name, a dot and the configuration extension.
    /// </summary>
    private string GetFilePathOfConfiguration(string uniqueMethodName)
    {
        return GenerateFilePathOfConfiguration(GenerateConfigurationFileName(uniqueMethodName));
    }

    private string GenerateFilePathOfConfiguration(string filenameOfConfiguration)
    {
        return Path.Combine(GetPathOfConfigurations(), filenameOfConfiguration);
    }

    private static string GenerateConfigurationFileName(string uniqueMethodName)
    {
        return uniqueMethodName + "." + EvteRiaDbContextUtilities.ExtensionOfConfiguration;
    }

    /// <summary>
    /// ClearAllTempFiles removes this folder during Dispose.
    /// </summary>
    private string GetPathOfTemporary()
    {
        return Path.Combine(RootSavePath, EvteRiaDbContextUtilities.RelativePathOfTemporary);
    }
    #endregion

    #region IDisposable

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Cleanup runs only when disposing is true. The flag is set in either case, so later calls do
    /// nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                ForceCloseAllDatabases();
                // A temporary folder that was never created is skipped.
                ClearAllTempFiles();
            }

            disposedValue = true;
        }
    }
    #endregion
    #region QC Sigma Limits Control
    /// <summary>
    /// Recomputed on every read. GenerateConnectionString reads it for each connection string, so
    /// every open, create and validity check repeats the resource lookup and both encryption
    /// passes.
    /// </summary>
    private static string DefaultPassword
    {
        get
        {
            // With createIfNotExists and tryParents both true, GetResourceSet falls back through
            // parent cultures to the neutral resources when the current culture has no set of its
            // own.
            var resources = Resources.ResourceManager.GetResourceSet(CultureInfo.CurrentCulture, true, true);
            if (resources != null)
            {
                string pt1 = resources.GetObject("string017", true) as string;
                string pt2 = resources.GetObject("string065", true) as string;
                string pt3 = resources.GetObject("string032", true) as string;
                string pt4 = resources.GetObject("string002", true) as string;
                string pt5 = resources.GetObject("string078", true) as string;
                string pt6 = resources.GetObject("string092", true) as string;
                string pt7 = resources.GetObject("string025", true) as string;
                string pt8 = resources.GetObject("string018", true) as string;
                string pt9 = resources.GetObject("string033", true) as string;
                string pt10 = resources.GetObject("string098", true) as string;
                string pt11 = resources.GetObject("string053", true) as string;
                string pt12 = resources.GetObject("string087", true) as string;
                if (pt1 != null
                    && pt2 != null
                    && pt3 != null
                    && pt4 != null
                    && pt5 != null
                    && pt6 != null
                    && pt7 != null
                    && pt8 != null
                    && pt9 != null
                    && pt10 != null
                    && pt11 != null
                    && pt12 != null)
                {
                    // The database password is derived from twelve resource strings. The string
                    // formed by parts 7 to 12 is the key and parts 4 to 6 form the IV, and each
                    // must decode in UTF-8 to a length AES accepts. Parts 1 to 3 are encrypted
                    // twice with the same key and IV.
                    Aes aes = Aes.Create();
                    // Assigning Key below resets KeySize to the key's own bit length. The
                    // effective key size therefore comes from the UTF-8 byte length of parts 7 to
                    // 12, not from this line.
                    aes.KeySize = 256;
                    // Changing any resource part, its order, the encoding or the number of
                    // encryption passes changes the password. Every existing database file would
                    // then fail to open, and the open paths that delete unopenable files would
                    // remove them.
                    aes.Key = Encoding.UTF8.GetBytes($"{pt7}{pt8}{pt9}{pt10}{pt11}{pt12}");
                    aes.IV = Encoding.UTF8.GetBytes($"{pt4}{pt5}{pt6}");
                    // PKCS7 padding rounds each pass up to the next 16-byte block, and adds a
                    // whole block when the input is already aligned. For example, a 20-byte input
                    // becomes 32 bytes after the first pass and 48 after the second, and 48 bytes
                    // encode to 64 Base64 characters.
                    byte[] encrypted = aes.EncryptCbc(Encoding.UTF8.GetBytes($"{pt1}{pt2}{pt3}"), aes.IV, PaddingMode.PKCS7);
                    encrypted = aes.EncryptCbc(encrypted, aes.IV, PaddingMode.PKCS7);
                    return Convert.ToBase64String(encrypted);
                }
            }

            // If the resource set or any part is missing, the password is empty.
            return string.Empty;
        }
    }

    /// <summary>
    /// Collects QC rows for one sample across the given worksheets. Each worksheet is opened for
    /// validation and skipped unless its primary calibration is valid. A finished row is kept when
    /// its trimmed, lower-cased sample name matches and its end-run time is inside the inclusive
    /// window. Open errors build up in a StringBuilder, and the result counts as a success only if
    /// there were none.
    /// </summary>
    public DbOpsReturnValueGetQCSigmaLimitsControl GetQCSigmaLimitsControlList(
                        string sampleName,
                        ObservableCollection<SyrelorWorksheetIndex> dbUriPathList,
                        DateTimeOffset startDateTime,
                        DateTimeOffset endDateTime)
    {
        var sb = new StringBuilder();
        List<QCSigmaLimitsControlItem> list = [];
        // The comparison key is trimmed and lower-cased with the invariant culture, so " QC1 "
        // matches a row named "qc1". A null sampleName throws here, before the try block.
        string checkingSampleName = sampleName.Trim().ToLowerInvariant();
        bool isAqueousMethod = true;
        try
        {
            // Using each file in a loop
            foreach (var uriPath in dbUriPathList.Select(a => a.WorksheetUri))
            {
                // Worksheets are opened for validation only, so a file that cannot be opened is
                // not deleted here.
                var result = OpenWorksheetInternal(uriPath, out var errInfo, true);
                // A worksheet already cached in normal mode is returned from memory. Its current
                // in-memory rows are used and its handle stays open.
                if (result != null && string.IsNullOrWhiteSpace(errInfo))
                {
                    var worksheet = result.Worksheet;
                    if (worksheet != null)
                    {
                        // if calibration hasn't been calculated for early
                        // worksheet products
                        if (worksheet.PrimarySpeciesCalibrationResult != null
                            && worksheet.PrimarySpeciesCalibrationResult.IsValidCalibrationResult)
                        {
                            // The flag reflects the last contributing worksheet. It stays true
                            // when none contribute.
                            isAqueousMethod = Types.IsAqueousMethod(worksheet.MethodType);

                            foreach (var row in worksheet.FinishedItems
                                .Where(a => a.SampleName.Trim().ToLowerInvariant().Equals(checkingSampleName)
                                && a.EndRunDateTime >= startDateTime
                                && a.EndRunDateTime <= endDateTime))
                            {
                                if (row != null)
                                {
                                    // The concentration column depends on the worksheet's own
                                    // method type. Aqueous worksheets use the ng/L final result,
                                    // and the others use the gross gaseous concentration.
                                    QCSigmaLimitsControlItem item = new(worksheet.SyrelorWorksheetName,
                                                                        row.EndRunDateTime,
                                                                        row.SampleName.Trim(),
                                                                        row.Recovery,
                                                                        (Types.IsAqueousMethod(worksheet.MethodType))
                                                                        ? row.FinalResult_AqueousDefaultNanoGramPerLiter
                                                                        : row.GrossConcentration_Gaseous,
                                                                        row.PeakAreaForPrimarySpeciesMiniVolt
                                                                       );
                                    list.Add(item);
                                }
                            }
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(errInfo))
                {
                    sb.AppendLine(errInfo);
                }
            }
        }
        catch (Exception ex)
        {
            // An exception stops the loop, so later worksheets are not read. The rows collected so
            // far are still returned, together with the error text.
            sb.AppendLine($"An exception occurred while processing the worksheet: {ex.Message}");
        }

        return new(string.IsNullOrWhiteSpace(sb.ToString()), sb.ToString(), list, isAqueousMethod);
    }

    public async Task<DbOpsReturnValueGetQCSigmaLimitsControl>
    GetQCSigmaLimitsControlListAsync(
            string sampleName,
            ObservableCollection<SyrelorWorksheetIndex> dbUriPathList,
            DateTimeOffset startDateTime,
            DateTimeOffset endDateTime,
            int timeoutMilliseconds)
    {
        try
        {
            return await Task.Run(() => GetQCSigmaLimitsControlList(sampleName, dbUriPathList, startDateTime, endDateTime))
                .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Copies the primary calibration and its blank and standard rows out of a worksheet opened for
    /// validation. The result fails with the open error, with an empty message when the file has no
    /// worksheet document, or with a message when the worksheet has no calibration.
    /// </summary>
    public DbOpsReturnValueImportCalibration ImportCalibration(string dbUriPath)
    {
        var ret = OpenWorksheetInternal(dbUriPath, out var error, true);
        if (ret != null && string.IsNullOrWhiteSpace(error))
        {
            var worksheet = ret.Worksheet;
            if (worksheet != null)
            {
                List<SyrelorWorksheetItem> items = [];
                // Items are cloned, so the caller can edit them without touching the worksheet
                // they came from.
                foreach (var item in worksheet.CalibrationBlankAndStandardItems.Where(a => a != null))
                {
                    items.Add((SyrelorWorksheetItem)item.Clone());
                }

                var calibration = worksheet.PrimarySpeciesCalibrationResult;
                if (calibration != null)
                {
                    return new(true, string.Empty, (CalibrationResult)calibration.Clone(), items);
                }
                else
                {
                    error = "The worksheet does not contain calibration data.";
                }
            }
        }

        return new(false, error, null, null);
    }

    public async Task<DbOpsReturnValueImportCalibration> ImportCalibrationAsync(
        string dbUriPath, int timeoutMilliseconds)
    {
        try
        {
            return await Task.Run(() => ImportCalibration(dbUriPath))
                .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }
    #endregion

    #region Data Members

    /// <summary>
    /// Touches only process-wide BsonMapper state, so it needs no instance. InitDataContext calls
    /// it before opening any file.
    /// </summary>
    public static void RegisterCustomTypes()
    {
        // The static flag makes registration happen only once per process, even when several
        // contexts are created.
        if (HasCustomTypesRegistered)
        {
            return;
        }

        HasCustomTypesRegistered = true;
        // These mapper settings are global to the process. Fields and non-public members are
        // stored, and enums are stored as integers, so changing them changes how existing files
        // are read.
        BsonMapper.Global.IncludeNonPublic = true;
        BsonMapper.Global.IncludeFields = true;
        BsonMapper.Global.EnumAsInteger = true;

        // Register custom type for DateTimeOffset
        BsonMapper.Global.RegisterType(
            serialize: (DateTimeOffset obj) =>
            {
                var doc = new BsonDocument();
                // A DateTimeOffset is stored as local ticks plus offset ticks, so the offset
                // round-trips. For example, 10:00+02:00 restores as 10:00+02:00, not as 08:00 UTC.
                doc["DateTime"] = obj.DateTime.Ticks;
                doc["Offset"] = obj.Offset.Ticks;

                return doc;
            },
            deserialize: (BsonValue doc) => new DateTimeOffset(doc["DateTime"].AsInt64, new TimeSpan(doc["Offset"].AsInt64))
            );

        // Register custom type for Version
        BsonMapper.Global.RegisterType(
            serialize: (Version obj) =>
            {
                var doc = new BsonDocument();
                // A Version is stored as its string form, for example "1.2.3", and parsed back
                // with the Version constructor.
                doc["version"] = obj.ToString();

                return doc;
            },
            deserialize: (BsonValue doc) => new Version(doc["version"].AsString)
        );

        BsonMapper.Global.EnumAsInteger = true;
    }
    #endregion

    #region auto complete          
    /// <summary>
    /// Collection in the autocomplete database whose first document is the AutoComplete instance in
    /// use.
    /// </summary>
    private static string AutoCompleteCollectionName { get => "AutoComplete"; }

    /// <summary>
    /// The single handle to the autocomplete file. OpenAutoCompleteDB closes any previous handle
    /// before replacing it, and CloseAllUserExperienceDBs saves the instance and then closes the
    /// handle.
    /// </summary>
    private LiteDatabase AutoCompleteDB { get; set; }

    [JsonIgnore]
    public AutoComplete AutoCompleteInstance
    {
        get
        {
            return _AutoCompleteInstance;
        }
    }

    private AutoComplete _AutoCompleteInstance { get; set; }

    /// <summary>
    /// Falls back to AutoComplete.DefaultEntries while no instance has been loaded.
    /// </summary>
    [JsonIgnore]
    public ObservableCollection<AutoCompleteEntry> AutocompleteEntries
    {
        get
        {
            if (_AutoCompleteInstance != null)
            {
                return _AutoCompleteInstance.AutoCompleteEntries;
            }
            else
            {
                return AutoComplete.DefaultEntries;
            }
        }
    }

    /// <summary>
    /// Changes only the in-memory instance, and does nothing before an instance is loaded.
    /// UpdateAutoComplete writes the change to the file.
    /// </summary>
    public void AddNewAutocompleteEntry(string entry)
    {
        _AutoCompleteInstance?.AddEntry(entry);
    }

    /// <summary>
    /// Returns false when no instance is loaded. Otherwise it returns the instance's own result,
    /// and the change stays in memory until UpdateAutoComplete runs.
    /// </summary>
    public bool DeleteAutocompleteEntry(string entry)
    {
        return _AutoCompleteInstance is not null && _AutoCompleteInstance.DeleteEntry(entry);
    }

    /// <summary>
    /// Creates a handle only when none is held. OpenAutoCompleteDB clears the field first, so a new
    /// handle is made each time through that path. A new file gets a fresh AutoComplete document
    /// before LoadAutoComplete reads the stored one back.
    /// </summary>
    protected LiteDatabase _getAutoCompleteDB(string autocompleteFilePath)
    {
        // The existence check must happen before CreateLiteDatabase, because opening the database
        // creates the file.
        bool newlyCreated = !File.Exists(autocompleteFilePath);

        if (AutoCompleteDB == null)
        {
            // For a file that exists but fails to open, CreateLiteDatabase deletes it and returns
            // null. The field stays null, the insert below is skipped, and LoadAutoComplete does
            // nothing.
            AutoCompleteDB = CreateLiteDatabase(GetSharedConnectionString(autocompleteFilePath), out var errInfo);
        }

        if (newlyCreated && AutoCompleteDB != null)
        {
            try
            {
                // A failure while creating the first document is only logged. LoadAutoComplete
                // still runs below and inserts a document if the collection is empty.
                var tenants = AutoCompleteDB.GetCollection<AutoComplete>(AutoCompleteCollectionName);
                if (tenants != null)
                {
                    _AutoCompleteInstance = new();
                    tenants.Insert(_AutoCompleteInstance);
                }
            }
            catch (Exception ex)
            {
                Logger?.ERROR($"Fatal Error:\n\nInformation: {ex.Message}");
            }
        }

        // This load runs even when a new instance was just inserted. It replaces
        // _AutoCompleteInstance with the stored one.
        LoadAutoComplete(autocompleteFilePath);

        return AutoCompleteDB;
    }

    /// <summary>
    /// Logs when the file is about to be created. Closing the old handle first keeps at most one
    /// autocomplete handle per instance.
    /// </summary>
    protected LiteDatabase OpenAutoCompleteDB(string autocompleteFilePath)
    {
        if (!Path.Exists(autocompleteFilePath))
        {
            Logger?.INFO("Creating DB file '" + autocompleteFilePath + "'...");
        }

        if (AutoCompleteDB != null)
        {
            ForceCloseDatabase(AutoCompleteDB);
            AutoCompleteDB = null;
        }

        AutoCompleteDB = _getAutoCompleteDB(autocompleteFilePath);

        if (AutoCompleteDB == null)
        {
            Logger?.ERROR("Failed to create DB file: " + autocompleteFilePath);
        }

        return AutoCompleteDB;
    }

    /// <summary>
    /// Update matches on the document id, so it writes back the instance that LoadAutoComplete read
    /// or inserted. Nothing is written when the handle or the instance is missing.
    /// </summary>
    public void UpdateAutoComplete()
    {
        if (AutoCompleteDB != null && _AutoCompleteInstance is not null)
        {
            AutoCompleteDB.GetCollection<AutoComplete>(AutoCompleteCollectionName)?.Update(_AutoCompleteInstance);
        }
    }

    public async Task UpdateAutoCompleteAsync(int timeoutMilliseconds)
    {
        try
        {
            await Task.Run(() => UpdateAutoComplete())
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// The path is used only by the recovery branch, which deletes and recreates the file. Normal
    /// loading reads through the current handle.
    /// </summary>
    protected void LoadAutoComplete(string autocompleteFilePath)
    {
        if (AutoCompleteDB != null)
        {
            try
            {
                var tenants = AutoCompleteDB.GetCollection<AutoComplete>(AutoCompleteCollectionName);
                if (tenants != null)
                {
                    var list = tenants.FindAll();

                    if (list.Any())
                    {
                        // If the collection holds several documents, only the first is used.
                        _AutoCompleteInstance = list.First();
                    }
                    else
                    {
                        // An empty collection gets a fresh instance inserted, so the next load
                        // finds a stored document.
                        _AutoCompleteInstance = new();
                        tenants.Insert(_AutoCompleteInstance);
                    }
                }
            }
            catch
            {
                // After a read failure, the autocomplete file is deleted and recreated. This
                // repeats for up to MaxDataBaseErrorRetryCounts failures over the lifetime of this
                // instance, after which the exception is rethrown.
                if (DataBaseErrorRetryCounter < MaxDataBaseErrorRetryCounts)
                {
                    // The counter is never reset, so 30 failures at any time during the instance's
                    // life use up all retries.
                    DataBaseErrorRetryCounter++;

                    ForceCloseDatabase(AutoCompleteDB);
                    AutoCompleteDB = null;

                    // This delete is outside any try block, so if it fails, its exception leaves
                    // the catch block.
                    File.Delete(autocompleteFilePath);

                    // This reopen calls LoadAutoComplete again, so a file that keeps failing
                    // recurses until the counter limit is reached.
                    OpenAutoCompleteDB(autocompleteFilePath);
                }
                else
                {
                    throw;
                }
            }
        }
    }

    /// <summary>
    /// Reloading replaces the in-memory instance with the stored one, so entries added since the
    /// last UpdateAutoComplete are lost.
    /// </summary>
    public async Task ReloadAutoCompleteAsync(int timeoutMilliseconds)
    {
        try
        {
            await Task.Run(() => LoadAutoComplete(GetFilePathOfAutoCompleteFile()))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }
    #endregion

    #region Sample Patterns
    private static string SamplePatternCollectionName { get => "SamplePatterns"; }

    /// <summary>
    /// Handle to the sample patterns file. OpenSamplePatternsDB replaces it and
    /// CloseAllUserExperienceDBs closes it. While it is null, the sample pattern operations that
    /// use the database report that it could not be opened.
    /// </summary>
    private LiteDatabase SamplePattersDB { get; set; }

    /// <summary>
    /// Unlike the other two user-experience files, a new sample patterns file gets no default
    /// document.
    /// </summary>
    protected LiteDatabase OpenSamplePatternsDB(string samplePatternsFilePath)
    {
        if (!Path.Exists(samplePatternsFilePath))
        {
            Logger?.INFO("Creating DB file '" + samplePatternsFilePath + "'...");
        }

        if (SamplePattersDB != null)
        {
            ForceCloseDatabase(SamplePattersDB);
            SamplePattersDB = null;
        }

        SamplePattersDB = _getSamplePatternsDB(samplePatternsFilePath);

        if (SamplePattersDB == null)
        {
            Logger?.ERROR("Failed to create DB file: " + samplePatternsFilePath);
        }

        return SamplePattersDB;
    }

    /// <summary>
    /// Reuses an existing handle. OpenSamplePatternsDB clears the field before calling this, so
    /// that path creates a new handle.
    /// </summary>
    protected LiteDatabase _getSamplePatternsDB(string samplePatternsFilePath)
    {
        if (SamplePattersDB == null)
        {
            SamplePattersDB = CreateLiteDatabase(GetSharedConnectionString(samplePatternsFilePath), out var errInfo);
        }

        return SamplePattersDB;
    }

    /// <summary>
    /// Inserts a pattern whose name is not blank. Names are not checked for duplicates, so two
    /// patterns may share a name and differ only by Id.
    /// </summary>
    public DbOpsReturnValue AddASamplePattern(SamplePattern samplePattern)
    {
        string errInfo = string.Empty;
        if (SamplePattersDB != null && samplePattern != null
            && !string.IsNullOrWhiteSpace(samplePattern.SamplePatternName))
        {
            try
            {
                var samplePatterns = SamplePattersDB.GetCollection<SamplePattern>(SamplePatternCollectionName);
                if (samplePatterns != null)
                {
                    samplePatterns.Insert(samplePattern);
                    // The index is ensured after the insert, so the first insert into an empty
                    // collection also creates the index.
                    samplePatterns.EnsureIndex(a => a.SamplePatternName);

                    Logger?.INFO("Succeeded to add Sample Pattern: '" + samplePattern.SamplePatternName + "'.");
                    return new(true, string.Empty);
                }
                else
                {
                    errInfo = "Failed to open Sample Patterns database.";
                }
            }
            catch (Exception ex)
            {
                errInfo = $"Failed to add Sample Patterns into database.\n\nInformation: {ex.Message}";
            }
        }
        else if (SamplePattersDB == null)
        {
            errInfo = "Failed to open Sample Patterns database.";
        }
        else
        {
            errInfo = $"The unique name of Sample Patterns cannot be null or whitespaces.";
        }

        Logger?.ERROR(errInfo);

        return new(false, errInfo);
    }

    public async Task<DbOpsReturnValue> AddASamplePatternAsync(SamplePattern samplePattern, int timeoutMilliseconds)
    {
        try
        {
            return await Task.Run(() => AddASamplePattern(samplePattern))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Negative ids come from the built-in set. Zero and positive ids are looked up in the database
    /// by Id. A miss, a missing handle or an exception is logged and returns null.
    /// </summary>
    public SamplePattern GetASamplePattern(int samplePatternId)
    {
        if (samplePatternId < 0)
        {
            // Negative ids refer to built-in patterns, which are never looked up in the database.
            return BuiltInSamplePatterns.GetASamplePattern(samplePatternId);
        }

        if (SamplePattersDB != null)
        {
            try
            {
                var samplePatterns = SamplePattersDB.GetCollection<SamplePattern>(SamplePatternCollectionName);
                if (samplePatterns != null)
                {
                    var samplePattern = samplePatterns.FindOne(a => a.Id == samplePatternId);
                    if (samplePattern != null)
                    {
                        return samplePattern;
                    }
                    else
                    {
                        Logger?.ERROR($"Failed to get Sample Pattern Id: {samplePatternId} form database.");
                    }
                }
                else
                {
                    Logger?.ERROR("Failed to open Sample Patterns database.");
                }
            }
            catch (Exception ex)
            {
                Logger?.ERROR($"Failed to get Sample Pattern Id: {samplePatternId} form database." +
                    $"\n\nInformation: {ex.Message}");
            }
        }
        else if (SamplePattersDB == null)
        {
            Logger?.ERROR("Failed to open Sample Patterns database.");
        }
        else
        {
            Logger?.ERROR($"The unique name of Sample Patterns cannot be null or whitespaces.");
        }

        return null;
    }

    public async Task<SamplePattern> GetASamplePatternAsync(int samplePatternId, int timeoutMilliseconds)
    {
        try
        {
            return await Task.Run(() => GetASamplePattern(samplePatternId))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Update matches on the pattern's Id. It therefore fails for a pattern that was never
    /// inserted, including a built-in pattern with a negative Id.
    /// </summary>
    public DbOpsReturnValue UpdateSamplePatterns(SamplePattern samplePattern)
    {
        string errInfo = string.Empty;

        if (SamplePattersDB != null && samplePattern != null)
        {
            try
            {
                var tenants = SamplePattersDB.GetCollection<SamplePattern>(SamplePatternCollectionName);
                if (tenants != null)
                {
                    bool success = tenants.Update(samplePattern);

                    if (success)
                    {
                        return new(true, errInfo);
                    }
                    else
                    {
                        errInfo = $"Failed to update Sample Patterns into database.";
                    }
                }
                else
                {
                    errInfo = "Failed to open Sample Patterns database.";
                }
            }
            catch (Exception ex)
            {
                errInfo = $"Failed to update Sample Patterns into database.\n\nInformation: {ex.Message}";
            }
        }
        else if (SamplePattersDB == null)
        {
            errInfo = "Failed to open Sample Patterns database.";
        }
        else
        {
            errInfo = $"The sample pattern to be updated cannot be null.";
        }

        Logger?.ERROR(errInfo);

        return new(false, errInfo);
    }

    public async Task<DbOpsReturnValue> UpdateSamplePatternsAsync(SamplePattern samplePattern, int timeoutMilliseconds)
    {
        try
        {
            return await Task.Run(() => UpdateSamplePatterns(samplePattern))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Forwards to the overload that takes an Id. The checks here decide only which error message
    /// is reported.
    /// </summary>
    public DbOpsReturnValue DeleteSamplePatterns(SamplePattern samplePattern)
    {
        string errInfo = string.Empty;

        if (SamplePattersDB != null && samplePattern != null)
        {
            return DeleteSamplePatterns(samplePattern.Id);
        }
        else if (SamplePattersDB == null)
        {
            errInfo = "Failed to open Sample Patterns database.";
        }
        else
        {
            errInfo = $"The sample pattern to be deleted cannot be null.";
        }

        Logger?.ERROR(errInfo);

        return new(false, errInfo);
    }

    public async Task<DbOpsReturnValue> DeleteSamplePatternsAsync(SamplePattern samplePattern, int timeoutMilliseconds)
    {
        try
        {
            return await Task.Run(() => DeleteSamplePatterns(samplePattern))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Deletes by document id. An id with no document returns a failure result and does not throw.
    /// </summary>
    public DbOpsReturnValue DeleteSamplePatterns(int samplePatternId)
    {
        string errInfo = string.Empty;

        if (SamplePattersDB != null)
        {
            try
            {
                var tenants = SamplePattersDB.GetCollection<SamplePattern>(SamplePatternCollectionName);
                if (tenants.Delete(samplePatternId))
                {
                    Logger?.INFO($"Succeeded to delete Sample Pattern Id: '{samplePatternId}'.");
                    return new(true, string.Empty);
                }
                else
                {
                    errInfo = $"Failed to delete Sample Pattern Id: '{samplePatternId}'.";
                }
            }
            catch (Exception ex)
            {
                errInfo = $"Failed to delete Sample Pattern Id: '{samplePatternId}'." +
                    $"\n\n" + $"Information: {ex.Message}";
            }
        }
        else
        {
            errInfo = "Failed to open Sample Patterns database.";
        }

        Logger?.ERROR(errInfo);

        return new(false, errInfo);
    }

    public async Task<DbOpsReturnValue> DeleteSamplePatternsAsync(int samplePatternId, int timeoutMilliseconds)
    {
        try
        {
            return await Task.Run(() => DeleteSamplePatterns(samplePatternId))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Built-in patterns are defined in code, not stored in the database, and are filtered by
    /// method type.
    /// </summary>
    public List<IDataContextEvteRia.SamplePatternRecord>
    GetBuiltInListOfSamplePatterns(Types.MethodType methodType)
    {
        return BuiltInSamplePatterns.GetSamplePatternsByMethodType(methodType);
    }

    /// <summary>
    /// Returns the name and Id of each stored pattern, with no filter by method type. Errors are
    /// logged and give an empty list.
    /// </summary>
    public List<IDataContextEvteRia.SamplePatternRecord>
    GetCustomListOfSamplePatterns()
    {
        List<IDataContextEvteRia.SamplePatternRecord> list = [];

        if (SamplePattersDB != null)
        {
            try
            {
                var samplePatterns = SamplePattersDB.GetCollection<SamplePattern>(SamplePatternCollectionName);
                if (samplePatterns != null && samplePatterns.Count() > 0)
                {
                    var valueCollection = samplePatterns.FindAll();
                    foreach (var samplePattern in valueCollection)
                    {
                        list.Add(new(samplePattern.SamplePatternName, samplePattern.Id));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger?.ERROR($"Failed to get Sample Pattern list.\n\nInformation: {ex.Message}");
            }
        }
        else
        {
            Logger?.ERROR("Failed to open Sample Patterns database.");
        }

        return list;
    }

    public async Task<List<IDataContextEvteRia.SamplePatternRecord>>
    GetListOfSamplePatternsAsync(Types.MethodType methodType, int timeoutMilliseconds)
    {
        try
        {
            // methodType is not used. Only custom patterns are returned.
            return await Task.Run(() => GetCustomListOfSamplePatterns())
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }
    #endregion

    #region  ReportingUnitSettings
    /// <summary>
    /// Handle to the reporting units file. OpenReportingUnitDB replaces it and
    /// CloseAllUserExperienceDBs closes it.
    /// </summary>
    private LiteDatabase ReportingUnitDB { get; set; }

    protected LiteDatabase OpenReportingUnitDB(string reportingUnitFilePath)
    {
        // The check happens before opening, which creates the file. Only a new file gets the
        // default settings document.
        bool newlyCreated = !File.Exists(reportingUnitFilePath);

        if (newlyCreated)
        {
            Logger?.INFO("Creating DB file '" + reportingUnitFilePath + "'...");
        }

        if (ReportingUnitDB != null)
        {
            ForceCloseDatabase(ReportingUnitDB);
            ReportingUnitDB = null;
        }

        // For a file that exists but fails to open, CreateLiteDatabase deletes it and returns
        // null. The default document is then written only by a later open, which sees the file as
        // new.
        ReportingUnitDB = CreateLiteDatabase(GetSharedConnectionString(reportingUnitFilePath), out var errInfo);

        if (newlyCreated && ReportingUnitDB != null)
        {
            try
            {
                var table = ReportingUnitDB.GetCollection<ReportingUnitSettings>(ReportingUnitCollectionName);
                if (table != null)
                {
                    ReportingUnitSettings settings = new();
                    // Only a new file receives the default document. An existing file with an
                    // empty collection gets none, and GetReportingUnitSettings then returns
                    // defaults that are not stored.
                    table.Insert(settings);
                }
            }
            catch (Exception ex)
            {
                Logger?.ERROR($"Fatal Error:\n\nInformation: {ex.Message}");
            }
        }

        if (ReportingUnitDB == null)
        {
            Logger?.ERROR("Failed to create DB file: " + reportingUnitFilePath);
        }

        return ReportingUnitDB;
    }

    private static string ReportingUnitCollectionName { get => "ReportingUnits"; }

    /// <summary>
    /// Never returns null. A missing handle, an empty collection or an exception gives a new
    /// default object that is not stored, so UpdateReportingUnitSettings cannot save changes to
    /// that object.
    /// </summary>
    public ReportingUnitSettings GetReportingUnitSettings()
    {
        if (ReportingUnitDB != null)
        {
            try
            {
                var table = ReportingUnitDB.GetCollection<ReportingUnitSettings>(ReportingUnitCollectionName);
                if (table != null)
                {
                    var list = table.FindAll();

                    if (list.Any())
                    {
                        // Only the first settings document is used. An empty collection returns
                        // fresh defaults that are not stored.
                        return list.First();
                    }
                    else
                    {
                        return new();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger?.ERROR($"Failed to get Reporting Unit Settings.\n\nInformation: {ex.Message}");
            }
        }
        else
        {
            Logger?.ERROR("Failed to open Reporting Unit database.");
        }

        return new();
    }

    public async Task<ReportingUnitSettings> GetReportingUnitSettingsAsync(int timeoutMilliseconds)
    {
        try
        {
            return await Task.Run(() => GetReportingUnitSettings())
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Writes the settings by document id. Success requires a stored document with the same id,
    /// such as the one GetReportingUnitSettings returns from a non-empty collection.
    /// </summary>
    public DbOpsReturnValue UpdateReportingUnitSettings(ReportingUnitSettings reportingUnitSettings)
    {
        reportingUnitSettings ??= new();

        string errInfo;

        if (ReportingUnitDB != null)
        {
            try
            {
                var table = ReportingUnitDB.GetCollection<ReportingUnitSettings>(ReportingUnitCollectionName);
                if (table != null)
                {
                    // Update matches on the document id. A new ReportingUnitSettings, including
                    // the one substituted for null, is not in the table, so the update returns
                    // false.
                    if (table.Update(reportingUnitSettings))
                    {
                        return new(true, string.Empty);
                    }

                    errInfo = "Failed to update Reporting Unit Settings into database.";
                }
                else
                {
                    errInfo = "Failed to open Reporting Unit database.";
                }
            }
            catch (Exception ex)
            {
                errInfo = $"Failed to update Reporting Unit Settings into database.\n\nInformation: {ex.Message}";
            }
        }
        else
        {
            errInfo = "Failed to open Reporting Unit database.";
        }

        if (!string.IsNullOrWhiteSpace(errInfo))
        {
            Logger?.ERROR(errInfo);
        }

        return new(string.IsNullOrWhiteSpace(errInfo), errInfo);
    }

    public async Task<DbOpsReturnValue> UpdateReportingUnitSettingsAsync(
        ReportingUnitSettings reportingUnitSettings, int timeoutMilliseconds)
    {
        try
        {
            return await Task.Run(() => UpdateReportingUnitSettings(reportingUnitSettings))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }
    #endregion

    #region SHARED database operations
    /// <summary>
    /// After this call the user-experience handles are null, so sample pattern and reporting unit
    /// operations report failure until the files are opened again.
    /// </summary>
    public void CloseAllUserExperienceDBs()
    {
        // The autocomplete instance is saved before its database is closed, so pending entries are
        // kept.
        UpdateAutoComplete();

        ForceCloseDatabase(AutoCompleteDB);
        AutoCompleteDB = null;

        ForceCloseDatabase(SamplePattersDB);
        SamplePattersDB = null;

        ForceCloseDatabase(ReportingUnitDB);
        ReportingUnitDB = null;
    }

    /// <summary>
    /// Worksheet files use direct connections. LiteDB keeps the data file open through a direct
    /// handle until that handle is disposed, so a worksheet is closed through CloseOpenedWorksheet
    /// before it is reopened.
    /// </summary>
    public static ConnectionString GetDirectConnectionString(string filePath, bool readOnly = false, bool upgrade = true)
    {
        return GenerateConnectionString(filePath, ConnectionType.Direct, readOnly, upgrade);
    }

    public static ConnectionString GetSharedConnectionString(string filePath, bool readOnly = false, bool upgrade = true)
    {
        return GenerateConnectionString(filePath, ConnectionType.Shared, readOnly, upgrade);
    }

    /// <summary>
    /// Each connection string carries DefaultPassword. Upgrade set to true lets LiteDB convert an
    /// older data-file format when it opens the file.
    /// </summary>
    public static ConnectionString GenerateConnectionString(
        string filePath, ConnectionType connectionType, bool readOnly, bool upgrade)
    {
        // A shared connection lets several handles, and other processes, open the same file.
        // Direct connections are used only for worksheets.
        return new()
        {
            Filename = filePath,
            Connection = connectionType,
            Password = DefaultPassword,
            ReadOnly = readOnly,
            Upgrade = upgrade,
        };
    }

    /// <summary>
    /// Constructing a LiteDatabase opens the file, and creates it if it is missing.
    /// </summary>
    protected virtual LiteDatabase NewLiteDatabase(ConnectionString connectionString, out string errInfo)
    {
        errInfo = string.Empty;

        LiteDatabase db = null;
        try
        {
            // Only a LiteException is caught. Other exceptions, such as IO errors, propagate to
            // the caller.
            db = new(connectionString);
        }
        catch (LiteException ex)
        {
            errInfo = ex.Message;
            // db is always null here, because the constructor threw before the assignment.
            db?.Dispose();
            db = null;
        }

        return db;
    }

    /// <summary>
    /// Opens or creates a database and stamps USER_VERSION on success. On a LiteException it logs
    /// the error, deletes the existing file and returns null. The delete is not wrapped in a try,
    /// so an IO failure there propagates.
    /// </summary>
    public virtual LiteDatabase CreateLiteDatabase(ConnectionString connectionString, out string errInfo)
    {
        errInfo = string.Empty;
        LiteDatabase db = NewLiteDatabase(connectionString, out var errInfo2);
        if (db != null)
        {
            InitPragmas(db);
        }
        else
        {
            errInfo = "Failed to create Database: " + connectionString.Filename + ". " + errInfo2;
            Logger?.ERROR(errInfo);

            if (Path.Exists(connectionString.Filename))
            {
                // A file that cannot be opened, for example because of a wrong password or
                // corruption, is deleted here with no retry and no backup.
                File.Delete(connectionString.Filename);
            }

            db = null;
        }

        return db;
    }

    public virtual async Task<LiteDatabase> CreateLiteDatabaseAsync(ConnectionString connectionString, int timeoutMilliseconds)
    {
        try
        {
            // The error text is discarded, so the caller sees only null on failure.
            return await Task.Run(() => CreateLiteDatabase(connectionString, out string _))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    private static void InitPragmas(LiteDatabase db)
    {
        // Every database created or opened through CreateLiteDatabase is stamped with
        // CURRENT_USER_VERSION.
        db?.Pragma("USER_VERSION", CURRENT_USER_VERSION);
    }

    /// <summary>
    /// Opens a database without stamping USER_VERSION. Unlike CreateLiteDatabase, it catches and
    /// logs every exception, and deleting a file that fails to open is optional and wrapped in its
    /// own try.
    /// </summary>
    public virtual LiteDatabase OpenDatabase(
        ConnectionString connectionString, out string errInfo, bool deleteIfFailedToOpen = true)
    {
        errInfo = string.Empty;
        LiteDatabase db = null;

        try
        {
            db = NewLiteDatabase(connectionString, out var errInfo2);
            if (db == null)
            {
                errInfo = $"Failed to open DB file: '{connectionString.Filename}'. {errInfo2}.";
                Logger?.ERROR(errInfo);

                if (Path.Exists(connectionString.Filename) && deleteIfFailedToOpen)
                {
                    try
                    {
                        Logger?.INFO("Deleting invalid configuration file: " + connectionString.Filename + "...");
                        File.Delete(connectionString.Filename);
                    }
                    catch (Exception ex)
                    {
                        errInfo = $"Failed to delete invalid DB file: '{connectionString.Filename}'. {ex.Message}.";
                        Logger?.ERROR(errInfo);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            errInfo =
                $"Failed to open DB file: '{connectionString.Filename}'." +
                $"\n\n" +
                $"Information: {ex.Message}";
            Logger?.ERROR(errInfo);
        }

        return db;
    }

    /// <summary>
    /// deleteIfFailedToOpen is fixed to true here, so a file that fails to open is always deleted.
    /// </summary>
    public virtual async Task<LiteDatabase> OpenDatabaseAsync(ConnectionString connectionString, int timeoutMilliseconds)
    {
        try
        {
            return await Task.Run(() => OpenDatabase(connectionString, out string _, deleteIfFailedToOpen: true))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Accepts null. A failure while disposing is logged with its stack trace and not rethrown, so
    /// callers can go on to remove the entry or delete the file.
    /// </summary>
    protected virtual void ForceCloseDatabase(LiteDatabase db)
    {
        try
        {
            db?.Dispose();
        }
        catch (Exception ex)
        {
            RecordFatalExceptionLog(ex);
        }
    }

    public virtual void ForceCloseAllDatabases()
    {
        // Configurations are closed first, then worksheets, then user-experience files. All
        // handles must be disposed before the temp folder is deleted in Dispose.
        CloseAllConfigurations();
        CloseAllOpenedWorksheets();
        CloseAllUserExperienceDBs();
    }
    #endregion

    #region method version control
    /// <summary>
    /// For example, a path ending in M(02) plus the configuration extension gives M(02).
    /// Path.GetFileNameWithoutExtension returns a string, not null, for any non-blank path, so the
    /// fallback applies only to null or blank input.
    /// </summary>
    public static string
    GetMethodNameFromFilePath(string filePath, Types.MethodType methodType)
    {
        string methodName = null;
        if (!string.IsNullOrWhiteSpace(filePath))
        {
            methodName = Path.GetFileNameWithoutExtension(filePath);
        }

        // A null or blank path falls back to the type's default method name.
        return methodName ?? Types.GetMethodName(methodType);
    }

    /// <summary>
    /// Searches the configurations folder for the first free index, starting at startIndex and
    /// counting up.
    /// </summary>
    public string GetNewUniqueMethodName(
        string originalUniqueMethodName,
        Types.MethodType methodType,
        int startIndex = 1)
    {
        return GetNewUniqueMethodName(
            GetPathOfConfigurations(),
            originalUniqueMethodName,
            methodType,
            startIndex
        );
    }

    public async Task<string> GetNewUniqueMethodNameAsync(
        string originalUniqueMethodName,
        Types.MethodType methodType,
        int startIndex,
        int timeoutMilliseconds)
    {
        try
        {
            return await Task.Run(() => GetNewUniqueMethodName(originalUniqueMethodName, methodType, startIndex))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// The suffix is added to the whole original name, so indexing M(01) again starts from
    /// M(01)(01).
    /// </summary>
    private static string GenerateUniqueCustomMethodName(string originalUniqueMethodName, int startIndex)
    {
        // D2 pads to two digits, so 3 gives "(03)" and 123 gives "(123)".
        return $"{originalUniqueMethodName}({startIndex:D2})";
    }

    private static string GetNewUniqueMethodName(
        string configPath,
        string originalUniqueMethodName,
        Types.MethodType methodType,
        int startIndex = 1)
    {
        // The recursion tries name(01), name(02) and so on until a free file name is found. For
        // example, "M(01)" and "M(02)" existing gives "M(03)".
        if (string.IsNullOrWhiteSpace(configPath))
        {
            throw new ArgumentNullException(nameof(configPath), "Config Path cannot be null when creating a configuration database.");
        }

        if (string.IsNullOrWhiteSpace(originalUniqueMethodName))
        {
            originalUniqueMethodName = Types.GetMethodName(methodType);
        }

        string newUniqueMethodName = GenerateUniqueCustomMethodName(originalUniqueMethodName, startIndex);

        // If the file already exists, try the next index
        if (Path.Exists(Path.Combine(configPath, GenerateConfigurationFileName(newUniqueMethodName))))
        {
            // Each taken index adds one recursive call, so the depth equals the number of
            // consecutive names already in use from startIndex.
            newUniqueMethodName = GetNewUniqueMethodName(configPath, originalUniqueMethodName, methodType, startIndex + 1);
        }

        return newUniqueMethodName;
    }
    #endregion  

    #region worksheet data operations
    /// <summary>
    /// OpenWorksheetInternal reads these seven collections and UpdateWorksheet writes them;
    /// CreateWorksheetInternal also writes five of them. If a name changes, existing worksheet
    /// files no longer show their data in that collection.
    /// </summary>
    private static string WorksheetImportedCalibrationHistoricRecordsCollectionName { get => "worksheetImportedCalibrationHistoricRecords"; }

    private static string WorksheetImportedCalibrationSampleRowsCollectionName { get => "worksheetImportedCalibrationSampleRows"; }

    private static string WorksheetCollectionName { get => "worksheet"; }

    private static string WorksheetItemsCollectionName { get => "worksheetItems"; }

    private static string WorksheetAuditCollectionName { get => "worksheetAudit"; }

    private static string WorksheetFinishedItemsBackupCollectionName { get => "worksheetFinishedItemsBackup"; }

    private static string WorksheetRunningLogsCollectionName { get => "worksheetRunningLogs"; }

    /// <summary>
    /// dbUriPath must not be null, because it is trimmed before the lookup.
    /// </summary>
    public bool IsWorksheetBeingOpened(string dbUriPath)
    {
        // The path is trimmed here, but other map accesses use the path exactly as given.
        return _openedWorksheetDBs.ContainsKey(dbUriPath.Trim());
    }

    public async Task<DbOpsReturnValue> RenameWorksheetAsync(string originalName, string newName, int timeoutMilliseconds)
    {
        try
        {
            return await Task.Run(() => RenameWorksheet(originalName, newName))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Takes full paths and only moves the file. An entry cached in _openedWorksheetDBs under the
    /// old path is left as it is.
    /// </summary>
    public DbOpsReturnValue RenameWorksheet(string originalName, string newName)
    {
        try
        {
            File.Move(originalName, newName);
            return new(true, string.Empty);
        }
        catch (Exception ex)
        {
            return new(false, ex.Message);
        }
    }

    /// <summary>
    /// Deletes the file only. A cached handle for the same path is not closed or removed first.
    /// </summary>
    public DbOpsReturnValue DeleteWorksheet(string dbUriPath)
    {
        try
        {
            File.Delete(dbUriPath);
            return new(true, string.Empty);
        }
        catch (Exception ex)
        {
            return new(false, ex.Message);
        }
    }

    public async Task<DbOpsReturnValue> DeleteWorksheetAsync(string dbUriPath, int timeoutMilliseconds)
    {
        try
        {
            return await Task.Run(() => DeleteWorksheet(dbUriPath))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Copies a worksheet file into a registered method's worksheet folder. The method is checked
    /// only by looking up its registered configuration handle, which is not used for anything else.
    /// The copy is neither opened nor validated.
    /// </summary>
    public DbOpsReturnValueImportWorksheet ImportWorksheet(string sourceDbUriPath, string targetMethodName)
    {
        try
        {
            var method = GetOpenedConfigurationByMethodName(targetMethodName, out var errInfo);
            if (method != null)
            {
                string originalFileNameWithoutExtension = Path.GetFileNameWithoutExtension(sourceDbUriPath);

                // The value built here includes the worksheet extension, and it is what the result
                // reports as the imported file name.
                string fileNameWithoutExt = originalFileNameWithoutExtension + "." + EvteRiaDbContextUtilities.ExtensionOfWorksheet;
                string targetDbFilePath = GetFilePathOfWorksheet(targetMethodName, fileNameWithoutExt);

                bool isRenamed = false;
                if (File.Exists(targetDbFilePath))
                {
                    isRenamed = true;
                    // On a name clash, the imported copy gets a GUID suffix and isRenamed reports
                    // the new file name.
                    fileNameWithoutExt = $"{originalFileNameWithoutExtension}-{Guid.CreateVersion7()}."
                    + $"{EvteRiaDbContextUtilities.ExtensionOfWorksheet}";

                    targetDbFilePath = GetFilePathOfWorksheet(targetMethodName, fileNameWithoutExt);
                }

                // File.Copy does not overwrite, so if the GUID-suffixed name already existed, the
                // copy would throw and end in the catch below.
                File.Copy(sourceDbUriPath, targetDbFilePath);
                // The write time is set to now, so date-filtered worksheet lists include the
                // imported file.
                File.SetLastWriteTime(targetDbFilePath, DateTime.Now);

                return new(true, string.Empty, isRenamed, fileNameWithoutExt);
            }
            else
            {
                return new(false, "Method '" + targetMethodName + "' does not exist.", false, string.Empty);
            }
        }
        catch (Exception ex)
        {
            return new(false, ex.Message, false, string.Empty);
        }
    }

    public async Task<DbOpsReturnValueImportWorksheet> ImportWorksheetAsync(string sourceDbUriPath, string targetMethodName, int timeoutMilliseconds)
    {
        try
        {
            return await Task.Run(() => ImportWorksheet(sourceDbUriPath, targetMethodName))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Only builds the worksheet's path from its name and method. The file is neither checked nor
    /// closed.
    /// </summary>
    public DbOpsReturnValueExportWorksheet ExportWorksheet(string worksheetNameWithoutExtension, string uniqueMethodName)
    {
        return new(true, string.Empty,
                   GetFilePathOfWorksheet(uniqueMethodName,
                                          AddFileExtentensionForWorksheetName(worksheetNameWithoutExtension)));
    }

    public async Task<DbOpsReturnValueExportWorksheet> ExportWorksheetAsync(
        string worksheetNameWithoutExtension, string uniqueMethodName, int timeoutMilliseconds)
    {
        try
        {
            return await Task.Run(() => ExportWorksheet(worksheetNameWithoutExtension, uniqueMethodName))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// This is a snapshot built from the cache. Later opens and closes do not change it.
    /// </summary>
    public ReadOnlyDictionary<string, OpenedWorksheetObject> OpenedWorksheets =>
        _openedWorksheetDBs.ToDictionary(a => a.Key,
                                         a => new OpenedWorksheetObject()
                                         {
                                             WorksheetUriPath = a.Key,
                                             Worksheet = a.Value.Worksheet,
                                             WorksheetNameWithoutExtension = a.Value.Worksheet?.SyrelorWorksheetName ?? string.Empty
                                         }).AsReadOnly();

    /// <summary>
    /// Maps each worksheet file path to its open direct handle and the worksheet loaded from it.
    /// Entries are added by normal-mode opens and removed by CloseOpenedWorksheet or
    /// CloseAllOpenedWorksheets.
    /// </summary>
    [JsonIgnore]
    private ConcurrentDictionary<string, OpenedWorksheetDbAndObjectForLocal> _openedWorksheetDBs { get; } = [];

    /// <summary>
    /// Returns false when the path is already cached. In that case this method does not close the
    /// handle passed in.
    /// </summary>
    private bool TryAddOpenedWorksheet(
                    string dbFilePath, LiteDatabase db, SyrelorWorksheet worksheet)
    {
        OpenedWorksheetDbAndObjectForLocal openedWorksheetDbAndObject = new()
        {
            Database = db,
            Worksheet = worksheet
        };

        return _openedWorksheetDBs.TryAdd(dbFilePath, openedWorksheetDbAndObject);
    }

    private OpenedWorksheetDbAndObjectForLocal _TryGetOpenedWorksheet(string dbFilePath)
    {
        return _openedWorksheetDBs.GetValueOrDefault(dbFilePath);
    }

    /// <summary>
    /// Returns the cached entry, or loads a worksheet and all its child collections from the file.
    /// In normal mode the worksheet is cached with its open handle, given its method name and
    /// attached to this context. In validation mode it is read, the handle is closed, and a failed
    /// open does not delete the file.
    /// </summary>
    private OpenedWorksheetDbAndObjectForLocal
    OpenWorksheetInternal(string dbFilePath, out string errInfo, bool isOpeningForValidatingOnly = false)
    {
        errInfo = string.Empty;

        // A cached entry is returned whatever the validation flag is, and its handle stays open.
        OpenedWorksheetDbAndObjectForLocal openedWorksheetDbAndObject = _TryGetOpenedWorksheet(dbFilePath);

        // An already cached worksheet is returned as is, without reading the file again.
        if (openedWorksheetDbAndObject == null)
        {
            // Worksheets are opened with a direct connection, and the handle stays cached in
            // _openedWorksheetDBs until it is closed.
            var db = OpenDatabase(GetDirectConnectionString(dbFilePath, readOnly: false),
                                  out errInfo, deleteIfFailedToOpen: !isOpeningForValidatingOnly);
            // A null handle ends the call with null and the message from OpenDatabase. In normal
            // mode, OpenDatabase has already deleted that file.
            if (db != null)
            {
                try
                {
                    var worksheetImportedCalibrationSampleRows
                        = db.GetCollection<SyrelorWorksheetItem>(WorksheetImportedCalibrationSampleRowsCollectionName);

                    var worksheetImportedCalibrationHistoricRecords
                        = db.GetCollection<ImportedCalibrationHistoricRecord>(WorksheetImportedCalibrationHistoricRecordsCollectionName);

                    var worksheetCollection
                        = db.GetCollection<SyrelorWorksheet>(WorksheetCollectionName);

                    var worksheetItemsCollection
                        = db.GetCollection<SyrelorWorksheetItem>(WorksheetItemsCollectionName);

                    var worksheetFinishedItemsBackupCollection
                        = db.GetCollection<SyrelorWorksheetItem>(WorksheetFinishedItemsBackupCollectionName);

                    var worksheetAuditCollection
                        = db.GetCollection<SyrelorWorksheetAuditRecord>(WorksheetAuditCollectionName);

                    var worksheetRunningLogRecordCollection
                        = db.GetCollection<SyrelorWorksheetRunningLogRecord>(WorksheetRunningLogsCollectionName);

                    if (worksheetCollection != null
                        && worksheetItemsCollection != null
                        && worksheetFinishedItemsBackupCollection != null
                        && worksheetAuditCollection != null
                        && worksheetRunningLogRecordCollection != null
                        && worksheetImportedCalibrationSampleRows != null)
                    {
                        // Only the first worksheet document is used. A file with no worksheet
                        // document still returns an object whose Worksheet is null.
                        var worksheet = worksheetCollection.FindAll().FirstOrDefault();
                        if (worksheet != null)
                        {
                            // The worksheet name always comes from the file name, not from the
                            // stored document, so a renamed file shows its new name.
                            worksheet.SyrelorWorksheetName = Path.GetFileNameWithoutExtension(dbFilePath);

                            // Each child collection is read in full and passed to the matching
                            // restore method on the worksheet.
                            var sampleRows = worksheetImportedCalibrationSampleRows.FindAll();
                            worksheet.RestoreImportedCalibrationSampleRowsFromDB(sampleRows);

                            var historicRecords = worksheetImportedCalibrationHistoricRecords.FindAll();
                            worksheet.RestoreImportedCalibrationHistoricRecordsFromDB(historicRecords);

                            var items = worksheetItemsCollection.FindAll();
                            worksheet.RestoreWorksheetItemsFromDB(items);

                            var finishedItems = worksheetFinishedItemsBackupCollection.FindAll();
                            worksheet.RestoreFinishedWorksheetItemsBackupFromDB(finishedItems);

                            var auditRecords = worksheetAuditCollection.FindAll();
                            worksheet.RestoreWorksheetAuditFromDB(auditRecords);

                            var runningLogs = worksheetRunningLogRecordCollection.FindAll();
                            worksheet.RestoreWorksheetRunningLogsFromDB(runningLogs);
                        }

                        // A worksheet opened only for validation is neither cached nor attached to
                        // this context, and its database is closed at the end.
                        if (!isOpeningForValidatingOnly && worksheet != null)
                        {
                            // The method name is the last directory of the path. For example,
                            // ".../Worksheets/MethodA/run1.ext" gives "MethodA".
                            var splits = dbFilePath.Replace(Path.GetFileName(dbFilePath), "")
                                                   .Split(Path.DirectorySeparatorChar, StringSplitOptions.RemoveEmptyEntries);

                            // A path with no directory part leaves splits empty. Indexing then
                            // throws, and the catch closes the handle.
                            worksheet.MethodName = splits[^1];

                            // TryAdd fails if another thread cached the same path first. The
                            // returned object still wraps this new db and this worksheet.
                            TryAddOpenedWorksheet(dbFilePath, db, worksheet);

                            worksheet.SetETF_ETFX_Resources(_eTF_ETFX_Resources);
                            worksheet.SetDataContext(this);
                        }

                        // The cached entry from TryAddOpenedWorksheet holds only Database and
                        // Worksheet. The object returned here also sets WorksheetFilePath.
                        openedWorksheetDbAndObject = new()
                        {
                            Database = db,
                            Worksheet = worksheet,
                            WorksheetFilePath = dbFilePath
                        };

                        if (isOpeningForValidatingOnly)
                        {
                            // In validation mode the returned object holds a disposed handle.
                            // Callers read only its Worksheet.
                            ForceCloseDatabase(db);
                        }
                    }
                    else
                    {
                        ForceCloseDatabase(db);

                        errInfo = "Failed to open worksheet '" + dbFilePath + "'.";
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while reading closes the handle, and the method returns null.
                    ForceCloseDatabase(db);

                    errInfo = "Failed to open worksheet '" + dbFilePath + "'." + "\n\nInformation: " + ex.Message;
                    Logger?.ERROR(errInfo);
                }
            }
        }

        return openedWorksheetDbAndObject;
    }

    private async Task<OpenedWorksheetDbAndObjectForLocal> OpenWorksheetInternalAsync(
        string dbUriPath, int timeoutMilliseconds, bool isOpeningForValidatingOnly = false)
    {
        try
        {
            return await Task.Run(() => OpenWorksheetInternal(dbUriPath, out var _, isOpeningForValidatingOnly))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Never returns null. A failed open gives an object with a null Worksheet and empty strings.
    /// </summary>
    public async Task<OpenedWorksheetObject> OpenWorksheetAsync(string dbUriPath,
                                                                int timeoutMilliseconds,
                                                                bool isOpeningForValidatingOnly = false)
    {
        try
        {
            var result = await Task.Run(() => OpenWorksheetInternal(dbUriPath, out var _, isOpeningForValidatingOnly))
                                   .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));

            return new()
            {
                Worksheet = result?.Worksheet,
                WorksheetUriPath = result?.WorksheetFilePath ?? string.Empty,
                WorksheetNameWithoutExtension = result?.Worksheet?.SyrelorWorksheetName ?? string.Empty
            };
        }
        catch
        {
            throw;
        }
    }

    private static object accessLock { get; } = new object();

    [JsonIgnore]
    private static object worksheetUpdateLockObject { get; } = new object();

    /// <summary>
    /// Holds one entry for each UpdateWorksheet call in progress in the process. Only
    /// WaitUntilAllSavingOperationsFinished reads it, and it checks only whether the queue is
    /// empty.
    /// </summary>
    [JsonIgnore]
    private static ConcurrentQueue<string> worksheetUpdateWaitingQueue { get; } = [];

    /// <summary>
    /// This polls until every UpdateWorksheet call, including any still waiting for the save lock,
    /// has left its finally block.
    /// </summary>
    public void WaitUntilAllSavingOperationsFinished()
    {
        // The queue is static, so this also waits for saves started from other instances.
        while (!worksheetUpdateWaitingQueue.IsEmpty)
        {
            // Keeps polling with ThreadingTools.TakeADelay until the queue is empty.
            ThreadingTools.TakeADelay(1);
        }
    }

    /// <summary>
    /// Saves a worksheet and all its child collections in one transaction on the cached handle,
    /// opening the file first if needed. After a commit, the file is closed and reopened so that
    /// the cache holds a fresh handle. Any failure rolls back the transaction or closes the handle.
    /// </summary>
    public DbOpsReturnValue UpdateWorksheet(string dbUriPath, SyrelorWorksheet worksheet, out string errInfo)
    {
        errInfo = string.Empty;

        try
        {
            // The path is queued before the lock is taken. This lets
            // WaitUntilAllSavingOperationsFinished see saves that are still waiting for the lock,
            // not just the one that holds it.
            worksheetUpdateWaitingQueue.Enqueue(dbUriPath);

            // The lock is static, so saves are serialised across every instance of this context in
            // the process, not just within this one.
            lock (worksheetUpdateLockObject)
            {
                bool allOperationSuccess = false;
                bool isClosed = false;

                var openedWorksheet = _TryGetOpenedWorksheet(dbUriPath);
                // A worksheet that is not yet open is opened, and cached, before writing. This
                // method may be called while the worksheet is saving itself.
                if (openedWorksheet == null)
                {
                    // Open/Create the worksheet. 
                    // Because this function might be called by 'SyrelorWorksheet.SaveIfNeeded()'.
                    OpenWorksheetInternal(dbUriPath, out errInfo, isOpeningForValidatingOnly: false);
                    // The map is read again instead of using the return value. A file that opens
                    // but has no worksheet document is returned but not cached, so such a file
                    // fails the check below.
                    openedWorksheet = _TryGetOpenedWorksheet(dbUriPath);
                }

                // A null worksheet argument also ends here with the open-failure message, and the
                // cached handle stays open.
                if (openedWorksheet != null && worksheet != null && openedWorksheet.Database != null)
                {
                    try
                    {
                        // Every collection write below happens inside one transaction. The finally
                        // block rolls it back unless the commit succeeded or the file was already
                        // closed.
                        openedWorksheet.Database.BeginTrans();

                        var worksheetImportedCalibrationSampleRows
                            = openedWorksheet.Database.GetCollection<SyrelorWorksheetItem>(WorksheetImportedCalibrationSampleRowsCollectionName);

                        var worksheetImportedCalibrationHistoricRecords
                            = openedWorksheet.Database.GetCollection<ImportedCalibrationHistoricRecord>(WorksheetImportedCalibrationHistoricRecordsCollectionName);

                        var worksheetCollection
                            = openedWorksheet.Database.GetCollection<SyrelorWorksheet>(WorksheetCollectionName);

                        var worksheetItemsCollection
                            = openedWorksheet.Database.GetCollection<SyrelorWorksheetItem>(WorksheetItemsCollectionName);

                        var worksheetFinishedItemsBackupCollection
                            = openedWorksheet.Database.GetCollection<SyrelorWorksheetItem>(WorksheetFinishedItemsBackupCollectionName);

                        var worksheetAuditCollection
                            = openedWorksheet.Database.GetCollection<SyrelorWorksheetAuditRecord>(WorksheetAuditCollectionName);

                        var worksheetRunningLogRecordCollection
                            = openedWorksheet.Database.GetCollection<SyrelorWorksheetRunningLogRecord>(WorksheetRunningLogsCollectionName);

                        // success stays false when a collection is missing, which leads to the
                        // failure return and a rollback.
                        bool success = false;
                        if (worksheetCollection != null
                            && worksheetItemsCollection != null
                            && worksheetFinishedItemsBackupCollection != null
                            && worksheetAuditCollection != null
                            && worksheetRunningLogRecordCollection != null
                            && worksheetImportedCalibrationSampleRows != null
                            && worksheetImportedCalibrationHistoricRecords != null)
                        {
                            // The worksheet is flagged as saving before any write. The outer
                            // finally clears the flag on every path, including early returns and
                            // exceptions.
                            worksheet.SetToIsSaving();

                            // Update
                            success = worksheetCollection.Update(worksheet);

                            // SyrelorWorksheetItem, worksheetFinishedItemsBackupCollection and worksheetAuditCollection
                            // are managed by DatabaseTableManagedList by their order. They have already been connected
                            // while the worksheet is loading from the database. Therefore, 'Upsert' method directly will
                            // use the corresponding new collection itself. 

                            var pendingDeleteList = worksheet.GetPendingToDeleteUnfinishedAndSavedRows();
                            // Rows the worksheet marked for deletion are removed before the
                            // upsert, and then the pending list is cleared. If the order were
                            // reversed, deleted rows could be written back by the upsert.
                            worksheetItemsCollection.DeleteMany(a => pendingDeleteList.Contains(a.SyrelorWorksheetItemId));
                            worksheet.ClearPendingToDeleteUnfinishedAndSavedRows();

                            // The changes to _PendingToDeleted before Upsert section seem to be saved
                            // without upsert.
                            worksheet.SetSortId();

                            // Upsert inserts new rows and replaces existing ones by id. A row
                            // removed from the list without being marked for deletion therefore
                            // stays in the file.
                            worksheetItemsCollection.Upsert(worksheet.Items);
                            worksheetItemsCollection.EnsureIndex(a => a.SyrelorWorksheetItemId);
                            worksheetItemsCollection.EnsureIndex(a => a.SortId);

                            // Finished-item backups, audit records and running logs are upserted
                            // the same way, each followed by an index on its id.
                            worksheetFinishedItemsBackupCollection.Upsert(worksheet.FinishedWorksheetItemsBackup);
                            worksheetFinishedItemsBackupCollection.EnsureIndex(a => a.SyrelorWorksheetItemId);

                            worksheetAuditCollection.Upsert(worksheet.AuditRecords);
                            worksheetAuditCollection.EnsureIndex(a => a.SyrelorWorksheetAuditRecordId);

                            worksheetRunningLogRecordCollection.Upsert(worksheet.RunningLogs);
                            worksheetRunningLogRecordCollection.EnsureIndex(a => a.SyrelorWorksheetRunningLogRecordId);

                            // Imported calibration history and sample rows have no per-row
                            // identity here. Each save replaces the whole collection with
                            // DeleteAll followed by Insert.
                            worksheetImportedCalibrationHistoricRecords.DeleteAll();
                            worksheetImportedCalibrationHistoricRecords.Insert(worksheet.ImportedCalibrationHistoricRecords);

                            worksheetImportedCalibrationSampleRows.DeleteAll();
                            worksheetImportedCalibrationSampleRows.Insert(worksheet.ImportedCalibrationSampleRows);
                        }

                        // Only the result of the worksheet document update decides the commit. The
                        // outcome of the item, audit and log upserts is not checked.
                        if (success)
                        {
                            openedWorksheet.Database.Commit();
                            allOperationSuccess = true;

                            // After committing, the file is closed and reopened so that a fresh
                            // database handle is cached in the opened-worksheet map for the next
                            // operation.
                            isClosed = CloseOpenedWorksheet(dbUriPath);
                            // If the close fails, the commit stands but the method falls through
                            // to the final failure return.
                            if (isClosed)
                            {
                                // The worksheet has been saved to files. The data context has
                                // already been disposed. We can't change the data context state
                                // at this time. The worksheet needs to be loaded for the next
                                // file operation or closed.
                                var reopenedWorksheet = OpenWorksheetInternal(dbUriPath, out errInfo);
                                // Success needs all three: a committed update, a closed file and a
                                // reopened worksheet. The reopened entry holds a new worksheet
                                // object, while the caller's object is only re-attached to this
                                // context.
                                bool isSavedAndReopened = success && isClosed && reopenedWorksheet != null;

                                if (isSavedAndReopened)
                                {
                                    worksheet.SetDataContext(this);
                                }

                                return new(isSavedAndReopened, errInfo);
                            }
                        }
                        else
                        {
                            // errInfo may still be empty here, because a failed document update
                            // sets no message.
                            return new(false, errInfo);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Closing removes the cache entry, so the next call reopens the file from
                        // disk. Setting isClosed stops the finally block from rolling back on a
                        // disposed handle.
                        CloseOpenedWorksheet(dbUriPath);
                        isClosed = true;

                        errInfo = $"Failed to update worksheet.\n\nInformation: {ex.Message}";
                        Logger?.ERROR(errInfo);
                    }
                    finally
                    {
                        // isClosed is set once the database has been closed, so the rollback
                        // runs only against a still-open database.
                        if (!allOperationSuccess && !isClosed)
                        {
                            openedWorksheet.Database.Rollback();
                        }
                    }
                }
                else
                {
                    // openedWorksheet can be null, only throw an error message, don't call ForceClose().
                    errInfo = "Failed to open database file '" + dbUriPath + "'.";
                    Logger?.ERROR(errInfo);
                }
            }
        }
        finally
        {
            // The queue entry removed may not be the one this call added. Only the count matters
            // to WaitUntilAllSavingOperationsFinished.
            worksheet?.SetIsNotSaving();
            worksheetUpdateWaitingQueue.TryDequeue(out var _);
        }

        // Reached after an exception, after a commit whose close failed, or when the worksheet or
        // its handle was missing. Each of these reports failure.
        return new(false, errInfo);
    }

    public async Task<DbOpsReturnValue> UpdateWorksheetAsync(string dbUriPath, SyrelorWorksheet worksheet, int timeoutMilliseconds)
    {
        try
        {
            return await Task.Run(() => UpdateWorksheet(dbUriPath, worksheet, out var _))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// The handle is disposed before the entry is removed, and stays disposed even if the removal
    /// then fails.
    /// </summary>
    private bool CloseOpenedWorksheet(string dbFilePath)
    {
        if (!string.IsNullOrWhiteSpace(dbFilePath))
        {
            var db = _TryGetOpenedWorksheet(dbFilePath);
            if (db != null)
            {
                ForceCloseDatabase(db.Database);
                // True only if the entry was removed. A path that is not cached, or a blank path,
                // also counts as closed.
                return _openedWorksheetDBs.Remove(dbFilePath, out var _);
            }
        }

        return true;
    }

    public async Task CloseOpenedWorksheetAsync(string dbUriPath, int timeoutMilliseconds)
    {
        try
        {
            // The close result is discarded.
            await Task.Run(() => CloseOpenedWorksheet(dbUriPath))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Disposes every cached handle, then empties the map in a single call.
    /// </summary>
    private void CloseAllOpenedWorksheets()
    {
        foreach (var kvp in _openedWorksheetDBs)
        {
            if (kvp.Value != null)
            {
                ForceCloseDatabase(kvp.Value.Database);
            }
        }

        _openedWorksheetDBs.Clear();
    }

    public async Task CloseAllOpenedWorksheetAsync(int timeoutMilliseconds)
    {
        try
        {
            await Task.Run(() => CloseAllOpenedWorksheets())
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    private string existedFileAddOn { get => "_NewCopy"; }

    /// <summary>
    /// For a requested name run1, the result is run1 if that file is free, otherwise run1_NewCopy,
    /// otherwise run1_NewCopy_ followed by a new GUID, each with the worksheet extension.
    /// </summary>
    private string GetUniqueWorksheetFilePath(
        string worksheetSavePath, string fileNameWithoutExtension)
    {
        // Collisions are resolved first with "_NewCopy" and then with "_NewCopy_<guid>". Version-7
        // GUIDs sort roughly by creation time.
        string worksheetFilePath = Path.Combine(worksheetSavePath, AddFileExtentensionForWorksheetName(fileNameWithoutExtension));

        // If the file already exists, pick another name.
        if (File.Exists(worksheetFilePath))
        {
            worksheetFilePath = Path.Combine(
                worksheetSavePath,
                AddFileExtentensionForWorksheetName(fileNameWithoutExtension + existedFileAddOn));

            if (File.Exists(worksheetFilePath))
            {
                worksheetFilePath = Path.Combine(
                    worksheetSavePath,
                    AddFileExtentensionForWorksheetName($"{fileNameWithoutExtension}{existedFileAddOn}_{Guid.CreateVersion7()}"));
            }
        }

        return worksheetFilePath;
    }

    /// <summary>
    /// Builds a new worksheet from the method's settings and writes it to a new direct database
    /// under a unique file name. It then caches, closes and reopens that file, so the returned
    /// entry is loaded from the file. A null result means the worksheet was not created or could
    /// not be reopened.
    /// </summary>
    private OpenedWorksheetDbAndObjectForLocal CreateWorksheetInternal(
        string methodName, string worksheetNameWithoutExtension,
        string operatorName, string description,
        AutoSampler autoSampler,
        Device26002700 device,
        out string errInfo)
    {
        string sd = GetPathOfWorksheets(methodName);
        errInfo = string.Empty;

        LiteDatabase db = null;

        OpenedWorksheetDbAndObjectForLocal dbAndObject = null;

        // A name ending in the database log suffix is changed so that the worksheet is not taken
        // for a log file and hidden from the listing.
        if (worksheetNameWithoutExtension.EndsWith(EvteRiaDbContextUtilities.SuffixOfLiteDBLogFile))
        {
            // Replace changes every occurrence of the suffix, not just the trailing one. With a
            // suffix S, the name aSbS becomes a_b_.
            worksheetNameWithoutExtension
                = worksheetNameWithoutExtension.Replace(EvteRiaDbContextUtilities.SuffixOfLiteDBLogFile, "_");
        }

        // The unique path is chosen before the method is checked, so it also appears in the
        // method-not-found error.
        string worksheetFilePath = GetUniqueWorksheetFilePath(sd, worksheetNameWithoutExtension);

        var method = GetMethodByMethodName(methodName);

        if (method != null)
        {
            var worksheet = SyrelorWorksheet.Create(
                                method.MethodType, methodName, autoSampler, device,
                                method.ParametersDetectPeak,
                                method.CalibrationSettings,
                                method.SystemFlushSettings,
                                method.Current_QC_SettingsPage,
                                method.Current_QC_SettingsPage,
                                Calculations.DefaultSampleVolumeInMLFor_Aqueous(
                                                 method.MethodType),
                                Calculations.DefaultSampleVolumeInMLFor_Aqueous(method.MethodType),
                                SyrelorWorksheetItem.DefaultSampleMass_Aqueous,
                                SyrelorWorksheetItem.DefaultExternalDilutionFactor,
                                SyrelorWorksheetItem.DefaultDigestVolume,
                                0d,
                                _eTF_ETFX_Resources,
                                this);
            try
            {
                // CreateLiteDatabase creates the file and stamps USER_VERSION. A direct connection
                // is used here, as for the other worksheet files.
                db = CreateLiteDatabase(
                    GetDirectConnectionString(worksheetFilePath), out errInfo);
                if (db != null && worksheet != null)
                {
                    // When GetUniqueWorksheetFilePath added a suffix, this name differs from the
                    // file name until the reopen below takes the name from the file.
                    worksheet.SyrelorWorksheetName = worksheetNameWithoutExtension;

                    if (!string.IsNullOrWhiteSpace(operatorName))
                    {
                        worksheet.Operator = operatorName.Trim();
                    }

                    if (!string.IsNullOrWhiteSpace(description))
                    {
                        worksheet.Description = description.Trim();
                    }

                    var worksheetCollection = db.GetCollection<SyrelorWorksheet>(WorksheetCollectionName);
                    var worksheetItemsCollection = db.GetCollection<SyrelorWorksheetItem>(WorksheetItemsCollectionName);
                    var worksheetFinishedItemsBackupCollection = db.GetCollection<SyrelorWorksheetItem>(WorksheetFinishedItemsBackupCollectionName);
                    var worksheetAuditCollection = db.GetCollection<SyrelorWorksheetAuditRecord>(WorksheetAuditCollectionName);
                    var worksheetRunningLogRecordCollection = db.GetCollection<SyrelorWorksheetRunningLogRecord>(WorksheetRunningLogsCollectionName);

                    if (worksheetCollection != null
                        && worksheetItemsCollection != null
                        && worksheetFinishedItemsBackupCollection != null
                        && worksheetAuditCollection != null
                        && worksheetRunningLogRecordCollection != null)
                    {
                        // Upsert new worksheet to the specified processed data collection
                        worksheetCollection.Upsert(worksheet);
                        worksheetCollection.EnsureIndex(a => a.CreatedDateTime);

                        worksheetItemsCollection.Upsert(worksheet.Items);
                        worksheetItemsCollection.EnsureIndex(a => a.SyrelorWorksheetItemId);
                        worksheetItemsCollection.EnsureIndex(a => a.SortId);

                        worksheetFinishedItemsBackupCollection.Upsert(worksheet.FinishedWorksheetItemsBackup);
                        worksheetFinishedItemsBackupCollection.EnsureIndex(a => a.SyrelorWorksheetItemId);

                        worksheetAuditCollection.Upsert(worksheet.AuditRecords);
                        worksheetAuditCollection.EnsureIndex(a => a.SyrelorWorksheetAuditRecordId);

                        worksheetRunningLogRecordCollection.Upsert(worksheet.RunningLogs);
                        worksheetRunningLogRecordCollection.EnsureIndex(a => a.SyrelorWorksheetRunningLogRecordId);

                        // The new worksheet is registered, closed and reopened, so the cached
                        // handle and object come from the saved file.
                        TryAddOpenedWorksheet(worksheetFilePath, db, worksheet);

                        // Returns true when the entry was removed, which is the case straight
                        // after a successful TryAddOpenedWorksheet.
                        bool successful = CloseOpenedWorksheet(worksheetFilePath);

                        if (successful)
                        {
                            // The worksheet has been saved to files. The data context has
                            // already been disposed. We can't change the data context state
                            // at this time. The worksheet needs to be loaded for the next
                            // file operation or closed.
                            dbAndObject = OpenWorksheetInternal(worksheetFilePath, out errInfo);
                        }

                        // errInfo holds a success message here even when the reopen failed. In
                        // that case the returned object is null.
                        errInfo = "Succeeded to create worksheet '" + worksheetFilePath + "'.";
                        Logger?.INFO(errInfo);
                    }
                    else
                    {
                        errInfo = "Failed to create worksheet '" + worksheetFilePath + "'.";
                        Logger?.INFO(errInfo);

                        CloseOpenedWorksheet(worksheetFilePath);

                        // A worksheet file that was created but is incomplete is deleted.
                        File.Delete(worksheetFilePath);
                    }
                }
                else
                {
                    // When CreateLiteDatabase fails, it has already deleted any file at the path.
                    errInfo = "Failed to create worksheet '" + worksheetFilePath + "'.";
                    Logger?.ERROR(errInfo);
                }
            }
            catch (Exception ex)
            {
                errInfo = "Failed to create worksheet '" + worksheetFilePath + "'" + $" \nInformation: {ex.Message}";
                Logger?.ERROR(errInfo);
            }
        }
        else
        {
            errInfo = $"Failed to create worksheet '{worksheetFilePath}'." + $" Method '{methodName}' does not exist.";
            Logger?.ERROR(errInfo);
        }

        return dbAndObject;
    }

    private async Task<OpenedWorksheetDbAndObjectForLocal> CreateWorksheetInternalAsync(
        string methodName, string worksheetNameWithoutExtension,
        string operatorName, string description,
        AutoSampler autoSampler,
        Device26002700 device,
        int timeoutMilliseconds)
    {
        try
        {
            return await Task.Run(() => CreateWorksheetInternal(
                                            methodName, worksheetNameWithoutExtension,
                                            operatorName, description,
                                            autoSampler, device, out var _))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Never returns null. A failed create gives an object with a null Worksheet and empty strings.
    /// </summary>
    public async Task<OpenedWorksheetObject> CreateWorksheetAsync(
                string methodName, string worksheetNameWithoutExtension,
                string operatorName, string description,
                AutoSampler autoSampler,
                Device26002700 device,
                int timeoutMilliseconds)
    {
        try
        {
            var result = await Task.Run(() => CreateWorksheetInternal(
                                            methodName, worksheetNameWithoutExtension,
                                            operatorName, description,
                                            autoSampler, device, out var _))
                                   .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));

            return new()
            {
                Worksheet = result?.Worksheet,
                WorksheetUriPath = result?.WorksheetFilePath ?? string.Empty,
                WorksheetNameWithoutExtension = result?.Worksheet?.SyrelorWorksheetName ?? string.Empty
            };
        }
        catch
        {
            throw;
        }
    }
    #endregion

    #region Get worksheet list
    /// <summary>
    /// Lists a method's worksheet files whose creation time or last-write time overlaps the window.
    /// Only file-system times are read; the databases are not opened. If the folder is missing, the
    /// error is logged and the list is empty. Any other error is logged and returns the files
    /// gathered so far.
    /// </summary>
    public ObservableCollection<SyrelorWorksheetIndex>
    GetSyrelorWorksheetListByUniqueMethodName(
        string uniqueMethodName,
        string friendlyMethodName,
        DateTimeOffset startCreatedDateTime,
        DateTimeOffset endModifiedDateTime)
    {
        ObservableCollection<SyrelorWorksheetIndex> list = [];

        string pathOfWorksheetsOfMethod = GetPathOfWorksheets(uniqueMethodName);

        try
        {
            // Directory.GetCreationTime and GetLastWriteTime also work on files. Each local
            // DateTime they return converts to a DateTimeOffset with the local offset.
            var allFiles = Directory.GetFiles(pathOfWorksheetsOfMethod, "*." + EvteRiaDbContextUtilities.ExtensionOfWorksheet);

            // Using each file in a loop
            foreach (var file in allFiles)
            {
                // The database log file should not be listed. The system might
                // have failed to delete them because some worksheets are being
                // opened.
                if (!file.EndsWith(EvteRiaDbContextUtilities.EndOfDatabaseLogFile))
                {
                    //time of file creation
                    DateTimeOffset createdDateTime = (DateTimeOffset)Directory.GetCreationTime(file);
                    //time of last modification
                    DateTimeOffset lastModifiedDateTime = (DateTimeOffset)Directory.GetLastWriteTime(file);

                    // A file is kept if either its creation or its modification time is inside the
                    // window. For example, a file created before the start but modified within the
                    // range is listed.
                    if (createdDateTime >= startCreatedDateTime || lastModifiedDateTime >= startCreatedDateTime)
                    {
                        // For example, a file created before the window and last written after it
                        // passes the first test by its write time and the second by its creation
                        // time, so it is listed.
                        if (lastModifiedDateTime <= endModifiedDateTime || createdDateTime <= endModifiedDateTime)
                        {
                            list.Add(new()
                            {
                                WorksheetUri = file,
                                UpdatedDate = lastModifiedDateTime,
                                CreatedDate = createdDateTime,
                                MethodUniqueName = uniqueMethodName,
                                MethodFriendlyName = friendlyMethodName
                            });
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Logger?.ERROR("File Access Errors:\n\n" + $"Information: {ex.Message}");
        }

        return list;
    }

    public Task<ObservableCollection<SyrelorWorksheetIndex>>
    GetSyrelorWorksheetListByUniqueMethodNameAsync(
        string uniqueMethodName,
        string friendlyMethodName,
        DateTimeOffset startCreatedDateTime,
        DateTimeOffset endModifiedDateTime,
        int timeoutMilliseconds)
    {
        try
        {
            // Any exceptions surface from the returned task, not from this try block, because the
            // task is returned without being awaited.
            return Task.Run(() => GetSyrelorWorksheetListByUniqueMethodName(
                                      uniqueMethodName,
                                      friendlyMethodName,
                                      startCreatedDateTime,
                                      endModifiedDateTime))
                       .WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }
        catch
        {
            throw;
        }
    }
    #endregion
}
