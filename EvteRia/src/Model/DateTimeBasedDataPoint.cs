/*
 * A required timestamp and value that object initializers must both set.
 */
namespace EvteRia.Model
{
    public class DateTimeBasedDataPoint
    {
        public required DateTimeOffset XValue_DateTimeOffset { get; set; }
        /// <summary>
        /// Dropping the offset gives the recorded clock time with Kind Unspecified.
        /// </summary>
        public DateTime XValue_DateTime { get { return XValue_DateTimeOffset.DateTime; } }
        public required double YValue { get; set; }
    }
}
