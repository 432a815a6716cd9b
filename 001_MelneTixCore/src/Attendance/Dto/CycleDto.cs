/*
 * Describes an attendance cycle: a span from StartDate to EndSDate with a description, tied to an
 * organization.
 */
using MelneTix.Core.Organization;
using System;

namespace MelneTix.Core.Attendance.Dto
{
    public class CycleDto
    {
        public Guid Id { get; set; }
        public string Description { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndSDate { get; set; }
        public OrganizationDto Organization { get; set; }
    }
}
