/*
 * Carries the summary counts and totals returned by the sales report call, and formats them for
 * display. Weight is shown in tonnes and both amounts in rupees, all with en-IN grouping and two
 * decimals.
 */
using System.Globalization;
using Newtonsoft.Json;
using MelneTix.Core.Security.Contract.Dto;

namespace MelneTix.Core.Sales.Dto
{
    public class SalesReportDto
    {
        public int NoOfSales { get; set; }
        public double TotalWeight { get; set; }
        public double TotalSales { get; set; }
        public int NoOfInvoices { get; set; }
        public int NoOfOpenTickets { get; set; }
        public double OpenTicketsAmount { get; set; }
        
        /// <summary>
        /// Divides by 1000 before formatting, so a TotalWeight of 2500500 shows as "2,500.50 t".
        /// These getters have no JsonIgnore, so Newtonsoft serialization includes them.
        /// </summary>
        public string TotalWeightString
        {
            get
            {
                double totalTonnage = TotalWeight / 1000;
                return string.Format(new CultureInfo("en-IN"), "{0:n2}", totalTonnage) + " t";
            }
        }
        
        public string TotalSalesString
        {
            get
            {
                return "₹ " + string.Format(new CultureInfo("en-IN"), "{0:n2}", TotalSales);
            }
        }
        
        public string OpenTicketsAmountString
        {
            get
            {
                return "₹ " + string.Format(new CultureInfo("en-IN"), "{0:n2}", OpenTicketsAmount);
            }
        }
    }
}
