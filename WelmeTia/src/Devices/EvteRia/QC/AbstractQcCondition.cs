/*
 * Base class for QC conditions. Each condition holds one condition type and its thresholds: a
 * floating value or range, an integer value or range, or a time span around a base time. It also
 * holds the checkpoint and sample types it targets and the QC actions to run. Subclasses fill
 * these in Initialize, which the constructor calls, and decide pass or fail in
 * CheckIfPassedQcCondition, which is reached through IsPassedQcCondition. The Is… and Visibility…
 * properties are derived from QcConditionType and the percentage flags, so a WPF view can show
 * only the editor that fits. Actions and SelectedActionFriendlyNameList mirror each other through
 * friendly names, and Clone gives the copy its own collections, ranges and action list.
 */
using WelmeTia.Data.DataProcess;
using WelmeTia.Devices.EvteRia.Worksheet;
using WelmeTia.DataTypeTemplates;
using LiteDB;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using WelmeTia.Utilities;

namespace WelmeTia.Devices.EvteRia.QC
{
    /// <summary>
    /// The abstract members that subclasses must supply are GetDescription, Initialize and
    /// CheckIfPassedQcCondition.
    /// </summary>
    public abstract class AbstractQcCondition : IQcCondition, ICloneable
    {
        #region Common properties
        public string Name { get; protected set; } = string.Empty;


        public bool IsEnabled { get; set; } = true;


        /// <summary>
        /// SupportedActionList is computed from these checkpoint types, and the list stays empty
        /// until a subclass assigns it.
        /// </summary>
        public IEnumerable<Types.QC_Checkpoint_Type> QcCheckpointTypes { get; protected set; } = [];


        public Types.QC_Condition_Type QcConditionType { get; protected set; } = Types.QC_Condition_Type.FloatingValueRange;

        public IEnumerable<Types.SampleTypeOf26002700> QCTargetSampleTypes { get; protected set; } = [];

        /// <summary>
        /// The field initializer sets this without going through the Actions setter, so
        /// selectedActionFriendlyNameList stays null until Actions or
        /// SelectedActionFriendlyNameList is assigned.
        /// </summary>
        private IQcActions actions = BaseQcActions.CreateEmpty();
        /// <summary>
        /// Cached friendly names of the current actions; while it is null, the getter rebuilds
        /// names from Actions on every read.
        /// </summary>
        private ObservableCollection<object>? selectedActionFriendlyNameList;
        #endregion


        #region Common Methods
        /// <summary>
        /// Computed on each read by the subclass's GetDescription.
        /// </summary>
        public string Description => GetDescription();
        public abstract string GetDescription();


        public void Enable() => IsEnabled = true;


        public void Disable() => IsEnabled = false;

        public Types.QC_Target_Type QCTargetType { get; protected set; }
        #endregion


        #region Helper methods for controlling 'Visibility' of UI controls
        /// <summary>
        /// Returns the enum name "Visible" or "Collapsed" as a string for binding; Hidden is never
        /// produced.
        /// </summary>
        static string VisibilityString(bool isVisible) => isVisible == true ? Visibility.Visible.ToString() : Visibility.Collapsed.ToString();




        /// <summary>
        ///  (Default value is <c>false</c>)
        /// </summary>
        [BsonIgnore]
        public bool IsQcConditionIntegerValue => QcConditionType == Types.QC_Condition_Type.IntegerValue;
        /// <summary>
        ///  (Default value is <c>Visibility.Collapsed.ToString()</c>)
        /// </summary>
        [BsonIgnore]
        public string VisibilityQcConditionIntegerValue => VisibilityString(IsQcConditionIntegerValue);


        /// <summary>
        ///  (Default value is <c>false</c>)
        /// </summary>

        [BsonIgnore]
        public bool IsQcConditionIntegerValueRange => QcConditionType == Types.QC_Condition_Type.IntegerValueRange;

        /// <summary>
        ///  (Default value is <c>Visibility.Collapsed.ToString()</c>)
        /// </summary>
        [BsonIgnore]
        public string VisibilityQcConditionIntegerValueRange => VisibilityString(IsQcConditionIntegerValueRange);


