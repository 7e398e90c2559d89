/*
 * Abstract root for board data frames that fixes, once at construction, the ADC board type its
 * values are decoded for; the private parameterless constructor forces derived classes to supply
 * it.
 */
using static WelmeTia.Devices.Types;

namespace WelmeTia.Devices.DataFrame;

public abstract class BaseDataFrame
{
    #region Class Fields and Properties
    public readonly BoardADCType BoardADCType;
    #endregion Class Fields and Properties

    #region Private Constructors
    private BaseDataFrame() { }
    #endregion Private Constructors

    #region Protected Constructors
    protected BaseDataFrame(BoardADCType type)
    {
        BoardADCType = type;
    }
    #endregion Protected Constructors
}
