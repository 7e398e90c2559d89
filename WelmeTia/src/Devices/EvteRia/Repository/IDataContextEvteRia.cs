using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;
using WelmeTia.Data.DataOps;
using WelmeTia.Devices.AS;
using WelmeTia.Devices.EvteRia.Worksheet;

namespace WelmeTia.Devices.EvteRia.Repository;

/// <summary>
/// Operations on method configurations, worksheets, autocomplete entries, sample patterns,
/// reporting units, custom ETF/ETFX files and calibration. The Async variants take a timeout in
/// milliseconds.
/// </summary>
[SupportedOSPlatform("windows")]
public interface IDataContextEvteRia
{
    #region Configuration
    #region "Create New Method"
    /// <summary>
    /// Create a new *.evteria database file for the new method.
    /// Typically, the best practice is to call <see cref="IDataContextEvteRia.GetNewUniqueMethodNameAsync(string, Types.MethodType, int, int)"/> first, and then use the returned name to call <see cref="IDataContextEvteRia.CreateConfigurationAsync(Types.MethodType, EPA_Method, int)"/>
    /// </summary>
    /// <remarks>
    /// IMPORTANT:
    /// (1) NLog.Logger.Info or NLog.Logger.Error messages will be written into the user experience database *.tekul file.
    /// (2) NLog.Logger.Warn and above levels of messages will open a window to show the info (within <see cref="NLogLoggerExtensionMethods"/>)
    /// </remarks>
    Task<DbOpsReturnValue> CreateConfigurationAsync(Types.MethodType methodType, EPA_Method method, int timeoutMilliseconds);
    #endregion

    #region "Get Method List"
    /// <summary>
    /// Gets a dictionary of SyrelorEpaMethod objects by their Unique Method Name.
    /// Note this method is not performed asynchronously, the calling thread will be blocked until the function is returned.
    /// </summary>
    /// <returns>
    /// A System.Collections.ObjectModel.ReadOnlyDictionary&lt;System.String,WelmeTia.Devices.EvteRia.Repository.EPA_Method/&gt; containing SyrelorEpaMethod objects by their Unique Method Name.
    /// </returns>
    System.Collections.ObjectModel.ReadOnlyDictionary<string, EPA_Method> GetAllMethods();
    /// <summary>
    /// Gets a dictionary of SyrelorEpaMethod objects by their Unique Method Name.
    /// Note this method is performed asynchronously, the calling thread will be alive until the function is returned.
    /// </summary>
    /// <returns>
    /// A System.Collections.ObjectModel.ReadOnlyDictionary&lt;System.String,WelmeTia.Devices.EvteRia.Repository.EPA_Method/&gt; containing SyrelorEpaMethod objects by their Unique Method Name.
    /// </returns>
    Task<System.Collections.ObjectModel.ReadOnlyDictionary<string, EPA_Method>> GetAllMethodsAsync(int timeoutMilliseconds);
    #endregion

    #region "Get a Method"
    /// <summary>
    /// Gets a SyrelorEpaMethod object by Unique MethodName.
    /// Note this method is not performed asynchronously, the calling thread will be blocked until the function is returned.
    /// </summary>
    [return: MaybeNull]
    EPA_Method GetMethodByMethodName(string uniqueMethodName);
    /// <summary>
    /// Gets a SyrelorEpaMethod object by Unique MethodName.
    /// Note this method is performed asynchronously, the calling thread will be alive until the function is returned.
    /// </summary>
    Task<EPA_Method?> GetMethodByMethodNameAsync(string uniqueMethodName, int timeoutMilliseconds);
    #endregion

    #region "Update a Method"
    /// <summary>
    /// Updates an existing SyrelorEpaMethod object by Unique Method Name.
    /// Note this method is not performed asynchronously, the calling thread will be blocked until the function is returned.
    /// </summary>
    DbOpsReturnValue UpdateMethodByMethodName(string uniqueMethodName, EPA_Method method, out string errInfo);
    /// <summary>
    /// Updates an existing SyrelorEpaMethod object by Unique Method Name.
    /// Note this method is performed asynchronously, the calling thread will be alive until the function is returned.
    /// </summary>
    Task<DbOpsReturnValue> UpdateMethodByMethodNameAsync(string uniqueMethodName, EPA_Method method, int timeoutMilliseconds);
    #endregion

