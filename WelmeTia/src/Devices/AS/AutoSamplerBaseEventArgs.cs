/*
 * Defines the data passed with autosampler events. Error, success, collision and timeout arguments
 * share an empty common base, so one handler type can take any of them. Sample, rack and mat
 * errors derive straight from EventArgs and carry the rejected value.
 */
using System;

using static WelmeTia.Devices.AS.Rack;

namespace WelmeTia.Devices.AS
{
    public class AutoSamplerErrorEventArgs : BaseAutoSamplerEventArgs
    {
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }
    public class AutoSamplerSucceededEventArgs : BaseAutoSamplerEventArgs
    {
        public string Message { get; set; }
    }

    public class AutoSamplerCollisionEventArgs : BaseAutoSamplerEventArgs
    {
        public string ErrorMessage { get; set; }
    }

    public class AutoSamplerSampleNumberErrorEventArgs : System.EventArgs
    {
        /// <summary>
        /// SamplePosition resolves through the static import of Rack.
        /// </summary>
        public SamplePosition SampleNumber { get; set; }
    }

    public class AutoSamplerRackTypeErrorEventArgs : System.EventArgs
    {
        public int RackIndex { get; set; }
        public int RackWays { get; set; }
    }

    public class AutoSamplerRackNumberErrorEventArgs : System.EventArgs
    {
        public int RachNumber { get; set; }
    }

    public class AutoSamplerMatTypeErrorEventArgs : System.EventArgs
    {
        public Mat.AutoSamplerMatType MatType { get; set; }
    }

    public class AutoSamplerTimeOutEventArgs : BaseAutoSamplerEventArgs
    {
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// Has no members of its own.
    /// </summary>
    public class BaseAutoSamplerEventArgs : System.EventArgs
    {
    }
}
