using LiteDB;
using System;
using System.Runtime;
using WelmeTia.Devices;
using WelmeTia.Devices.DataFrame.StatusReturnResults;
using WelmeTia.Devices.EventArgs;
using WelmeTia.Utilities;
using EventArgs = System.EventArgs;

namespace WelmeTia.Devices
{
    /// <summary>
    /// BaseDevice1130_1135 defines instrument settings and commands applicable to the Instrument SIS 6930A (Instrument 1130)
    /// </summary>
    public abstract class BaseDevice1130_1135 : AbstractDevice
    {
        #region Constructors
        /// <summary>
        /// Common base for Instrument 1130 devices; adds nothing beyond AbstractDevice yet.
        /// </summary>
        protected BaseDevice1130_1135() : base()
        {
        }
        #endregion
    }
}
