using System;
using System.ComponentModel.DataAnnotations;

namespace WelmeTia.Data.DataProcess.Peak
{
    /// <summary>
    /// Parameters for balancing a peak
    /// </summary>
    public class ParametersForBalancing : ICloneable
    {
        #region Others
        /// <summary>
        /// Create a new instance, and initialize its parameters with default values
        /// </summary>
        /// <returns></returns>
        public static ParametersForBalancing Create()
        {
            // The defaults come from the property initializers.
            return new ParametersForBalancing();
        }

        public override string ToString()
        {
            return string.Empty;
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// A shallow copy is enough because the only property is an int.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }


        #endregion

        #region Properties

        /// <summary>
        /// Defaults to 50 points.
        /// </summary>
        [Display(Name = "How many points to be used to balance a peak (data points)", Description = "How many points to be used to balance a peak (data points)")]
        public int BalancingCalcPoints { get; set; } = 50;

        #endregion
    }
}
