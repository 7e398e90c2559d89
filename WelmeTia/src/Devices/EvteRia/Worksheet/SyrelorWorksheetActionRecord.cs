using static WelmeTia.Utilities.SystemTools;
using static WelmeTia.Devices.Types;

namespace WelmeTia.Devices.EvteRia.Worksheet
{
	/// <summary>
	/// Represents a record of an action performed in a worksheet, encapsulating details such as 
	/// the action type, timestamp, original and new values, and a description.
	/// </summary>
	/// <remarks>This class is designed to capture the state of an action, including its type,
	/// associated target, and relevant metadata. It implements <see cref="ICloneable"/> to allow duplication of action
	/// records.</remarks>
	public class SyrelorWorksheetActionRecord : ICloneable
    {
        #region members

        /// <summary>
        /// Gets or sets the type of the action being recorded.
        /// </summary>
        public ActionRecordingType ActionType { get; set; }

        /// <summary>
        /// Gets or sets the date and time at which the item was logged.
        /// </summary>
        public DateTimeOffset RecodingDateTime { get; set; } = DateTimeOffset.Now;

        /// <summary>
        /// Gets or sets the type associated with the action's target.
        /// </summary>
        public Type? TypeOfActionTarget { get; set; } = typeof(SyrelorWorksheetItem);

        /// <summary>
        /// Gets or sets the name of the action target.
        /// </summary>
        public string NameOfActionTarget { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the original value associated with the item.
        /// </summary>
        public string? OriginalValue { get; set; }

        /// <summary>
        /// Gets or sets the updated value after a modification.
        /// </summary>
        public string? NewValue { get; set; }

        /// <summary>
        /// Gets or sets the description of the object.
        /// </summary>
        public string? Description { get; set; }

        #endregion // members

        #region functions

        /// <summary>
        /// Creates a copy of the current object.
        /// </summary>
        /// <returns>A new object that is a copy of the current instance.</returns>
        public object Clone()
		{
			// MemberwiseClone copies the fields shallowly. The strings are immutable and
			// DateTimeOffset is a value type, so nothing the copy holds can change underneath the
			// original. TypeOfActionTarget refers to the same Type object in both records.
			return MemberwiseClone();
		}

		/// <summary>
		/// Returns a string representation of the action record, including details such as the action type, target type,
		/// target name, original value, updated value, and description.
		/// </summary>
		/// <returns>A formatted string containing the details of the action record.</returns>
		public override string ToString()
		{
			// Null OriginalValue, NewValue or Description interpolate as empty text. A null
			// TypeOfActionTarget also prints an empty target type through the null-conditional
			// access, so this method does not throw on unset members.
			return $"{LogDateTimeDTS(RecodingDateTime,true)} - " +
				   $"Action Type: {Types.GetFriendlyName_ActionRecordingType(ActionType)} - " +
				   $"Target Type: {TypeOfActionTarget?.Name} - " +
				   $"Target Name: {NameOfActionTarget} - " +
				   $"Original Value: {OriginalValue} - " +
				   $"Updated Value: {NewValue} - " +
				   $"Description: {Description}";
		}

		#endregion // functions
	}

	/// <summary>
	/// Represents an audit record for changes made to a worksheet item, including details about the modification such
	/// as the operator, sample name, and values before and after the change.
	/// </summary>
	/// <remarks>Each record captures the date and time of the modification, the operator who made the change, the
	/// specific field that was altered, and the original and new values. This class is typically used to maintain a
	/// history of changes for audit purposes in worksheet data processing applications.</remarks>
	public class SyrelorWorksheetAuditRecord : ICloneable
    {
        #region memebers
        ////───────────────────────────────────────────────────────────────────────
        /// <summary>
        /// confirmation that if the identifier is a digit, then zeropadding of D4 is used
        /// </summary>
        private const int IdDigits = 4;
        ////───────────────────────────────────────────────────────────────────────

        /// <summary>required by LiteDB</summary>
        public int SyrelorWorksheetAuditRecordId { get; set; }

        /// <summary>
        /// Gets or sets the date and time at which the item was logged.
        /// </summary>
        public DateTimeOffset RecordDateTime { get; set; } = DateTimeOffset.Now;

        /// <summary>
        /// Gets or sets the operator performing the action associated with this instance.
        /// </summary>
        public required string Operator { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the primary key of the associated WorksheetItem.
        /// </summary>
        public required int SyrelorWorksheetItemId { get; set; }

        /// <summary>
        /// Gets the unique ID from the primary key
        /// </summary>
        [LiteDB.BsonIgnore]
        public string UniqueID
        {
            // The "D" format pads with leading zeros only to a minimum width, so 7 becomes "0007"
            // while 12345 stays "12345". A negative key keeps its minus sign ahead of the padding,
            // so -7 becomes "-0007". The value is computed on every read and is not stored,
            // because of BsonIgnore.
            get { return SyrelorWorksheetItemId.ToString($"D{IdDigits}"); }
        }

        /// <summary>
        /// Gets or sets the name of the sample identified by this control.
        /// </summary>
        public required string SampleName { get; set; } = string.Empty;

        /// <summary>
        /// Gets a date/time df string representation of the record date/time
        /// </summary>
        [LiteDB.BsonIgnore]
        public string RecordDateTimeString => LogDateTimeDTS(RecordDateTime, true);

        /// <summary>
        /// Gets a string representation of the sample id on name 
        /// </summary>
        [LiteDB.BsonIgnore]
        public string SampleNameWithId => $"{SyrelorWorksheetItemId} - {SampleName}";

        /// <summary>
        /// Gets or sets the name of the modified field.
        /// </summary>
        public required string ModifiedFieldName { get; set; } = string.Empty;

        /// <summary>
        /// Gets the original value of the modified field.
        /// </summary>
        public required string OriginalValue { get; set; } = string.Empty;

        /// <summary>
        /// Gets the new value to be applied or assigned.
        /// </summary>
        public required string NewValue { get; set; } = string.Empty;

        #endregion // memebers

        #region functions

        /// <summary>
        /// Creates a copy of the current object.
        /// </summary>
        /// <returns>A new object that is a copy of the current instance.</returns>
        public object Clone()
        {
            // A shallow copy is enough here because every field is a string, an int or a
            // DateTimeOffset. The copy keeps the same SyrelorWorksheetAuditRecordId, so inserting
            // the copy into LiteDB as a separate row needs that key reset first.
            return MemberwiseClone();
        }

        /// <summary>
        /// Return wa string representation of the record
        /// </summary>
        /// <returns>string of the record</returns>
        public override string ToString()
        {
            // The item id and the sample name are left out of this text. Callers that need them
            // use SampleNameWithId, which prints the unpadded key, for example "7 - Blood", unlike
            // the padded UniqueID.
            return $"{LogDateTimeDTS(RecordDateTime, true)} - " +
                   $"Operator: {Operator} - " +
                   $"Field Name: {ModifiedFieldName} - " +
                   $"Original Value: {OriginalValue} - " +
                   $"Updated Value: {NewValue}";
        }

        #endregion // functions
    }
}
