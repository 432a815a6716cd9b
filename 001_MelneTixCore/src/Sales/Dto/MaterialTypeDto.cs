/*
 * Carries a material type's id, name and description; converting one to a string returns its Name.
 */
using System;
using Newtonsoft.Json;
using MelneTix.Core.Security.Contract.Dto;

namespace MelneTix.Core.Sales.Dto
{
    public class MaterialTypeDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        
        public override string ToString()
        {
            return Name;
        }
    }
    
}
