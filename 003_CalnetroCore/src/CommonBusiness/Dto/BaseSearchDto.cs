/*
 * Shapes for paged searches. A request has an optional date range, count and offset; a result has
 * count, total and offset. ResponseStatus pairs a message with a Status.
 */
using Calnetro.Core.Core;

namespace Calnetro.Core.CommonBusiness.Dto
{
    public class BaseSearchDto
    {
        public System.DateTime? From { get; set; }
        public System.DateTime? Until { get; set; }
        public int Count { get; set; }
        public int Offset { get; set; }
    }

    public class BaseSearchResultDto
    {
        public int Count { get; set; }
        public int Total { get; set; }
        public int Offset { get; set; }
    }

    public class ResponseStatus
    {
        public string Message { get; set; }
        public Status Status { get; set; }
    }
}