    #region "Import a Method from an External *.evteria"
    /// <summary>
    /// Imports a method from an external evteria file.
    /// Note this method is not performed asynchronously, the calling thread will be blocked until the function is returned.
    /// </summary>
    /// <returns>
    /// WelmeTia.Devices.EvteRia.Repository.DbOpsReturnValueImportMethod indicating success or error.
    /// </returns>
    DbOpsReturnValueImportMethod ImportMethod(string sourceDbUriPath);
    /// <summary>
    /// Imports a method from an external evteria file.
    /// Note this method is performed asynchronously, the calling thread will be alive until the function is returned.
    /// </summary>
    /// <returns>
    /// WelmeTia.Devices.EvteRia.Repository.DbOpsReturnValueImportMethod indicating success or error.
    /// </returns>
    /// <remarks>
    /// IMPORTANT: the same sample pattern in the imported method will not be imported. We relay on the sample pattern already existing (and has the same definition).<br></br> (Since these the sample patterns are built-in ones?)
    /// </remarks>
    Task<DbOpsReturnValueImportMethod> ImportMethodAsync(string sourceDbUriPath, int timeoutMilliseconds);
    #endregion

    #region "Export a Method to an External *.evteria"
    /// <summary>
    /// Exports the database for a given method name. (Note this method is not performed asynchronously, the calling thread will be blocked until the function is returned.)
    /// </summary>
    /// <param name="uniqueMethodName">The name of the method to export.</param>
    DbOpsReturnValueExportMethod ExportMethod(string uniqueMethodName);
    /// <summary>
    /// Exports the database for a given method name. (Note this method is performed asynchronously, the calling thread will be alive until the function is returned.)
    /// </summary>
    /// <param name="uniqueMethodName">The name of the method to export.</param>
    Task<DbOpsReturnValueExportMethod> ExportMethodAsync(string uniqueMethodName, int timeoutMilliseconds);
    #endregion

    #region "Others"
    /// <summary>
    /// Gets a unique method name based on the original name and the method type.
    /// If a method with the same unique name already exists, it will attempt to create a new unique name by appending a suffix. (the fiendly name is the key, and the unique method name is the name of .tellsdb file actually stored, which is: ("EPAMethodName_with_suffix_" + MethodTypeXChar + ".evteria"))
    /// For example, if the original name is "TestMethod" and the method type is INSTRUMENT_TEST, the unique name might be "TestMethod_with_suffix_T.evteria" if there is already a method named "TestMethod_with_suffix_T.evteria"
    /// </summary>
    /// <param name="originalUniqueMethodName">The original name of the method.</param>
    /// <param name="methodType">The type of the method.</param>
    /// <returns>A unique method name.</returns>
    string GetNewUniqueMethodName(string originalUniqueMethodName, Types.MethodType methodType, int startIndex = 1);
    /// <summary>
    /// Gets a unique method name based on the original name and the method type.
    /// If a method with the same unique name already exists, it will attempt to create a new unique name by appending a suffix. (the fiendly name is the key, and the unique method name is the name of .tellsdb file actually stored, which is: ("EPAMethodName_with_suffix_" + MethodTypeXChar + ".evteria"))
    /// For example, if the original name is "TestMethod" and the method type is INSTRUMENT_TEST, the unique name might be "TestMethod_with_suffix_T.evteria" if there is already a method named "TestMethod_with_suffix_T.evteria"
    /// </summary>
    /// <param name="originalUniqueMethodName">The original name of the method.</param>
    /// <param name="methodType">The type of the method.</param>
    /// <returns>A unique method name.</returns>
    Task<string> GetNewUniqueMethodNameAsync(string originalUniqueMethodName, Types.MethodType methodType, int startIndex, int timeoutMilliseconds);
    #endregion

