/*
 * Groups the QC settings of one method into a page with one OldQC_Settings entry for each of
 * eleven sample types, from cleans and blanks through spikes and reference materials to regular
 * samples. Create fills every entry from a method type and a peak index of the primary species.
 * Clone gives the copy its own clone of each entry, so settings edited on a copied page stay
 * separate from the source page. The Display attributes supply the name and description text for
 * each entry.
 */
using System.ComponentModel.DataAnnotations;

namespace WelmeTia.Devices.EvteRia;

public class OldQC_SettingsPage : ICloneable
{
    /// <summary>
    /// A page built by this constructor alone has all eleven entries null, which is why Clone tests
    /// each entry before cloning it.
    /// </summary>
    private OldQC_SettingsPage() { }
    protected int QC_SettingsPageId { get; set; }

    /// <summary>
    /// Uses 1 as the peak index of the primary species.
    /// </summary>
    public static OldQC_SettingsPage Create(Types.MethodType methodType)
    {
        return Create(methodType, 1);
    }
    /// <summary>
    /// Calls OldQC_Settings.Create once per sample type, passing the same method type and peak
    /// index each time, so every entry is a separate object. Adding a sample type means adding a
    /// property here, a line in this initializer and a branch in Clone.
    /// </summary>
    public static OldQC_SettingsPage Create(Types.MethodType methodType, int peakIndexOfPrimarySpecie)
    {
        OldQC_SettingsPage settingsPage = new OldQC_SettingsPage
        {
            Clean_QC_Settings              = OldQC_Settings.Create(methodType, Types.SampleTypeOf26002700.Clean                      , peakIndexOfPrimarySpecie),
            CalibrationBlank_QC_Settings   = OldQC_Settings.Create(methodType, Types.SampleTypeOf26002700.Blank_Calibration          , peakIndexOfPrimarySpecie),
            PreparedBlank_QC_Settings      = OldQC_Settings.Create(methodType, Types.SampleTypeOf26002700.Blank_Prepared             , peakIndexOfPrimarySpecie),
            Standard_QC_Settings           = OldQC_Settings.Create(methodType, Types.SampleTypeOf26002700.Standard                   , peakIndexOfPrimarySpecie),
            IPR_QC_Settings                = OldQC_Settings.Create(methodType, Types.SampleTypeOf26002700.IPR                        , peakIndexOfPrimarySpecie),
            OPR_QC_Settings                = OldQC_Settings.Create(methodType, Types.SampleTypeOf26002700.OPR                        , peakIndexOfPrimarySpecie),
            MatrixDuplicates_QC_Settings   = OldQC_Settings.Create(methodType, Types.SampleTypeOf26002700.MatrixDuplicates           , peakIndexOfPrimarySpecie),
            MatrixSpike_QC_Settings        = OldQC_Settings.Create(methodType, Types.SampleTypeOf26002700.MatrixSpike                , peakIndexOfPrimarySpecie),
            MatrixSpikeDuplicates_QC_Settings = OldQC_Settings.Create(methodType, Types.SampleTypeOf26002700.MatrixSpikeDuplicates    , peakIndexOfPrimarySpecie),
            CRM_LCS_QC_Settings            = OldQC_Settings.Create(methodType, Types.SampleTypeOf26002700.CRM_LCS                    , peakIndexOfPrimarySpecie),
            RegularSample_QC_Settings      = OldQC_Settings.Create(methodType, Types.SampleTypeOf26002700.RegularSample              , peakIndexOfPrimarySpecie),
        };
        return settingsPage;
    }

