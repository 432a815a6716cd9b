/*
 * Holds a user id, an image string and a ticket number passed to and from ProcessTicketImage.
 */
using Newtonsoft.Json;
using MelneTix.Core.Security.Contract.Dto;

namespace MelneTix.Core.Sales.Dto
{
    public class TicketDto
    {
        public string UserId { get; set; }
        public string Image { get; set; }
        public string TicketNumber { get; set; }
    }
    
}
