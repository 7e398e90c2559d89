/*
 * Mat models an autosampler mat as three rack lists (standard, sample and wash station) plus a
 * MatLayout chosen by sampler model. Instances come only from the static Create methods. The
 * general Create swaps null lists for empty ones, asks MatLayoutFactory for the layout, and passes
 * everything to the private constructor, which copies the racks into the mat's own lists. The bool
 * overload feeds fixed presets into the general Create. GetNextSamplePosition steps through
 * positions where rack 0 reads StandardRacks[0] and rack n reads SampleRacks[n-1]. Clone gives the
 * copy its own lists filled with Rack.Clone results and a cloned layout.
 */
using static WelmeTia.Devices.AS.AutoSampler;

namespace WelmeTia.Devices.AS
{
    public class Mat : ICloneable
    {
        /// <summary>
        /// Values run from 0 to 3 in declaration order, and GetMatTypeName uses that number as an
        /// index into _SampleMatNameList, so the enum and the list must stay in the same order.
        /// </summary>
        public enum AutoSamplerMatType
        {
            FlatPackSampleMat,
            IndexMouldedMat,
            MicrotitreMat,
            SPSMat
        }
        private static readonly List<string> _SampleMatNameList = [
            "Flat Pack Sample Mat",
            "Index Moulded Mat",
            "Microtitre Mat",
            "SPS Mat" ];

        /// <summary>
        /// Leaves SamplerModel and MatType at their enum defaults, the three lists empty, and
        /// MatLayout as the initializer's MatLayout_AIM3300.
        /// </summary>
        private Mat()
        {

        }
        /// <summary>
        /// The init-only SamplerModel and MatType can only be set here or in an object initializer.
        /// The Set calls then replace the initializer values. The layout is stored as given and is
        /// not checked against autoSamplerModel.
        /// </summary>
        private Mat(AutoSamplerModel autoSamplerModel, IList<Rack> standardRacks, IList<Rack> sampleRacks, IList<Rack> washStationRacks, MatLayout matLayout, AutoSamplerMatType autoSamplerMatType = AutoSamplerMatType.FlatPackSampleMat)
        {
            SamplerModel = autoSamplerModel;
            MatType = autoSamplerMatType;

            SetStandardRacks(standardRacks);
            SetSampleRacks(sampleRacks);
            SetWashStation(washStationRacks);
            SetMatLayout(matLayout);
        }

        /// <summary>
        /// Each list object is created once per Mat and kept. The Set methods refill it in place,
        /// and only Clone assigns a new list, to the copy.
        /// </summary>
        public List<Rack> StandardRacks { get; private set; } = [];

        public List<Rack> SampleRacks { get; private set; } = [];

        public List<Rack> WashStations { get; private set; } = [];
        public MatLayout MatLayout { get; private set; } = new MatLayout_AIM3300();

        /// <summary>
        /// These limits are looked up through AutoSampler from SamplerModel on every read and are
        /// not stored. MaxSampleRacks and MaxNumberOfSampleRack call the same method, so they
        /// always return the same value.
        /// </summary>
        public int MaxSampleRacks => AutoSampler.GetMaxNumberOfSampleRack(SamplerModel);
        public int MaxStandardRacks => AutoSampler.GetMaxNumberOfStandardRack(SamplerModel);
        public int MaxWashStationPacks => AutoSampler.GetMaxNumberOfWashStationRack(SamplerModel);
        public AutoSamplerModel SamplerModel { get; init; }
        public AutoSamplerMatType MatType { get; init; }
        /// <summary>
        /// An enum value outside the defined range falls back to the first name; see
        /// GetMatTypeName.
        /// </summary>
        public string MatTypeName => GetMatTypeName(MatType);
        public int MaxWaysOfStandardsRack => AutoSampler.GetMaxWaysOfStandardRack(SamplerModel);
        public int MaxNumberOfSampleRack => AutoSampler.GetMaxNumberOfSampleRack(SamplerModel);

