/*
 * A growing series of points plus the peaks and retention windows defined over it. Each addition
 * goes through AddXY, which also updates any configured miniature levels. A miniature level
 * reduces every fixed-size block of points to its min and max, for cheaper display. A drift slope
 * is computed lazily from the first and last 25 points and used by Balanced to detrend values
 * around the middle index. Retention windows, at most six, locate peaks by position.
 * SetSamplePeaks clones the peaks it is given and recalculates their customized results from
 * Points. Clone deep-copies every list.
 */
using LiteDB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WelmeTia.Data.DataProcess.Peak;

namespace WelmeTia.Data.DataProcess
{
    public class DataPoints : ICloneable
    {
        /// <summary>
        /// Cached slope from CalcBalanceTan. It is valid only while NeedsToCalcBalanceTan is false,
        /// and every AddXY call or indexer write marks it stale.
        /// </summary>
        private double balanceTan = new double();


        /// <summary>
        /// Enumerable.Max and Min on an empty sequence of doubles throw InvalidOperationException,
        /// so callers need at least one point.
        /// </summary>
        public double GetMaxY()
        {
            return (from dp in Points select dp.Y).Max();
        }

        public double GetMinY()
        {
            return (from dp in Points select dp.Y).Min();
        }

        /// <summary>
        /// Holds the Y of every point, in the same order as XValues.
        /// </summary>
        [BsonIgnore]
        public List<double> YValues => Points.Select(p => p.Y).ToList();


        /// <summary>
        /// endIndex is exclusive and must itself be below Count. If any check fails, the result is
        /// an empty list rather than an exception. For example, begin 2, end 5 and factor 1000 give
        /// the Y values of points 2, 3 and 4, each times 1000.
        /// </summary>
        public List<double> GetYValues(int beginIndex, int endIndex, double multiplyFactor = 1.0)
        {
            List<double> results = new List<double>();
            if(beginIndex >= 0 &&
               beginIndex < Points.Count &&
               endIndex > 0 &&
               endIndex < Points.Count &&
               beginIndex < endIndex)
            {
                for(int idx = beginIndex; idx < endIndex; idx++)
                {
                    results.Add(Points[idx].Y * multiplyFactor);
                }
            }
            return results;
        }

        /// <summary>
        /// Builds a new list on every read, as YValues does, so changing the returned list does not
        /// touch Points.
        /// </summary>
        [BsonIgnore]
        public List<double> XValues
        {
            get
            {
                List<double> results = new List<double>();
                for (int idx = 0; idx < Points.Count; idx++)
                {
                    results.Add(Points[idx].X);
                }
                return results;
            }
        }

        public System.Drawing.Color Color { get; set; }


        /// <summary>
        /// With fewer than 50 points the slope is 0, and the stale flag stays set, so the check is
        /// repeated on each call until enough points exist.
        /// </summary>
        private void CalcBalanceTan()
        {
            if(!NeedsToCalcBalanceTan) return;

            int cnt = Points.Count;
            if (cnt < 50)
            {
                balanceTan = 0;
                return;
            }

            double sumHeadYValue = 0;
            double sumTailYValue = 0;
            // The loop runs 25 times (0..24) and divides by 25. With 50 points, the head and tail
            // windows meet without overlapping.
            for (int idx = 0; idx < 25; idx++)
            {
                sumHeadYValue += Points[idx].Y;
                sumTailYValue += Points[cnt - 1 - idx].Y;
            }
            sumHeadYValue = sumHeadYValue / 25;
            sumTailYValue = sumTailYValue / 25;

            // Divides the head-to-tail difference by Count minus 25. For example, 100 points with
            // a head average of 1.0 and a tail average of 3.5 give 2.5 / 75 ≈ 0.0333 per point.
            balanceTan = (sumTailYValue - sumHeadYValue) / (cnt - (50 / 2));
            NeedsToCalcBalanceTan = false;
        }


        /// <summary>
        /// Returns NaN for an index outside Points. It recalculates the slope first if points were
        /// added or changed since the last calculation.
        /// </summary>
        public double Balanced(int index)
        {
            if(NeedsToCalcBalanceTan){ CalcBalanceTan(); }
            if (index > -1 && index < Points.Count)
            {
                // Subtracts the drift relative to the middle index, using integer division for
                // Count / 2. With slope 0.0333 and 100 points, index 0 gets about 1.667 added and
                // index 99 gets about 1.63 removed.
                return Points[index].Y - balanceTan * (index - Count / 2);
            }
            return Double.NaN;
        }


