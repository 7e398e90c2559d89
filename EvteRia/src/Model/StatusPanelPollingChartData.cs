using System;
using WelmeTia.Devices.DataFrame;

namespace EvteRia.Model
{
    /// <summary>
    /// Boundless store of (Polling DateTime, Status Result pair)
    /// </summary>
    public class StatusPanelPollingChartData
    {
        /// <summary>
        /// Required init members, so every reading carries its polling time and all three values
        /// once created.
        /// </summary>
        public required DateTimeOffset PollingDateTime { get; init; }
        public required StatusReturn2600_20_AD12 AD12_2600 { get; init; }
        public required StatusReturn2700_20_AD12ReturnAllProcessValue AD12_2700 { get; init; }
        public required double TheLastAD24Reading { get; init; }
    }
}