        /// <summary>
        /// Copies the elements into the existing StandardRacks list rather than keeping the
        /// caller's list, so later changes to that list do not reach the mat, and null simply
        /// empties it. Because the list is cleared first, passing the mat's own StandardRacks
        /// leaves it empty. SetSampleRacks and SetWashStation follow the same rule.
        /// </summary>
        public void SetStandardRacks(IList<Rack> standardRacks)
        {
            StandardRacks.Clear();
            if (standardRacks != null)
            {
                StandardRacks.AddRange(standardRacks);
            }
        }
        public void SetSampleRacks(IList<Rack> sampleRacks)
        {
            SampleRacks.Clear();
            if (sampleRacks != null)
            {
                SampleRacks.AddRange(sampleRacks);
            }
        }
        public void SetWashStation(IList<Rack> washStationRacks)
        {
            WashStations.Clear();
            if (washStationRacks != null)
            {
                WashStations.AddRange(washStationRacks);
            }
        }
        /// <summary>
        /// Stores the reference as given, null included, and Clone later calls MatLayout.Clone,
        /// which throws NullReferenceException on null.
        /// </summary>
        public void SetMatLayout(MatLayout matLayout)
        {
            MatLayout = matLayout;
        }
        public static string GetMatTypeName(AutoSamplerMatType matType)
        {
            // Any value outside 0 to 3, for example (AutoSamplerMatType)7 or -1, falls back to
            // index 0 and returns "Flat Pack Sample Mat".
            int matTypeIndex = (int)matType;
            if (matTypeIndex < 0 || matTypeIndex > _SampleMatNameList.Count - 1)
            {
                matTypeIndex = 0;
            }
            return _SampleMatNameList[matTypeIndex];
        }

        public static Mat Create(AutoSamplerModel autoSamplerModel, IList<Rack> standardRacks, IList<Rack> sampleRacks, IList<Rack> washStationRacks, AutoSamplerMatType autoSamplerMatType = AutoSamplerMatType.FlatPackSampleMat)
        {
            // Null lists become empty ones, so the constructor always receives a list.
            if (standardRacks == null) standardRacks = new List<Rack>();
            if (sampleRacks == null) sampleRacks = new List<Rack>();
            if (washStationRacks == null) washStationRacks = new List<Rack>();

            // Throws NotImplementedException for any model that MatLayoutFactory has no case for,
            // so no Mat is built for that model.
            MatLayout matLayout = MatLayoutFactory.Create(autoSamplerModel);

            return new Mat(autoSamplerModel, standardRacks, sampleRacks, washStationRacks, matLayout, autoSamplerMatType);
        }
        /// <summary>
        /// Create mat, ignore current value fetch from sampler so as to CREATE TEST
        /// </summary>
        public static Mat Create(bool isIEH_AS)
        {
            // Both presets hold one Standards_AIM3300_1_By_6 rack, three sample racks and one wash
            // station, and both use the default FlatPackSampleMat type. They differ only in model
            // (IEH01 or AIM3300) and in sample rack type.
            if (isIEH_AS)
            {
                AutoSamplerModel autoSamplerModel = AutoSamplerModel.IEH01;
                List<Rack> standardRacks = [
                    Rack.Create(Rack.AutoSamplerRackType.Standards_AIM3300_1_By_6)
                ];
                List<Rack> sampleRacks = [
                    Rack.Create(Rack.AutoSamplerRackType.Original_3_By_8),
                    Rack.Create(Rack.AutoSamplerRackType.Original_3_By_8),
                    Rack.Create(Rack.AutoSamplerRackType.Original_3_By_8)
                ];
                List<Rack> washStationRacks =
                [
                    Rack.Create(Rack.AutoSamplerRackType.WashStation)
                ];
                return Create(autoSamplerModel, standardRacks, sampleRacks, washStationRacks);
            }
            else
            {
                AutoSamplerModel autoSamplerModel = AutoSamplerModel.AIM3300;
                List<Rack> standardRacks = [
                    Rack.Create(Rack.AutoSamplerRackType.Standards_AIM3300_1_By_6)
                ];
                List<Rack> sampleRacks = [
                    Rack.Create(Rack.AutoSamplerRackType.Sample_Rack_Divider),
                    Rack.Create(Rack.AutoSamplerRackType.Sample_Rack_Divider),
                    Rack.Create(Rack.AutoSamplerRackType.Sample_Rack_Divider)
                ];
                List<Rack> washStationRacks =
                [
                    Rack.Create(Rack.AutoSamplerRackType.WashStation)
                ];
                return Create(autoSamplerModel, standardRacks, sampleRacks, washStationRacks);
            }
        }

