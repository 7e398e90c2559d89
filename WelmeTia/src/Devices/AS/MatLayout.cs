/*
 * MatLayout is the abstract description of how a mat is drawn. It holds rack count limits, the
 * position and size of the wash station, standards and samples areas as fractions of the mat
 * display, how sample racks are arranged, and which rack sizes each position accepts.
 * MatLayoutFactory picks the subclass for a sampler model, and each subclass returns fixed values.
 */
using static WelmeTia.Devices.AS.AutoSampler;
using System.Drawing;

namespace WelmeTia.Devices.AS
{
    //定义Mat上布局，对于不同的Mat，以下参数都不一样
    //这些参数在设备控制中并不会用到，都是为界面显示所用
    public abstract class MatLayout : ICloneable
    {
        #region Mat特定参数

        /// <summary>
        /// 清洗站的最大数量
        /// </summary>
        public abstract int MaxNumberOfWashStations { get; }
        /// <summary>
        /// 标准品瓶架最大数量
        /// </summary>
        public abstract int MaxNumberOfStandardRacks { get; }
        /// <summary>
        /// 放样品瓶架最大数量
        /// </summary>
        public abstract int MaxNumberOfSampleRacks { get; }
        /// <summary>
        /// 清洗站装样瓶架Mat显示区域的位置比值
        /// </summary>
        public abstract PointF WashStationsAreaPositionRatio { get; }
        /// <summary>
        /// 清洗站装样瓶架Mat显示区域的大小比值
        /// </summary>
        public abstract SizeF WashStationsAreaSizeRatio { get; }
        /// <summary>
        /// 标准品瓶架Mat显示区域的位置比值
        /// </summary>
        public abstract PointF StandardsAreaPositionRatio { get; }
        /// <summary>
        /// 标准品瓶架Mat显示区域的大小比值
        /// </summary>
        public abstract SizeF StandardsAreaSizeRatio { get; }
        /// <summary>
        /// 样品瓶架Mat显示区域的位置比值
        /// </summary>
        public abstract PointF SamplesAreaPositionRatio { get; }
        /// <summary>
        /// 样品瓶架Mat显示区域的大小比值
        /// </summary>
        public abstract SizeF SamplesAreaSizeRatio { get; }
        /// <summary>
        /// 放样品瓶架的列数
        /// </summary>
        public abstract int ColumnsOfSampleRacks { get; }
        /// <summary>
        /// 放样品瓶架的顺序,true为先列后行
        /// </summary>
        public abstract bool ColumnFirst { get; }
        /// <summary>
        /// The shown subclasses return true when AllowedRackSizeAtPositions[rackPositionIndex] is
        /// at least sizeOfRack. An index outside the list throws.
        /// </summary>
        public abstract bool AllowOverSizeRack(int rackPositionIndex, int sizeOfRack);
        public abstract List<int> AllowedRackSizeAtPositions { get; }
        #endregion
        /// <summary>
        /// This is a shallow copy: the clone shares reference members, such as the
        /// AllowedRackSizeAtPositions list, with its source.
        /// </summary>
        public virtual object Clone()
        {
            return MemberwiseClone();
        }
    }
}
