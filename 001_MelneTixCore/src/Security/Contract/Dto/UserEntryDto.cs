/*
 * Bundles a UserDto with a list of GroupDto entries; both properties stay null until assigned.
 */
using System.Collections.Generic;
using MelneTix.Core.Group.Contract.Dto;

namespace MelneTix.Core.Security.Contract.Dto
{
    public class UserEntryDto
    {
        public UserDto User { get; set; }

        public List<GroupDto> Groups { set; get; }
    }
}
