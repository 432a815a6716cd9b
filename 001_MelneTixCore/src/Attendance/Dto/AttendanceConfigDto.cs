using System;
using System.ComponentModel.DataAnnotations;

namespace MelneTix.Core.Attendance.Dto
{
    /// <summary>
    /// Data transfer object class for attendance config
    /// </summary>
    public class AttendanceConfigDto
    {
        #region Properties
        /// <summary>
        /// Property for Id
        /// </summary>
        public Guid Id { get; set; }


        /// <summary>
        /// Property for Code
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Property for FirstName
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// Property for LastName
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// Property for Phone
        /// </summary>
        public string Phone { get; set; }


        /// <summary>
        /// Property for Email
        /// </summary>
        public string Email { get; set; }


        /// <summary>
        /// Property for FirstDetected
        /// </summary>
        public DateTime FirstDetected { get; set; }


        /// <summary>
        /// Property for LastDetected
        /// </summary>
        public DateTime LastDetected { get; set; }

        /// <summary>
        /// Property for Date
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Property for FirstDetectedString
        /// </summary>
        public string FirstDetectedString { get; set; }


        /// <summary>
        /// Property for LastDetectedString
        /// </summary>
        public string LastDetectedString { get; set; }

        /// <summary>
        /// Property for TotalHoursString
        /// </summary>
        public string TotalHoursString { get; set; }


        /// <summary>
        /// Property for DateString
        /// </summary>
        public string DateString { get; set; }


        /// <summary>
        /// Property for profile
        /// </summary>
        public string ProfileUrl
        {
            get;
            set;
        }

        /// <summary>
        /// Property for OrganisationId
        /// </summary>
        public Guid OrganisationId { get; set; }

        /// <summary>
        /// Property for TotalNumberOfPages
        /// </summary>
        public int TotalNumberOfPages { get; set; }
        /// <summary>
        /// Page, year and month travel alongside the record fields, so the same type serves as both
        /// a search and a result row.
        /// </summary>
        public int CurrentPage { get; set; }
        public int Year { get; set; }
        public int Month { get; set; }

        /// <summary>
        /// Fields from here on are display text already formatted elsewhere, not values to parse.
        /// </summary>
        public Guid UserId { get; set; }
        public string Name { get; set; }
        public string Day { get; set; }
        public string FirstIn { get; set; }
        public string LastOut { get; set; }
        public string HoursWorked { get; set; }
        public string InLocation { get; set; }
        public string OutLocation { get; set; }
        public string DeficitHours { get; set; }
        public string Regularised { get; set; }
        public string Status { get; set; }
        public string AdditionalInformation { get; set; }

        #endregion
    }

    /// <summary>
    /// Data transfer object class for AttendanceConfigDtoList
    /// </summary>
    public class AttendanceConfigDtoList
    {
        #region Constructor

        /// <summary>
        /// Constructor method of the AttendanceConfigDtoList class
        /// </summary>
        public AttendanceConfigDtoList()
        {
            // The list starts empty so an empty page can be enumerated without a null check.
            this.AttendanceConfigDto = new System.Collections.Generic.List<Dto.AttendanceConfigDto>();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Property to get or set list of AttendanceConfigDto
        /// </summary>
        public System.Collections.Generic.List<Dto.AttendanceConfigDto>
            AttendanceConfigDto
        {
            get;
            set;
        }

        public int TotalNumberOfPages
        {
            get;
            set;
        }


        /// <summary>
        /// Record count is a double while page fields are ints, so convert it before integer
        /// arithmetic.
        /// </summary>
        public double TotalNumberOfRecords
        {
            get;
            set;
        }


        public int CurrentPage
        {
            get;
            set;
        }
        #endregion

    }
}
