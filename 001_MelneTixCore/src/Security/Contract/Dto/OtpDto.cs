namespace MelneTix.Core.Security.Contract.Dto
{
    /// <summary>
    /// Contains the data to be used for validate and generate Otp
    /// </summary>
    public class OtpDto
    {
        /// <summary>
        /// This indicates the PhoneNo to validate and generate otp
        /// </summary>
        public string PhoneNumber { get; set; }

        /// <summary>
        /// This indicates the OTP send to the Phone
        /// </summary>
        public string Otp { get; set; }
    }
}
