/*
 * Maps a sample name to a sample type using a fixed default table of name variants, plus an
 * optional custom table held by each instance. GetSampleTypeByPrefix normalizes the name and
 * checks the defaults first, then the custom table, and falls back to RegularSample. The getters
 * return copies of one type's entries, and the custom table changes only through
 * SetCustomPrefixOfSampleList, which the copy constructor also calls.
 */
using System.Collections.ObjectModel;
using static WelmeTia.Devices.Types;

namespace WelmeTia.Devices
{
	public class SampleNamePrefixList
	{
		public SampleNamePrefixList()
		{

		}

		/// <summary>
		/// Takes over the source's custom table. A null source, or a source with no custom table,
		/// leaves this instance without one, because the setter ignores null.
		/// </summary>
		public SampleNamePrefixList(SampleNamePrefixList sampleNamePrefixList)
		{
			if (sampleNamePrefixList != null)
				SetCustomPrefixOfSampleList(sampleNamePrefixList.CustomPrefixOfSampleList);
		}

		/// <summary>
		/// Варианты обозначения пробы CLEAN
		/// </summary>
		private static ReadOnlyCollection<string> DefaultPrefixOfClean { get; } = new List<string>(2)
		{
			"clean",
			"c"
		}.AsReadOnly();

		/// <summary>
		/// Варианты обозначения пробы Blank Calibration
		/// </summary>
		private static ReadOnlyCollection<string> DefaultPrefixOfBlankCalibration { get; } = new List<string>(2)
		{
			"calblk",
			"calblank"
		}.AsReadOnly();

		/// <summary>
		/// Варианты обозначения пробы Blank Prepared
		/// </summary>
		private static ReadOnlyCollection<string> DefaultPrefixOfBlankPrepared { get; } = new List<string>(2)
		{
			"prepblk",
			"prepblank"
		}.AsReadOnly();

		/// <summary>
		/// Варианты обозначения пробы Standard
		/// </summary>
		private static ReadOnlyCollection<string> DefaultPrefixOfStandard { get; } = new List<string>(1)
		{
			"std"
		}.AsReadOnly();

		/// <summary>
		/// Варианты обозначения пробы IPR
		/// </summary>
		private static ReadOnlyCollection<string> DefaultPrefixOfIPR { get; } = new List<string>(2)
		{
			"ipr",
			"icv"
		}.AsReadOnly();

		/// <summary>
		/// Варианты обозначения пробы OPR
		/// </summary>
		private static ReadOnlyCollection<string> DefaultPrefixOfOPR { get; } = new List<string>(2)
		{
			"opr",
			"ccv"
		}.AsReadOnly();

		/// <summary>
		/// Варианты обозначения пробы MatrixDuplicates
		/// </summary>
		private static ReadOnlyCollection<string> DefaultPrefixOfMatrixDuplicates { get; } = new List<string>(1)
		{
			"md"
		}.AsReadOnly();

		/// <summary>
		/// Варианты обозначения пробы MatrixSpike
		/// </summary>
		private static ReadOnlyCollection<string> DefaultPrefixOfMatrixSpike { get; } = new List<string>(1)
		{
			"ms"
		}.AsReadOnly();

		/// <summary>
		/// Варианты обозначения пробы MatrixSpikeDuplicates
		/// </summary>
		private static ReadOnlyCollection<string> DefaultPrefixOfMatrixSpikeDuplicates { get; } = new List<string>(1)
		{
			"msd"
		}.AsReadOnly();

		/// <summary>
		/// Варианты обозначения пробы CRM_LCS
		/// </summary>
		private static ReadOnlyCollection<string> DefaultPrefixOfCRM_LCS { get; } = new List<string>(2)
		{
			"crm",
			"lcs"
		}.AsReadOnly();

