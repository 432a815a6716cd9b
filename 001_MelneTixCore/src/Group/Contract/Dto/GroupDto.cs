/*
 * Carries a group's Guid identifier, name and UserGroupStatus value.
 */
using System;

namespace MelneTix.Core.Group.Contract.Dto
{
    public class GroupDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public UserGroupStatus Status { get; set; }
    }
}
