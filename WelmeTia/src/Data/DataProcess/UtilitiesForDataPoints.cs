using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using WelmeTia.Utilities;

namespace WelmeTia.Data.DataProcess;

/// <summary>
/// The class is Extension methods for DataPoints to enhance the dada calculation.
/// </summary>
public static class UtilitiesForDataPoints
{
    /// <summary>
    /// Get minimum and maximum value and their position.
    /// </summary>
    /// <param name="input">Input point collection</param>
    /// <param name="startIndex">Start position to calc a minimum and maximum value</param>
    /// <param name="length">Number of points to calc a minimum and maximum value</param>
    /// <param name="vMin">The found minimum value</param>
    /// <param name="vMax">The found maximum value</param>
    /// <param name="minIndex">The index of the found minimum value in input point collection</param>
    /// <param name="maxIndex">The index of the found maximum value in input point collection</param>
    /// <returns>True if seccessfully found in input point collection, false otherwise</returns>
    public static bool GetMaxAndMin( this DataPoints input, int startIndex, int length,
        out double vMin, out double vMax, out int minIndex, out int maxIndex )
    {
        // Delegates to the list overload. Points must be non-null or this throws before that
        // overload's null check.
        return GetMaxAndMin( input.Points, startIndex, length, out vMin, out vMax, out minIndex, out maxIndex );
    }

    /// <summary>
    /// Get minimum and maximum value and their position.
    /// </summary>
    /// <param name="input">Input point collection</param>
    /// <param name="startIndex">Start position to calc a minimum and maximum value</param>
    /// <param name="length">Number of points to calc a minimum and maximum value</param>
    /// <param name="vMin">The found minimum value</param>
    /// <param name="vMax">The found maximum value</param>
    /// <param name="minIndex">The index of the found minimum value in input point collection</param>
    /// <param name="maxIndex">The index of the found maximum value in input point collection</param>
    /// <returns>True if seccessfully found in input point collection, false otherwise</returns>
    public static bool GetMaxAndMin( List<DataPoint> input, int startIndex, int length,
        out double vMin, out double vMax, out int minIndex, out int maxIndex )
    {
        // On failure the outputs stay NaN, with both indexes at 0.
        bool bRet = false;
        minIndex = 0;
        maxIndex = 0;
        vMin = double.NaN;
        vMax = double.NaN;
        // The requested window must fit inside the list. A zero length passes, and then returns
        // true with MaxValue and MinValue as min and max.
        if ( input is not null && input.Count > startIndex + length - 1 )
        {
            // Sentinels chosen so the first non-NaN value replaces both. If every value is null or
            // NaN, these sentinels are returned and the result is still true.
            vMin = double.MaxValue;
            vMax = double.MinValue;
            int end = startIndex + length;
            for ( int ii = startIndex; ii < end; ii++ )
            {
                var one = input[ii];
                if ( one is not null )
                {
                    if ( !one.Y.Equals( double.NaN ) )
                    {
                        // Strict comparisons keep the first index of a repeated extreme.
                        if ( one.Y > vMax )
                        {
                            vMax = one.Y;
                            maxIndex = ii;
                        }
                        if ( one.Y < vMin )
                        {
                            vMin = one.Y;
                            minIndex = ii;
                        }
                    }
                }
            }
            bRet = true;
        }

        return bRet;
    }

