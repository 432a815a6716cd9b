/*
 * Carries one tenant's details between layers: its identity, name, owner and creation date,
 * selection and web-client flags, an optional picture as raw bytes with its extension or an image
 * URL, and a user's joining status.
 */
using System;

namespace MelneTix.Core.Tenant.Contract.Dto
{
    public class TenantDto
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public bool IsSelected { get; set; }

        public Guid? UserId { get; set; }

        public bool IsWebClient { get; set; }

        public Byte[] Picture { get; set; }

        public string Extension { get; set; }

        public string ImageUrl { get; set; }

        public JoinningStatus UserJoinningStatus { get; set; }

        public string UserJoiningStatusName { get; set; }

        public Guid? OwnerId { get; set; }

        public DateTime CreatedDate { get; set; }
    }
}
