/*
 * Finds, for each of the first N multiples of the standard deviation, what fraction of the data
 * points fall within that range. The ranges sigma, 2·sigma and so on go to
 * MathTools.GetNumberOfPointsInTheRanges, and each count is then divided by the total number of
 * points.
 */
namespace WelmeTia.Devices.EvteRia;

public static class SigmaCalc
{
    public const int MaxSigmaLevel = 6;
    public static bool SigmaValues(List<double> inputData,
        int highestSigmaLevel, out List<int>? numbersOfPoints, out List<double> sigmaValues)
    {
        numbersOfPoints = null;
        sigmaValues= new List<double>();
        // Fewer than two points returns false, with numbersOfPoints null and sigmaValues empty.
        if (inputData == null || inputData.Count < 2)
        {
            return false;
        }

        // The level is clamped to 1 through MaxSigmaLevel, so 9 becomes 6 and 0 becomes 1.
        if (highestSigmaLevel > MaxSigmaLevel)
        {
            highestSigmaLevel = MaxSigmaLevel;
        }
        else if (highestSigmaLevel < 1)
        {
            highestSigmaLevel = 1;
        }

        // Zeros are filled in first so the indexed writes below have slots. If counting fails, the
        // zeros remain and false is returned.
        sigmaValues.AddRange(Enumerable.Repeat(0.0, highestSigmaLevel));

        double sigma = Utilities.MathTools.StandardDeviation(inputData);
        List<double> ranges = new List<double>();
        for (int i = 0; i < highestSigmaLevel; i++)
        {
            // With sigma 2 and level 3, the ranges are 2, 4 and 6.
            ranges.Add(sigma * (i + 1));
        }
        if (Utilities.MathTools.GetNumberOfPointsInTheRanges(inputData, ranges, out numbersOfPoints) == true)
        {
            for (int i = 0; i < numbersOfPoints.Count; i++)
            {
                // For example, 7 points within range out of 10 gives 0.7.
                sigmaValues[i] = numbersOfPoints[i] / (double)inputData.Count;
            }
            return true;
        }
        return false;


    }
}
