/*
 * Holds one buyer's contact, tax and credit data as exchanged through SalesDelegate's buyer calls,
 * and turns part of it into display text. Converting a buyer to a string yields its Name, and
 * CreditText joins the available limit and the total limit.
 */
using System;
using Newtonsoft.Json;
using MelneTix.Core.Security.Contract.Dto;

namespace MelneTix.Core.Sales.Dto
{
    public class BuyerDto
    {
        public Guid Id { get; set; }
        public Guid OrganizationId { get; set; }
        public Guid CreatedBy { get; set; }
        public string Name { get; set; }
        public string ContactPerson { get; set; }
        public string Designation { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public string Address { get; set; }
        public string GSTNo { get; set; }
        public string DepositDetails { get; set; }
        public string Note { get; set; }
        public double CreditLimit { get; set; }
        public double AvailableCreditLimit { get; set; }
        public DateTime CreatedDate { get; set; }
        public BuyerStatus Status { get; set; }
        
        public double CGSTPercent { get; set; }
        public double SGSTPercent { get; set; }
        public double IGSTPercent { get; set; }
        
        public override string ToString()
        {
            return Name;
        }
        
        /// <summary>
        /// Left out of JSON so that only the two stored limits are sent. Both numbers use default
        /// ToString, e.g. 2500 and 10000 give "2500 / 10000".
        /// </summary>
        [JsonIgnore]
        public string CreditText
        {
            get
            {
                return AvailableCreditLimit.ToString() + " / " + CreditLimit.ToString();
            }
        }
    }
    
}
