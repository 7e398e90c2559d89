/*
 * Holds a fixed, in-memory set of sample patterns, one per method type, and serves them to callers
 * by method type or by Id. The list is built once when the class is first used and is shared by
 * both lookup methods. GetSamplePatternsByMethodType returns only name/Id records. A caller then
 * passes a chosen Id to GetASamplePattern, which returns a clone of the matching pattern rather
 * than the stored instance.
 */
using LiteDB;
using WelmeTia.Data.DataProcess;
using WelmeTia.Devices.EvteRia.Worksheet;

namespace WelmeTia.Devices.EvteRia.Repository;

static class BuiltInSamplePatterns
{
    /// <summary>
    /// Static, get-only list filled by its initializer. The order of entries here is the order in
    /// which GetSamplePatternsByMethodType returns matching records. Every entry has the same
    /// SamplePatternName, so the Id is the only field that tells entries apart.
    /// </summary>
    static private List<SamplePattern> BuiltInSamplePatternList
    {
        get;
    } = [
        new SamplePattern()
        {
            // Ids are negative multiples of 1000 and are distinct across entries, from -1000 to
            // -9000. GetASamplePattern finds entries by this value. A duplicate Id would make
            // every entry after the first one with that Id unreachable there.
            Id = -1000,
            MethodType = Types.MethodType.EPA_1631,
            SamplePatternName= "[Built-In]Sample Pattern 1",
            ItemsOfPattern = [
                SamplePatternItem.Create("sys.cleaning", "C1", "WS"),
                SamplePatternItem.Create("IPR_5.0ng/L", "C15", "WS"),
                SamplePatternItem.Create("sys.cleaning", "C1", "WS"),
                SamplePatternItem.Create("sys.cleaning", "C1", "WS"),
                SamplePatternItem.Create("sys.cleaning", "C1", "WS"),

                SamplePatternItem.Create("Calblk", "C2", "WS"),
                SamplePatternItem.Create("Calblk", "C3", "WS"),
                SamplePatternItem.Create("Calblk", "C4", "WS"),
                SamplePatternItem.Create("Calblk", "C5", "WS"),
                SamplePatternItem.Create("Std_0.5ng/L", "C8", "WS"),
                SamplePatternItem.Create("Std_1.0ng/L", "C9", "WS"),
                SamplePatternItem.Create("Std_5.0ng/L", "C10", "WS"),
                SamplePatternItem.Create("Std_25ng/L", "C11", "WS"),
                SamplePatternItem.Create("Std_100ng/L", "C12", "WS"),
                SamplePatternItem.Create("Carryover Check", "C6", "WS"),

                SamplePatternItem.Create("OPR_5.0ng/L", "C16", "WS"),
            ],
        },
        new SamplePattern()
        {
            Id = -2000,
            MethodType = Types.MethodType.EPA_2457,
            SamplePatternName= "[Built-In]Sample Pattern 1",
            ItemsOfPattern = [
                SamplePatternItem.Create("sys.cleaning", "C1", "WS"),
                SamplePatternItem.Create("IPR_10ng/L", "C15", "WS"),
                SamplePatternItem.Create("sys.cleaning", "C1", "WS"),
                SamplePatternItem.Create("sys.cleaning", "C1", "WS"),
                SamplePatternItem.Create("sys.cleaning", "C1", "WS"),

                SamplePatternItem.Create("Calblk", "C2", "WS"),
                SamplePatternItem.Create("Calblk", "C3", "WS"),
                SamplePatternItem.Create("Calblk", "C4", "WS"),
                SamplePatternItem.Create("Calblk", "C5", "WS"),
                SamplePatternItem.Create("Std_5.0ng/L", "C8", "WS"),
                SamplePatternItem.Create("Std_10ng/L", "C9", "WS"),
                SamplePatternItem.Create("Std_25ng/L", "C10", "WS"),
                SamplePatternItem.Create("Std_100ng/L", "C11", "WS"),
                SamplePatternItem.Create("Carryover Check", "C6", "WS"),

                SamplePatternItem.Create("OPR_10ng/L", "C16", "WS"),
            ],
        },
        new SamplePattern()
        {
            Id = -3000,
            MethodType = Types.MethodType.EPA_IO5,
            SamplePatternName= "[Built-In]Sample Pattern 1",
            ItemsOfPattern = [
                SamplePatternItem.Create("Calblk", "WS", "WS"),
                SamplePatternItem.Create("Calblk", "WS", "WS"),
                SamplePatternItem.Create("Calblk", "WS", "WS"),

                SamplePatternItem.Create("Std_10μL", "WS", "WS"),
                SamplePatternItem.Create("Std_25μL", "WS", "WS"),
                SamplePatternItem.Create("Std_50μL", "WS", "WS"),
                SamplePatternItem.Create("Std_100μL", "WS", "WS"),
                SamplePatternItem.Create("Carryover Check", "WS", "WS"),
            ],
        },
        new SamplePattern()
        {
            Id = -4000,
            MethodType = Types.MethodType.ASTM_D6350_NaturalGas,
            SamplePatternName= "[Built-In]Sample Pattern 1",
            ItemsOfPattern = [
                SamplePatternItem.Create("Calblk", "WS", "WS"),
                SamplePatternItem.Create("Calblk", "WS", "WS"),
                SamplePatternItem.Create("Calblk", "WS", "WS"),

                SamplePatternItem.Create("Std_10μL", "WS", "WS"),
                SamplePatternItem.Create("Std_25μL", "WS", "WS"),
                SamplePatternItem.Create("Std_50μL", "WS", "WS"),
                SamplePatternItem.Create("Std_200μL", "WS", "WS"),
                SamplePatternItem.Create("Carryover Check", "WS", "WS"),
            ],
        },
        new SamplePattern()
        {
            Id = -5000,
            MethodType = Types.MethodType.EPA_1630,
            SamplePatternName= "[Built-In]Sample Pattern 1",
            ItemsOfPattern = [
                SamplePatternItem.Create("sys.cleaning", "C1", "WS"),
                SamplePatternItem.Create("IPR_0.5ng/L", "C15", "WS"),
                SamplePatternItem.Create("sys.cleaning", "C1", "WS"),

                SamplePatternItem.Create("Calblk", "C2", "WS"),
                SamplePatternItem.Create("Calblk", "C3", "WS"),
                SamplePatternItem.Create("Calblk", "C4", "WS"),

                SamplePatternItem.Create("Std_0.02ng/L", "C8", "WS"),
                SamplePatternItem.Create("Std_0.05ng/L", "C9", "WS"),
                SamplePatternItem.Create("Std_0.1ng/L", "C10", "WS"),
                SamplePatternItem.Create("Std_0.5ng/L", "C11", "WS"),
                SamplePatternItem.Create("Std_2.0ng/L", "C12", "WS"),
                SamplePatternItem.Create("Std_4.0ng/L", "C13", "WS"),
                SamplePatternItem.Create("Carryover Check", "C5", "WS"),

                SamplePatternItem.Create("OPR_0.5ng/L", "C16", "WS"),
            ],
        },
        new SamplePattern()
        {
            Id = -6000,
            MethodType = Types.MethodType.EPA_1631_V2,
            SamplePatternName= "[Built-In]Sample Pattern 1",
            ItemsOfPattern = [
                SamplePatternItem.Create("sys.cleaning", "C1", "WS"),
                SamplePatternItem.Create("IPR_5.0ng/L", "C15", "WS"),
                SamplePatternItem.Create("sys.cleaning", "C1", "WS"),
                SamplePatternItem.Create("sys.cleaning", "C1", "WS"),
                SamplePatternItem.Create("sys.cleaning", "C1", "WS"),

                SamplePatternItem.Create("Calblk", "C2", "WS"),
                SamplePatternItem.Create("Calblk", "C3", "WS"),
                SamplePatternItem.Create("Calblk", "C4", "WS"),
                SamplePatternItem.Create("Calblk", "C5", "WS"),
                SamplePatternItem.Create("Std_0.5ng/L", "C8", "WS"),
                SamplePatternItem.Create("Std_1.0ng/L", "C9", "WS"),
                SamplePatternItem.Create("Std_5.0ng/L", "C10", "WS"),
                SamplePatternItem.Create("Std_25ng/L", "C11", "WS"),
                SamplePatternItem.Create("Std_100ng/L", "C12", "WS"),
                SamplePatternItem.Create("Carryover Check", "C6", "WS"),

                SamplePatternItem.Create("OPR_5.0ng/L", "C16", "WS"),
            ],
        },
        new SamplePattern()
        {
            Id = -7000,
            MethodType = Types.MethodType.EPA_2457_V2,
            SamplePatternName= "[Built-In]Sample Pattern 1",
            ItemsOfPattern = [
                SamplePatternItem.Create("sys.cleaning", "C1", "WS"),
                SamplePatternItem.Create("IPR_10ng/L", "C15", "WS"),
                SamplePatternItem.Create("sys.cleaning", "C1", "WS"),
                SamplePatternItem.Create("sys.cleaning", "C1", "WS"),
                SamplePatternItem.Create("sys.cleaning", "C1", "WS"),

                SamplePatternItem.Create("Calblk", "C2", "WS"),
                SamplePatternItem.Create("Calblk", "C3", "WS"),
                SamplePatternItem.Create("Calblk", "C4", "WS"),
                SamplePatternItem.Create("Calblk", "C5", "WS"),
                SamplePatternItem.Create("Std_5.0ng/L", "C8", "WS"),
                SamplePatternItem.Create("Std_10ng/L", "C9", "WS"),
                SamplePatternItem.Create("Std_25ng/L", "C10", "WS"),
                SamplePatternItem.Create("Std_100ng/L", "C11", "WS"),
                SamplePatternItem.Create("Carryover Check", "C6", "WS"),

                SamplePatternItem.Create("OPR_10ng/L", "C16", "WS"),
            ],
        },
        new SamplePattern()
        {
            Id = -8000,
            MethodType = Types.MethodType.EPA_IO5_V2,
            SamplePatternName= "[Built-In]Sample Pattern 1",
            ItemsOfPattern = [
                SamplePatternItem.Create("Calblk", "WS", "WS"),
                SamplePatternItem.Create("Calblk", "WS", "WS"),
                SamplePatternItem.Create("Calblk", "WS", "WS"),

                SamplePatternItem.Create("Std_10μL", "WS", "WS"),
                SamplePatternItem.Create("Std_25μL", "WS", "WS"),
                SamplePatternItem.Create("Std_50μL", "WS", "WS"),
                SamplePatternItem.Create("Std_100μL", "WS", "WS"),
                SamplePatternItem.Create("Carryover Check", "WS", "WS"),
            ],
        },
        new SamplePattern()
        {
            Id = -9000,
            MethodType = Types.MethodType.ASTM_D6350_NaturalGas_V2,
            SamplePatternName= "[Built-In]Sample Pattern 1",
            ItemsOfPattern = [
                SamplePatternItem.Create("Calblk", "WS", "WS"),
                SamplePatternItem.Create("Calblk", "WS", "WS"),
                SamplePatternItem.Create("Calblk", "WS", "WS"),

                SamplePatternItem.Create("Std_10μL", "WS", "WS"),
                SamplePatternItem.Create("Std_25μL", "WS", "WS"),
                SamplePatternItem.Create("Std_50μL", "WS", "WS"),
                SamplePatternItem.Create("Std_200μL", "WS", "WS"),
                SamplePatternItem.Create("Carryover Check", "WS", "WS"),
            ],
        },
    ];