    /// <summary>
    /// This value is not used by the methods below.
    /// </summary>
    public static int SDCalcFactor { get; } = 1000000;
    /// <summary>
    /// Calculate a standard deviation and get minimum and maximum value at the same time.
    /// </summary>
    /// <param name="input">Input point collection</param>
    /// <param name="startIndex">Start position to calc a SD and min-max value</param>
    /// <param name="length">Number of points to calc SD and min-max value</param>
    /// <param name="min">The found minimum value</param>
    /// <param name="max">The found maximum value</param>
    /// <param name="SD">The result of standard deviation value</param>
    /// <param name="calcSDandVarianceList">Specify whether to calc standard deviation at yield mode and variance list</param>
    /// <param name="sdList">Standard deviation value list</param>
    /// <param name="varianceList">Variance value list</param>
    /// <returns>Standard deviation value</returns>
    public static double StandardDeviationAndMaxMin( this DataPoints input, int startIndex, int length, 
        out double min, out double max, out double SD,
        bool calcSDandVarianceList, out IList<double> sdList, out IList<double> varianceList)
    {
        // Min and max start as sentinels, so an out-of-range window returns MaxValue and MinValue
        // with an SD of NaN.
        SD = double.NaN;
        max = double.MinValue;
        min = double.MaxValue;
        sdList = calcSDandVarianceList ? new List<double>() : null;
        varianceList = calcSDandVarianceList ? new List<double>() : null;
        int number = 0;
        double sum = 0;
        double sumForSquareAdd = 0;
        // The window must fit, so startIndex + length can equal Count. NaN points are skipped and
        // not counted in number.
        if (input is not null && input.Count >= startIndex + length)
        {
            for ( int ii = startIndex; ii < startIndex + length; ii++ )
            {
                if ( !double.IsNaN( input[ii].Y_Value ) )
                {
                    number++;
                    if (input[ii].Y_Value > max)
                    {
                        max = input[ii].Y_Value;
                    }
                    if (input[ii].Y_Value < min) 
                    {
                        min = input[ii].Y_Value;
                    }
                    double tmpInput = input[ii].Y_Value;
                    sum += tmpInput;
                    sumForSquareAdd += Math.Pow( tmpInput, 2);
                }
                // In list mode, one running SD is appended per index, including NaN points, so the
                // list length equals length. Each appended value reflects only the valid points
                // seen so far.
                if ( calcSDandVarianceList )
                {
                    SD = MathTools.RealTimeSD( sum, sumForSquareAdd, number );
                    sdList?.Add(SD);
                    varianceList?.Add(SD * SD);
                }
            }

            // Without list mode, the SD is computed once from the final sums.
            if (!calcSDandVarianceList)
            {
                SD = MathTools.RealTimeSD(sum, sumForSquareAdd, number);
            }
        
        }
        return SD;
    }
    /// <summary>
    /// Calculate a standard deviation and get minimum and maximum value at the same time.
    /// </summary>
    /// <param name="input">Input point collection</param>
    /// <param name="min">The found minimum value</param>
    /// <param name="max">The found maximum value</param>
    /// <param name="SD">The result of standard deviation value</param>
    /// <param name="calcSDandVarianceList">Specify whether to calc standard deviation at yield mode and variance list</param>
    /// <param name="sdList">Standard deviation value list</param>
    /// <param name="varianceList">Variance value list</param>
    /// <returns>Standard deviation value</returns>
    public static double StandardDeviationAndMaxMin( this DataPoints input, out double min, out double max, out double SD, bool calcSDandVarianceList, out IList<double> sdList, out IList<double> varianceList )
    {
        return StandardDeviationAndMaxMin(input, 0, input.Count, out min, out max, out SD, calcSDandVarianceList, out sdList, out varianceList);
    }

    /// <summary>
    /// Calculate a variance and get minimum and maximum value at the same time.
    /// </summary>
    /// <param name="input">Input point collection</param>
    /// <param name="startIndex">Start position to calc a variance and min-max value</param>
    /// <param name="length">Number of points to calc variance and min-max value</param>
    /// <param name="min">The found minimum value</param>
    /// <param name="max">The found maximum value</param>
    /// <param name="variance">The result of variance value</param>
    /// <param name="calcSDandVarianceList">Specify whether to calc standard deviation at yield mode and variance list</param>
    /// <param name="varianceList">Variance value list</param>
    /// <returns>Variance value</returns>
    public static double VarianceAndMaxMin( this DataPoints input, int startIndex, int length, 
        out double min, out double max, out double variance, bool calcSDandVarianceList, out IList<double> varianceList)
    {
        // The SD list is discarded. The variance list still comes back when requested.
        double SD = StandardDeviationAndMaxMin(input, startIndex, length, out min, out max, out _, calcSDandVarianceList, out _, out varianceList);
        if ( !double.IsNaN( SD ) )
        {
            variance = Math.Pow( SD, 2 );
        }
        else
        {
            variance = double.NaN;
        }
        return variance;
    }
    /// <summary>
    /// Calculate a variance and get minimum and maximum value at the same time.
    /// </summary>
    /// <param name="input">Input point collection</param>
    /// <param name="min">The found minimum value</param>
    /// <param name="max">The found maximum value</param>
    /// <param name="variance">The result of variance value</param>
    /// <param name="calcSDandVarianceList">Specify whether to calc standard deviation at yield mode and variance list</param>
    /// <param name="varianceList">Variance value list</param>
    /// <returns>Variance value</returns>
    public static double VarianceAndMaxMin( this DataPoints input, out double min, out double max, out double variance, bool calcSDandVarianceList, out IList<double> varianceList )
    {
        return VarianceAndMaxMin(input, 0, input.Count, out min, out max, out variance, calcSDandVarianceList, out varianceList);
    }

