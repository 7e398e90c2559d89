/*
 * Holds fixed stpr_* configuration values as strings and builds two parallel command lists from
 * them. The conf_write commands set each value, and the conf_read commands query it. Both lists
 * use the same 19 names in the same order, so entry i of WriteCommands and entry i of ReadCommands
 * refer to the same setting. Every command ends with \r\n.
 */
using System.Collections.ObjectModel;

namespace WelmeTia.Devices.AS
{
    public class MotionVariables
    {
        /// <summary>
        /// The values are kept as strings so they go into the commands exactly as written; for
        /// example, stpr_x_vi gives "conf_write(stpr_x_vi,0.2)\r\n". Changing a value here changes
        /// the command text.
        /// </summary>
        public const string stpr_x_vi = "0.2";
        public const string stpr_x_vf = "5.5";
        public const string stpr_x_a = "0.15";
        public const string stpr_x_j = "0.00015";

        public const string stpr_t_vi = "0.2";
        public const string stpr_t_vf = "5.0";
        public const string stpr_t_a = "0.15";
        public const string stpr_t_j = "0.00015";

        public const string stpr_zu_vi = "0.3";
        public const string stpr_zu_vf = "0.7";
        public const string stpr_zu_a = "0.07";
        public const string stpr_zu_j = "0.00015";

        public const string stpr_zd_vi = "0.2";
        public const string stpr_zd_vf = "0.4";
        public const string stpr_zd_a = "0.07";
        public const string stpr_zd_j = "0.00015";

        /// <summary>
        /// The three error band values are written after the sixteen x, t, zu and zd values.
        /// </summary>
        public const string stpr_x_error_band = "8";
        public const string stpr_t_error_band = "8";
        public const string stpr_z_error_band = "8";

        /// <summary>
        /// Static and shared by every instance, built once from the constants above.
        /// </summary>
        private static List<string> _writeCommands = [
            $"conf_write(stpr_x_vi,{stpr_x_vi})\r\n",
            $"conf_write(stpr_x_vf,{stpr_x_vf})\r\n",
            $"conf_write(stpr_x_a,{stpr_x_a})\r\n",
            $"conf_write(stpr_x_j,{stpr_x_j})\r\n",
            $"conf_write(stpr_t_vi,{stpr_t_vi})\r\n",
            $"conf_write(stpr_t_vf,{stpr_t_vf})\r\n",
            $"conf_write(stpr_t_a,{stpr_t_a})\r\n",
            $"conf_write(stpr_t_j,{stpr_t_j})\r\n",
            $"conf_write(stpr_zu_vi,{stpr_zu_vi})\r\n",
            $"conf_write(stpr_zu_vf,{stpr_zu_vf})\r\n",
            $"conf_write(stpr_zu_a,{stpr_zu_a})\r\n",
            $"conf_write(stpr_zu_j,{stpr_zu_j})\r\n",
            $"conf_write(stpr_zd_vi,{stpr_zd_vi})\r\n",
            $"conf_write(stpr_zd_vf,{stpr_zd_vf})\r\n",
            $"conf_write(stpr_zd_a,{stpr_zd_a})\r\n",
            $"conf_write(stpr_zd_j,{stpr_zd_j})\r\n",
            $"conf_write(stpr_x_error_band,{stpr_x_error_band})\r\n",
            $"conf_write(stpr_t_error_band,{stpr_t_error_band})\r\n",
            $"conf_write(stpr_z_error_band,{stpr_z_error_band})\r\n"
        ];

        /// <summary>
        /// Holds the names only, with no values, in the same order as _writeCommands.
        /// </summary>
        private static List<string> _readCommands = [
            $"conf_read(stpr_x_vi)\r\n",
            $"conf_read(stpr_x_vf)\r\n",
            $"conf_read(stpr_x_a)\r\n",
            $"conf_read(stpr_x_j)\r\n",
            $"conf_read(stpr_t_vi)\r\n",
            $"conf_read(stpr_t_vf)\r\n",
            $"conf_read(stpr_t_a)\r\n",
            $"conf_read(stpr_t_j)\r\n",
            $"conf_read(stpr_zu_vi)\r\n",
            $"conf_read(stpr_zu_vf)\r\n",
            $"conf_read(stpr_zu_a)\r\n",
            $"conf_read(stpr_zu_j)\r\n",
            $"conf_read(stpr_zd_vi)\r\n",
            $"conf_read(stpr_zd_vf)\r\n",
            $"conf_read(stpr_zd_a)\r\n",
            $"conf_read(stpr_zd_j)\r\n",
            $"conf_read(stpr_x_error_band)\r\n",
            $"conf_read(stpr_t_error_band)\r\n",
            $"conf_read(stpr_z_error_band)\r\n"
        ];
        /// <summary>
        /// Each instance gets its own read-only wrapper over the same static list, so callers
        /// cannot add, remove or replace commands through it.
        /// </summary>
        public ReadOnlyCollection<string> WriteCommands { get; } = _writeCommands.AsReadOnly();
        public ReadOnlyCollection<string> ReadCommands { get; } = _readCommands.AsReadOnly();
    }
}
