using System;

namespace Calnetro.Core.Core.Dto
{
    /// <summary>
    /// A location fix and the time it was taken.
    /// </summary>
    public class AuditInfoDto
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public DateTime Date { get; set; }
    }
}