        public List<DataPoint> Points { get; private set; } = new List<DataPoint>();
        public List<SamplePeak> Peaks { get; private set; } = new List<SamplePeak>();
        public string Name { get; set; } = String.Empty;
        private bool NeedsToCalcBalanceTan { get; set; } = true;

        /// <summary>
        /// One list per miniature level, in the same order as _miniatureLevels. Block k of a level
        /// owns entries 2k and 2k+1, which hold that block's min and max points in X order.
        /// </summary>
        public List<List<DataPoint>> MiniatureDataPointsList { get; private set; } = new List<List<DataPoint>>();
        protected List<List<MiniatureMinMaxPair>> _miniatureMinMaxPairsList { get; private set; }
                        = new List<List<MiniatureMinMaxPair>>();
        /// <summary>
        /// Per level, true when the last point added or changed opened a new block, and false when
        /// it fell into an existing one.
        /// </summary>
        protected List<bool> _miniatureAddedNewPointsFlag { get; private set; } = new List<bool>();

        protected List<int> _miniatureLevels { get; private set; } = new List<int>();
        public List<Peak.PresetPeakAreaPosition> RetentionPeakAreas { get; private set; } = new List<Peak.PresetPeakAreaPosition>();

        public DataPoints() { }
        /// <summary>
        /// Levels of 2 or less are dropped. Sorting after the parallel lists are filled is
        /// harmless, because at that moment every entry in them is an identical empty list or
        /// false.
        /// </summary>
        public DataPoints(int[] miniatureLevels)
        {
            if (miniatureLevels == null) return;
            var sortedLevels = miniatureLevels.Where(a => a > 2);
            foreach (var level in sortedLevels)
            {
                _miniatureLevels.Add(level);
                _miniatureMinMaxPairsList.Add(new List<MiniatureMinMaxPair>());
                MiniatureDataPointsList.Add(new List<DataPoint>());
                _miniatureAddedNewPointsFlag.Add(false);
            }
            _miniatureLevels.Sort((a, b) => a.CompareTo(b));
        }

        public void Add(DataPoint dataPoint)
        {
            if (dataPoint != null)
            {
                AddXY(dataPoint.X, dataPoint.Y);
            }
        }

        /// <summary>
        /// CalcMiniature runs before Points.Add so that Points.Count equals the new point's index.
        /// The DataPoint it hands to the miniature lists is the same instance stored in Points.
        /// </summary>
        public void AddXY(double xValue, double yValue)
        {
            DataPoint dp = new DataPoint(xValue, yValue);
            if (IsUsingMiniature)
            {
                CalcMiniature(Points.Count, dp);
            }
            Points.Add(dp);
            NeedsToCalcBalanceTan = true;
        }

        /// <summary>
        /// Both AddRange overloads copy values through AddXY, so the miniature lists and the slope
        /// flag stay in step with Points. Null or empty input adds nothing.
        /// </summary>
        public void AddRange(IEnumerable<DataPoint> dataPoints)
        {
            if (dataPoints != null && dataPoints.Any())
            {
                foreach(var dp in dataPoints)
                {
                    AddXY(dp.X, dp.Y);
                }
            }
        }

        public void AddRange(DataPoints dataPoints)
        {
            if (dataPoints != null && dataPoints.Count > 0)
            {
                for (int idx = 0; idx < dataPoints.Count; idx++)
                {
                    AddXY(dataPoints[idx].X, dataPoints[idx].Y);
                }
            }
        }

        [BsonIgnore]
        public int Count => Points.Count;


        /// <summary>
        /// The setter copies values into the point already stored at i instead of replacing it.
        /// Miniature entries that hold the same instance therefore see the new values, and
        /// CalcMiniature then re-tests that point against its block. A null value is ignored.
        /// </summary>
        [BsonIgnore]
        public DataPoint this[int i]
        {
            get => Points[i];
            set
            {
                DataPoint dp = Points[i];

                if (value != null)
                {
                    if (dp == null)
                    {
                        dp = new DataPoint();
                    }
                    dp.X = value.X;
                    dp.Y = value.Y;
                    NeedsToCalcBalanceTan = true;

                    if (IsUsingMiniature)
                    {
                        CalcMiniature(i, dp);
                    }
                }
            }
        }

