/*
 * Holds an ordered list of QC conditions and picks out those that apply to a checkpoint, a
 * worksheet or a sample type. Conditions come in through AddCondition or AddConditions, which
 * store the object returned by Clone unless isCloning is false. The static Create picks a
 * method-specific set, and CreateEmpty gives a blank one. CheckIfPassedQcConditions filters the
 * list, runs each matching condition against a worksheet row and gathers the actions of those that
 * fail. The worksheet and sample-type getters split the list by target type and by how many sample
 * types a condition lists.
 */
using WelmeTia.Devices.EvteRia.QC.Conditions;
using WelmeTia.Devices.EvteRia.Worksheet;

namespace WelmeTia.Devices.EvteRia.QC
{
    public class BaseQcConditions : IQcConditions
    {
        /// <summary>
        /// Null is ignored. With isCloning true, the list gets the object returned by Clone rather
        /// than the passed instance; with false, the caller and this set share the same instance.
        /// </summary>
        public virtual void AddCondition(
            IQcCondition condition,
            bool isCloning = true)
        {
            if (condition == null)
                return;

            if (isCloning)
            {
                Conditions.Add((IQcCondition)condition.Clone());
                return;
            }

            Conditions.Add(condition);
        }

        public virtual void AddConditions(
            IEnumerable<IQcCondition>? conditions,
            bool isCloning = true)
        {
            if (conditions == null)
                return;

            // Cloning goes item by item through AddCondition, so null elements are skipped there;
            // the non-cloning path appends the sequence as it is.
            if (isCloning)
            {
                foreach (var condition in conditions)
                {
                    AddCondition(condition, isCloning);
                }
                return;
            }

            Conditions.AddRange(conditions);
        }

        public virtual void AddConditions(
            IQcConditions? conditions,
            bool isCloning = true)
        {
            // A null set gives null here, which the overload above ignores.
            AddConditions(
                conditions?.Conditions,
                isCloning);
        }

        /// <summary>
        /// EPA_1631 is the method used when none is given.
        /// </summary>
        public static IQcConditions CreateDefault()
            => Create(Types.MethodType.EPA_1631);

        public static IQcConditions Create(Types.MethodType methodType)
        {
            // Each listed method type maps to its own factory; any value not listed throws
            // NotImplementedException.
            IQcConditions conditions = methodType switch
            {
                Types.MethodType.EPA_1631 =>
                    QcConditionsFactoryForEpa1631.Create(),
                Types.MethodType.EPA_2457 =>
                    QcConditionsFactoryForEpa2457.Create(),
                Types.MethodType.EPA_IO5 =>
                    QcConditionsFactoryForEpaIO5.Create(),
                Types.MethodType.ASTM_D6350_NaturalGas =>
                    QcConditionsFactoryForAstmD6350.Create(),
                Types.MethodType.EPA_1630 =>
                    QcConditionsFactoryForEpa1630.Create(),
                Types.MethodType.EPA_1631_V2 =>
                    QcConditionsFactoryForEpa1631V2.Create(),
                Types.MethodType.EPA_2457_V2 =>
                    QcConditionsFactoryForEpa2457V2.Create(),
                Types.MethodType.EPA_IO5_V2 =>
                    QcConditionsFactoryForEpaIO5V2.Create(),
                Types.MethodType.ASTM_D6350_NaturalGas_V2 =>
                    QcConditionsFactoryForAstmD6350V2.Create(),
                _ =>
                    throw new NotImplementedException($"MethodType {methodType} is not implemented."),
            };

            return conditions;
        }

        public static IQcConditions CreateEmpty() => new BaseQcConditions();

