/*
 * Keeps a capped list of user-entered strings, each with the time it was last used, behind a fixed
 * set of built-in defaults. AddEntry adds a new string or refreshes an existing one, and evicts
 * the least recently used strings to stay within Max_Entry. DeleteEntry removes a string. The
 * AutoCompleteEntries getter returns clones of the defaults followed by the stored strings. LiteDB
 * attributes mark which members are left out of the stored document.
 */
using System.Collections.ObjectModel;
using LiteDB;

namespace WelmeTia.Devices.EvteRia
{

    public class AutoComplete
    {

        /// <summary>
        /// Holds only user-added strings; the defaults are never inserted here, so DeleteEntry
        /// cannot remove them.
        /// </summary>
        private List<AutoCompleteEntry> _AutoCompleteEntries { get; set; } = [];

        /// <summary>
        /// Shared by every instance; the MaxValue timestamps make these entries compare later than
        /// any real entry under CompareTo.
        /// </summary>
        [BsonIgnore]
        private static ObservableCollection<AutoCompleteEntry> _defaultEntries { get; } =
        [
            new AutoCompleteEntry("Clean", DateTimeOffset.MaxValue),
            new AutoCompleteEntry("CalBlk", DateTimeOffset.MaxValue),
            new AutoCompleteEntry("CalBlank", DateTimeOffset.MaxValue),
            new AutoCompleteEntry("PrepBlk", DateTimeOffset.MaxValue),
            new AutoCompleteEntry("PrepBlank", DateTimeOffset.MaxValue),
            new AutoCompleteEntry("Std", DateTimeOffset.MaxValue),
            new AutoCompleteEntry("IPR", DateTimeOffset.MaxValue),
            new AutoCompleteEntry("OPR", DateTimeOffset.MaxValue),
            new AutoCompleteEntry("MD", DateTimeOffset.MaxValue),
            new AutoCompleteEntry("MS", DateTimeOffset.MaxValue),
            new AutoCompleteEntry("MSD", DateTimeOffset.MaxValue),
            new AutoCompleteEntry("CRM", DateTimeOffset.MaxValue),
            new AutoCompleteEntry("LCS", DateTimeOffset.MaxValue),
            new AutoCompleteEntry(" ", DateTimeOffset.MaxValue),
        ];

        public int Id { get; set; }

        [BsonIgnore]
        public const int Max_Entry = 2000;

        /// <summary>
        /// To be inserted before auto-completion
        /// </summary>

        [BsonIgnore]
        public static ObservableCollection<AutoCompleteEntry> DefaultEntries => _defaultEntries;

        [BsonIgnore]
        public ObservableCollection<AutoCompleteEntry> AutoCompleteEntries
        {
            // Builds a fresh collection on every read, so editing the returned items does not
            // change stored state.
            get
            {
                AutoCompleteEntry? nullEntry = null;
                ObservableCollection<AutoCompleteEntry> oFinalList = [];

                foreach (var defaultEntry in _defaultEntries)
                {
                    oFinalList.Add((AutoCompleteEntry)defaultEntry.Clone());
                }

                foreach (var item in _AutoCompleteEntries)
                {
                    // Entries with a null Entry are left out of the result, but only the last such
                    // entry found is removed from the stored list.
                    if (item.Entry == null)
                    {
                        nullEntry = item;
                    }
                    else
                    {
                        oFinalList.Add((AutoCompleteEntry)item.Clone());
                    }
                }

                if (nullEntry != null)
                {
                    _AutoCompleteEntries.Remove(nullEntry);
                }

                return oFinalList;
            }
        }

        [BsonIgnore]
        public const string DefaultSampleName = " ";

        public void AddEntry(string entryString)
        {
            if (string.IsNullOrWhiteSpace(entryString))
            {
                return;
            }

            entryString = entryString.Trim();


            // Defaults are matched ignoring case, so "clean" is dropped, while the stored-list
            // lookup below is case-sensitive.
            if (DefaultEntries.Any(a => a.Entry.Equals(entryString, StringComparison.InvariantCultureIgnoreCase)))
            {
                return;
            }

            AutoCompleteEntry? existingEntry = _AutoCompleteEntries.Find(a => a.Entry.Equals(entryString));

            if (existingEntry != null)
            {
                existingEntry.SetLastUsedDateTime(DateTimeOffset.Now);
                return;
            }

            // For example, with Count at 2000, cleanTo is 0 and the loop runs once, so the add
            // brings Count back to 2000; with Count at 1999, the loop does not run.
            int cleanTo = _AutoCompleteEntries.Count - Max_Entry;

            for (int i = -1; i < cleanTo; i++)
            {
                AutoCompleteEntry? oldestEntry = _AutoCompleteEntries.MinBy(a => a.LastUsedDateTime);

                if (oldestEntry != null)
                {
                    _ = _AutoCompleteEntries.Remove(oldestEntry);
                }
            }

            _AutoCompleteEntries.Add(new AutoCompleteEntry(entryString, DateTimeOffset.Now));
        }

        public bool DeleteEntry(string entryString)
        {
            bool bResult = false;

            if (string.IsNullOrWhiteSpace(entryString))
            {
                return bResult;
            }

            entryString = entryString.Trim();

            // Matching is exact and case-sensitive after trimming, and only the first match is
            // removed.
            AutoCompleteEntry? existingEntry = _AutoCompleteEntries.Find(a => a.Entry.Equals(entryString));

            if (existingEntry != null)
            {
                _ = _AutoCompleteEntries.Remove(existingEntry);

                return true;
            }

            return bResult;
        }
    }
    /// <summary>
    /// Orders entries by last-use time.
    /// </summary>
    public class AutoCompleteEntry : IComparable<AutoCompleteEntry>, ICloneable
    {

        public DateTimeOffset LastUsedDateTime { get; set; } = DateTimeOffset.Now;
        public string Entry { get; set; } = string.Empty;
        public AutoCompleteEntry()
        {
        }

        public AutoCompleteEntry(string entry, DateTimeOffset dateTimeOffset)
        {
            Entry = entry;
            LastUsedDateTime = dateTimeOffset;
        }

        public void SetLastUsedDateTime(DateTimeOffset dateTimeOffset)
        {
            LastUsedDateTime = dateTimeOffset;
        }

        public int CompareTo(AutoCompleteEntry? other)
        {
            AutoCompleteEntry ocSearch;
            if (other != null)
            {
                ocSearch = other;
            }
            else
            {
                // A non-null entry sorts after null.
                return 1;
            }
            return LastUsedDateTime.CompareTo(ocSearch.LastUsedDateTime);
        }

        /// <summary>
        /// A shallow copy is enough because both fields are immutable values, so the clone and the
        /// original change independently.
        /// </summary>
        public Object Clone() => this.MemberwiseClone();
    }
}
