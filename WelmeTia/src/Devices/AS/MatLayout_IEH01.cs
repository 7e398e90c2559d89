/*
 * Fixed layout for the IEH01 model. Its area ratios, single sample-rack column and rack-size
 * limits match the AIM3300 layout; only the AutoSampler lookups for the limits use IEH01. The wash
 * station and standards areas share a top band 0.1 high, split at x 0.2, and the samples area
 * fills the 0.9 below.
 */
using static WelmeTia.Devices.AS.AutoSampler;
using System.Drawing;

namespace WelmeTia.Devices.AS
{
    /// <summary>
    /// Mat布局
    /// </summary>
    public class MatLayout_IEH01 : MatLayout
    {
        #region Mat特定参数

        /// <summary>
        /// 清洗站的最大数量
        /// </summary>
        public override int MaxNumberOfWashStations => AutoSampler.GetMaxNumberOfWashStationRack(AutoSamplerModel.IEH01);

        /// <summary>
        /// 标准品瓶架最大数量
        /// </summary>
        public override int MaxNumberOfStandardRacks => AutoSampler.GetMaxWaysOfStandardRack(AutoSamplerModel.IEH01);

        /// <summary>
        /// 放样品瓶架最大数量
        /// </summary>
        public override int MaxNumberOfSampleRacks => AutoSampler.GetMaxNumberOfSampleRack(AutoSamplerModel.IEH01);

        /// <summary>
        /// 清洗站装样瓶架Mat显示区域的位置比值
        /// </summary>
        public override PointF WashStationsAreaPositionRatio => new(0f, 0f);

        /// <summary>
        /// 清洗站装样瓶架Mat显示区域的大小比值
        /// </summary>
        public override SizeF WashStationsAreaSizeRatio => new(0.2f, 0.1f);

        /// <summary>
        /// 标准品瓶架Mat显示区域的位置比值
        /// </summary>
        public override PointF StandardsAreaPositionRatio => new(0.2f, 0f);

        /// <summary>
        /// 标准品瓶架Mat显示区域的大小比值
        /// </summary>
        public override SizeF StandardsAreaSizeRatio => new(0.8f, 0.1f);

        /// <summary>
        /// 样品瓶架Mat显示区域的位置比值
        /// </summary>
        public override PointF SamplesAreaPositionRatio => new(0f, 0.1f);

        /// <summary>
        /// 样品瓶架Mat显示区域的大小比值
        /// </summary>
        public override SizeF SamplesAreaSizeRatio => new(1f, 0.9f);

        /// <summary>
        /// 放样品瓶架的列数
        /// </summary>
        public override int ColumnsOfSampleRacks => 1;

        /// <summary>
        /// 放样品瓶架的顺序,true为先列后行
        /// </summary>
        public override bool ColumnFirst => true;

        public override List<int> AllowedRackSizeAtPositions { get; }
        /// <summary>
        /// With [3, 2, 1], position 0 takes racks up to size 3, position 1 up to size 2, and
        /// position 2 only size 1. For example, a size-2 rack at position 2 returns false.
        /// </summary>
        public override bool AllowOverSizeRack(int rackPositionIndex, int sizeOfRack)
        {
            return AllowedRackSizeAtPositions[rackPositionIndex] >= sizeOfRack;
        }
        #endregion
        public MatLayout_IEH01()
        {
            // Three positions; an index of 3 or more passed to AllowOverSizeRack throws
            // ArgumentOutOfRangeException.
            AllowedRackSizeAtPositions = [3, 2, 1];
        }
    }
}