    #region "Worksheet Files Operations For Copy/Paste"
    /// <summary>
    /// Move the worksheet files from one method to another.
    /// Note this method is not performed asynchronously, the calling thread will be blocked until the function is returned.
    /// </summary>
    DbOpsReturnValue MoveWorksheetsFilesOfMethod(string sourceMethodUniqueName, string targetMethodUniqueName);
    /// <summary>
    /// Move the worksheet files from one method to another.
    /// Note this method is performed asynchronously, the calling thread will be alive until the function is returned.
    /// </summary>
    Task<DbOpsReturnValue> MoveWorksheetsFilesOfMethodAsync(string sourceMethodUniqueName, string targetMethodUniqueName, int timeoutMilliseconds);
    #endregion

    #region "Delete a Method"
    /// <summary>
    /// Attempt to delete a method.
    /// </summary>
    DbOpsReturnValue DeleteConfigurationDb(string methodUniqueName);
    /// <summary>
    /// Attempt to delete a method.
    /// </summary>
    Task<DbOpsReturnValue> DeleteConfigurationDbAsync(string methodUniqueName, int timeoutMilliseconds);
    #endregion
    #endregion












    #region Worksheet
    #region "Worksheet is opened or not"
    /// <summary>
    /// Determines whether a worksheet is currently being opened based on the provided database URI path.
    /// </summary>
    /// <param name="dbUriPath">The URI path of the database file.</param>
    /// <returns>True if the worksheet is being opened; otherwise, false.</returns>
    bool IsWorksheetBeingOpened(string dbUriPath);
    #endregion

    #region "List of currently opened worksheets"
    /// <summary>
    /// Gets the list of opened worksheets, indexed by dbUriPath.
    /// 
    /// Note: if worksheet is opened only for validating purpose, the isValidatingOnly will be true, and this worksheet will not be contained in the list of WorksheetObjects.OpenedWorksheets
    /// </summary>
    System.Collections.ObjectModel.ReadOnlyDictionary<string, OpenedWorksheetObject> OpenedWorksheets { get; }
    #endregion

    #region "Open a Worksheet"
    /// <summary>
    /// Performs asynchronous operation to open a worksheet.
    /// 
    /// When this worksheet is opened, an entry of type OpenedWorksheetObject representing this worksheet will be created and stored in .... .OpenedWorksheets .
    /// 
    /// Note: if worksheet is opened only for validating purpose, the isValidatingOnly will be true, and this worksheet will not be contained in the list of ... .OpenedWorksheets
    /// </summary>
    /// <param name="isOpeningForValidatingOnly">Specifies whether the worksheet is being opened for validating purpose.</param>
    /// <returns>Returns the DataContextWorksheetBase<SyrelorWorksheet> instance if the worksheet is not already open, 
    /// or null if there is an error opening the worksheet.</returns>
    Task<OpenedWorksheetObject?> OpenWorksheetAsync(string dbUriPath, int timeoutMilliseconds, bool isOpeningForValidatingOnly = false);
    #endregion

    #region "Update a Worksheet"
    /// <summary>
    /// Updates the provided worksheet by its dbUriPath.
    /// Note this method is not performed asynchronously, the calling thread will be blocked until the function is returned.
    /// </summary>
    DbOpsReturnValue UpdateWorksheet(string dbUriPath, SyrelorWorksheet worksheet, out string errInfo);
    /// <summary>
    /// Updates the provided worksheet by its name.
    /// Note this method is performed asynchronously, the calling thread will be alive until the function is returned.
    /// </summary>
    Task<DbOpsReturnValue> UpdateWorksheetAsync(string dbUriPath, SyrelorWorksheet worksheet, int timeoutMilliseconds);
    #endregion

    #region Close a Worksheet
    /// <summary>
    /// Closes a specific opened worksheet.
    /// </summary>
    Task CloseOpenedWorksheetAsync(string dbUriPath, int timeoutMilliseconds);
    /// <summary>
    /// Closes all opened worksheets.
    /// </summary>
    Task CloseAllOpenedWorksheetAsync(int timeoutMilliseconds);
    #endregion

    #region "Create a Worksheet"
    /// <summary>
    /// Creates a tellsDb file.
    /// Then create a WorksheetObject and stored into OpenedWorksheets this instance.
    /// Then the worksheet object is returned.
    /// </summary>
    Task<OpenedWorksheetObject> CreateWorksheetAsync(string methodName, string worksheetNameWithoutExtension, string operatorName, string description, AutoSampler? autoSampler, Device26002700 device, int timeoutMilliseconds);
    #endregion