    public const int MinimumSamplesOfAspectRatioCalc = 50;
    public const double CalcSignalNoiseFilter = 20,
        HistoricalDataFactorOf26002700 = 1000;
    /// <summary>
    /// The order argument is clamped to the range 1 to this limit.
    /// </summary>
    public const int FiniteDifferenceOrderLimit = 10; // record finite differences up to 10th order
    /// <summary>
    /// Calculate finite difference by specified order and get minimum and maximum value at the same time.
    /// </summary>
    /// <param name="input">Input any collection to be calculated, and recommend that the collection which inner element value is Y value of a point in DataPoints</param>
    /// <param name="orderNumber">Mathematical finite difference order</param>
    /// <param name="startIndex">Start position of calculating</param>
    /// <param name="length">Number of points of calculating</param>
    /// <param name="min">The found minimum value</param>
    /// <param name="max">The found maximum value</param>
    /// <param name="fdList">Finite difference values list</param>
    /// <returns>Specified order finite difference list</returns>
    public static IList<double> HighOrderFiniteDifference( IList<double> input, int orderNumber, int startIndex, int length, 
        out double min, out double max, out IList<double> fdList )
    {
        // An input without an element at startIndex throws there. The element at startIndex seeds
        // min and max.
        if ( null == input ) throw new ArgumentNullException( nameof( input ) );
        fdList = null;

        if (orderNumber < 1)
        {
            orderNumber = 1;
        }
        else if ( orderNumber > FiniteDifferenceOrderLimit )
        {
            orderNumber = FiniteDifferenceOrderLimit;
        }

        min = input[startIndex].Equals(double.NaN) ? double.MaxValue : input[startIndex];
        max = input[startIndex].Equals(double.NaN) ? double.MinValue : input[startIndex];

        // Each pass differences the previous pass's output, and the final pass's list is returned
        // and assigned to fdList. Pass ii is padded with ii + 1 leading NaNs, then continues from
        // window position ii + 1. The list length therefore equals length, and index k matches
        // input position startIndex + k.
        for ( int ii = 0; ii < orderNumber; ii++ )
        {
            List<double> newList = new();
            for ( int jj = 0; jj < ii + 1; jj++ )
            {
                newList.Add(double.NaN);
            }
            for ( int jj = startIndex + ii + 1; jj < startIndex + length; jj++ )
            {
                if ( !input[jj].Equals( double.NaN ) )
                {
                    if ( !input[jj - 1].Equals( double.NaN ) )
                    {
                        if ( ii == 0)
                        {
                            // The first order stores only the sign of the step: 1 for a rise and
                            // -1 for a flat or falling step. Higher orders difference those signs,
                            // not the raw deltas.
                            newList.Add((input[jj] - input[jj - 1]) > 0 ? 1 : -1);
                        }
                        else
                        {
                            newList.Add(input[jj] - input[jj - 1]);
                        }

                        // Min and max are taken over the raw input during the first pass only, and
                        // only at points whose predecessor is also valid.
                        if ( ii == 0 )
                        {
                            min = min > input[jj] ? input[jj] : min;
                            max = max < input[jj] ? input[jj] : max;
                        }

                        continue;
                    }
                }
                // A NaN at either end of a step yields NaN at that position.
                newList.Add(double.NaN);
            }
            fdList = newList;
            input = newList;
            startIndex = 0;
        }
        return fdList;
    }

