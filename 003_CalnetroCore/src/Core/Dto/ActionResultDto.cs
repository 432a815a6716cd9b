using System.Collections.Generic;

namespace Calnetro.Core.Core.Dto
{
    /// <summary>
    /// Server reply envelope: IsValid tells business success, ErrorMessages says why not.
    /// </summary>
    public class ActionResultDto
    {
        public bool IsValid { get; set; }

        public List<string> ErrorMessages { get; set; } = new List<string>();
    }

    /// <summary>
    /// Server reply envelope carrying data.
    /// </summary>
    public class ActionResultDto<T> : ActionResultDto
    {
        public T Data { get; set; }
    }
}