        /// <summary>
        ///  (Default value is <c>false</c>)
        /// </summary>
        [BsonIgnore]
        public bool IsQcConditionFloatingValueInPercentage => QcConditionType == Types.QC_Condition_Type.FloatingValue && IsFloatingValueDisplayedAsPercentage == true;
        /// <summary>
        ///  (Default value is <c>Visibility.Collapsed.ToString()</c>)
        /// </summary>
        [BsonIgnore]
        public string VisibilityQcConditionFloatingValueInPercentage => VisibilityString(IsQcConditionFloatingValueInPercentage);


        /// <summary>
        ///  (Default value is <c>false</c>)
        /// </summary>
        [BsonIgnore]
        public bool IsQcConditionFloatingValueNotInPercentage => QcConditionType == Types.QC_Condition_Type.FloatingValue && IsFloatingValueDisplayedAsPercentage == false;
        /// <summary>
        ///  (Default value is <c>Visibility.Collapsed.ToString()</c>)
        /// </summary>
        [BsonIgnore]
        public string VisibilityQcConditionFloatingValueNotInPercentage => VisibilityString(IsQcConditionFloatingValueNotInPercentage);


        /// <summary>
        /// (Default value is <c>false</c>)
        /// </summary>
        [BsonIgnore]
        public bool IsQcConditionFloatingRangeInPercentage => QcConditionType == Types.QC_Condition_Type.FloatingValueRange && IsFloatingValueRangeDisplayedAsPercentage == true;
        /// <summary>
        ///  (Default value is <c>Visibility.Collapsed.ToString()</c>)
        /// </summary>
        [BsonIgnore]
        public string VisibilityQcConditionFloatingRangeInPercentage => VisibilityString(IsQcConditionFloatingRangeInPercentage);


        /// <summary>
        /// (Default value is <c>false</c>)
        /// </summary>
        [BsonIgnore]
        public bool IsQcConditionFloatingRangeNotInPercentage => QcConditionType == Types.QC_Condition_Type.FloatingValueRange && IsFloatingValueRangeDisplayedAsPercentage == false;
        /// <summary>
        ///  (Default value is <c>Visibility.Collapsed.ToString()</c>)
        /// </summary>
        [BsonIgnore]
        public string VisibilityQcConditionFloatingRangeNotInPercentage => VisibilityString(IsQcConditionFloatingRangeNotInPercentage);



        /// <summary>
        /// (Default value is <c>false</c>)
        /// </summary>
        [BsonIgnore]
        public bool IsQcConditionFloatingRange => QcConditionType == Types.QC_Condition_Type.FloatingValueRange;
        /// <summary>
        /// (Default value is <c>Visibility.Collapsed.ToString()</c>)
        /// </summary>
        [BsonIgnore]
        public string VisibilityQcConditionFloatingRange => VisibilityString(IsQcConditionFloatingRange);


        /// <summary>
        /// (Default value is <c>false</c>)
        /// </summary>
        [BsonIgnore]
        public bool IsQcConditionTimeSpanRange => QcConditionType == Types.QC_Condition_Type.TimeSpanRange;
        /// <summary>
        /// (Default value is <c>Visibility.Collapsed.ToString()</c>)
        /// </summary>
        [BsonIgnore]
        public string VisibilityQcConditionTimeSpanRange => VisibilityString(IsQcConditionTimeSpanRange);


        /// <summary>
        /// (Default value is <c>false</c>)
        /// </summary>
        [BsonIgnore]
        public bool IsQcConditionNotNumberAndDateTime => QcConditionType == Types.QC_Condition_Type.NotANumericOrDateTimeCondition;
        /// <summary>
        /// (Default value is <c>Visibility.Collapsed.ToString()</c>)
        /// </summary>
        [BsonIgnore]
        public string VisibilityQcConditionNotNumberAndDateTime => VisibilityString(IsQcConditionNotNumberAndDateTime);
        #endregion



        #region Methods and properties about 'Action' of a Qc Condition
        /// <summary>
        /// Assigning Actions also rebuilds the cached friendly-name list, for example two actions
        /// give a two-item collection of their friendly names in list order.
        /// </summary>
        public IQcActions Actions
        {
            get => this.actions;
            set
            {
                this.actions = value;

                var actionsFriendlyNames = new List<string>();
                // Writes the backing field directly, so the assigned actions are kept as they are.
                foreach (var action in this.Actions.ActionList) { actionsFriendlyNames.Add(WelmeTia.Devices.Types.GetFriendlyName_QC_Action(action.QCActionType)); }
                var temp = new ObservableCollection<object>();
                foreach (var item in actionsFriendlyNames)
                {
                    temp.Add(item);
                }
                // Replaces the cache instead of editing it, so a collection read earlier from
                // SelectedActionFriendlyNameList no longer reflects the current actions.
                this.selectedActionFriendlyNameList = temp;
            }
        }