    #region "Get Worksheet List"
    /// <summary>
    /// Gets a list of SyrelorWorksheetIndex objects by unique method name and within the startCreatedDateTime..endModifiedDateTime
    /// </summary>
    System.Collections.ObjectModel.ObservableCollection<SyrelorWorksheetIndex> GetSyrelorWorksheetListByUniqueMethodName(string uniqueMethodName, string friendlyMethodName, DateTimeOffset startCreatedDateTime, DateTimeOffset endModifiedDateTime);
    /// <summary>
    /// Gets a list of SyrelorWorksheetIndex objects by unique method name and within the startCreatedDateTime..endModifiedDateTime
    /// </summary>
    Task<System.Collections.ObjectModel.ObservableCollection<SyrelorWorksheetIndex>> GetSyrelorWorksheetListByUniqueMethodNameAsync(string uniqueMethodName, string friendlyMethodName, DateTimeOffset startCreatedDateTime, DateTimeOffset endModifiedDateTime, int timeoutMilliseconds);
    #endregion

    #region "Import an External *.tekul Worksheet"
    /// <summary>
    /// Imports a worksheet from an external tekul file into a target method's database.
    /// </summary>
    /// <param name="sourceDbUriPath">The URI path of the source database to import from.</param>
    /// <param name="targetMethodName">The name of the target method where the worksheet will be imported.</param>
    /// <returns>Returns a DbOpsReturnValueImportWorksheet indicating success or failure.</returns>
    DbOpsReturnValueImportWorksheet ImportWorksheet(string sourceDbUriPath, string targetMethodName);
    /// <summary>
    /// Imports a worksheet from an external tekul file into a target method's database.
    /// </summary>
    /// <param name="sourceDbUriPath">The URI path of the source database to import from.</param>
    /// <param name="targetMethodName">The name of the target method where the worksheet will be imported.</param>
    /// <returns>Returns a DbOpsReturnValueImportWorksheet indicating success or failure.</returns>
    /// <remarks>
    /// IMPORTANT: the same sample pattern in the imported method will not be imported. We relay on the sample pattern already existing (and has the same definition).<br></br> (Since these the sample patterns are built-in ones?)
    /// </remarks>
    Task<DbOpsReturnValueImportWorksheet> ImportWorksheetAsync(string sourceDbUriPath, string targetMethodName, int timeoutMilliseconds);
    #endregion

    #region Export a Worksheet to an External tekul File
    /// <summary>
    /// Exports a worksheet to the specified file.
    /// </summary>
    /// <param name="worksheetNameWithoutExtension">The db name of the worksheet to export (without extension).</param>
    DbOpsReturnValueExportWorksheet ExportWorksheet(string worksheetNameWithoutExtension, string uniqueMethodName);
    /// <summary>
    /// Exports a worksheet to the specified file.
    /// </summary>
    /// <param name="worksheetNameWithoutExtension">The db name of the worksheet to export (without extension).</param>
    Task<DbOpsReturnValueExportWorksheet> ExportWorksheetAsync(string worksheetNameWithoutExtension, string uniqueMethodName, int timeoutMilliseconds);
    #endregion

    #region "Rename a Worksheet"
    /// <summary>
    /// Renames a worksheet.
    /// Note this method is not performed asynchronously, the calling thread will be blocked until the function is returned.
    /// </summary>
    DbOpsReturnValue RenameWorksheet(string originalName, string newName);
    /// <summary>
    /// Renames a worksheet.
    /// Note this method is performed asynchronously, the calling thread will be alive until the function is returned.
    /// </summary>
    Task<DbOpsReturnValue> RenameWorksheetAsync(string originalName, string newName, int timeoutMilliseconds);
    #endregion

    #region "Delete a Worksheet"
    /// <summary>
    /// Attempts to delete a worksheet.
    /// </summary>
    /// <param name="dbUriPath">The database URI path of the worksheet to be deleted.</param>
    DbOpsReturnValue DeleteWorksheet(string dbUriPath);
    /// <summary>
    /// Attempts to delete a worksheet.
    /// </summary>
    /// <param name="dbUriPath">The database URI path of the worksheet to be deleted.</param>
    Task<DbOpsReturnValue> DeleteWorksheetAsync(string dbUriPath, int timeoutMilliseconds);
    #endregion
    #endregion


















