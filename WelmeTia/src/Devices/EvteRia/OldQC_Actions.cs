/*
 * Holds the quality-control actions for a sample and reports which kinds of action are present in
 * the list. Each action carries a sample name, an information text and an action type, and its
 * properties can only be set when it is created. Both classes have private constructors, so
 * instances come only from the static Create methods or from Clone. The Needs... properties each
 * scan the list for one action type. GetDescription joins the text of every action, one action per
 * line.
 */
using System.Text;
using WelmeTia.Properties;
using System.Xml.Serialization;

namespace WelmeTia.Devices.EvteRia;


public class OldQC_Actions : ICloneable
{
    public class QC_Action : ICloneable
    {

        public string SampleName { get; init; } = string.Empty;

        public string Information { get; init; } = string.Empty;

        private QC_Action()
        {


        }

        /// <summary>
        /// The constructor is private, so this factory is the only way to build an action. Its
        /// init-only properties cannot be reassigned after the object initializer runs.
        /// </summary>
        public static QC_Action Create(string sampleName, string information, Types.QC_Action_Type action_Type)
        {

            QC_Action new_QC_Action = new()
            {
                SampleName = sampleName,
                Information = information,
                QC_Action_Type = action_Type
            };

            return new_QC_Action;
        }

        /// <summary>
        /// A memberwise copy gives an independent action, because every member is either a string
        /// or an enum value.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public Types.QC_Action_Type QC_Action_Type { get; init; }

        public virtual string GetDescription()
        {
            return $"QC Action: Type - {Types.GetFriendlyName_QC_Action(QC_Action_Type)}, Sample Name - {SampleName}, Information - {Information}.";
        }
    }

    public List<QC_Action> Actions { get; private set; } = [];


    private OldQC_Actions()
    {

    }

    public bool NoActionsNeeded => !HasActionsNeedToBeTaken;

    /// <summary>
    /// WarningWithPopupWindow actions are not part of this check, so a list that holds only such
    /// actions still reports NoActionsNeeded as true.
    /// </summary>
    public bool HasActionsNeedToBeTaken => NeedsToMarkSampleRow || NeedsToSendWarning || NeedsToFlush || NeedsSuspendRun;

    public bool NeedsToMarkSampleRow => Actions.Any(a => a.QC_Action_Type == Types.QC_Action_Type.Mark_SampleRow);

    /// <summary>
    /// Actions of the Default type are the ones counted as a warning to send.
    /// </summary>
    public bool NeedsToSendWarning => Actions.Any(a => a.QC_Action_Type == Types.QC_Action_Type.Default);

    public bool NeedsToFlush => Actions.Any(a => a.QC_Action_Type == Types.QC_Action_Type.Flush);

    public bool NeedsSuspendRun => Actions.Any(a => a.QC_Action_Type == Types.QC_Action_Type.Suspend_Run);

    public bool NeedsToShowWarningInPopupWindow => Actions.Any(a => a.QC_Action_Type == Types.QC_Action_Type.WarningWithPopupWindow);


    /// <summary>
    /// A null list gives an empty container. Each supplied action is cloned before it is added.
    /// </summary>
    public static OldQC_Actions Create(IList<QC_Action> qC_Actions)
    {
        OldQC_Actions new_QC_Values = new();

        if (qC_Actions != null)
        {
            foreach (var item in qC_Actions)
            {
                new_QC_Values.Actions.Add((QC_Action)item.Clone());
            }
        }

        return new_QC_Values;
    }

    private static List<QC_Action> CloneQC_Actions(List<QC_Action> actions)
    {
        if (actions == null)
        {
            return [];
        }

        // Null entries are dropped, and the new list holds the same action instances rather than
        // copies.
        return actions.Where(a => a != null).ToList();
    }

    public object Clone()
    {
        OldQC_Actions clone = new()
        {
            Actions = CloneQC_Actions(Actions)
        };

        return clone;
    }

    public virtual string GetDescription()
    {
        StringBuilder sb = new();

        int count = 0;
        foreach (var item in Actions)
        {
            sb.Append(item.GetDescription());

            // A line break goes only between entries. With three actions, counts 0 and 1 add a
            // newline and count 2 does not, so there is no trailing newline. An empty list returns
            // an empty string.
            if (count < Actions.Count - 1)
            {
                sb.AppendLine();
            }

            count++;
        }

        return sb.ToString();
    }

    public override string ToString()
    {
        return string.Empty;
    }
}
