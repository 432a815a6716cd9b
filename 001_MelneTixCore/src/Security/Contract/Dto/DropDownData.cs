/*
 * Holds one dropdown entry: display text, a Guid value, a selection flag and an integer
 * permission.
 */
using System;

namespace MelneTix.Core.Security.Contract.Dto
{
    public class DropDownData
    {
        public string DataTextField { get; set; }

        public Guid DataValueField { get; set; }

        public bool IsSelected { get; set; }

        public int Permission { get; set; }
    }
}
