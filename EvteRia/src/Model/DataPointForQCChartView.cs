/*
 * A chart point keyed by a DateTime that notifies bound views of changes. X notifies only when the
 * time actually changes, while Y notifies on every assignment, even of the same value; Z notifies
 * nothing.
 */
using System.ComponentModel;

namespace EvteRia.Model
{
    public class DataPointForQCChartView : INotifyPropertyChanged
    {
        public DataPointForQCChartView(DateTime x, double y)
        {
            X = x;
            Y = y;
        }
        /// <summary>
        /// The constructor overwrites this initial value at once.
        /// </summary>
        DateTime _x = DateTime.Now;

        public DateTime X
        {
            get
            {
                return _x;
            }

            set
            {
                // DateTime equality compares ticks only and ignores Kind, so the same ticks with a
                // different Kind raise no event.
                if (_x != value)
                {
                    _x = value;
                    OnPropertyChanged("X");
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
                y = value;
                OnPropertyChanged("Y");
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
