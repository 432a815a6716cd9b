/*
 * Pairs an integer row number with a text message as one log entry.
 */
namespace MelneTix.Core.Security.Contract.Dto
{
    public class ExcelUplodLogsDto
    {
        public int RowNumber { get; set; }

        public string Message { get; set; }
    }
}
