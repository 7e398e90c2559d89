/*
 * Holds one detected peak as two parallel sets of positions and measurements: the original values
 * and a customized copy that can be set on its own. The areas subtract a baseline from an
 * accumulated sum, either a flat noise level times the point count or a straight line between the
 * two end values. ResetCustomizedPeakToOriginalPeak copies the original set over the customized
 * one. The peak calculation fills the original fields and then calls it, so a new peak starts with
 * both sets equal. Peaks order by original PeakPosition, while equality stays reference identity.
 */
using System;

namespace WelmeTia.Data.DataProcess;

/// <summary>
/// This class is a summary result in test 2600/2700
/// which calculated a peak's merits and shows up in peak list and report page of workbench and education pages.
/// </summary>
public class SamplePeak : IComparable, ICloneable
{
    #region Calculated and customized data
    /// <summary>
    /// Compares only the two boundaries, so a change to any other customized field, such as the
    /// peak value or FWHM, still leaves this false.
    /// </summary>
    public bool HasBeenEdited => BeginningPos != BeginningPosCustomized || EndingPos != EndingPosCustomized;
    #endregion

    #region Maintained only by system automatically

    #region Whether or not a peak is forced to use standard baseline noise by system auto mechanism
    /// <summary>
    /// The setter is private, so code outside the class changes this only through
    /// SetForcedBaseline.
    /// </summary>
    public bool HasForcedBaseline { get; private set; }
    public void SetForcedBaseline( bool value ) => HasForcedBaseline = value;
    #endregion

    #region Standard baseline noise
    /// <summary>
    /// One noise level serves both the original and the customized standard-baseline areas, so
    /// changing it moves both results at once.
    /// </summary>
    public double StandardBaselineNoise { get; set; }
    #endregion
    #endregion

    #region Only Calculate by system and read only for user

    #region Baseline noise for interpolation
    /// <summary>
    /// Trapezoid under a straight line between the customized end values, inclusive of both ends.
    /// For example, positions 10 to 19 with end values 1 and 3 give 10 * 0.5 * 4 = 20. It uses only
    /// the customized range.
    /// </summary>
    public double BaselineNoiseInterpolation
        => (EndingPosCustomized - BeginningPosCustomized + 1) * 0.5 * (ValueOfCustomizedPeakBeginning + ValueOfCustomizedPeakEnding);
    #endregion
    #endregion

    #region Public method
    #region Set original information
    /// <summary>
    /// Writes only the original fields and leaves the customized set as it was. HasBeenEdited can
    /// therefore turn true until ResetCustomizedPeakToOriginalPeak is called.
    /// </summary>
    public void SetOriginalPeakInformation( int beginPos, int endPos, int firstHalfPos, int secondHalfPos,
            int first10PercentPos, int first90PercentPos, int second10PercentPos,
            int second90PercentPos, double totalAccumulation, double peakValue,
            int peakPosition, double fwhm, double riseTime, double fallTime, double valueOfPeakBeginning, double valueOfPeakEnding )
    {
        BeginningPos = beginPos;
        EndingPos = endPos;
        FirstHalfPos = firstHalfPos;
        SecondHalfPos = secondHalfPos;
        First10PercentPos = first10PercentPos;
        First90PercentPos = first90PercentPos;
        Second10PercentPos = second10PercentPos;
        Second90PercentPos = second90PercentPos;
        TotalAccumulation = totalAccumulation;
        PeakValue = peakValue;
        PeakPosition = peakPosition;
        FWHM = fwhm;
        RiseTime = riseTime;
        FallTime = fallTime;
        ValueOfPeakBeginning = valueOfPeakBeginning;
        ValueOfPeakEnding = valueOfPeakEnding;
    }
    #endregion