        /// <summary>
        /// Friendly-name view of Actions for a multi-select control; reads and writes translate
        /// between display names and QC_Action_Type values.
        /// </summary>
        public ObservableCollection<object> SelectedActionFriendlyNameList
        {
            get
            {
                // With no cache, a fresh collection is built on every read and never stored, so
                // items added to it do not change Actions.
                if (this.selectedActionFriendlyNameList == null)
                {
                    var actionsFriendlyNames = new List<string>();
                    foreach (var action in this.Actions.ActionList) { actionsFriendlyNames.Add(WelmeTia.Devices.Types.GetFriendlyName_QC_Action(action.QCActionType)); }
                    var temp = new ObservableCollection<object>();
                    foreach (var item in actionsFriendlyNames)
                    {
                        temp.Add(item);
                    }
                    return temp;
                }
                else
                {
                    return this.selectedActionFriendlyNameList;
                }
            }
            set
            {
                // Assignment clears the existing actions in place and rebuilds them from the
                // names; a null value leaves Actions empty.
                this.Actions.ClearActions();
                if (value != null)
                {
                    foreach (var item in value)
                    {
                        // Items that are not strings are skipped, and each name becomes a new
                        // action with empty AdditionalInformation, so information on the old
                        // actions is dropped.
                        if (item is string name)
                        {
                            var actionType = WelmeTia.Devices.Types.FindQC_Action_TypeByFriendlyName(name);
                            this.Actions.AddAction(BaseQcAction.Create(actionType, string.Empty));
                        }
                    }
                }
                // Stores the assigned collection itself, or null, so later reads return that same
                // instance.
                this.selectedActionFriendlyNameList = value;
            }
        }

        /// <summary>
        /// Not persisted; rebuilt on every read from the condition's checkpoint types.
        /// </summary>
        [BsonIgnore]
        public ObservableCollection<string> SupportedActionList
        {
            get
            {
                var result = new ObservableCollection<string>();
                var actionTypes = Types.GetSupportedActionTypesFromCheckpointTypes(this.QcCheckpointTypes);

                foreach (var item in actionTypes) { result.Add(Types.GetFriendlyName_QC_Action(item)); }

                return result;
            }
        }
        #endregion



        #region Numerical condition methods and properties - FloatingValueRange
        /// <summary>
        /// Stored as fractions, and the setter also recomputes the percentage copy, for example Min
        /// 0.05 and Max 0.2 give 5 and 20.
        /// </summary>
        private DataPoint floatingValueRange = new(0d, 0d);
        private DataPoint floatingValueRangeInPercentage;

        public DataPoint FloatingValueRange
        {
            get => floatingValueRange;
            set
            {
                floatingValueRange = value;
                FloatingValueRangeInPercentage = new DataPoint(FloatingValueRange.Min * 100d, FloatingValueRange.Max * 100d);
            }
        }

        public DataPoint FloatingValueRangeInPercentage
        {
            get
            {
                // Needed because the field initializer sets floatingValueRange directly without
                // the setter, which leaves the percentage cache null until first read.
                if (floatingValueRangeInPercentage == null && FloatingValueRange != null)
                {
                    floatingValueRangeInPercentage = new DataPoint(FloatingValueRange.Min * 100d, FloatingValueRange.Max * 100d);
                }
                return floatingValueRangeInPercentage;
            }
            set
            {
                // Keeps the assigned object as the cache, then writes its values divided by 100
                // into X and Y of the existing fraction range object rather than replacing it, so
                // 5 and 20 become 0.05 and 0.2.
                floatingValueRangeInPercentage = value;
                if (value != null)
                {
                    FloatingValueRange.X = value.Min / 100d;
                    FloatingValueRange.Y = value.Max / 100d;
                }
            }
        }
        /// <summary>
        /// (Default value is <c>false</c>)
        /// </summary>
        public bool IsFloatingValueRangeDisplayedAsPercentage { get; protected set; }