    #region AutoComplete (@ Worksheet Data Comment Tokens @)
    #region "Properties"
    /// <summary>
    /// A filtered collection of AutoCompleteEntry objects that have been marked as autocomplete.
    /// </summary>
    AutoComplete AutoCompleteInstance { get; }
    /// <summary>
    /// A collection of objects that have been loaded from the configuration database.
    /// </summary>
    System.Collections.ObjectModel.ObservableCollection<AutoCompleteEntry> AutocompleteEntries { get; }
    #endregion

    #region "Add/Update/Delete AutoComplete Entry"
    /// <summary>
    /// Adds a new AutoComplete entry to the collection of autocomplete entries.
    /// The caller has to call UpdateAutoCompleteAsync(int timeoutMilliseconds) to persist it into the db.
    /// </summary>
    /// <param name="entry">The value of the autocomplete entry to add.</param>
    void AddNewAutocompleteEntry(string entry);
    /// <summary>
    /// Deletes an autocomplete entry from the AutocompleteEntries collection.
    /// The caller has to call UpdateAutoCompleteAsync(int timeoutMilliseconds) to persist it into the db.
    /// </summary>
    /// <param name="entry">The name of the entry to be deleted.</param>
    /// <returns>Returns true if the entry exists thus removed; otherwise, false.</returns>
    bool DeleteAutocompleteEntry(string entry);
    /// <summary>
    /// Saves dirty auto-complete entries.
    /// Note this method is not performed asynchronously, the calling thread will be blocked until the function is returned.
    /// </summary>
    void UpdateAutoComplete();
    /// <summary>
    /// Asynchronously saves dirty auto-complete entries.
    /// Note this method is performed asynchronously, the calling thread will be alive until the function is returned.
    /// </summary>
    Task UpdateAutoCompleteAsync(int timeoutMilliseconds);
    #endregion

    #region "Reload AutoComplete Entries"
    /// <summary>
    /// Asynchronously loads autocomplete entries from the configuration database.
    /// Note this method is performed asynchronously, the calling thread will be alive until the function is returned.
    /// </summary>
    Task ReloadAutoCompleteAsync(int timeoutMilliseconds);
    #endregion
    #endregion

    #region Sample Pattern
    #region "Add/Update/Delete"
    /// <summary>
    /// Adds a new sample pattern by uploading. It will be stored in the user experience database along with the method.
    /// </summary>
    DbOpsReturnValue AddASamplePattern(SamplePattern samplePattern);
    /// <summary>
    /// Adds a new sample pattern by uploading. It will be stored in the user experience database along with the method.
    /// </summary>
    Task<DbOpsReturnValue> AddASamplePatternAsync(SamplePattern samplePattern, int timeoutMilliseconds);
    #endregion

    #region "Get Sample Pattern"
    /// <remarks>
    /// This method will not load DefaultSamplePattern.
    /// </remarks>
    SamplePattern GetASamplePattern(int samplePatternId);
    /// <remarks>
    /// This method will not load DefaultSamplePattern.
    /// </remarks>
    Task<SamplePattern> GetASamplePatternAsync(int samplePatternId, int timeoutMilliseconds);
    #endregion

    /// <summary>
    /// Updates a stored sample pattern. The result reports success or failure.
    /// </summary>
    DbOpsReturnValue UpdateSamplePatterns(SamplePattern samplePattern);
    /// <summary>
    /// Asynchronous form of UpdateSamplePatterns, bounded by timeoutMilliseconds.
    /// </summary>
    Task<DbOpsReturnValue> UpdateSamplePatternsAsync(SamplePattern samplePattern, int timeoutMilliseconds);

    #region "Delete Samples Pattern"
    /// <summary>
    /// Deletes by passing the pattern object. The overload below deletes by id.
    /// </summary>
    DbOpsReturnValue DeleteSamplePatterns(SamplePattern samplePattern);
    /// <summary>
    /// Deletes by sample pattern id.
    /// </summary>
    DbOpsReturnValue DeleteSamplePatterns(int samplePatternId);
    /// <summary>
    /// Asynchronous form of DeleteSamplePatterns that takes the pattern object.
    /// </summary>
    Task<DbOpsReturnValue> DeleteSamplePatternsAsync(SamplePattern samplePattern, int timeoutMilliseconds);
    /// <summary>
    /// Asynchronous form of DeleteSamplePatterns that takes the id.
    /// </summary>
    Task<DbOpsReturnValue> DeleteSamplePatternsAsync(int samplePatternId, int timeoutMilliseconds);
    #endregion














