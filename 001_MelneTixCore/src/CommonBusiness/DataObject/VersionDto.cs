/*
 * Plain data holder describing one app version and its update rules, with a store link for each
 * platform and the OS it applies to; it has no behaviour of its own.
 */
using System;
using Calnetro.Core.CommonBusiness.Contract.Dto;

namespace MelneTix.Core.CommonBusiness.DataObject
{
    public class VersionDto
    {
        public int Id { get; set; }
        public string Version { get; set; }
        public bool IsMandatory { get; set; }
        public string AndroidUrl { get; set; }    
        public string IosUrl { get; set; }
        public bool ShouldForceUpdate { get; set; }
        public bool IsOptionalUpdate { get; set; }
        public bool IsUpdateToDate { get; set; }
        public OsType OSType { get; set; }
    }

    
}