        /// <summary>
        /// Returns a new position after currentSamplePos, or null for null input, and leaves the
        /// input unchanged. Rack 0 indexes StandardRacks[0], so that list must not be empty when
        /// the rack index is 0 and the sample index is not 0. Racks 1 to SampleRacks.Count map to
        /// SampleRacks[RackIndex - 1], and sample indexes run from 1 to the rack's TotalWays.
        /// </summary>
        public SamplePosition GetNextSamplePosition(SamplePosition currentSamplePos)
        {
            if (currentSamplePos == null)
            {
                return null;
            }

            //first rack is standard rack
            if (currentSamplePos.RackIndex < 0
                || currentSamplePos.RackIndex > SampleRacks.Count)
            {
                return new SamplePosition() { RackIndex = 1, SampleIndex = 1 };
            }

            var nextSamplePos = new SamplePosition();

            //当然位置为起始位置的情况下
            if (currentSamplePos.RackIndex == 0 && currentSamplePos.SampleIndex == 0)
            {
                nextSamplePos.RackIndex = 0;
                nextSamplePos.SampleIndex = 1;
            }
            //当前Rack是第一个Rack（标准瓶架）
            else if (currentSamplePos.RackIndex == 0 && currentSamplePos.SampleIndex < StandardRacks[currentSamplePos.RackIndex].TotalWays)
            {
                nextSamplePos.RackIndex = currentSamplePos.RackIndex;
                nextSamplePos.SampleIndex = currentSamplePos.SampleIndex + 1;
            }
            //当前Rack是第一个Rack（标准瓶架），且当前位置是最后一个位置
            else if (currentSamplePos.RackIndex == 0 && currentSamplePos.SampleIndex >= StandardRacks[currentSamplePos.RackIndex].TotalWays)
            {
                nextSamplePos.RackIndex = 1;
                nextSamplePos.SampleIndex = 1;
            }
            //当前Rack不是第一个Rack（标准瓶架）
            //不管当前位置是不是最后一个位置，都-1获取下一个位置
            else
            {
                // With three sample racks of 24 ways each, (2, 10) gives (2, 11) and (2, 24) gives
                // (3, 1). The last position, (3, 24), wraps to (1, 1) and never back to the
                // standard rack.
                var currentRackIndex = currentSamplePos.RackIndex;
                var currentSampleIndex = currentSamplePos.SampleIndex;
                if (currentSampleIndex < SampleRacks[currentRackIndex - 1].TotalWays)
                {
                    nextSamplePos.RackIndex = currentRackIndex;
                    nextSamplePos.SampleIndex = currentSampleIndex + 1;
                }
                else
                {
                    if (currentRackIndex < SampleRacks.Count)
                    {
                        nextSamplePos.RackIndex = currentRackIndex + 1;
                        nextSamplePos.SampleIndex = 1;
                    }
                    else
                    {
                        nextSamplePos.RackIndex = 1;
                        nextSamplePos.SampleIndex = 1;
                    }
                }
            }

            return nextSamplePos;
        }

        public object Clone()
        {
            // MemberwiseClone copies SamplerModel and MatType, but it would leave the three lists
            // and the layout shared with this mat, so each one is replaced below.
            var result = (Mat)this.MemberwiseClone();//浅复制
            result.StandardRacks = new List<Rack>();
            for (int i = 0; i < StandardRacks.Count; i++)
            {
                result.StandardRacks.Add((Rack)StandardRacks[i].Clone());
            }
            result.SampleRacks = new List<Rack>();
            for (int i = 0; i < SampleRacks.Count; i++)
            {
                result.SampleRacks.Add((Rack)SampleRacks[i].Clone());
            }
            result.WashStations = new List<Rack>();
            for (int i = 0; i < WashStations.Count; i++)
            {
                result.WashStations.Add((Rack)WashStations[i].Clone());
            }
            // Layout Clone is a MemberwiseClone for the layouts shown, so the copy's
            // AllowedRackSizeAtPositions list stays shared with the source.
            result.MatLayout = (MatLayout)this.MatLayout.Clone();

            return result;
        }
    }
}