        /// <summary>
        /// Floating ranges include both bounds unless a subclass changes these.
        /// </summary>
        public bool IsIncludingLowBoundOfFloatingValueRange { get; protected set; } = true;
        public bool IsIncludingHighBoundOfFloatingValueRange { get; protected set; } = true;






        /// <summary>
        /// (Default value is <c>true</c>)
        /// </summary>
        public bool IsIncludingFloatingValue { get; protected set; } = true;
        /// <summary>
        /// (Default value is <c>false</c>)
        /// </summary>
        public bool IsFloatingValueDisplayedAsPercentage { get; protected set; }

        /// <summary>
        /// The threshold is held as a fraction, and FloatingValueInPercentage is a ×100 view of it.
        /// </summary>
        public double FloatingValue { get; set; }

        /// <summary>
        /// Not persisted; reading gives 25 when FloatingValue is 0.25, and writing 5 stores 0.05.
        /// </summary>
        [BsonIgnore]
        public double FloatingValueInPercentage
        {
            get { return FloatingValue * 100d; }
            set { FloatingValue = value / 100d; }
        }

        /// <summary>
        /// Passes the two inclusion flags through to DataPoint.IsWithinRange.
        /// </summary>
        public virtual bool IsWithinFloatingValueRange(double value) => FloatingValueRange.IsWithinRange(value: value, isIncludingLowBound: IsIncludingLowBoundOfFloatingValueRange, isIncludingHighBound: IsIncludingHighBoundOfFloatingValueRange);
        /// <summary>
        /// In exclusive mode this is a plain comparison, while inclusive mode goes through
        /// NumericTools with 1e-12 instead of &gt;=; the integer counterparts compare exactly.
        /// </summary>
        public virtual bool IsAboveFloatingValue(double value) => IsIncludingFloatingValue == false ? value > FloatingValue : NumericTools.DblEqualOHigher(value, FloatingValue, 1e-12);
        public virtual bool IsBelowFloatingValue(double value) => IsIncludingFloatingValue == false ? value < FloatingValue : NumericTools.DblEqualOrLower(value, FloatingValue, 1e-12);
        #endregion


        #region Numerical condition methods and properties - IntegerValueRange
        /// <summary>
        /// Defaults to 0..0 with both bounds included.
        /// </summary>
        public DataPoint<int> IntegerValueRange { get; set; } = new(0, 0);

        public bool IsIncludingLowBoundOfIntegerValueRange { get; protected set; } = true;
        public bool IsIncludingHighBoundOfIntegerValueRange { get; protected set; } = true;

        /// <summary>
        /// (Default value is <c>true</c>)
        /// </summary>
        public bool IsIncludingIntegerValue { get; protected set; } = true;

        public int IntegerValue { get; set; }

        public virtual bool IsWithinIntegerValueRange(int value) => this.IntegerValueRange.IsWithinRange(value: value, isIncludingLowBound: this.IsIncludingLowBoundOfIntegerValueRange, isIncludingHighBound: this.IsIncludingHighBoundOfIntegerValueRange);
        /// <summary>
        /// With IsIncludingIntegerValue true and IntegerValue 5, a value of 5 counts as above (and
        /// also as below); with it false, only 6 and up count as above.
        /// </summary>
        public virtual bool IsAboveIntegerValue(int value) => this.IsIncludingIntegerValue == false ? value > this.IntegerValue : value >= this.IntegerValue;
        public virtual bool IsBelowIntegerValue(int value) => this.IsIncludingIntegerValue == false ? value < this.IntegerValue : value <= this.IntegerValue;
        #endregion


        #region Numerical condition methods and properties - TimeSpanRange
        /// <summary>
        /// Signed offset from a base time; only subclasses set it directly, while
        /// TimeSpanRangeInHours is publicly settable.
        /// </summary>
        public TimeSpan TimeSpanRange { get; protected set; }
        /// <summary>
        /// Converts through hours as a double, for example 1.5 gives 90 minutes.
        /// </summary>
        public double TimeSpanRangeInHours { get => TimeSpanRange.TotalHours; set => TimeSpanRange = TimeSpan.FromHours(value); }

        /// <summary>
        /// Both flags default to false, so the time window excludes its end points unless a
        /// subclass sets them.
        /// </summary>
        public bool IsIncludingLowBoundOfTimeSpanRange { get; protected set; }
        public bool IsIncludingHighBoundOfTimeSpanRange { get; protected set; }