    #region "Use"
    /// <summary>
    /// This method must be called before used. Otherwise, the <see cref="IDataContextEvteRia"/> won't work normally.
    /// </summary>
    List<SamplePatternRecord> GetBuiltInListOfSamplePatterns(Types.MethodType methodType);
    /// <summary>
    /// Returns only the custom sample patterns. The built-in ones come from
    /// GetBuiltInListOfSamplePatterns.
    /// </summary>
    List<SamplePatternRecord> GetCustomListOfSamplePatterns();
    /// <summary>
    /// Get a list of sample patterns asynchronously.
    /// 
    /// This method won't load DefaultSamplePatterns, as well as the id of DefaultSamplePattern.
    /// </summary>
    /// <param name="methodType">Built-in sample patterns are method type specified.</param>
    /// <returns>A list of sample patterns contains built-in sample patterns plus the custom ones.</returns>
    Task<List<SamplePatternRecord>> GetListOfSamplePatternsAsync(Types.MethodType methodType, int timeoutMilliseconds);
    #endregion



























    #region Reporting Unit Settings
    #region "Reporting Unit Settings
    /// <summary>
    /// Acquire the value of ReportingUnitSettings.
    /// If any fields are missing (such as because of the upgrade of the app), they will be added.
    /// </summary>
    ReportingUnitSettings GetReportingUnitSettings();
    /// <summary>
    /// Acquire the value of ReportingUnitSettings.
    /// If any fields are missing (such as because of the upgrade of the app), they will be added.
    /// </summary>
    Task<ReportingUnitSettings> GetReportingUnitSettingsAsync(int timeoutMilliseconds);
    #endregion

    #region "Update Reporting Unit Settings"
    /// <summary>
    /// Update the value of ReportingUnitSettings.
    /// </summary>
    DbOpsReturnValue UpdateReportingUnitSettings(ReportingUnitSettings reportingUnitSettings);
    /// <summary>
    /// Update the value of ReportingUnitSettings.
    /// </summary>
    Task<DbOpsReturnValue> UpdateReportingUnitSettingsAsync(ReportingUnitSettings reportingUnitSettings, int timeoutMilliseconds);
    #endregion
    #endregion

















    #region User Experience DB
    /// <summary>
    /// Closes every open user experience database.
    /// </summary>
    void CloseAllUserExperienceDBs();
    #endregion

















    #region SampleType_ETF_ETFX_Settings
    /// <summary>
    /// Returns the ETF/ETFX settings of the named method.
    /// </summary>
    SampleType_ETF_ETFX_Settings GetSampleType_ETF_ETFX_Settings(string methodName);
    /// <summary>
    /// Returns a list of ETF_ETFX file names stored in the database.
    /// Note this method is not performed asynchronously, the calling thread will be blocked until the function is returned.
    /// </summary>
    List<string> GetCustom_ETF_ETFX_List(string methodName);
    /// <summary>
    /// Asynchronous form of GetCustom_ETF_ETFX_List, bounded by timeoutMilliseconds.
    /// </summary>
    Task<List<string>> GetCustom_ETF_ETFX_ListAsync(string methodName, int timeoutMilliseconds);

    /// <summary>
    /// Copies the custom ETF/ETFX files from the source method to the target method.
    /// </summary>
    DbOpsReturnValue Copy_CustomETF_ETFX_Files_BetweenMethods(string sourceMethodName, string targetMethodName);
    /// <summary>
    /// Asynchronous form of Copy_CustomETF_ETFX_Files_BetweenMethods.
    /// </summary>
    Task<DbOpsReturnValue> Copy_CustomETF_ETFX_Files_BetweenMethodsAsync(string sourceMethodName, string targetMethodName, int timeoutMilliseconds);

