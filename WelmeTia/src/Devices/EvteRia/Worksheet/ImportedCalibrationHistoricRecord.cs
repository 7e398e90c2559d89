namespace WelmeTia.Devices.EvteRia.Worksheet
{
    /// <summary>
    /// A record of a calibration import from a worksheet: which worksheet it came from, who
    /// imported it and when. All properties are init-only, so the record does not change after it
    /// is built.
    /// </summary>
    public class ImportedCalibrationHistoricRecord
    {
        /// <summary>
        /// A null worksheet name or operator name is stored as given.
        /// </summary>
        public ImportedCalibrationHistoricRecord(string? ImportedWorksheetName, string? OperatorName, DateTimeOffset ImportedDateTime)
        {
            this.ImportedWorksheetName = ImportedWorksheetName;
            this.OperatorName = OperatorName;
            this.ImportedDateTime = ImportedDateTime;
        }
        /// <summary>
        /// LiteDB internal identity primary key.
        /// </summary>
        public int Id { get; init; }

        /// <summary>
        /// 在Load工作表时，同时pre-imported了Sample Sites的信息， 该属性为木屑工作表的文件名。
        /// </summary>
        public string? ImportedWorksheetName { get; init; }

        /// <summary>
        /// 操作员姓名。
        /// </summary>
        public string? OperatorName { get; init; }

        /// <summary>
        /// 该记录创建的日期与时间。
        /// </summary>
        public DateTimeOffset ImportedDateTime { get; init; }
    }
}