    public object Clone()
    {
        // MemberwiseClone leaves all eleven entry references shared with the source. Each block
        // below replaces one of them with a clone.
        OldQC_SettingsPage qcPage = (OldQC_SettingsPage)MemberwiseClone();
        // A null entry is left null on the copy instead of being cloned.
        if (Clean_QC_Settings != null)
        {
            qcPage.Clean_QC_Settings = (OldQC_Settings)Clean_QC_Settings.Clone();
        }
        if (CalibrationBlank_QC_Settings != null)
        {
            qcPage.CalibrationBlank_QC_Settings = (OldQC_Settings)CalibrationBlank_QC_Settings.Clone();
        }
        if (PreparedBlank_QC_Settings != null)
        {
            qcPage.PreparedBlank_QC_Settings = (OldQC_Settings)PreparedBlank_QC_Settings.Clone();
        }
        if (Standard_QC_Settings != null)
        {
            qcPage.Standard_QC_Settings = (OldQC_Settings)Standard_QC_Settings.Clone();
        }
        if (MatrixDuplicates_QC_Settings != null)
        {
            qcPage.MatrixDuplicates_QC_Settings = (OldQC_Settings)MatrixDuplicates_QC_Settings.Clone();
        }
        if (IPR_QC_Settings != null)
        {
            qcPage.IPR_QC_Settings = (OldQC_Settings)IPR_QC_Settings.Clone();
        }
        if (OPR_QC_Settings != null)
        {
            qcPage.OPR_QC_Settings = (OldQC_Settings)OPR_QC_Settings.Clone();
        }
        if (MatrixSpike_QC_Settings != null)
        {
            qcPage.MatrixSpike_QC_Settings = (OldQC_Settings)MatrixSpike_QC_Settings.Clone();
        }
        if (MatrixSpikeDuplicates_QC_Settings != null)
        {
            qcPage.MatrixSpikeDuplicates_QC_Settings = (OldQC_Settings)MatrixSpikeDuplicates_QC_Settings.Clone();
        }
        if (CRM_LCS_QC_Settings != null)
        {
            qcPage.CRM_LCS_QC_Settings = (OldQC_Settings)CRM_LCS_QC_Settings.Clone();
        }
        if (RegularSample_QC_Settings != null)
        {
            qcPage.RegularSample_QC_Settings = (OldQC_Settings)RegularSample_QC_Settings.Clone();
        }
        return qcPage;
    }

    /// <summary>
    /// Name and Description carry the same text. An entry can still be null when the page did not
    /// come from Create, even though the property type is not marked nullable.
    /// </summary>
    [Display(Name = "QC settings for Clean"                           , Description = "QC settings for Clean")]
    public OldQC_Settings Clean_QC_Settings { get; set; }

    [Display(Name = "QC settings for Calibration Blanks"              , Description = "QC settings for Calibration Blanks")]
    public OldQC_Settings CalibrationBlank_QC_Settings { get; set; }

    [Display(Name = "QC settings for Prepared Blanks"                 , Description = "QC settings for Prepared Blanks")]
    public OldQC_Settings PreparedBlank_QC_Settings { get; set; }

    [Display(Name = "QC settings for Standards"                       , Description = "QC settings for Standards")]
    public OldQC_Settings Standard_QC_Settings { get; set; }

    [Display(Name = "QC settings for IPR (Initial Precision Recovery)", Description = "QC settings for IPR (Initial Precision Recovery)")]
    public OldQC_Settings IPR_QC_Settings { get; set; }

    [Display(Name = "QC settings for OPR (Ongoing Precision Recovery)", Description = "QC settings for OPR (Ongoing Precision Recovery)")]
    public OldQC_Settings OPR_QC_Settings { get; set; }

    [Display(Name = "QC settings for Matrix Duplicates"               , Description = "QC settings for Matrix Duplicates")]
    public OldQC_Settings MatrixDuplicates_QC_Settings { get; set; }

    [Display(Name = "QC settings for Matrix Spike"                    , Description = "QC settings for Matrix Spike")]
    public OldQC_Settings MatrixSpike_QC_Settings { get; set; }

    [Display(Name = "QC settings for Matrix Spike Duplicates"         , Description = "QC settings for Matrix Spike Duplicates")]
    public OldQC_Settings MatrixSpikeDuplicates_QC_Settings { get; set; }

    [Display(Name = "QC settings for CRM/LCS (Certified Reference Material/Laboratory Control Sample)", Description = "QC settings for CRM/LCS (Certified Reference Material/Laboratory Control Sample)")]
    public OldQC_Settings CRM_LCS_QC_Settings { get; set; }

    [Display(Name = "QC settings for Sample"                          , Description = "QC settings for Sample")]
    public OldQC_Settings RegularSample_QC_Settings { get; set; }

    /// <summary>
    /// Returns an empty string, so a page turned into text shows nothing.
    /// </summary>
    public override string ToString()
    {
        return string.Empty;
    }
}
