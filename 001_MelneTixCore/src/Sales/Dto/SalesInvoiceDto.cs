/*
 * Holds one invoice's buyer, material, rate, quantity, subtotal, three tax amounts and total, plus
 * its status and file URL. Each display property passes a stored number to CurrencyString or
 * WeightString and is marked JsonIgnore, so Newtonsoft serialization leaves it out. No amount is
 * computed here: SubTotal, the taxes and TotalAmount arrive as stored values.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using MelneTix.Core.Security.Contract.Dto;

namespace MelneTix.Core.Sales.Dto
{
    public class SalesInvoiceDto
    {
        public Guid Id { get; set; }
        public BuyerDto Buyer { get; set; }
        public UserDto CreatedBy { get; set; }
        public Guid OrganizationId { get; set; }
        public MaterialTypeDto MaterialType { get; set; }
        public string InvoiceNumber { get; set; }
        public string SalesNumber { get; set; }
        public string VehicleNumber { get; set; }
        public DateTime Date { get; set; }
        public DateTime CreatedDate { get; set; }
        public double Rate { get; set; }
        public double Quantity { get; set; }
        public double SubTotal { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double IGST { get; set; }
        public double TotalAmount { get; set; }
        public string InvoiceUrl { get; set; }
        public SalesInvoiceStatus Status { get; set; }
        /// <summary>
        /// CreatedBy is a full user object, but UpdatedBy carries only a user id.
        /// </summary>
        public Guid UpdatedBy { get; set; }
        
        [JsonIgnore]
        public string RateRs
        {
            get
            {
                return CurrencyString(Rate);
            }
        }
        
        [JsonIgnore]
        public string QuantityKg
        {
            get
            {
                return WeightString(Quantity);
            }
        }
        
        [JsonIgnore]
        public string SubTotalRs
        {
            get
            {
                return CurrencyString(SubTotal);
            }
        }
        
        [JsonIgnore]
        public string CGSTRs
        {
            get
            {
                return CurrencyString(CGST);
            }
        }
        
        [JsonIgnore]
        public string SGSTRs
        {
            get
            {
                return CurrencyString(SGST);
            }
        }
        
        [JsonIgnore]
        public string IGSTRs
        {
            get
            {
                return CurrencyString(IGST);
            }
        }
        
        [JsonIgnore]
        public string TotalAmountRs
        {
            get
            {
                return CurrencyString(TotalAmount);
            }
        }
        
        /// <summary>
        /// Follows the same rule as SalesEntryDto.WeightString: en-IN grouping, two decimals, and
        /// "kg" only for exactly 1, so 2500 gives "2,500.00 kgs".
        /// </summary>
        public string WeightString(double value)
        {
            return string.Format(new CultureInfo("en-IN"), "{0:n2}", value) + ((value == 1) ? " kg" : " kgs");
        }
        /// <summary>
        /// Puts the rupee sign and a space before the en-IN two-decimal form, e.g. 150000 gives "₹
        /// 1,50,000.00".
        /// </summary>
        public string CurrencyString(double value)
        {
            return "₹ " + string.Format(new CultureInfo("en-IN"), "{0:n2}", value);
        }
    }
    
}
