/*
 * Holds the chart defaults for the instrument tester views: curve colors, Y-axis scale defaults,
 * output limits and real-time page sizes. Page sizes are an enum whose values are point counts at
 * 10 points per second, so TenSeconds is 100 and TenDays is 8640000. The display strings in
 * _ChartPageSizeList match those enum members by position, and the index helpers convert between
 * the two, so both lists must keep the same order and length. Curve names, legend names and
 * initial enable flags are likewise parallel arrays in ChartCurveType order.
 */
namespace WelmeTia.ChartsDefinitions;

public static class ForInstrumentsTester
{
    static public readonly System.Drawing.Color TheReadingsCurveColor = System.Drawing.Color.RoyalBlue;
    static public readonly System.Drawing.Color TheMovingAverageCurveColor = System.Drawing.Color.Red;
    static public readonly System.Drawing.Color TheBalancedCurveColor = System.Drawing.Color.LightGreen;
    static public readonly System.Drawing.Color TheFilteredCurveColor = System.Drawing.Color.LimeGreen;

    public const int DefaultChartYScalePrecisionPMT = 4;
    public const int DefaultChartYScalePrecisionLampOut = 1;
    public const int DefaultChartYScalePrecisionLDR = 4;
    public const double DefaultChartYMinimum = 0;
    public const double DefaultChartYMaximum = 5;
    public const double DefaultChartYInterval = 0.5;
    public const int ChartYScaleSteps = 10;
    public const double AutoScaleFactor = 10;
    public const int ChartLineThickness = 2;
    public const double MaxOutput = 20;
    public const double MinOutput = -20;
    /// <summary>
    /// Lies far below MinOutput, so it cannot be mistaken for an output inside the -20 to 20 range.
    /// </summary>
    public const double InvalidOutput = double.MinValue;

    public const string DefaultChartSerieName = "Readings";

    /// <summary>
    /// Reuses AutoScaleFactor's value of 10. Changing AutoScaleFactor therefore also changes the
    /// two SD-calculation counts below.
    /// </summary>
    public static double NumberOfPointsPerSecondFor26002700 => AutoScaleFactor;

    public static readonly double ChartStartTimeDelay = 0;
    public static readonly DateTime DefaultChartStartTime = new(2000, 1, 1);

    /// <summary>
    /// 600 seconds times 10 points per second gives 6000 points.
    /// </summary>
    public static int LimitPointsOfRealTimeAndLoadingDataSDCalc { get; } = System.Convert.ToInt32(600 * NumberOfPointsPerSecondFor26002700);
    /// <summary>
    /// 10 seconds times 10 points per second gives 100 points.
    /// </summary>
    public static int IntervalOfNonRealTimeSDCalc { get; } = System.Convert.ToInt32(10 * NumberOfPointsPerSecondFor26002700);

    public static readonly double AutoScaleFactorForMinSide = 0.05;
    public static readonly double AutoScaleFactorForMaxSide = 0.05;

    public static List<string> PointsOfMADropList
    {
        get
        {
            return [
                "2",
                "3",
                "4",
                "5",
                "6",
                "7",
                "8",
                "9",
                "10",
                "20",
                "40"
                ];
        }
    }

    //--------------------------------------------------      RT chart page size
    public enum EnumChartPageSize
    {
        TenSeconds = 100,
        TwentySeconds = 200,
        ThirtySeconds = 300,
        OneMinute = 600,
        TwoMinutes = 1200,
        FiveMinutes = 3000,
        TenMinutes = 6000,
        HalfAnHour = 18000,
        OneHour = 36000,
        TwoHours = 72000,
        FourHours = 144000,
        SixHours = 216000,
        TwelveHours = 432000,
        OneDay = 864000,
        TwoDays = 1728000,
        FourDays = 3456000,
        TenDays = 8640000,
    }
    /// <summary>
    /// Must stay in the same order and length as EnumChartPageSize, because entries are matched to
    /// enum members by index.
    /// </summary>
    internal static string[] _ChartPageSizeList
    {
        get => [
            "10 Seconds",
            "20 Seconds",
            "30 Seconds",
            "1 Minute",
            "2 Minutes",
            "5 Minutes",
            "10 Minutes",
            "30 Minutes",
            "1 Hour",
            "2 Hours",
            "4 Hours",
            "6 Hours",
            "12 Hours",
            "1 Day",
            "2 Days",
            "4 Days",
            "10 Days"
            ];
    }
    public static EnumChartPageSize SuggestedMaxPageSizeWhenPolling => EnumChartPageSize.OneHour;
    /// <summary>
    /// Enum.GetValues orders members by value, which here is ascending duration. A new list is
    /// built on every access.
    /// </summary>
    public static List<EnumChartPageSize> ChartPageSizeEnumList { get => [.. Enum.GetValues<EnumChartPageSize>()]; }
    public static List<string> ChartPageSizeList { get => [.. _ChartPageSizeList]; }
    /// <summary>
    /// Searches the list in order. A value that is not a defined member runs past the end and falls
    /// back to index 0 (TenSeconds). For example, OneHour returns 8.
    /// </summary>
    public static int GetIndexByPageSize(EnumChartPageSize pageSize)
    {
        int index = 0;
        foreach (EnumChartPageSize ePageSize in ChartPageSizeEnumList)
        {
            if (pageSize == ePageSize)
                break;
            index++;
        }
        if (index >= ChartPageSizeEnumList.Count)
            index = 0;

        return index;
    }
    /// <summary>
    /// Any out-of-range index, negative ones included, returns the first member, TenSeconds.
    /// </summary>
    public static EnumChartPageSize GetPageSizeByIndex(int index)
    {
        if ((index >= 0) && (index < ChartPageSizeEnumList.Count))
        {
            return ChartPageSizeEnumList[index];
        }
        return ChartPageSizeEnumList[0];
    }

    //--------------------------------------------------      RT chart curve friendly name
    public static List<string> ChartCurveFriendlyNameList
    {
        get => [.. _ChartCurveFriendlyNameList];
    }
    public static string[] ChartCurveLegendNameList { get; } = ["Readings", "M.A.", "Balanced", "Filtered"];

    /// <summary>
    /// Indexed in ChartCurveType order, so only the Readings curve starts enabled.
    /// </summary>
    public static bool[] ChartCurveInitialEnableStatus { get; } = [true, false, false, false];

    public enum ChartCurveType
    {
        Readings,
        MovingAverage,
        Balanced,
        Filtered,

        /// <summary>
        /// EndFlag has the value 4, which equals the length of the name and status arrays. It can
        /// serve as a count but not as an index into those arrays.
        /// </summary>
        EndFlag
    }
    internal static string[] _ChartCurveFriendlyNameList
    {
        get =>
        [
            DefaultChartSerieName,
            "Moving Average",
            "Balanced Readings",
            "Filtered Readings"
        ];
    }

    /// <summary>
    /// Returns the index of the first page size whose point count is at least currentPageSize. For
    /// example, 250 skips TwentySeconds (200) and matches ThirtySeconds (300), giving index 2. Zero
    /// or less gives 0, and anything above TenDays gives the last index.
    /// </summary>
    public static int GetTheBestFitPageSizeIndex(int currentPageSize)
    {
        var enumList = ChartPageSizeEnumList;
        for (int i = 0; i < enumList.Count; i++)
        {
            if ((int)enumList[i] >= currentPageSize)
            {
                return i;
            }
        }
        return enumList.Count - 1;
    }
}
