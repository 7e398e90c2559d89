using WelmeTia.Devices.AS;

namespace WelmeTia.WinFormsUI
{
    /// <summary>
    /// One position of the auto-sampler mat and whether it is picked, as handed to the rack pickers
    /// to preselect a position. Rack 0 holds the standards, and (0, 0) is the wash station.
    /// </summary>
    public class AutoSamplerSelectedStatus
    {
        public int RackIndex { get; private set; }
        public int SamplerIndex { get; private set; }
        public bool SelectedStatus { get; private set; }

        /// <summary>
        /// The position name the pickers tag their buttons with, e.g. "A5", "S2" or "WS".
        /// </summary>
        public string PositionString => SamplePosition.GeneratePositionString(RackIndex, SamplerIndex);

        public static AutoSamplerSelectedStatus Create(int rackIndex, int sampleIndex, bool selectedStatus) =>
            new() { RackIndex = rackIndex, SamplerIndex = sampleIndex, SelectedStatus = selectedStatus };
    }
}