        /// <summary>
        /// Also clears the miniature levels, so IsUsingMiniature becomes false and later additions
        /// build no miniatures. Retention windows are kept.
        /// </summary>
        public void Clear()
        {
            Points.Clear();
            Peaks.Clear();
            _miniatureLevels.Clear();
            MiniatureDataPointsList.ForEach(a => a.Clear());
            MiniatureDataPointsList.Clear();
            _miniatureMinMaxPairsList.ForEach(a => a.Clear());
            _miniatureMinMaxPairsList.Clear();
        }

        public DataPoint[] ToArray() => Points.ToArray();

        /// <summary>
        /// The ratio is halved because each block contributes two points. For example, 10000 stored
        /// points and 500 shown give (20)/2 = 10, which with levels [4, 16, 64] picks index 1. A
        /// ratio below 1 returns -1, meaning raw points. A ratio above every level picks the last
        /// level. A zero maxShowPointsPerPage throws DivideByZeroException.
        /// </summary>
        public int GetActualMiniatureLevelIndex(int actualStoredPointsPerPage, int maxShowPointsPerPage)
        {
            int candidateLevel = (actualStoredPointsPerPage / maxShowPointsPerPage) / 2;
            if (candidateLevel < 1) return -1;
            for (int i = 0; i < _miniatureLevels.Count; i++)
            {
                if (candidateLevel <= _miniatureLevels[i])
                {
                    return i;
                }
            }
            return _miniatureLevels.Count - 1;
        }

        /// <summary>
        /// Caps the stored count at the number of points actually present, so a page that is not
        /// yet full can resolve to a finer level or to -1.
        /// </summary>
        public int GetMiniatureLevelIndexFitsMost(int actualStoredPointsPerPage, int maxShowPointsPerPage)
        {
            int adjustedPointsPerPage = (Points.Count >= actualStoredPointsPerPage ?
                                        actualStoredPointsPerPage : Points.Count);
            return GetActualMiniatureLevelIndex(adjustedPointsPerPage, maxShowPointsPerPage);
        }

        [BsonIgnore]
        public bool IsUsingMiniature => _miniatureLevels.Count > 0;

        [BsonIgnore]
        public bool[] MiniatureAddedNewPointsFlag => _miniatureAddedNewPointsFlag.ToArray();

        [BsonIgnore]
        public int[] MiniatureLevels => _miniatureLevels.ToArray();

        /// <summary>
        /// For each level the block is index / level. For example, index 9 at level 4 falls in
        /// block 2, whose display entries are 4 and 5.
        /// </summary>
        private void CalcMiniature(int index, DataPoint dp)
        {
            for(int levelIndex = 0; levelIndex < _miniatureLevels.Count; levelIndex++)
            {
                int miniIndex = index / _miniatureLevels[levelIndex];
                if (miniIndex < _miniatureMinMaxPairsList[levelIndex].Count)
                {
                    //old pair
                    _miniatureAddedNewPointsFlag[levelIndex] = false;
                    // The two display slots are rewritten only when the new point becomes the
                    // block's min or max. A pair's extremes can only widen, never shrink.
                    if (_miniatureMinMaxPairsList[levelIndex][miniIndex].TestYValueMinMax(dp))
                    {
                        MiniatureDataPointsList[levelIndex][miniIndex * 2] =
                                                        _miniatureMinMaxPairsList[levelIndex][miniIndex].FirstPoint;
                        MiniatureDataPointsList[levelIndex][miniIndex * 2 + 1] =
                                                        _miniatureMinMaxPairsList[levelIndex][miniIndex].SecondPoint;
                    }
                }
                else
                {
                    //new pair
                    _miniatureAddedNewPointsFlag[levelIndex] = true;
                    // A new block always appends exactly two display entries, which keeps the
                    // 2k/2k+1 layout. With a single point so far, both entries are that same
                    // point.
                    MiniatureMinMaxPair mmp = new MiniatureMinMaxPair();
                    mmp.TestYValueMinMax(dp);
                    if (mmp.MinPoint != null)
                    {
                        MiniatureDataPointsList[levelIndex].Add(mmp.FirstPoint);
                        MiniatureDataPointsList[levelIndex].Add(mmp.SecondPoint);
                    }
                    else
                    {
                        MiniatureDataPointsList[levelIndex].Add(dp);
                        MiniatureDataPointsList[levelIndex].Add(dp);
                    }
                    _miniatureMinMaxPairsList[levelIndex].Add(mmp);
                }
            }
        }



