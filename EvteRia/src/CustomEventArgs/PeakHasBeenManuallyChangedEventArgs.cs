/*
 * Describes a manually changed peak; any property left unset reads as false or 0.
 */
using System;

namespace EvteRia.CustomEventArgs
{
    public class PeakHasBeenManuallyChangedEventArgs : EventArgs
    {
        public bool IsOriginalReadingPeak { get; set; } = false;


        public int ZeroBasedRetentionWindowIndex { get; set; } = 0;


        public bool IsUpdatedTheFirstPoint { get; set; } = false;


        public int Updated_X_Index { get; set; } = 0;
    }
}