        public bool CheckIfPassedQcConditions(
            IEnumerable<Types.QC_Target_Type> qCTargetTypeList,
            IEnumerable<Types.QC_Checkpoint_Type> qcCheckpointTypeList,
            IEnumerable<Types.SampleTypeOf26002700> qcTargetSampleTypes,
            SyrelorWorksheet syrelorWorksheet,
            SyrelorWorksheetItem syrelorWorksheetItem,
            out IQcActions qcActions,
            out IQcConditions failedPassingConditions)
        {
            bool isPassedAllQcConditions = true;
            // A condition is kept only if it is enabled, its target type is in qCTargetTypeList,
            // and it shares at least one checkpoint with qcCheckpointTypeList. It must also either
            // target the whole worksheet or share a sample type with qcTargetSampleTypes. The
            // query is lazy and is evaluated again by the Any check and by the loop below.
            var conditions = Conditions
                .Where(c =>
                    c.IsEnabled
                    && qCTargetTypeList.Contains(c.QCTargetType)
                    && c.QcCheckpointTypes.Intersect(qcCheckpointTypeList).Any()
                    && (
                        c.QCTargetType == Types.QC_Target_Type.MultipleSampleRowsOrTheWholeWorksheet
                        || c.QCTargetSampleTypes.Intersect(qcTargetSampleTypes).Any()
                       )
                );

            // Both out values are assigned before the early return, so callers get empty objects
            // rather than null when nothing applies.
            qcActions = BaseQcActions.CreateEmpty();
            failedPassingConditions = CreateEmpty();
            IQcActions globalActions = BaseQcActions.CreateEmpty();
            if (conditions == null || conditions.Any() == false)
                return isPassedAllQcConditions;

            // Every matching condition is evaluated; the loop does not stop at the first failure.
            // For example, with three matching conditions of which two fail, both failures are
            // cloned into failedPassingConditions and both action lists are gathered.
            foreach (var condition in conditions.Where(c => !c.CheckIfPassedQcCondition(
                                                                                         syrelorWorksheet,
                                                                                         syrelorWorksheetItem)))
            {
                isPassedAllQcConditions = false;
                globalActions.AddActions(condition);

                failedPassingConditions.AddCondition(condition);
            }

            // Actions are gathered in globalActions first so that Distinct can drop duplicates, by
            // the action type's equality, before they reach qcActions.
            qcActions.AddActions(globalActions.ActionList.Distinct());

            return isPassedAllQcConditions;
        }

        public IEnumerable<string> GetDescriptions(bool distinct)
        {
            // Because this is an iterator, nothing is selected until the caller enumerates.
            var descriptions = distinct
                ? Conditions
                    .Select(c => c.Description)
                    .Distinct()
                : Conditions
                    .Select(c => c.Description);

            foreach (var descriptionItem in descriptions)
            {
                yield return descriptionItem;
            }
        }

        public bool HasConditionsForWorksheet()
            => GetQcConditionsForWorksheet(isCloning: false).Conditions.Count > 0;

        public IQcConditions GetQcConditionsForWorksheet(bool isCloning)
        {
            IQcConditions qcConditions = CreateEmpty();

            // A condition belongs here if it targets the whole worksheet or lists more than one
            // sample type, even when its target is a single row. IsEnabled is not checked.
            var conditions = Conditions
                .Where(c =>
                    c.QCTargetType == Types.QC_Target_Type.MultipleSampleRowsOrTheWholeWorksheet
                    || c.QCTargetSampleTypes.Count() > 1
                );

            qcConditions.AddConditions(
                conditions,
                isCloning);

            return qcConditions;
        }

        public bool HasConditionsForSampleType(Types.SampleTypeOf26002700 sampleType)
            => GetQcConditionsForSampleType(
                    sampleType,
                    isCloning: false)
                .Conditions.Count > 0;

        public IQcConditions GetQcConditionsForSampleType(
            Types.SampleTypeOf26002700 sampleType,
            bool isCloning)
        {
            IQcConditions qcConditions = CreateEmpty();

            // A single-row condition listing both IPR and OPR is returned here for neither IPR nor
            // OPR, only by the worksheet getter.
            var conditions = Conditions
                .Where(c =>
                    c.QCTargetType == Types.QC_Target_Type.SingleSampleRow
                    && c.QCTargetSampleTypes.Contains(sampleType)
                    && c.QCTargetSampleTypes.Count() == 1
                );

            qcConditions.AddConditions(
                conditions,
                isCloning);

            return qcConditions;
        }

        public object Clone()
        {
            // The copy is a BaseQcConditions whatever the runtime type of this set; it starts
            // empty and each condition is cloned in order.
            BaseQcConditions conditions = new BaseQcConditions();
            foreach (var condition in Conditions)
            {
                conditions.AddCondition(
                    condition,
                    isCloning: true);
            }

            return conditions;
        }

        /// <summary>
        /// Starts as an empty list; an object initializer can supply another list, which is then
        /// used directly.
        /// </summary>
        public List<IQcCondition> Conditions { get; init; } = [];
    }
}
