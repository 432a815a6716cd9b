/*
 * Sends sales requests to the server and unwraps the replies. Each method passes its DTO and a
 * "Sales."-prefixed operation name to JsonClient.RequestAsync, typed to the ActionResultDto it
 * expects back. A 200 OK reply returns result.Data unchanged. Any other status throws
 * JsonClientException carrying the reply text and status code, so callers must catch it. The
 * methods share no fields of their own and need no particular call order.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Collections.Generic;
using Calnetro.Core.Core;
using Calnetro.Core.Core.Dto;
using Calnetro.Core.Network;
using MvvmCross.Logging;
using MelneTix.Core.Sales.Contract;
using MelneTix.Core.Sales.Dto;
using MelneTix.Core.Security.Contract.Dto;

namespace MelneTix.Core.Sales
{
    public class SalesDelegate : BaseDelegate, ISalesDelegate
    {       
        /// <summary>
        /// Buyers, materials, sales entries, invoices and vehicles are all listed from the same
        /// UserSearchDto; only the operation name and element type differ.
        /// </summary>
        public async Task<ActionResultDto<List<BuyerDto>>> GetBuyers(UserSearchDto search)
        {   
            var result = await JsonClient.RequestAsync<ActionResultDto<List<BuyerDto>>>(search, "Sales.GetBuyers");
            // Only a status of exactly 200 counts as success. 201, 204 and any error status all
            // take the throwing branch, and the same test repeats in every method below.
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;
            else
                throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }
        
        /// <summary>
        /// Apart from the type arguments, the operation string is the only thing that sets this
        /// call apart from GetBuyers, so the two must change together.
        /// </summary>
        public async Task<ActionResultDto<List<MaterialTypeDto>>> GetMaterials(UserSearchDto search)
        {   
            var result = await JsonClient.RequestAsync<ActionResultDto<List<MaterialTypeDto>>>(search, "Sales.GetMaterials");
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;
            else
                throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }
        
        /// <summary>
        /// Returned entries can carry nested buyer, vehicle, material, user and invoice objects and
        /// picture bytes, as SalesEntryDto defines.
        /// </summary>
        public async Task<ActionResultDto<List<SalesEntryDto>>> GetSalesList(UserSearchDto search)
        {   
            var result = await JsonClient.RequestAsync<ActionResultDto<List<SalesEntryDto>>>(search, "Sales.GetSalesList");
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;
            else
                throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }

        /// <summary>
        /// Sends the whole entry, including any picture byte arrays, and returns the entry from the
        /// reply rather than changing the one passed in.
        /// </summary>
        public async Task<ActionResultDto<SalesEntryDto>> UpdateSalesEntry(SalesEntryDto sales)
        {   
            var result = await JsonClient.RequestAsync<ActionResultDto<SalesEntryDto>>(sales, "Sales.UpdateSalesEntry");
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;
            else
                throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }

        /// <summary>
        /// The same OtpDto type is used for the request and the reply.
        /// </summary>
        public async Task<ActionResultDto<OtpDto>> GenerateOtp(OtpDto otp)
        {   
            var result = await JsonClient.RequestAsync<ActionResultDto<OtpDto>>(otp, "Sales.GenerateOtp");
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;
            else
                throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }

        public async Task<ActionResultDto<List<SalesInvoiceDto>>> GetSalesInvoiceList(UserSearchDto search)
        {   
            var result = await JsonClient.RequestAsync<ActionResultDto<List<SalesInvoiceDto>>>(search, "Sales.GetSalesInvoiceList");
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;
            else
                throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }

        /// <summary>
        /// Although the name points to a status change, it sends the full invoice object, so every
        /// field set on it goes in the request.
        /// </summary>
        public async Task<ActionResultDto<SalesInvoiceDto>> UpdateSalesInvoiceStatus(SalesInvoiceDto salesInvoice)
        {   
            var result = await JsonClient.RequestAsync<ActionResultDto<SalesInvoiceDto>>(salesInvoice, "Sales.UpdateSalesInvoiceStatus");
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;
            else
                throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }

        /// <summary>
        /// Takes a sales entry and returns an invoice object. The entry passed in is not updated
        /// here, so its IsInvoiceCreated and Invoice stay as they were.
        /// </summary>
        public async Task<ActionResultDto<SalesInvoiceDto>> GenerateSalesInvoice(SalesEntryDto sales)
        {   
            var result = await JsonClient.RequestAsync<ActionResultDto<SalesInvoiceDto>>(sales, "Sales.GenerateSalesInvoice");
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;
            else
                throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }

        /// <summary>
        /// Looks up an invoice by the sales entry id held in SalesSearchDto, not by an invoice id.
        /// </summary>
        public async Task<ActionResultDto<SalesInvoiceDto>> GetSalesInvoiceDetails(SalesSearchDto search)
        {   
            var result = await JsonClient.RequestAsync<ActionResultDto<SalesInvoiceDto>>(search, "Sales.GetSalesInvoiceDetails");
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;
            else
                throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }

        /// <summary>
        /// Vehicles use the same list-then-update pair as buyers: GetVehicles takes a
        /// UserSearchDto, and UpdateVehicle takes one VehicleDto.
        /// </summary>
        public async Task<ActionResultDto<List<VehicleDto>>> GetVehicles(UserSearchDto search)
        {   
            var result = await JsonClient.RequestAsync<ActionResultDto<List<VehicleDto>>>(search, "Sales.GetVehicles");
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;
            else
                throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }

        public async Task<ActionResultDto<VehicleDto>> UpdateVehicle(VehicleDto vehicle)
        {   
            var result = await JsonClient.RequestAsync<ActionResultDto<VehicleDto>>(vehicle, "Sales.UpdateVehicle");
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;
            else
                throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }
        
        
        public async Task<ActionResultDto<BuyerDto>> UpdateBuyer(BuyerDto buyer)
        {   
            var result = await JsonClient.RequestAsync<ActionResultDto<BuyerDto>>(buyer, "Sales.UpdateBuyer");
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;
            else
                throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }
        
        /// <summary>
        /// The same TicketDto type carries the image in the request and in the reply.
        /// </summary>
        public async Task<ActionResultDto<TicketDto>> ProcessTicketImage(TicketDto ticket)
        {   
            var result = await JsonClient.RequestAsync<ActionResultDto<TicketDto>>(ticket, "Sales.ProcessTicketImage");
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;
            else
                throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }
        
        /// <summary>
        /// Deletes by sending the whole entry, including picture bytes if set, not just its Id.
        /// </summary>
        public async Task<ActionResultDto<SalesEntryDto>> DeleteSalesEntry(SalesEntryDto sales)
        {   
            var result = await JsonClient.RequestAsync<ActionResultDto<SalesEntryDto>>(sales, "Sales.DeleteSalesEntry");
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;
            else
                throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }
        
        /// <summary>
        /// Like DeleteSalesEntry, it sends the full invoice rather than only its Id.
        /// </summary>
        public async Task<ActionResultDto<SalesInvoiceDto>> DeleteSalesInvoice(SalesInvoiceDto invoice)
        {   
            var result = await JsonClient.RequestAsync<ActionResultDto<SalesInvoiceDto>>(invoice, "Sales.DeleteSalesInvoice");
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;
            else
                throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }
        
        /// <summary>
        /// The returned SalesReportDto holds only the totals; its getters build the tonne and rupee
        /// text later.
        /// </summary>
        public async Task<ActionResultDto<SalesReportDto>> GetSalesReportData(SalesReportSearchDto search)
        {   
            var result = await JsonClient.RequestAsync<ActionResultDto<SalesReportDto>>(search, "Sales.GetSalesReportData");
            if (result.HttpStatusCode == HttpStatusCode.OK)
                return result.Data;
            else
                throw new JsonClientException(result.TextData, result.HttpStatusCode);
        }
    }
}