        /// <summary>
        /// Builds a window between baseDateTime and baseDateTime plus TimeSpanRange, then tests
        /// checkingDateTime against it.
        /// </summary>
        public virtual bool IsWithinTimeSpanRange(DateTimeOffset checkingDateTime, DateTimeOffset baseDateTime)
        {
            DateTimeOffset dateOne, dateTwo;

            // Puts the earlier end first: with base 10:00, −2 h gives 08:00 to 10:00 and +3 h
            // gives 10:00 to 13:00. A zero span gives a window of a single instant.
            if (TimeSpanRange < TimeSpan.Zero)
            {
                dateOne = baseDateTime + TimeSpanRange;
                dateTwo = baseDateTime;
            }
            else
            {
                dateOne = baseDateTime;
                dateTwo = baseDateTime + TimeSpanRange;
            }

            var dateRange = new DateTimeRange()
            {
                DateTimeOne = dateOne,
                DateTimeTwo = dateTwo
            };

            return dateRange.IsWithinRange(dateTimeForEvaluation: checkingDateTime,
                isIncludingLowBound: IsIncludingLowBoundOfTimeSpanRange,
                isIncludingHighBound: IsIncludingHighBoundOfTimeSpanRange);
        }

        #endregion

        /// <summary>
        /// Returns a clone, so callers that edit the returned list leave this condition's actions
        /// unchanged.
        /// </summary>
        public IQcActions GetAllActions()
        {
            return (IQcActions)Actions.Clone();
        }

        /// <summary>
        /// The base version ignores all four arguments and returns every action; subclasses can
        /// override it to filter.
        /// </summary>
        public virtual IQcActions GetActionsByConditions(Types.QC_Target_Type qcTargetType, IEnumerable<Types.QC_Checkpoint_Type> qcCheckpointTypes, Types.QC_Condition_Type qcConditionType, IEnumerable<Types.SampleTypeOf26002700> qcTargetSampleTypes)
        {
            return GetAllActions();
        }



        #region IQcCondition interface IMPLEMENTATION region, which must be implemented by sub-classes
        /// <summary>
        /// Called from the base constructor, so it runs before any subclass constructor body; by C#
        /// rules the subclass field initializers have already run at that point.
        /// </summary>
        public abstract void Initialize();
        #endregion

        /// <summary>
        /// Virtual entry point that by default forwards to CheckIfPassedQcCondition.
        /// </summary>
        public virtual bool IsPassedQcCondition(SyrelorWorksheet syrelorWorksheet, SyrelorWorksheetItem syrelorWorksheetItem)
        {
            return CheckIfPassedQcCondition(syrelorWorksheet, syrelorWorksheetItem);
        }
        #region IQcCondition interface IMPLEMENTATION region, which must be implemented by sub-classes - END
        public abstract bool CheckIfPassedQcCondition(SyrelorWorksheet syrelorWorksheet, SyrelorWorksheetItem syrelorWorksheetItem);

        #endregion



        protected AbstractQcCondition()
        {
            Initialize();
        }

        public object Clone()
        {
            // MemberwiseClone shares every reference, so the mutable members are replaced below.
            var result = (AbstractQcCondition)this.MemberwiseClone();

            // Spreads into new collections so the clone's target lists are independent of the
            // source's.
            result.QcCheckpointTypes = [.. this.QcCheckpointTypes];
            result.QCTargetSampleTypes = [.. this.QCTargetSampleTypes];

            // Goes through the setter, which also builds a percentage range; the next step then
            // overwrites that with a copy of the source's own percentage range.
            result.FloatingValueRange = new DataPoint(this.FloatingValueRange.Min, this.FloatingValueRange.Max);
            if (this.FloatingValueRangeInPercentage != null)
            {
                result.FloatingValueRangeInPercentage = new DataPoint(this.FloatingValueRangeInPercentage.Min, this.FloatingValueRangeInPercentage.Max);
            }

            result.IntegerValueRange = new DataPoint<int>(this.IntegerValueRange.Min, this.IntegerValueRange.Max);

            result.TimeSpanRange = new TimeSpan(this.TimeSpanRange.Ticks);

            // The Actions setter also refreshes the clone's friendly-name cache from the copied
            // actions.
            result.Actions = (IQcActions)this.Actions.Clone();

            return result;
        }
    }
}
