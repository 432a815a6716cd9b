/*
 * Pairs a user Guid and organization Guid with an FcmToken string.
 */
using System;

namespace MelneTix.Core.Home.Dto
{
    public class HomeSearchDto
    {
        public Guid UserId { get; set; }
        public Guid OrganizationId { get; set; }
        public string FcmToken { get; set; }
    }
}