		/// <summary>
		/// Built-in variants for each listed type. A type not listed here, such as RegularSample,
		/// has no defaults. No variant appears under two types, so a name matches at most one
		/// entry.
		/// </summary>
		private static ReadOnlyDictionary<SampleTypeOf26002700, ReadOnlyCollection<string>> DefaultPrefixOfSample { get; } = new Dictionary<SampleTypeOf26002700, ReadOnlyCollection<string>>()
		{
			{ SampleTypeOf26002700.Clean, DefaultPrefixOfClean },
			{ SampleTypeOf26002700.Blank_Calibration, DefaultPrefixOfBlankCalibration },
			{ SampleTypeOf26002700.Blank_Prepared, DefaultPrefixOfBlankPrepared },
			{ SampleTypeOf26002700.Standard, DefaultPrefixOfStandard },
			{ SampleTypeOf26002700.IPR, DefaultPrefixOfIPR },
			{ SampleTypeOf26002700.OPR, DefaultPrefixOfOPR },
			{ SampleTypeOf26002700.MatrixDuplicates, DefaultPrefixOfMatrixDuplicates },
			{ SampleTypeOf26002700.MatrixSpike, DefaultPrefixOfMatrixSpike },
			{ SampleTypeOf26002700.MatrixSpikeDuplicates, DefaultPrefixOfMatrixSpikeDuplicates },
			{ SampleTypeOf26002700.CRM_LCS, DefaultPrefixOfCRM_LCS }
		}.AsReadOnly();

		/// <summary>
		/// Stays null until a non-null table is set.
		/// </summary>
		public ReadOnlyDictionary<SampleTypeOf26002700, ReadOnlyCollection<string>> CustomPrefixOfSampleList { get; private set; }

		public SampleTypeOf26002700 GetSampleTypeByPrefix(string prefix)
		{
			// Null, empty or whitespace-only names count as ordinary samples.
			if (string.IsNullOrWhiteSpace(prefix))
				return SampleTypeOf26002700.RegularSample;

			// Matching is whole-string equality on the lowered, trimmed text. For example, " MSD "
			// becomes "msd" and gives MatrixSpikeDuplicates, not MatrixSpike. Custom entries match
			// only if they are stored in lower case without surrounding spaces.
			prefix = prefix.ToLowerInvariant().Trim();

			IEnumerable<KeyValuePair<SampleTypeOf26002700, ReadOnlyCollection<string>>> defaultResult = DefaultPrefixOfSample.Where((a) =>
			{
				return a.Value.Contains(prefix);
			});

			if (defaultResult.Any())
				return defaultResult.First().Key;

			// The defaults are searched first, so a custom entry that repeats a default variant
			// never changes the result. If several custom types list the same text, the one the
			// dictionary enumerates first wins.
			if (CustomPrefixOfSampleList != null)
			{
				IEnumerable<KeyValuePair<SampleTypeOf26002700, ReadOnlyCollection<string>>> customResult = CustomPrefixOfSampleList.Where((a) =>
				{
					return a.Value.Contains(prefix);
				});

				if (customResult.Any())
					return customResult.First().Key;
			}

			return SampleTypeOf26002700.RegularSample;
		}

		public List<string> GetDefaultSampleNamePrefixesBySampleType(SampleTypeOf26002700 sampleTypeOf26002700)
		{
			// Returns a new list, so callers can edit it without touching the static table. An
			// unlisted type gives an empty list.
			if (DefaultPrefixOfSample.TryGetValue(sampleTypeOf26002700, out var result))
				if (result.Count > 0)
					return result.ToList();

			return new List<string>();
		}

		public List<string> GetCustomSampleNamePrefixesBySampleType(SampleTypeOf26002700 sampleTypeOf26002700)
		{
			// With no custom table, every type yields an empty list, not null.
			if (CustomPrefixOfSampleList == null)
				return new List<string>();

			if (CustomPrefixOfSampleList.TryGetValue(sampleTypeOf26002700, out var result))
				if (result.Count > 0)
					return result.ToList();

			return new List<string>();
		}

		public void SetCustomPrefixOfSampleList(ReadOnlyDictionary<SampleTypeOf26002700, ReadOnlyCollection<string>> customPrefixOfSampleList)
		{
			// Null keeps the current table, so this method cannot clear a table once it is set.
			if (customPrefixOfSampleList == null)
				return;

			CustomPrefixOfSampleList = new ReadOnlyDictionary<SampleTypeOf26002700, ReadOnlyCollection<string>>(customPrefixOfSampleList);
		}
	}
}