    #region Set customized information
    /// <summary>
    /// Mirrors the original setter for the customized set and leaves the original fields untouched,
    /// so a later reset can still restore them.
    /// </summary>
    public void SetCustomizedPeakInformation( int beginPos, int endPos,
        int firstHalfPos, int secondHalfPos,
        int first10PercentPos, int first90PercentPos, int second10PercentPos, int second90PercentPos,
        double totalAccumulation, double peakValue, int peakPosition,
        double fwhm, double riseTime, double fallTime,
        double valueOfPeakBeginning, double valueOfPeakEnding )
    {
        BeginningPosCustomized = beginPos;
        EndingPosCustomized = endPos;
        FirstHalfPosCustomized = firstHalfPos;
        SecondHalfPosCustomized = secondHalfPos;
        First10PercentPosCustomized = first10PercentPos;
        First90PercentPosCustomized = first90PercentPos;
        Second10PercentPosCustomized = second10PercentPos;
        Second90PercentPosCustomized = second90PercentPos;
        TotalAccumulationCustomized = totalAccumulation;
        PeakValueCustomized = peakValue;
        PeakPositionCustomized = peakPosition;
        FWHMCustomized = fwhm;
        RiseTimeCustomized = riseTime;
        FallTimeCustomized = fallTime;
        ValueOfCustomizedPeakBeginning = valueOfPeakBeginning;
        ValueOfCustomizedPeakEnding = valueOfPeakEnding;
    }
    #endregion

    #region Reset to original
    /// <summary>
    /// Copies every original value into its customized counterpart. Afterwards HasBeenEdited is
    /// false and each customized area equals its original area.
    /// </summary>
    public void ResetCustomizedPeakToOriginalPeak()
    {
        BeginningPosCustomized = BeginningPos;
        EndingPosCustomized = EndingPos;
        FirstHalfPosCustomized = FirstHalfPos;
        SecondHalfPosCustomized = SecondHalfPos;
        First10PercentPosCustomized = First10PercentPos;
        Second10PercentPosCustomized = Second10PercentPos;
        First90PercentPosCustomized = First90PercentPos;
        Second90PercentPosCustomized = Second90PercentPos;
        TotalAccumulationCustomized = TotalAccumulation;
        PeakValueCustomized = PeakValue;
        PeakPositionCustomized = PeakPosition;
        FWHMCustomized = FWHM;
        RiseTimeCustomized = RiseTime;
        FallTimeCustomized = FallTime;
        ValueOfCustomizedPeakBeginning = ValueOfPeakBeginning;
        ValueOfCustomizedPeakEnding = ValueOfPeakEnding;
    }
    #endregion

    #endregion

    #region Original peak information
    public int BeginningPos { get; set; }
    public int EndingPos { get; set; }
    public int FirstHalfPos { get; set; }
    public int SecondHalfPos { get; set; }
    public int First10PercentPos { get; set; }
    public int First90PercentPos { get; set; }
    public int Second10PercentPos { get; set; }
    public int Second90PercentPos { get; set; }
    public double TotalAccumulation { get; set; }
    public double PeakValue { get; set; }
    public int PeakPosition { get; set; }

    public double FWHM { get; set; }
    public double RiseTime { get; set; }
    public double FallTime { get; set; }

    public double ValueOfPeakBeginning { get; set; }
    public double ValueOfPeakEnding { get; set; }

    /// <summary>
    /// Counts points inclusively. For example, positions 10 to 19 hold 10 points, so with
    /// TotalAccumulation 50 and noise 2 the area is 50 - 2 * 10 = 30.
    /// </summary>
    public double PeakAreaOfStandardBaseline => TotalAccumulation - StandardBaselineNoise * (EndingPos - BeginningPos + 1);
    /// <summary>
    /// Subtracts the interpolated baseline of the original range from the original accumulation,
    /// so this value does not change when the customized boundaries move.
    /// </summary>
    public double PeakAreaOfBaselineInterpolation => TotalAccumulation - ( EndingPos - BeginningPos + 1 ) * 0.5 * ( ValueOfPeakBeginning + ValueOfPeakEnding );
    #endregion

