/*
 * Holds an ordered list of instrument commands together with sequence metadata, and derives timing
 * figures from those commands. The two end-time properties scan CommandList on every read and are
 * excluded from JSON. SequenceTotalEndTime also writes its result into each command's
 * SequenceStopTime. Enumeration, Count and the indexer all go through CommandList, and indexed
 * writes are routed through RunSequenceTools.UpdateACommand.
 */
using System.Collections;
using System.Text.Json.Serialization;

namespace WelmeTia.Devices.Sequence
{
    public abstract class BaseRunSequence : IEnumerable
    {
        public List<Command>? CommandList { get; set; } = new List<Command>();
        public string SequenceName { get; set; } = "";
        public Types.MFCType CurrentlyUsing2600MFCType { get; set; } = Types.MFCType.MFC500;

        protected DateTime StartTimeOfSequence { get; set; } = DateTime.Now;
        /// <summary>
        /// DateTime.Now.ToString() uses the current culture's format, so the layout of these text
        /// stamps depends on the machine.
        /// </summary>
        protected string CreateDate { get; set; } = DateTime.Now.ToString();
        public string ModifiedDate { get; set; } = DateTime.Now.ToString();
        public string Description { get; set; } = "";
        public string RevWho { get; set; } = "";
        protected string InstrumentNameFor2700ETFX { get; set; } = "";
        protected string MethodNameFor2700ETFX { get; set; } = "";
        protected string LevelNameFor2700ETFX { get; set; } = "";

        [JsonIgnore]
        public double SequenceDoneStartTime
        {
            get
            {
                // Scans the commands in list order and returns the start time of the first Done
                // command for 2600 Legacy, 2600 HMI or 2700 Legacy. Without one, it returns the
                // largest end time, but never less than 1. For example, end times 0.5, 30 and 45
                // with no Done give 45, and an empty list gives 1.
                double lastCmdStopTime = 1; // The minimum end time should be 1 s (1 cmd) when the seq is finished
                if (CommandList != null)
                {
                    foreach (var item in CommandList)
                    {
                        // && binds tighter than ||, so this condition reads as three
                        // device-and-command pairs joined by OR.
                        if (item.DeviceTypeIdentity == Types.DeviceTypeIdentity.Instrument2600Legacy && item.SequenceCommandType == (int)Types.Sequence2600CommandType.Done ||
                            item.DeviceTypeIdentity == Types.DeviceTypeIdentity.Instrument2600HMI && item.SequenceCommandType == (int)Types.Sequence2600CommandType.Done ||
                            item.DeviceTypeIdentity == Types.DeviceTypeIdentity.Instrument2700Legacy && item.SequenceCommandType == (int)Types.Sequence2700CommandType.Done)
                        {
                            return item.CommandStartTime;
                        }

                        if (item.CommandEndTime > lastCmdStopTime)
                        {
                            lastCmdStopTime = item.CommandEndTime;
                        }
                    }
                }

                return lastCmdStopTime;
            }
        }

        [JsonIgnore]
        public double SequenceTotalEndTime
        {
            get
            {
                double stopTime = 1;    // The minimum end time should be 1 s (1 cmd) when the seq is finished
                if (CommandList != null)
                {
                    // The Where lambda captures stopTime, and the loop body raises it while the
                    // lazy filter is still running, so each command is compared with the running
                    // maximum. For example, end times 10, 5 and 20 pass 10, skip 5 and pass 20,
                    // leaving 20.
                    foreach (var item in CommandList.Cast<Command>().Where(cmd => cmd.CommandEndTime > stopTime))
                    {
                        stopTime = item.CommandEndTime;
                    }

                    // Make all command's SequenceStopTime same
                    CommandList.ForEach(a => a.SequenceStopTime = stopTime);
                }

                return stopTime;
            }
        }

        public double CurrentTimeCounter { get; protected set; }
        public int CurrentTimeCounterInteger { get; protected set; }

        public void Sort()
        {
            CommandList?.Sort();
        }

        public bool IgnoreAutoSampler { get; protected set; } = false;

        [JsonIgnore]
        public bool HasAutoSamplerCommand
        {
            get
            {
                if (CommandList != null)
                {
                    return CommandList.Any(a => a.IsAutoSamplerCommand == true);
                }
                return false;
            }
        }

        [JsonIgnore]
        public int Count => CommandList.Count;

        public IEnumerator GetEnumerator()
        {
            return CommandList.GetEnumerator();
        }
        public Command this[int index]
        {
            get => CommandList[index];
            set => RunSequenceTools.UpdateACommand(this, index, value);
        }
    }
}