    /// <summary>
    /// Returns an empty list, never null, when no built-in pattern has the given method type. Each
    /// method type appears at most once in the list, so the result currently holds zero or one
    /// record.
    /// </summary>
    static internal List<IDataContextEvteRia.SamplePatternRecord> GetSamplePatternsByMethodType(Types.MethodType methodType)
    {
        // Starts empty so that the no-match case falls through to the return and yields an empty
        // list.
        List<IDataContextEvteRia.SamplePatternRecord> patternsOfMethodType = [];

        // List.FindAll returns a new list, empty when nothing matches. For example,
        // MethodType.EPA_IO5 yields only the entry with Id -3000.
        List<SamplePattern> findPatterns = BuiltInSamplePatternList.FindAll(x => x.MethodType == methodType);
        if (findPatterns != null && findPatterns.Count > 0)
        {
            foreach (SamplePattern pattern in findPatterns)
            {
                // Only the name and Id are exposed. Continuing the example, the record is
                // ("[Built-In]Sample Pattern 1", -3000), and -3000 is what a caller hands to
                // GetASamplePattern.
                patternsOfMethodType.Add(new IDataContextEvteRia.SamplePatternRecord(pattern.SamplePatternName, pattern.Id));
            }
        }

        return patternsOfMethodType;
    }

    /// <summary>
    /// Returns a copy of the built-in pattern with the given Id, or null when no entry has it.
    /// </summary>
    static internal SamplePattern? GetASamplePattern(int samplePatternId)
    {
        // List.Find returns the first entry whose Id matches, or null for this reference type when
        // none does.
        SamplePattern? pattern = BuiltInSamplePatternList.Find(a => a.Id == samplePatternId);
        if (pattern != null)
        {
            // Clone returns object, hence the cast. Returning the clone means the caller does not
            // hold the instance stored in the shared static list.
            return (SamplePattern)pattern.Clone();
        }

        // Reached for any Id not in the list, such as 0, a positive database Id, or -1500.
        return null;
    }
}
