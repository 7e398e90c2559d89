/*
 * Fixed layout for the AIM3600 model, with the narrowest top band of the shown layouts. The wash
 * station (x 0 to 0.2) and standards (x 0.2 to 1.0) areas take 0.09 of the height. The samples
 * area below takes the other 0.91 across the full width and holds sample racks in two columns.
 * Limits are read from AutoSampler for AIM3600 on each access.
 */
using static WelmeTia.Devices.AS.AutoSampler;
using System.Drawing;

namespace WelmeTia.Devices.AS
{
    /// <summary>
    /// Mat布局
    /// </summary>
    public class MatLayout_AIM3600 : MatLayout
    {
        #region Mat特定参数

        /// <summary>
        /// 清洗站的最大数量
        /// </summary>
        public override int MaxNumberOfWashStations => AutoSampler.GetMaxNumberOfWashStationRack(AutoSamplerModel.AIM3600);

        /// <summary>
        /// 标准品瓶架最大数量
        /// </summary>
        public override int MaxNumberOfStandardRacks => AutoSampler.GetMaxWaysOfStandardRack(AutoSamplerModel.AIM3600);

        /// <summary>
        /// 放样品瓶架最大数量
        /// </summary>
        public override int MaxNumberOfSampleRacks => AutoSampler.GetMaxNumberOfSampleRack(AutoSamplerModel.AIM3600);

        /// <summary>
        /// 清洗站装样瓶架Mat显示区域的位置比值
        /// </summary>
        public override PointF WashStationsAreaPositionRatio => new(0f, 0f);

        /// <summary>
        /// 清洗站装样瓶架Mat显示区域的大小比值
        /// </summary>
        public override SizeF WashStationsAreaSizeRatio => new(0.2f, 0.09f);

        /// <summary>
        /// 标准品瓶架Mat显示区域的位置比值
        /// </summary>
        public override PointF StandardsAreaPositionRatio => new(0.2f, 0f);

        /// <summary>
        /// 标准品瓶架Mat显示区域的大小比值
        /// </summary>
        public override SizeF StandardsAreaSizeRatio => new(0.8f, 0.09f);

        /// <summary>
        /// 样品瓶架Mat显示区域的位置比值
        /// </summary>
        public override PointF SamplesAreaPositionRatio => new(0f, 0.09f);

        /// <summary>
        /// 样品瓶架Mat显示区域的大小比值
        /// </summary>
        public override SizeF SamplesAreaSizeRatio => new(1f, 0.91f);

        /// <summary>
        /// 放样品瓶架的列数
        /// </summary>
        public override int ColumnsOfSampleRacks => 2;

        /// <summary>
        /// 放样品瓶架的顺序,true为先列后行
        /// </summary>
        public override bool ColumnFirst => true;

        public override List<int> AllowedRackSizeAtPositions { get; }
        #endregion
        /// <summary>
        /// Across the seven positions [3, 3, 2, 1, 3, 2, 1], a size-3 rack fits at positions 0, 1
        /// and 4. A size-2 rack also fits at 2 and 5, and a size-1 rack fits anywhere. An index of
        /// 7 or more throws ArgumentOutOfRangeException.
        /// </summary>
        public override bool AllowOverSizeRack(int rackPositionIndex, int sizeOfRack)
        {
            return AllowedRackSizeAtPositions[rackPositionIndex] >= sizeOfRack;
        }
        public MatLayout_AIM3600()
        {
            // Seven entries, the most of any layout shown.
            AllowedRackSizeAtPositions = [3, 3, 2, 1, 3, 2, 1];
        }
    }
}
