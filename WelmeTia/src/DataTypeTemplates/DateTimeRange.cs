/*
 * Describes a time span from two endpoints given in either order. StartDateTime and EndDateTime
 * sort them, and Duration and IsWithinRange build on those. Unset endpoints default to the full
 * DateTimeOffset range.
 */
using System.Diagnostics.CodeAnalysis;

namespace WelmeTia.DataTypeTemplates;

public class DateTimeRange
{
    public DateTimeOffset DateTimeOne { get; init; } = DateTimeOffset.MinValue;
    public DateTimeOffset DateTimeTwo { get; init; } = DateTimeOffset.MaxValue;

    public virtual DateTimeOffset StartDateTime => this.DateTimeOne < this.DateTimeTwo ? this.DateTimeOne : this.DateTimeTwo;
    public virtual DateTimeOffset EndDateTime => this.DateTimeOne < this.DateTimeTwo ? this.DateTimeTwo : this.DateTimeOne;

    public TimeSpan Duration => this.EndDateTime - this.StartDateTime;

    /// <summary>
    /// Each bound can be inclusive or exclusive. For example, with isIncludingLowBound false, a
    /// time equal to StartDateTime fails.
    /// </summary>
    public virtual bool IsWithinRange(DateTimeOffset dateTimeForEvaluation, bool isIncludingLowBound = true, bool isIncludingHighBound = true)
    {
        bool
            isInRange_FromPerspectiveOf_StartDateTime = (isIncludingLowBound ? dateTimeForEvaluation >= this.StartDateTime : dateTimeForEvaluation > this.StartDateTime),
            isInRange_FromPerspectiveOf_EndDateTime = (isIncludingHighBound ? dateTimeForEvaluation <= this.EndDateTime : dateTimeForEvaluation < this.EndDateTime);
        return (isInRange_FromPerspectiveOf_StartDateTime && isInRange_FromPerspectiveOf_EndDateTime);
    }
}
