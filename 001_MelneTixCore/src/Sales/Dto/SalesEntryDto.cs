/*
 * Describes one sales entry: its linked buyer, vehicle, material and users, driver and ticket
 * details, empty, loaded and net weights, picture URLs and raw picture bytes, and any invoice made
 * from it. The three Kg properties pass the stored weights through WeightString for display and
 * are kept out of JSON. NetWeight is stored as given, and nothing here derives it from the other
 * two weights.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Calnetro.Core.Core.Dto;
using MelneTix.Core.Security.Contract.Dto;

namespace MelneTix.Core.Sales.Dto
{
    public class SalesEntryDto
    {        
        public Guid Id { get; set; }
        public BuyerDto Buyer { get; set; }
        public VehicleDto Vehicle { get; set; }
        public MaterialTypeDto MaterialType { get; set; }
        public UserDto CreatedBy { get; set; }
        public UserDto UpdateBy { get; set; }
        public Guid OrganizationId { get; set; }
        public string SalesNumber { get; set; }
        public string DriverName { get; set; }
        public string DriverPhoneNo { get; set; }
        public string TicketNumber { get; set; }
        public string Supplier { get; set; }
        public double EmptyWeight { get; set; }
        public double LoadedWeight { get; set; }
        public double NetWeight { get; set; }
        public DateTime CreatedDate { get; set; }
        public SalesEntryStatus Status { get; set; }
        public string VehiclePictureUrl { get; set; }
        public string DriverPictureUrl { get; set; }
        public string TicketPhotoUrl { get; set; }
        public byte[] VehiclePictureBytes { get; set; }
        public byte[] DriverPictureBytes { get; set; }
        public byte[] TicketPhotoBytes { get; set; }
        public bool IsInvoiceCreated { get; set; }
        public SalesInvoiceDto Invoice { get; set; }
       
        [JsonIgnore]
        public string EmptyWeightKg
        {
            get
            {
                return WeightString(EmptyWeight);
            }
        }
        
        [JsonIgnore]
        public string LoadedWeightKg
        {
            get
            {
                return WeightString(LoadedWeight);
            }
        }
        
        [JsonIgnore]
        public string NetWeightKg
        {
            get
            {
                return WeightString(NetWeight);
            }
        }
        
        /// <summary>
        /// Formats with en-IN grouping and two decimals, then picks the unit by exact equality with
        /// 1: 1234567.5 gives "12,34,567.50 kgs", 1 gives "1.00 kg", and 0 gives "0.00 kgs".
        /// </summary>
        public string WeightString(double value)
        {
            return string.Format(new CultureInfo("en-IN"), "{0:n2}", value) + ((value == 1) ? " kg" : " kgs");
        }
    }
    
}
