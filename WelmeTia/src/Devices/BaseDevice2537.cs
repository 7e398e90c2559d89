/*
 * Declares an abstract AbstractDevice subclass whose only member is a protected constructor that
 * chains to base().
 */
using System.Runtime;
using WelmeTia.Devices;
using WelmeTia.Devices.DataFrame.StatusReturnResults;

namespace WelmeTia.Devices
{
    public abstract class BaseDevice2537 : AbstractDevice
    {
        #region Constructors
        protected BaseDevice2537() : base()
        {
        }
        #endregion
    }
}