    /// <summary>
    /// Note this method is not performed asynchronously, the calling thread will be blocked until the function is returned.
    /// </summary>
    DbOpsReturnValue Add_CustomETF_ETFX_FileByUploadingText(string methodName, string fileName, string fileText, out string errInfo);
    /// <summary>
    /// Note this method is performed asynchronously, the calling thread will be alive until the function is returned.
    /// </summary>
    Task<DbOpsReturnValue> Add_CustomETF_ETFX_FileByUploadingTextAsync(string methodName, string fileName, string fileText, int timeoutMilliseconds);

    /// <summary>
    /// Note this method is not performed asynchronously, the calling thread will be blocked until the function is returned.
    /// </summary>
    DbOpsReturnValue Update_CustomETF_ETFX_FileByUpdatingText(string methodName, string fileName, string fileText);
    /// <summary>
    /// Note this method is performed asynchronously, the calling thread will be alive until the function is returned.
    /// </summary>
    Task<DbOpsReturnValue> Update_CustomETF_ETFX_FileByUpdatingTextAsync(string methodName, string fileName, string fileText, int timeoutMilliseconds);

    /// <summary>
    /// Note this method is not performed asynchronously, the calling thread will be blocked until the function is returned.
    /// </summary>
    DbOpsReturnValue Delete_CustomETF_ETFX_File(string methodName, string fileName);
    /// <summary>
    /// Note this method is performed asynchronously, the calling thread will be alive until the function is returned.
    /// </summary>
    Task<DbOpsReturnValue> Delete_CustomETF_ETFX_FileAsync(string methodName, string fileName, int timeoutMilliseconds);

    /// <summary>
    /// Note this method is not performed asynchronously, the calling thread will be blocked until the function is returned.
    /// </summary>
    string GetText_CustomETF_ETFX_File(string methodName, string fileName, out string errInfo);
    /// <summary>
    /// Note this method is performed asynchronously, the calling thread will be alive until the function is returned.
    /// </summary>
    Task<string> GetText_CustomETF_ETFX_FileAsync(string methodName, string fileName, int timeoutMilliseconds);
    #endregion

    #region Calibration for Calculating SigmaLimitsControl
    /// <summary>
    /// Collects QC sigma-limit data for the named sample from the listed worksheets, within
    /// startDateTime to endDateTime.
    /// </summary>
    DbOpsReturnValueGetQCSigmaLimitsControl GetQCSigmaLimitsControlList(string sampleName, System.Collections.ObjectModel.ObservableCollection<SyrelorWorksheetIndex> dbUriPathList, DateTimeOffset startDateTime, DateTimeOffset endDateTime);
    /// <summary>
    /// Asynchronous form of GetQCSigmaLimitsControlList, bounded by timeoutMilliseconds.
    /// </summary>
    Task<DbOpsReturnValueGetQCSigmaLimitsControl> GetQCSigmaLimitsControlListAsync(string sampleName, System.Collections.ObjectModel.ObservableCollection<SyrelorWorksheetIndex> dbUriPathList, DateTimeOffset startDateTime, DateTimeOffset endDateTime, int timeoutMilliseconds);

    /// <summary>
    /// Imports calibration data from the database at dbUriPath.
    /// </summary>
    DbOpsReturnValueImportCalibration ImportCalibration(string dbUriPath);
    /// <summary>
    /// Asynchronous form of ImportCalibration, bounded by timeoutMilliseconds.
    /// </summary>
    Task<DbOpsReturnValueImportCalibration> ImportCalibrationAsync(string dbUriPath, int timeoutMilliseconds);
    #endregion
    #endregion















    #region KillAllIdleProcesses
    /// <summary>
    /// Force close all databases.
    /// </summary>
    void ForceCloseAllDatabases();
    #endregion













    #region WriteCommentRecord
    /// <summary>
    /// Blocks until pending saves complete. Call it before closing or deleting databases, so that a
    /// write does not land on a closed file.
    /// </summary>
    void WaitUntilAllSavingOperationsFinished();
    #endregion

    /// <summary>
    /// Pairs a sample pattern's display name with its id. This is the item type of the sample
    /// pattern lists above.
    /// </summary>
    public record SamplePatternRecord(string SamplePatternName, int SamplePatternId);
}
