/*
 * Declares the asynchronous sales operations, each returning a Task of an ActionResultDto that
 * wraps the typed payload. Every list query takes a UserSearchDto, while the update and delete
 * methods take the DTO they act on and return that same type. GenerateSalesInvoice is the one
 * write that turns one type into another, building an invoice from a sales entry.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Calnetro.Core.Core.Dto;
using MelneTix.Core.Sales.Dto;
using MelneTix.Core.Security.Contract.Dto;

namespace MelneTix.Core.Sales.Contract
{
    public interface ISalesDelegate
    {
        Task<ActionResultDto<List<SalesEntryDto>>> GetSalesList(UserSearchDto search);
        Task<ActionResultDto<List<MaterialTypeDto>>> GetMaterials(UserSearchDto search);
        Task<ActionResultDto<List<BuyerDto>>> GetBuyers(UserSearchDto search);
        Task<ActionResultDto<SalesEntryDto>> UpdateSalesEntry(SalesEntryDto sales);
        Task<ActionResultDto<OtpDto>> GenerateOtp(OtpDto otp);
        Task<ActionResultDto<List<SalesInvoiceDto>>> GetSalesInvoiceList(UserSearchDto search);

        Task<ActionResultDto<SalesInvoiceDto>> UpdateSalesInvoiceStatus(SalesInvoiceDto salesInvoice);
        Task<ActionResultDto<SalesInvoiceDto>> GenerateSalesInvoice(SalesEntryDto sales);
        /// <summary>
        /// Looking up a single invoice uses a SalesSearchDto, unlike the list queries.
        /// </summary>
        Task<ActionResultDto<SalesInvoiceDto>> GetSalesInvoiceDetails(SalesSearchDto search);
        Task<ActionResultDto<List<VehicleDto>>> GetVehicles(UserSearchDto search);
        Task<ActionResultDto<VehicleDto>> UpdateVehicle(VehicleDto vehicle);
        Task<ActionResultDto<BuyerDto>> UpdateBuyer(BuyerDto buyer);
        Task<ActionResultDto<TicketDto>> ProcessTicketImage(TicketDto ticket);
        Task<ActionResultDto<SalesEntryDto>> DeleteSalesEntry(SalesEntryDto sales);
        Task<ActionResultDto<SalesInvoiceDto>> DeleteSalesInvoice(SalesInvoiceDto invoice);
        /// <summary>
        /// Reporting has its own search type and yields one SalesReportDto rather than a list.
        /// </summary>
        Task<ActionResultDto<SalesReportDto>> GetSalesReportData(SalesReportSearchDto search);
    }
}
