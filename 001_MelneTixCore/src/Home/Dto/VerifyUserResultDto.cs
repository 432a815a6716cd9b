namespace MelneTix.Core.Home.Dto
{
    /// <summary>
    /// Outcome of a face check at check-in; the client only tests it for null.
    /// </summary>
    public class VerifyUserResultDto
    {
        public bool IsValid { get; set; }
        public string Reason { get; set; }
    }
}
