using System;
using WelmeTia.Devices;
using WelmeTia.Utilities;

namespace EvteRia.Model
{
    /// <summary>
    /// A class for bindng with the <see cref="QCSigmaLimitsControl"/>'s ItemsSource property for
    /// the control to display Sigma Limit chart. The class contains all the information of QC Samples
    /// and the population parameters of that specific method (templates) in same combined class.
    /// The design of the class is opting for easy data binding with the control, at the expense of code efficiency.
    /// There are two considerations while designing this class.
    /// 1. Because of its specificness, this class can only be used in EvteRia
    /// 2. Adhoc conditions has been coded in controls in order to fix this class by minimal invasion.
    /// </summary>
    public class QCSigmaLimitsControlItemForDataGrid: QCSigmaLimitsControlItem
    {
        public QCSigmaLimitsControlItemForDataGrid(double average, double standardDeviation, int maxSigmaLevel, string worksheetName, DateTimeOffset finishDateTimeOffset,
            string sampleName, double recovery, double finalResult, double peakArea) : 
            base(worksheetName, finishDateTimeOffset, sampleName, recovery, finalResult, peakArea)
        {
            Average = average;
            StandardDeviation = standardDeviation;
            MaxSigmaLevel = maxSigmaLevel;
        }

        public double Average { get; set; }
        public double StandardDeviation { get; set; }
        public int MaxSigmaLevel { get; set; }

        /// <summary>
        /// Signed sigma band of FinalResult, counted from 1 outward. With Average 10 and
        /// StandardDeviation 2, a result of 13 gives 2, and 7 gives -2.
        /// </summary>
        public int ControlArea
        {
            get
            {
                // A standard deviation near zero would make the division meaningless, so 0 is
                // returned instead.
                if (NumericTools.DblEqual(StandardDeviation, 0.0, 1e-12))
                {
                    return 0;
                }
                var diff = FinalResult - Average;
                // The cast truncates toward zero, so the result is the number of whole deviations
                // before the band adjustment.
                var controlArea = (int)(diff / StandardDeviation);
                if (diff > 0)
                {
                    controlArea += 1;
                }
                else
                {
                    // A result exactly at Average has a diff of 0 and takes this branch, giving -1
                    // rather than 0.
                    controlArea -= 1;
                }
                return controlArea;
            }
        }
        
        /// <summary>
        /// For example, -2 displays as "-2σ"; positive values carry no plus sign.
        /// </summary>
        public static string ConvertControlAreaToDisplayString(int controlArea)
        {
            return $"{controlArea}σ";
        }

        public string ControlAreaString
        {
            get
            {
                return ConvertControlAreaToDisplayString(ControlArea);
            }
        }
    }
}
