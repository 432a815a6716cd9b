/*
 * Describes applications a user can select, each with a price and a selection flag; Applications
 * wraps a list of them as one object.
 */
using System;
using System.Collections.Generic;

namespace MelneTix.Core.Application.Dto
{
    public class ApplicationDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public decimal Price { get; set; }
        public bool IsSelected { get; set; }
    }
    public class Applications
    {
        public List<ApplicationDto> Apps { get; set; }
    }
}