        #region For Retention Peak Definition Purpose
        /// <summary>
        /// At most six retention windows are kept, counted in data-point indices, and every lookup
        /// below also checks against this limit.
        /// </summary>
        public static string MaxRetentionPeakAreasInformation =>
                                                $"Peak positions (data points), maximum {MaxRetentionPeakAreas} peaks";
        public static int MaxRetentionPeakAreas => 6;

        /// <summary>
        /// Null or empty input leaves the existing windows untouched. Otherwise they are replaced
        /// with clones of the first six entries.
        /// </summary>
        public void SetRetentionPeakAreas(IList<PresetPeakAreaPosition> presetPeakAreaPositions)
        {
            if (presetPeakAreaPositions != null && presetPeakAreaPositions.Count > 0)
            {
                RetentionPeakAreas.Clear();
                int copyLength = presetPeakAreaPositions.Count > MaxRetentionPeakAreas ?
                                            MaxRetentionPeakAreas : presetPeakAreaPositions.Count;
                for (int idx = 0; idx < copyLength; idx++)
                {
                    RetentionPeakAreas.Add((PresetPeakAreaPosition)presetPeakAreaPositions[idx].Clone());
                }
            }
        }

        /// <summary>
        /// Returns a clone, so changing the result does not alter the stored window. An index that
        /// is out of range, or a null entry, gives null.
        /// </summary>
        public PresetPeakAreaPosition GetRetentionPeakArea(int zeroBasedIndex)
        {
            if (zeroBasedIndex < RetentionPeakAreas.Count &&
                zeroBasedIndex < MaxRetentionPeakAreas &&
                zeroBasedIndex > -1)
            {
                var peakPosition = RetentionPeakAreas[zeroBasedIndex];
                if (peakPosition != null)
                {
                    return (PresetPeakAreaPosition)peakPosition.Clone();
                }
            }
            return null;
        }

        public int GetRetentionPeakAreasCount()
        {
            return (RetentionPeakAreas.Count <= MaxRetentionPeakAreas) ? 
                    RetentionPeakAreas.Count : MaxRetentionPeakAreas;
        }

        /// <summary>
        /// Finds the first peak in Peaks whose PeakPosition lies inside the window, bounds
        /// inclusive. On false the out value is 0, which is also a valid index, so callers must
        /// test the return value.
        /// </summary>
        public bool IsPeakExisted(int peakIndexDefinesInRetentionPeakAreas, out int peakStoreIndexInPeaks)
        {
            peakStoreIndexInPeaks = 0;
            if(peakIndexDefinesInRetentionPeakAreas >= 0 && 
               peakIndexDefinesInRetentionPeakAreas < RetentionPeakAreas.Count &&
               peakIndexDefinesInRetentionPeakAreas < MaxRetentionPeakAreas)
            {
                for (int peakIndex = 0; peakIndex < Peaks.Count; peakIndex++)
                {
                    if(Peaks[peakIndex].PeakPosition >= RetentionPeakAreas[peakIndexDefinesInRetentionPeakAreas].PeakIndexBegin && 
                       Peaks[peakIndex].PeakPosition <= RetentionPeakAreas[peakIndexDefinesInRetentionPeakAreas].PeakIndexEnd)
                    {
                        peakStoreIndexInPeaks = peakIndex;
                        return true;
                    }
                }
            }
            return false;
        }

        public bool IsRetentionWindowExisted(int zeroBasedIndex)
        {
            return zeroBasedIndex > -1 && 
                    zeroBasedIndex < RetentionPeakAreas.Count && 
                    zeroBasedIndex < MaxRetentionPeakAreas;
        }

        [BsonIgnore]
        public bool HasAnyPeak => Peaks.Count > 0;

        public string GetPeakName(int zeroBasedIndex)
        {
            if (zeroBasedIndex >= 0 &&
                zeroBasedIndex < RetentionPeakAreas.Count && 
                zeroBasedIndex < MaxRetentionPeakAreas)
            {
                return RetentionPeakAreas[zeroBasedIndex].PeakAreaName;
            }
            return String.Empty;
        }

