/*
 * A chart data point whose X and Y raise PropertyChanged only when NumericTools.DblEqual says the
 * new value differs, so bound views update only on real changes. The binding-name properties
 * supply the names used both in those notifications and for bindings. Z is a plain property and
 * notifies nothing.
 */
using System.ComponentModel;

using WelmeTia.Utilities;

namespace EvteRia.Model
{
    public class DataPointForPeakChartView : INotifyPropertyChanged
    {
        /// <summary>
        /// Setting through the properties here raises no events, because nothing can have
        /// subscribed yet.
        /// </summary>
        public DataPointForPeakChartView(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// These must match the property names exactly, or bound views will not pick up the
        /// notifications.
        /// </summary>
        public static string XBindingName { get { return "X"; } }
        public static string YBindingName { get { return "Y"; } }

        double x = default;
        public double X
        {
            get
            {
                return x;
            }

            set
            {
                // Equality is decided by DblEqual rather than ==, so what counts as unchanged
                // depends on that helper.
                if (!NumericTools.DblEqual(x, value))
                {
                    x = value;
                    OnPropertyChanged(XBindingName);
                }
            }
        }

        double y = default;
        public double Y
        {
            get
            {
                return y;
            }
            set
            {
                if (!NumericTools.DblEqual(y, value))
                {
                    y = value;
                    OnPropertyChanged(YBindingName);
                }
            }
        }

        public double Z { get; set; }

        public event PropertyChangedEventHandler? PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}
