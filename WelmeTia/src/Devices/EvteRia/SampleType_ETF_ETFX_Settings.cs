/*
 * Maps each sample type to an ETF/ETFX filename and also keeps a separate Flush filename for one
 * method type and method name. Filenames sit in a dictionary keyed by the integer value of
 * SampleTypeOf26002700. Each per-type property shown in the property grid is marked BsonIgnore and
 * simply reads or writes one entry of that dictionary. One constructor fills every entry with
 * defaults from Types. The other copies a given dictionary and Flush name and falls back to
 * defaults only when these are missing. Reads differ on purpose: the property getters return an
 * empty string for a missing entry, while Get_ETF_ETFX_Filename stores and returns a default.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using LiteDB;
using Syncfusion.Windows.Tools.Controls;
using WelmeTia.Properties;

namespace WelmeTia.Devices.EvteRia;

[Editor("Flush_Filename",
    typeof(CustomEditors_SyncFusion.Obsolete_SampleType_ETF_ETFX_Editor))]
[Editor("Clean_Filename",
    typeof(CustomEditors_SyncFusion.Obsolete_SampleType_ETF_ETFX_Editor))]
[Editor("CalibrationBlanks_Filename",
    typeof(CustomEditors_SyncFusion.Obsolete_SampleType_ETF_ETFX_Editor))]
[Editor("PreparedBlanks_Filename",
    typeof(CustomEditors_SyncFusion.Obsolete_SampleType_ETF_ETFX_Editor))]
[Editor("Standards_Filename",
    typeof(CustomEditors_SyncFusion.Obsolete_SampleType_ETF_ETFX_Editor))]
[Editor("IPR_Filename",
    typeof(CustomEditors_SyncFusion.Obsolete_SampleType_ETF_ETFX_Editor))]
[Editor("OPR_Filename",
    typeof(CustomEditors_SyncFusion.Obsolete_SampleType_ETF_ETFX_Editor))]
[Editor("MD_Filename",
    typeof(CustomEditors_SyncFusion.Obsolete_SampleType_ETF_ETFX_Editor))]
[Editor("MS_Filename",
    typeof(CustomEditors_SyncFusion.Obsolete_SampleType_ETF_ETFX_Editor))]
[Editor("MSD_Filename",
    typeof(CustomEditors_SyncFusion.Obsolete_SampleType_ETF_ETFX_Editor))]
[Editor("CRM_LCS_Filename",
    typeof(CustomEditors_SyncFusion.Obsolete_SampleType_ETF_ETFX_Editor))]
[Editor("Regular_Sample_Filename",
    typeof(CustomEditors_SyncFusion.Obsolete_SampleType_ETF_ETFX_Editor))]
public class SampleType_ETF_ETFX_Settings : ICloneable
{
    /// <summary>
    /// This is the only way to change the method name after construction. The name is part of the
    /// ETF_ETFX_FileList lookup.
    /// </summary>
    public void SetMethodName(string methodName)
    {
        _methodName = methodName;
    }
    /// <summary>
    /// The dictionary-based constructor sets this value but not _methodName, so that name keeps its
    /// EPA_1631 initial value unless SetMethodName is called.
    /// </summary>
    private Types.MethodType _methodType { get; set; }

    private string _methodName { get; set; } = Types.GetMethodName(Types.MethodType.EPA_1631);

    [Display(GroupName = "Flush ETF/ETFX file", Name = "Flush", Description = "Flush ETF/ETFX file")]
    public string Flush_Filename { get; set; } = string.Empty;
    /// <summary>
    /// Keys are the integer values of SampleTypeOf26002700. A value may be empty or whitespace, and
    /// getters treat such a value as not set.
    /// </summary>
    private Dictionary<int, string> _sampleType_ETF_ETFX_Settings { get; set; } = [];

    /// <summary>
    /// Leaves the dictionary empty and the Flush name blank, so every per-type getter returns an
    /// empty string until entries are added.
    /// </summary>
    private SampleType_ETF_ETFX_Settings()
    {

    }


    /// <summary>
    /// Fills the Flush name and an entry for every type in Types.ListOfSampleTypes with the
    /// defaults for methodType.
    /// </summary>
    public SampleType_ETF_ETFX_Settings(Types.MethodType methodType, string methodName, ETF_ETFX_Resources eTF_ETFX_Resources)
    {
        ETF_ETFX_Resources = eTF_ETFX_Resources;

        _methodName = methodName;
        _methodType = methodType;

        CreateDefaultSettings(methodType);
    }

    /// <summary>
    /// A blank flush name falls back to the default, and any other flush name is trimmed. A
    /// non-null dictionary is copied entry by entry, so the caller's dictionary is not shared. An
    /// empty but non-null dictionary stays empty, because defaults are created only when the
    /// argument is null.
    /// </summary>
    public SampleType_ETF_ETFX_Settings(Types.MethodType methodType,
                                        Dictionary<int, string> sampleType_ETF_ETFX_Settings,
                                        string flushFilename,
                                        ETF_ETFX_Resources eTF_ETFX_Resources)
    {
        ETF_ETFX_Resources = eTF_ETFX_Resources;

        _methodType = methodType;

        if (string.IsNullOrWhiteSpace(flushFilename))
        {
            CreateDefaultSettingsOfFlushFilename(methodType);
        }
        else
        {
            Flush_Filename = flushFilename.Trim();
        }

        _sampleType_ETF_ETFX_Settings.Clear();
        if (sampleType_ETF_ETFX_Settings != null)
        {
            foreach (var item in sampleType_ETF_ETFX_Settings)
            {
                // Add cannot meet a duplicate here, because the source dictionary already has
                // unique keys and the target was just cleared.
                _sampleType_ETF_ETFX_Settings.Add(item.Key, item.Value);
            }
        }
        else
        {
            CreateDefaultSettingsOfSampleTypes(methodType);
        }

    }

    /// <summary>
    /// The resources are neither stored nor shown in the grid. While they are null,
    /// ETF_ETFX_FileList returns an empty list.
    /// </summary>
    [BsonIgnore]
    [Browsable(false)]
    public ETF_ETFX_Resources? ETF_ETFX_Resources { get; internal set; }

    public void Set_ETF_ETFX_Resources(ETF_ETFX_Resources eTF_ETFX_Resources)
    {
        ETF_ETFX_Resources = eTF_ETFX_Resources;
    }

    [BsonIgnore]
    [Browsable(false)]
    public List<string> ETF_ETFX_FileList
    {
        get
        {
            if (ETF_ETFX_Resources == null)
            {
                return new  List<string>();
            }

            // The available files depend on both the method type and the method name, so
            // SetMethodName changes what this list returns.
            return ETF_ETFX_Resources.GetListOf_ETF_ETFX_Files(_methodType, _methodName);
        }
    }

    #region Predefined properties

    /// <summary>
    /// Editing this property in the grid writes straight into the dictionary entry for Clean. The
    /// same pattern applies to every predefined property below.
    /// </summary>
    [BsonIgnore]
    [Display(GroupName = "Sample ETF/ETFX files", Name = "Clean", Description = "Clean ETF/ETFX file")]
    public string Clean_Filename
    {
        get { return GetFilenameForSampleType(Types.SampleTypeOf26002700.Clean); }
        set { SetFilenameForSampleType(Types.SampleTypeOf26002700.Clean, value); }
    }

    [BsonIgnore]
    [Display(GroupName = "Sample ETF/ETFX files", Name = "Calibration Blank", Description = "Calibration Blank ETF/ETFX file")]
    public string CalibrationBlanks_Filename
    {
        get { return GetFilenameForSampleType(Types.SampleTypeOf26002700.Blank_Calibration); }
        set { SetFilenameForSampleType(Types.SampleTypeOf26002700.Blank_Calibration, value); }
    }

    [BsonIgnore]
    [Display(GroupName = "Sample ETF/ETFX files", Name = "Prepared Blank", Description = "Prepared Blank ETF/ETFX file")]
    public string PreparedBlanks_Filename
    {
        get { return GetFilenameForSampleType(Types.SampleTypeOf26002700.Blank_Prepared); }
        set { SetFilenameForSampleType(Types.SampleTypeOf26002700.Blank_Prepared, value); }
    }

    [BsonIgnore]
    [Display(GroupName = "Sample ETF/ETFX files", Name = "Standards", Description = "Standards ETF/ETFX file")]
    public string Standards_Filename
    {
        get { return GetFilenameForSampleType(Types.SampleTypeOf26002700.Standard); }
        set { SetFilenameForSampleType(Types.SampleTypeOf26002700.Standard, value); }
    }

    [BsonIgnore]
    [Display(GroupName = "Sample ETF/ETFX files", Name = "Initial Precision Recovery", Description = "Initial Precision Recovery ETF/ETFX file")]
    public string IPR_Filename
    {
        get { return GetFilenameForSampleType(Types.SampleTypeOf26002700.IPR); }
        set { SetFilenameForSampleType(Types.SampleTypeOf26002700.IPR, value); }
    }

    [BsonIgnore]
    [Display(GroupName = "Sample ETF/ETFX files", Name = "Ongoing Precision Recovery", Description = "Ongoing Precision Recovery ETF/ETFX file")]
    public string OPR_Filename
    {
        get { return GetFilenameForSampleType(Types.SampleTypeOf26002700.OPR); }
        set { SetFilenameForSampleType(Types.SampleTypeOf26002700.OPR, value); }
    }

    [BsonIgnore]
    [Display(GroupName = "Sample ETF/ETFX files", Name = "Matrix Duplicates", Description = "Matrix Duplicates ETF/ETFX file")]
    public string MD_Filename
    {
        get { return GetFilenameForSampleType(Types.SampleTypeOf26002700.MatrixDuplicates); }
        set { SetFilenameForSampleType(Types.SampleTypeOf26002700.MatrixDuplicates, value); }
    }

    [BsonIgnore]
    [Display(GroupName = "Sample ETF/ETFX files", Name = "Matrix Spike", Description = "Matrix Spike ETF/ETFX file")]
    public string MS_Filename
    {
        get { return GetFilenameForSampleType(Types.SampleTypeOf26002700.MatrixSpike); }
        set { SetFilenameForSampleType(Types.SampleTypeOf26002700.MatrixSpike, value); }
    }

    [BsonIgnore]
    [Display(GroupName = "Sample ETF/ETFX files", Name = "Matrix Spike Duplicates", Description = "Matrix Spike Duplicates ETF/ETFX file")]
    public string MSD_Filename
    {
        get { return GetFilenameForSampleType(Types.SampleTypeOf26002700.MatrixSpikeDuplicates); }
        set { SetFilenameForSampleType(Types.SampleTypeOf26002700.MatrixSpikeDuplicates, value); }
    }

    [BsonIgnore]
    [Display(GroupName = "Sample ETF/ETFX files", Name = "Certified Reference Material/Laboratory Control Sample", Description = "Certified Reference Material/Laboratory Control Sample ETF/ETFX file")]
    public string CRM_LCS_Filename
    {
        get { return GetFilenameForSampleType(Types.SampleTypeOf26002700.CRM_LCS); }
        set { SetFilenameForSampleType(Types.SampleTypeOf26002700.CRM_LCS, value); }
    }

    [BsonIgnore]
    [Display(GroupName = "Sample ETF/ETFX files", Name = "Regular Sample", Description = "Regular Sample ETF/ETFX file")]
    public string Regular_Sample_Filename
    {
        get { return GetFilenameForSampleType(Types.SampleTypeOf26002700.RegularSample); }
        set { SetFilenameForSampleType(Types.SampleTypeOf26002700.RegularSample, value); }
    }

    #endregion

    /// <summary>
    /// A missing key and a whitespace value both give an empty string. No default is filled in
    /// here, unlike in Get_ETF_ETFX_Filename.
    /// </summary>
    protected string GetFilenameForSampleType(Types.SampleTypeOf26002700 sampleType)
    {
        string fileName;
        if (_sampleType_ETF_ETFX_Settings.TryGetValue((int)sampleType, out var foundFilename)
            && !string.IsNullOrWhiteSpace(foundFilename))
        {
            fileName = foundFilename;
        }
        else
        {
            fileName = string.Empty;
        }

        return fileName;
    }


    /// <summary>
    /// Stores the value as given, even null or blank, and the getters then read it back as empty.
    /// Update_ETF_ETFX_Filename instead ignores blank names.
    /// </summary>
    protected void SetFilenameForSampleType(Types.SampleTypeOf26002700 sampleType, string newFilename)
    {
        var key = (int)sampleType;
        if (_sampleType_ETF_ETFX_Settings.ContainsKey(key))
        {
            _sampleType_ETF_ETFX_Settings[key] = newFilename;
        }
        else
        {
            _sampleType_ETF_ETFX_Settings.Add(key, newFilename);
        }
    }


    protected void CreateDefaultSettings(Types.MethodType methodType)
    {
        CreateDefaultSettingsOfFlushFilename(methodType);
        CreateDefaultSettingsOfSampleTypes(methodType);
    }

    protected void CreateDefaultSettingsOfFlushFilename(Types.MethodType methodType)
    {
        Flush_Filename = Types.GetDefault_Flush_Filename(methodType);
    }

    /// <summary>
    /// Clearing first removes any type that is not in ListOfSampleTypes. A type repeated in that
    /// list would make Add throw.
    /// </summary>
    protected void CreateDefaultSettingsOfSampleTypes(Types.MethodType methodType)
    {
        _sampleType_ETF_ETFX_Settings.Clear();
        foreach (var sampleType in Types.ListOfSampleTypes)
        {
            _sampleType_ETF_ETFX_Settings.Add((int)sampleType, Types.GetDefault_ETF_ETFX_FileName_ForSampleRow(methodType, sampleType));
        }
    }

    /// <summary>
    /// If sampleType in the dictionary, it changes its value for newFilename,
    /// else - new sampleType and filename added.
    /// </summary>
    public void Update_ETF_ETFX_Filename(Types.SampleTypeOf26002700 sampleType, string newFilename)
    {
        // A blank name is ignored, so the existing entry stays as it is.
        if (string.IsNullOrWhiteSpace(newFilename))
        {
            return;
        }

        if (_sampleType_ETF_ETFX_Settings.ContainsKey((int)sampleType))
        {
            _sampleType_ETF_ETFX_Settings[(int)sampleType] = newFilename;
        }
        else
        {
            _sampleType_ETF_ETFX_Settings.Add((int)sampleType, newFilename);
        }
    }

    /// <summary>
    /// Gets the ETF/ETFX filename for the given sampleType.
    /// If filename not exists (is empty) - returns new default filename.
    /// </summary>
    public string Get_ETF_ETFX_Filename(Types.MethodType methodType, Types.SampleTypeOf26002700 sampleType)
    {
        string fileName;

        // A missing or blank entry is repaired and saved. For example, a Standard entry of "  " is
        // replaced by the default for methodType and stored, and the next call returns the stored
        // name. The methodType argument is used here, not the stored _methodType.
        if (_sampleType_ETF_ETFX_Settings.TryGetValue((int)sampleType, out var foundFilename)
            && !string.IsNullOrWhiteSpace(foundFilename))
        {
            fileName = foundFilename;
        }
        else
        {
            fileName = Types.GetDefault_ETF_ETFX_FileName_ForSampleRow(methodType, sampleType);

            // The key can already exist with a blank value, so it is overwritten instead of added,
            // since Add would throw on an existing key.
            if (_sampleType_ETF_ETFX_Settings.ContainsKey((int)sampleType))
            {
                _sampleType_ETF_ETFX_Settings[(int)sampleType] = fileName;
            }
            else
            {
                _sampleType_ETF_ETFX_Settings.Add((int)sampleType, fileName);
            }
        }

        return fileName;
    }


    /// <summary>
    /// Overrides the ETF/ETFX filename for Clean sample row !
    /// </summary>
    public void Override_Clean_ETF_ETFX_Filename(string newFilename)
    {
        //for Clean sample row
        Update_ETF_ETFX_Filename(Types.SampleTypeOf26002700.Clean, newFilename);
    }

    /// <summary>
    /// Overrides the ETF/ETFX filename for all non-Clean sample rows !
    /// </summary>
    public void Override_Non_Clean_ETF_ETFX_Filename(string newFilename)
    {
        //for Calibration_Blank
        Update_ETF_ETFX_Filename(Types.SampleTypeOf26002700.Blank_Calibration, newFilename);

        //for Blank_Prepared
        Update_ETF_ETFX_Filename(Types.SampleTypeOf26002700.Blank_Prepared, newFilename);

        //for Standards
        Update_ETF_ETFX_Filename(Types.SampleTypeOf26002700.Standard, newFilename);

        //for IPR
        Update_ETF_ETFX_Filename(Types.SampleTypeOf26002700.IPR, newFilename);

        //for OPR
        Update_ETF_ETFX_Filename(Types.SampleTypeOf26002700.OPR, newFilename);

        //for MatrixDuplicates
        Update_ETF_ETFX_Filename(Types.SampleTypeOf26002700.MatrixDuplicates, newFilename);

        //for MatrixSpike
        Update_ETF_ETFX_Filename(Types.SampleTypeOf26002700.MatrixSpike, newFilename);

        //for MatrixSpikeDuplicates
        Update_ETF_ETFX_Filename(Types.SampleTypeOf26002700.MatrixSpikeDuplicates, newFilename);

        //for CRM_LCS
        Update_ETF_ETFX_Filename(Types.SampleTypeOf26002700.CRM_LCS, newFilename);

        //for RegularSample
        Update_ETF_ETFX_Filename(Types.SampleTypeOf26002700.RegularSample, newFilename);
    }

    public static SampleType_ETF_ETFX_Settings Create(Types.MethodType methodType, string methodName, ETF_ETFX_Resources eTF_ETFX_Resources)
    {
        return new SampleType_ETF_ETFX_Settings(methodType, methodName, eTF_ETFX_Resources);
    }

    /// <summary>
    /// Builds a new dictionary so that edits to a clone do not reach the source. The string values
    /// themselves are immutable.
    /// </summary>
    private static Dictionary<int, string> Clone_SampleType_ETF_ETFX_Settings(Dictionary<int, string> settings)
    {
        var clone = new Dictionary<int, string>();

        if (settings != null)
        {
            foreach (var item in settings)
            {
                clone.Add(item.Key, item.Value);
            }
        }

        return clone;
    }

    /// <summary>
    /// The constructor first fills in default settings. After that, the initializer copies the
    /// Flush name and the dictionary is replaced with a copy of this one. The resources object is
    /// shared, not copied.
    /// </summary>
    public object Clone()
    {
        var clone = new SampleType_ETF_ETFX_Settings(_methodType, _methodName, ETF_ETFX_Resources)
        {
            Flush_Filename = Flush_Filename
        };

        if (_sampleType_ETF_ETFX_Settings != null)
        {
            clone._sampleType_ETF_ETFX_Settings = Clone_SampleType_ETF_ETFX_Settings(_sampleType_ETF_ETFX_Settings);
        }

        return clone;
    }

    /// <summary>
    /// Returns an empty text whenever the settings are converted to a string.
    /// </summary>
    public override string ToString()
    {
        return string.Empty;
    }
}
