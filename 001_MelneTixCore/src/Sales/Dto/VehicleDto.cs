using System;

namespace MelneTix.Core.Sales.Dto
{
    /// <summary>
    /// A truck of a buyer. Capacity is what it carries; ToString gives the registration number
    /// shown in pickers.
    /// </summary>
    public class VehicleDto
    {
        public Guid Id { get; set; }
        public Guid OrganizationId { get; set; }
        public Guid CreatedBy { get; set; }
        public string RegNumber { get; set; }
        public double Capacity { get; set; }
        public string DriverName { get; set; }
        public string DriverPhoneNo { get; set; }
        public string Note { get; set; }
        public BuyerDto Buyer { get; set; }
        public VehicleStatus Status { get; set; }

        public override string ToString()
        {
            return RegNumber;
        }
    }
}
