using System.Diagnostics.CodeAnalysis;

namespace WelmeTia.DataTypeTemplates;

/// <summary>
/// Represents a point in the "Min/Max" coordinate system, where X corresponds to the "Min" axis and Y corresponds to the "Max" axis. 
/// </summary>
/// <typeparam name="TNumber">Represents a numeric value that can be a number.</typeparam>
public partial class DataPoint<TNumber>
    where TNumber : System.Numerics.INumber<TNumber>
{
    public TNumber XValue { get; private set; }
    public TNumber YValue { get; private set; }
    /// <summary>
    /// Reading returns Min, but writing sets XValue. A value just written may not come back
    /// unchanged.
    /// </summary>
    public TNumber MinForEdit { get => this.Min; set => this.XValue = value; }
    /// <summary>
    /// Reading returns Max, but writing sets YValue. The same asymmetry as MinForEdit applies.
    /// </summary>
    public TNumber MaxForEdit { get => this.Max; set => this.YValue = value; }

    public DataPoint(TNumber xValue, TNumber yValue)
    {
        this.XValue = xValue;
        this.YValue = yValue;
    }

    /// <summary>
    /// The smaller and the larger of the two values, whichever order they were given in.
    /// </summary>
    public TNumber Min => TNumber.Min(this.XValue, this.YValue);
    public TNumber Max => TNumber.Max(this.XValue, this.YValue);

    public bool IsWithinRange(TNumber value, bool isIncludingLowBound = true, bool isIncludingHighBound = true)
        => (isIncludingLowBound ? value >= this.Min : value > this.Min)
           && (isIncludingHighBound ? value <= this.Max : value < this.Max);
}