        /// <summary>
        /// Gives the caller a copy. The private GetSamplePeakRef below returns the live peak that
        /// the reset and flag methods modify.
        /// </summary>
        public SamplePeak GetSamplePeakClone(int peakIndexDefinesInRetentionPeakAreas)
        {
            var peakRef = GetSamplePeakRef(peakIndexDefinesInRetentionPeakAreas);
            if(peakRef != null)
            {
                return (SamplePeak)peakRef.Clone();
            }
            return peakRef;
        }

        private SamplePeak GetSamplePeakRef(int peakIndexDefinesInRetentionPeakAreas)
        {
            int peakStoreIndexInPeaks;
            if(IsPeakExisted(peakIndexDefinesInRetentionPeakAreas, out peakStoreIndexInPeaks))
            {
                return Peaks[peakStoreIndexInPeaks];
            }
            return null;
        }

        /// <summary>
        /// A peak counts as having a forced baseline when its EndingPos lands exactly on its
        /// window's PeakIndexEnd.
        /// </summary>
        public bool HasForcedBaseline(int peakIndexDefinesInRetentionPeakAreas)
        {
            var peakRef = GetSamplePeakRef(peakIndexDefinesInRetentionPeakAreas);
            PresetPeakAreaPosition presetPosition = GetRetentionPeakArea(peakIndexDefinesInRetentionPeakAreas);
            if (peakRef != null &&
                presetPosition != null &&
                peakRef.EndingPos == presetPosition.PeakIndexEnd)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only ever sets the flag to true. Peaks that no longer meet the condition keep whatever
        /// flag they already had.
        /// </summary>
        public void CheckAndSetForcedBaselineFlags()
        {
            for(int idx = 0; idx < RetentionPeakAreas.Count; idx++)
            {
                if (HasForcedBaseline(idx))
                {
                    var sp = GetSamplePeakRef(idx);
                    if(sp != null)
                    {
                        sp.SetForcedBaseline(true);
                    }
                }
            }
        }
        
        /// <summary>
        /// Replaces all peaks with clones of the non-null inputs, then fills in the customized
        /// values. A null list leaves Peaks empty.
        /// </summary>
        public void SetSamplePeaks(IList<SamplePeak> samplePeaks)
        {
            Peaks.Clear();
            if (samplePeaks != null)
            {
                for (int idx = 0; idx < samplePeaks.Count; idx++)
                {
                    var sp = samplePeaks[idx];
                    if (sp != null)
                    {
                        Peaks.Add((SamplePeak)sp.Clone());
                    }
                }
            }
            CalculateCustomizedResultsOfPeak();
        }

        public List<SamplePeak> CalculateCustomizedResultsOfPeak()
        {
            if (Peaks.Count > 0)
            {
                for(int idx = 0; idx < Peaks.Count; idx++)
                {
                    if(Peaks[idx] != null)
                    {
                        int bp = Peaks[idx].BeginningPosCustomized;
                        int ep = Peaks[idx].EndingPosCustomized;
                        // The customized positions index Points directly, so a position outside
                        // 0..Count-1 throws ArgumentOutOfRangeException. When CalculatePeak.Calc
                        // returns null, the earlier customized totals are kept.
                        Peaks[idx].ValueOfCustomizedPeakBeginning = Points[bp].Y;
                        Peaks[idx].ValueOfCustomizedPeakEnding = Points[ep].Y;
                        var recalculatedPeak = CalculatePeak.Calc(this, bp, ep, Peaks[idx].StandardBaselineNoise, numberOfPointsPerSecond: 10);
                        if (recalculatedPeak != null)
                        {
                            Peaks[idx].TotalAccumulationCustomized = recalculatedPeak.TotalAccumulation;
                            Peaks[idx].PeakValueCustomized = recalculatedPeak.PeakValue;
                            Peaks[idx].PeakPositionCustomized = recalculatedPeak.PeakPositionCustomized;
                        }
                    }
                }
            }
            return Peaks;
        }

        public void ResetCustomizedPeaks()
        {
            foreach(var p in Peaks)
            {
                p.ResetCustomizedPeakToOriginalPeak();
            }
        }

        public void ResetCustomizedPeak(int zeroBasedPeakIndex)
        {
            GetSamplePeakRef(zeroBasedPeakIndex)?.ResetCustomizedPeakToOriginalPeak();
        }

        /// <summary>
        /// Does nothing if a peak already sits in the window. Otherwise it rebuilds the peak list
        /// with a predefined peak added and passes it through SetSamplePeaks, which clones again
        /// and recalculates.
        /// </summary>
        public void AddACustomizedPeak(int zeroBasedPeakIndex, int beginMargin = 10, int endMargin = 10)
        {
            if(GetSamplePeakRef(zeroBasedPeakIndex) == null)
            {
                List<SamplePeak> newSamplePeaks = new List<SamplePeak>();
                foreach (var p in from a in Peaks where a != null select a)
                {
                    newSamplePeaks.Add((SamplePeak)p.Clone());
                }
                var newRetentionRange = GetRetentionPeakArea(zeroBasedPeakIndex);
                // For example, with Count 1000, window 100..200 and margins of 10, the peak spans
                // 110..190 with its position at 150. A window end beyond the data is clamped to
                // Count - 1.
                if (newRetentionRange != null && 
                    newRetentionRange.PeakIndexBegin >= 0 && 
                    newRetentionRange.PeakIndexBegin < Count - beginMargin - endMargin - 2 &&
                    newRetentionRange.PeakIndexEnd > newRetentionRange.PeakIndexBegin)
                {
                    int beginRetentionIndex = newRetentionRange.PeakIndexBegin;
                    int endRetentionIndex = newRetentionRange.PeakIndexEnd < Count ? 
                                            newRetentionRange.PeakIndexEnd : Count - 1;
                    SamplePeak predefinedPeak = new SamplePeak()
                    {
                        BeginningPos = beginRetentionIndex + beginMargin,
                        EndingPos = endRetentionIndex - endMargin,
                        BeginningPosCustomized = beginRetentionIndex + beginMargin,
                        EndingPosCustomized = endRetentionIndex - endMargin,
                        PeakPosition = (beginRetentionIndex + endRetentionIndex) / 2
                    };
                    newSamplePeaks.Add(predefinedPeak);
                    SetSamplePeaks(newSamplePeaks);
                }
            }
        } 
        #endregion

        /// <summary>
        /// Writes one line per non-null point, holding only Y scaled by 1000 and formatted with the
        /// current culture. X is not exported.
        /// </summary>
        public string ExportToSyrelorRAW()
        {
            StringBuilder sb = new StringBuilder();
            for(int idx = 0; idx < Points.Count; idx++)
            {
                if (Points[idx] != null)
                {
                    sb.AppendLine((Points[idx].Y * 1000).ToString());
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// MemberwiseClone copies Name, Color and the cached slope, and every list is then rebuilt
        /// from clones with null entries skipped. In the copy, miniature entries are separate
        /// objects from the copied Points, so indexer writes on the clone no longer reach them by
        /// shared reference.
        /// </summary>
        public object Clone()
        {
            DataPoints dps = (DataPoints)this.MemberwiseClone();
            dps.Points = new List<DataPoint>();
            foreach(var p in from a in this.Points where a != null select a)
            {
                dps.Points.Add((DataPoint)p.Clone());
            }
            dps.Peaks = new List<SamplePeak>();
            foreach(var p in from a in this.Peaks where a != null select a)
            {
                dps.Peaks.Add((SamplePeak)p.Clone());
            }
            dps.MiniatureDataPointsList = new List<List<DataPoint>>();
            foreach(var list in from a in this.MiniatureDataPointsList where a != null select a)
            {
                List<DataPoint> dlist = new List<DataPoint>();
                foreach (var d in from x in list where x != null select x)
                {
                    dlist.Add((DataPoint)d.Clone());
                }
                dps.MiniatureDataPointsList.Add(dlist);
            }
            dps._miniatureMinMaxPairsList = new List<List<MiniatureMinMaxPair>>();
            foreach(var list in from x in this._miniatureMinMaxPairsList where x != null select x)
            {
                List<MiniatureMinMaxPair> mmplist = new List<MiniatureMinMaxPair>();
                foreach(var m in from x in list where x != null select x) 
                {
                    mmplist.Add((MiniatureMinMaxPair)m.Clone());
                }
                dps._miniatureMinMaxPairsList.Add(mmplist);
            }
            dps._miniatureAddedNewPointsFlag = new List<bool>(this._miniatureAddedNewPointsFlag);
            dps._miniatureLevels = new List<int>(this._miniatureLevels);
            dps.RetentionPeakAreas = new List<PresetPeakAreaPosition>();
            foreach(var p in from x in this.RetentionPeakAreas where x != null select x)
            {
                dps.RetentionPeakAreas.Add((PresetPeakAreaPosition)p.Clone());
            }
            return dps;
        }
    }
}