    public static IList<double> HighOrderFiniteDifference( this DataPoints input, int orderNumber, int startIndex, int length, 
        out double min, out double max, out IList<double> fdList)
    {
        if ( null == input ) throw new ArgumentNullException( nameof( input ) );
        // Runs on the Y values of the points. A DataPoints with fewer than startIndex + length
        // values throws.
        return HighOrderFiniteDifference( input.YValues, orderNumber, startIndex, length, out min, out max, out fdList );
    }

    public static IList<double> HighOrderFiniteDifference( this DataPoints input, int orderNumber, 
        out double min, out double max, out IList<double> fdList )
    {
        return HighOrderFiniteDifference( input, orderNumber, 0, input.Count, out min, out max, out fdList );
    }

    /// <summary>
    /// Load Live Tester's binary(".raw") and text("*.txt") raw data to DataPoints in order to show in Live Tester's chart by 2700 format
    /// </summary>
    /// <param name="rawFileName">Measured raw data full file name</param>
    /// <param name="rawDPs">The collection to which converted data inserted</param>
    /// <param name="extraInfo">Loaded resut or thrown exception info</param>
    /// <param name="mvDPs">Moved data collection with designated moving points</param>
    /// <param name="startDateTime">The date and time to start calc data's X value</param>
    /// <param name="miniatureLevels">mm height levels of minitaure chart, according to ascending order</param>
    /// <param name="numberOfPointsForMA">Number of points to calc moving average, null or less than two is not used</param>
    /// <returns>True if succeeded, false otherwise</returns>
    public static bool LoadRawDataFromFile(string rawFileName, ref DataPoints rawDPs, ref string extraInfo, out DataPoints mvDPs, DateTime startDateTime, 
        int[] miniatureLevels = null, int numberOfPointsForMA = 0)
    {
        bool bRet = false;
        if (rawDPs is null)
        {
            rawDPs = new DataPoints(miniatureLevels);
        }
        // A moving average is produced only for window sizes of two or more. Otherwise mvDPs is
        // left null.
        var bCalcMove = numberOfPointsForMA > 1;
        mvDPs = bCalcMove ? new DataPoints(miniatureLevels) : default;
        try
        {
            using (StreamReader sr = new(rawFileName))
            {
                string line = sr.ReadLine();
                double dValue = 0;
                int seqNumber = 0;
                double dv;
                bool seqStart = true;
                double movingAverage;
                double xVal;
                MovingAverageCalculator ma = new();
                // Reading stops at the first blank or whitespace-only line, so any data after a
                // blank line is never loaded.
                while (!string.IsNullOrWhiteSpace(line))
                {
                    // X advances by one sample period per parsed value. Invalid lines do not
                    // advance seqNumber, so the next valid value reuses the same time. For
                    // example, at 10 points per second the fifth valid value lies 0.4 s after
                    // startDateTime.
                    xVal = startDateTime.AddSeconds((double)seqNumber / ChartsDefinitions.ForInstrumentsTester.NumberOfPointsPerSecondFor26002700).ToOADate();
                    if (StringTools.TryParseDoubleWithOrWithoutCulture(line, out dValue))
                    {
                        // Values are stored divided by 1000. GetSaveStringToRAWFile multiplies by
                        // HistoricalDataFactorOf26002700 to restore the file scale.
                        dv = dValue / HistoricalDataFactorOf26002700;
                        seqNumber++;
                        rawDPs.AddXY(xVal, dv);

                        if (bCalcMove)
                        {
                            // seqStart is true only for the first line read, so the averager is
                            // told to start fresh once, even if that line was invalid.
                            movingAverage = ma.CalcLiveSimpleMovingAverage(dv, numberOfPointsForMA, seqStart);
                            mvDPs?.AddXY(xVal, movingAverage);
                        }
                    }
                    else
                    {
                        // An unparsable line is reported and skipped. Loading continues, and the
                        // method can still return true.
                        DebugTools.HandleException(new InvalidDataException($"Invalid data '{line}' at \r\n" +
                            $"line {seqNumber + 1}\r\n" +
                            $"in file {rawFileName}"));
                    }
                    seqStart = false;
                    line = sr.ReadLine();
                }
                // Success means the file was read to its end or to a blank line. Points already
                // added stay in rawDPs even when an exception is caught.
                bRet = true;
                extraInfo = "Succeeded to load raw data file:\n" + rawFileName;
            }
        }
        catch (Exception exp)
        {
            DebugTools.HandleException(exp);
            extraInfo = exp.ToString();
        }

        return bRet;
    }

