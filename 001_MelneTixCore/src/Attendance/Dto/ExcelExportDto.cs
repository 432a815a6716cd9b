using Calnetro.Core.Core.Dto;

namespace MelneTix.Core.Attendance.Dto
{
    /// <summary>
    /// Data transfer object class for ExcelExportDto
    /// </summary>
    public class ExcelExportDto : ActionResultDto
    {
        /// <summary>
        /// Property for ExportExcelUrl
        /// </summary>
        public string ExportExcelUrl
        {
            // Link to the exported spreadsheet; it sits on a result type, so check the inherited
            // result state before using it.
            get;
            set;
        }
    }
}
