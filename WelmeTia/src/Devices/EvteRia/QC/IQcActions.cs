/*
 * An interface around a list of QC actions, whose default members report which kinds of action are
 * present and add, clear or describe actions. Each Needs flag is true when any action of its type
 * is in ActionList. BsonIgnore keeps these computed values out of LiteDB documents. Default
 * interface members are reachable only through an IQcActions-typed reference.
 */
using System.Text;

namespace WelmeTia.Devices.EvteRia.QC
{
    public interface IQcActions : ICloneable
    {
        List<IQcAction> ActionList { get; }

        [LiteDB.BsonIgnore]
        public bool NoActionsNeeded => !HaveActionsNeedToBeTaken;

        [LiteDB.BsonIgnore]
        public bool HaveActionsNeedToBeTaken => ActionList.Count > 0;

        [LiteDB.BsonIgnore]
        public bool NeedsToMarkSampleRow => ActionList
               .Any(a => a.QCActionType == Types.QC_Action_Type.Mark_SampleRow);

        [LiteDB.BsonIgnore]
        public bool NeedsToSendWarning => ActionList
               .Any(a => a.QCActionType == Types.QC_Action_Type.Default);

        [LiteDB.BsonIgnore]
        public bool NeedsToFlush => ActionList
               .Any(a => a.QCActionType == Types.QC_Action_Type.Flush);

        [LiteDB.BsonIgnore]
        public bool NeedsToSuspendRun => ActionList
               .Any(a => a.QCActionType == Types.QC_Action_Type.Suspend_Run);

        [LiteDB.BsonIgnore]
        public bool NeedsToShowWarningInPopupWindow => ActionList
               .Any(a => a.QCActionType == Types.QC_Action_Type.WarningWithPopupWindow);

        [LiteDB.BsonIgnore]
        public bool NeedsToInvalidateTheSampleRow => ActionList
               .Any(a => a.QCActionType == Types.QC_Action_Type.InvalidateTheSampleRow);

        [LiteDB.BsonIgnore]
        public bool NeedsToNotCalculateResultOfTheSampleRow => ActionList
               .Any(a => a.QCActionType == Types.QC_Action_Type.DoNotCalculateResultForTheSampleRow);

        public void AddAction(IQcAction action)
        {
            if (action == null)
                return;

            // A null action is ignored, and a null ActionList silently drops the action.
            ActionList?.Add(action);
        }

        public void AddActions(IEnumerable<IQcAction>? actions)
        {
            if (actions == null)
                return;

            // Items are added by reference, so one action object can sit in several lists at once,
            // such as a condition's Actions and the list built by CheckIfPassedQcConditions.
            ActionList?.AddRange(actions);
        }

        public void AddActions(IQcActions? qcActions)
        {
            if (qcActions == null)
                return;

            AddActions(qcActions.ActionList);
        }

        public void AddActions(IQcCondition? qcCondition)
        {
            if (qcCondition == null)
                return;

            AddActions(qcCondition.Actions);
        }

        public void ClearActions()
        {
            ActionList?.Clear();
        }

        public string GetDescription()
        {
            // One line per action, each ending with a line break; an empty list gives an empty
            // string.
            StringBuilder actions = new StringBuilder();

            foreach (var action in ActionList)
            {
                actions.AppendLine(action.GetDescription());
            }

            return actions.ToString();
        }
    }
}