    /// <summary>
    /// Get a string to save in "*.raw" file, its content was converted from DataPoints which was collected from tester 2600/2700.
    /// </summary>
    /// <param name="inDPs">Input data collection</param>
    /// <returns>Converted result for saving into file</returns>
    public static string GetSaveStringToRAWFile(in DataPoints inDPs)
    {
        StringBuilder fileContent = new();
        for (int ii = 0; ii < inDPs.Count; ii++)
        {
            // Writes one value per line, multiplied by 1000, which is the inverse of the load
            // step, so a saved file reloads to the same Y values.
            fileContent.Append(inDPs[ii].Y * HistoricalDataFactorOf26002700);//Reconvert
            fileContent.Append(Environment.NewLine);
        }

        return fileContent.ToString();
    }

    /// <summary>
    /// Get a string to save in "*.txt" file, its content was converted from DataPoints which was collected from tester 2600/2700.
    /// </summary>
    /// <param name="inDPs">Input data collection</param>
    /// <returns>Converted result for saving into file</returns>
    public static string GetSaveStringToTextFile(in DataPoints inDPs)
    {
        StringBuilder fileContent = new();
        for (int ii = 0; ii < inDPs.Count; ii++)
        {
            // The text format writes Y unscaled, unlike the raw format. Loading it through
            // LoadRawDataFromFile would still divide by 1000.
            fileContent.Append(inDPs[ii].Y);
            fileContent.Append(Environment.NewLine);
        }

        return fileContent.ToString();
    }

    /// <summary>
    /// Two available peak smoothing methods with friendly names.
    /// </summary>
    private static List<string> FriendlyNameForSmoothingMethod { get; } = ["Simple Moving Average", "Exponential Moving Average"];

    /// <summary>
    /// Only for binding selector's ItemSource property.
    /// </summary>
    /// <param name="smoothingMethod"></param>
    /// <returns>Type list</returns>
    public static ReadOnlyCollection<string> GetSmoothingTypeFriendlyNameList( this Peak.SmoothingMethod smoothingMethod ) =>
        new (FriendlyNameForSmoothingMethod.ToArray());

    /// <summary>
    /// Get a user friendly method name.
    /// </summary>
    /// <param name="smoothingMethod"></param>
    /// <returns></returns>
    public static string GetFriendlyName_PeakSmoothingMethod( this Peak.SmoothingMethod smoothingMethod ) => 
        FriendlyNameForSmoothingMethod[(int)smoothingMethod];

    /// <summary>
    /// Get a peak smoothing method by its friendly name.
    /// </summary>
    /// <param name="smoothingMethod"></param>
    /// <param name="friendlyName">Name wanted</param>
    /// <returns>Found method</returns>
    public static Peak.SmoothingMethod FindSmoothingMethodByFriendlyName( this Peak.SmoothingMethod smoothingMethod, string friendlyName) =>
        FindSmoothingMethodByFriendlyName(friendlyName);

    /// <summary>
    ///  Get a peak smoothing method by its friendly name.
    /// </summary>
    /// <param name="friendlyName">Name wanted</param>
    /// <returns>Found method</returns>
    public static Peak.SmoothingMethod FindSmoothingMethodByFriendlyName( string friendlyName )
    {
        // Matching trims surrounding whitespace and is case-sensitive. Null, blank or unknown
        // names fall back to Simple_Moving_Average.
        if ( !string.IsNullOrWhiteSpace( friendlyName ) )
        {
            for ( int ii = 0; ii < FriendlyNameForSmoothingMethod .Count; ii++ )
            {
                if ( friendlyName.Trim() == FriendlyNameForSmoothingMethod[ii] )
                {
                    return (Peak.SmoothingMethod)ii;
                }
            }
        }

        return Peak.SmoothingMethod.Simple_Moving_Average;
    }

}
