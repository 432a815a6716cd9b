/*
 * Data holder for a device, with its name, a URL, the applications on it and an optional alarm id.
 */
using System;
using System.Collections.Generic;
using MelneTix.Core.Application.Dto;

namespace MelneTix.Core.Device.Dto
{
    public class DeviceDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        public List<ApplicationDto> Applications { get; set; }

        public Guid? AlarmId { get; set; }
    }
}