    #region Customized peak information
    public int BeginningPosCustomized { get; set; }
    public int EndingPosCustomized { get; set; }
    public int FirstHalfPosCustomized { get; set; }
    public int SecondHalfPosCustomized { get; set; }
    public int First10PercentPosCustomized { get; set; }
    public int First90PercentPosCustomized { get; set; }
    public int Second10PercentPosCustomized { get; set; }
    public int Second90PercentPosCustomized { get; set; }
    public double TotalAccumulationCustomized { get; set; }
    public double PeakValueCustomized { get; set; }
    public int PeakPositionCustomized { get; set; }

    public double FWHMCustomized { get; set; }
    public double RiseTimeCustomized { get; set; }
    public double FallTimeCustomized { get; set; }

    public double ValueOfCustomizedPeakBeginning { get; set; }
    public double ValueOfCustomizedPeakEnding { get; set; }

    public double PeakAreaOfStandardBaselineCustomized =>
        TotalAccumulationCustomized - StandardBaselineNoise * (EndingPosCustomized - BeginningPosCustomized + 1);
    /// <summary>
    /// Uses the same formula as the original interpolated area, but every input comes from the
    /// customized set through BaselineNoiseInterpolation.
    /// </summary>
    public double PeakAreaOfBaselineInterpolationCustomized =>
        TotalAccumulationCustomized - BaselineNoiseInterpolation;
    #endregion

    #region IComparable Members

    /// <summary>
    /// Orders by the original PeakPosition only and ignores the customized position, so equal
    /// positions return 0. A null argument returns 1, which ranks this peak above null. An argument
    /// of any other type makes the cast throw InvalidCastException.
    /// </summary>
    public int CompareTo( object obj )
    {
        if ( null == obj )
        {
            return 1;
        }
        SamplePeak peak = (SamplePeak)obj;
        if ( PeakPosition < peak.PeakPosition )
        {
            return -1;
        }
        else if ( PeakPosition > peak.PeakPosition )
        {
            return 1;
        }
        return 0;
    }
    #endregion

    /// <summary>
    /// Because obj is typed object, this == obj is a reference comparison. Equals is true only for
    /// the very same instance, and a distinct peak with identical fields gives false. GetHashCode
    /// keeps the base behaviour, which matches that identity rule.
    /// </summary>
    public override bool Equals( object obj )
    {
        if ( this == obj ) return true;
        if ( obj is null ) return false;

        return false;
    }
    public override int GetHashCode() => base.GetHashCode();

    /// <summary>
    /// Follows Equals rather than CompareTo, so it tests identity, not position. Two distinct peaks
    /// at the same PeakPosition are not ==, yet both &lt;= and &gt;= hold for them.
    /// </summary>
    public static bool operator ==( SamplePeak left, SamplePeak right )
    {
        if ( left is null )
        {
            return right is null;
        }
        return left.Equals( right );
    }

    public static bool operator !=( SamplePeak left, SamplePeak right )
    {
        return !( left == right );
    }

    /// <summary>
    /// In the four ordering operators null ranks below every peak. So null &lt; peak is true and
    /// null &lt; null is false, null &lt;= anything is true, null &gt; anything is false, and null
    /// &gt;= holds only for null.
    /// </summary>
    public static bool operator <( SamplePeak left, SamplePeak right )
    {
        if ( left is not null )
        {
            return left.CompareTo( right ) < 0;
        }
        return right is not null;
    }

    public static bool operator <=( SamplePeak left, SamplePeak right )
    {
        if ( left is not null )
        {
            return left.CompareTo( right ) <= 0;
        }
        return true;
    }

    public static bool operator >( SamplePeak left, SamplePeak right )
    {
        if ( left is not null )
        {
            return left.CompareTo( right ) > 0;
        }
        return false;
    }

    public static bool operator >=( SamplePeak left, SamplePeak right )
    {
        if ( left is not null )
        {
            return left.CompareTo( right ) >= 0;
        }
        return right is null;
    }

    #region Clone
    /// <summary>
    /// MemberwiseClone gives a full copy here because every field is a bool, int or double. The
    /// clone shares no mutable state with its source, and editing its customized values leaves the
    /// source unchanged.
    /// </summary>
    public object Clone()
    {
        return MemberwiseClone();
    }
    #endregion
}
