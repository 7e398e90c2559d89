/*
 * Turns each run behavior into a display string by using the enum's numeric value as an index into
 * a fixed list of names. Callers can also read the whole list through a read-only view.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace EvteRia.Model;

    public static class SequenceRunModelTypes
    {
        public enum RunBehavior
        {
            RunFromTheFirstNotStartedRow,
            RunFromTheSelectedRow,
            RunRowsInSelectedRange,
            RunFromTheFirstNotStartedRowAndWaitForConfirmationToContinue
        }
        /// <summary>
        /// Entries must stay in the same order as RunBehavior, because FriendlyName looks them up
        /// by the enum's integer value. The last entry holds a line break for display.
        /// </summary>
        private static List<string> _runBehaviorFriendlyNameList { get; } = new()
        {
            "Run From the first \"Not Started\" Row",    // RunFromTheFirstNotStartedRow,
            "Run From the Selected Row",                 // RunFromTheSelectedRow,
            "Run Rows in Selected Range",                // RunRowsInSelectedRange
            "Run From the first \"Not Started\" Row and \nWait for Confirmation to Run Next \"Not Started\" Row",
        };

        public static ReadOnlyCollection<string> RunBehaviorFriendlyNameList => _runBehaviorFriendlyNameList.AsReadOnly();
        public static string FriendlyName(this RunBehavior runBehavior)
        {
            // A value outside 0 to 3, such as a cast of 7, gets the first name instead of
            // throwing.
            if ((int)runBehavior >= 0 && (int)runBehavior <= 3)
                return RunBehaviorFriendlyNameList[(int)runBehavior];
            else
                return RunBehaviorFriendlyNameList[0];
        }
    }
