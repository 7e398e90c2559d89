namespace EvteRia.Model
{
    /// <summary>
    /// A structure to represent the label of QCChartControl lines,
    /// containing its own name and its own position value
    /// </summary>
    public class QCChartControlLineLabelPoint
    {
        /// <summary>
        /// Pairs the name shown on a control line label with the value of the position where the
        /// label is placed.
        /// </summary>
        public QCChartControlLineLabelPoint(string labelName, double labelValue)
        {
            LabelName = labelName;
            LabelValue = labelValue;
        }

        public string LabelName { get; set; }
        public double LabelValue { get; set; }
    }
}
