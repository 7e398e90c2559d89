/*
 * Holds the flow diagram selection reported by an Instrument2600HMI device, as an index clamped to
 * the range Types defines, and gives its friendly name through a Types lookup. Parse sets the
 * index from the one response field, and GetParameterValues returns it as text.
 */
using LiteDB;
using System.ComponentModel.DataAnnotations;
using static WelmeTia.Devices.Types;

namespace WelmeTia.Devices.DataFrame.StatusReturnResults
{
    /// <summary> 
    /// This class is for receiving the return (response) for 0x13 Get HMI Flow Diagram.
    /// </summary>
    public class StatusReturn2600H_13_HMIFlowDiagram : StatusReturn
    {
        /// <summary>
        /// Starts at the minimum index, so FlowDiagramFriendlyName looks up that index until Parse
        /// sets another.
        /// </summary>
        private int flowDiagramIndex = Types.MinHMIFlowDiagramSelectIndex;

        public StatusReturn2600H_13_HMIFlowDiagram(byte[] input, Types.DeviceTypeIdentity deviceTypeIdentity) : base(input, true, deviceTypeIdentity) { }
        public StatusReturn2600H_13_HMIFlowDiagram(string input, Types.DeviceTypeIdentity deviceTypeIdentity) : base(input, true, deviceTypeIdentity) { }

        [Display(Name = "Flow Diagram", Description = "")]
        public string FlowDiagramFriendlyName => Types.GetHMIFlowDiagramFriendlyNameByIndex(this.FlowDiagramIndex);

        /// <summary> Represents the Zero-based index of an array. </summary>
        [Editable(false)]
        protected int FlowDiagramIndex
        {
            get => this.flowDiagramIndex;
            private set
            {
                // Values out of range are clamped, so a number above MaxHMIFlowDiagramSelectIndex
                // selects the maximum index.
                if (value < Types.MinHMIFlowDiagramSelectIndex) value = Types.MinHMIFlowDiagramSelectIndex;
                if (value > Types.MaxHMIFlowDiagramSelectIndex) value = Types.MaxHMIFlowDiagramSelectIndex;
                this.flowDiagramIndex = value;
            }
        }

        protected override bool Parse()
        {
            // Requires exactly one parameter and an Instrument2600HMI identity; otherwise it
            // returns false.
            if (this.ResponseParameters != null && this.ResponseParameters.Length == 1 && this.DeviceTypeIdentity == Types.DeviceTypeIdentity.Instrument2600HMI)
            {
                int n;
                // Non-numeric text leaves the current index; numeric text goes through the
                // clamping setter.
                if (int.TryParse(this.ResponseParameters[0], out n))
                    this.FlowDiagramIndex = n;

                return true;
            }
            else
                return false;
        }
        public override string[] GetParameterValues()
        {
            // Reports the clamped index, which can differ from the number the device sent.
            List<string> values = new List<string>()
            {
                this.FlowDiagramIndex.ToString()
            };
            return values.ToArray();
        }
    }
}
