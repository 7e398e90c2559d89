/*
 * Defines a QC action as an action type plus free-text information, and a holder that keeps
 * actions in a list; both offer static factories and Clone.
 */
namespace WelmeTia.Devices.EvteRia.QC
{
    public class BaseQcAction : IQcAction, ICloneable
    {
        public BaseQcAction()
        {
            QCActionType = Types.QC_Action_Type.Default;
            AdditionalInformation = string.Empty;
        }
        public BaseQcAction(Types.QC_Action_Type action_Type, string additionalInformation)
        {
            QCActionType = action_Type;
            AdditionalInformation = additionalInformation;
        }

        public Types.QC_Action_Type QCActionType { get; init; }
        public string AdditionalInformation { get; init; }


        public virtual string GetDescription()
        {
            // Formats as "Action Type: <friendly name>, Info: <text>".
            return "Action Type: " + Types.GetFriendlyName_QC_Action(QCActionType) + ", Info: " + AdditionalInformation;
        }


        public static IQcAction Create(Types.QC_Action_Type action_Type, string additionalInformation)
        {
            return new BaseQcAction(action_Type, additionalInformation);
        }

        public object Clone()
        {
            // Both members are init-only, an enum and a string, so a shallow copy carries
            // everything.
            return this.MemberwiseClone();
        }
    }

    public class BaseQcActions : IQcActions, ICloneable
    {
        public BaseQcActions()
        {
            ActionList = new List<IQcAction>();
        }
        public BaseQcActions(IEnumerable<IQcAction> actions)
        {
            // ToList copies the sequence, so later changes to the source collection do not reach
            // ActionList.
            ActionList = actions.ToList<IQcAction>();
        }
        public List<IQcAction> ActionList { get; init; }


        public static IQcActions Create(IEnumerable<IQcAction> actions)
        {
            return new BaseQcActions(actions);
        }
        public static IQcActions CreateEmpty()
        {
            return new BaseQcActions([]);
        }

        public object Clone()
        {
            // Builds a new list that holds the same action instances, not copies of them.
            return Create(ActionList);
        }
    }
}
