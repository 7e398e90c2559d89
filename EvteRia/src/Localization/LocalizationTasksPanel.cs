/*
 * Supplies the task bar group headers for operations, auto sampler, carrier gas and hardware, each
 * read from lang on every get.
 */
namespace EvteRia.Localization
{

    public class LocalizationTasksPanel : BaseLocalization
    {
        public static string TaskBarOperations {get { return lang.TasksPanel_TaskBar_Operations;} }

        public static string TaskBarAutoSampler { get { return lang.TasksPanel_TaskBar_AutoSampler; } }

        public static string TaskBarCarrierGas { get { return lang.TasksPanel_TaskBar_CarrierGas;} }

        public static string TaskBarHardware { get { return lang.TasksPanel_TaskBar_Hardware; } }
    }
}
