using System;
using Calnetro.Core.Core.Dto;

namespace Calnetro.Core.CommonBusiness.Contract.Dto
{
	/// <summary>
	/// Address dto.
	/// </summary>
	public class AddressDto: ObjectWithIdDto
    {
        #region Getters

        /// <summary>
        /// Gets or sets the line1.
        /// </summary>
        /// <value>The line1.</value>
        public virtual string Line1 { get; set; }
        
        /// <summary>
        /// Gets or sets the line2.
        /// </summary>
        /// <value>The line2.</value>
        public virtual string Line2 { get; set; }
        
        /// <summary>
        /// Gets or sets the line3.
        /// </summary>
        /// <value>The line3.</value>
        public virtual string Line3 { get; set; }
        
        /// <summary>
        /// Gets or sets the city.
        /// </summary>
        /// <value>The city.</value>
        public virtual string City { get; set; }
        
        /// <summary>
        /// Gets or sets the email home.
        /// </summary>
        /// <value>The email home.</value>
        public virtual string EmailHome { get; set; }
        
        /// <summary>
        /// Gets or sets the email work.
        /// </summary>
        /// <value>The email work.</value>
        public virtual string EmailWork { get; set; }
        
        /// <summary>
        /// Gets or sets the fax work.
        /// </summary>
        /// <value>The fax work.</value>
        public virtual string FaxWork { get; set; }
        
        /// <summary>
        /// Gets or sets the geo unit.
        /// </summary>
        /// <value>The geo unit.</value>
        public virtual GeoUnitDto GeoUnit { get; set; }
        
        /// <summary>
        /// Gets or sets the parish.
        /// </summary>
        /// <value>The parish.</value>
        public virtual string Parish { get; set; }
        
        /// <summary>
        /// Gets or sets the phone cell.
        /// </summary>
        /// <value>The phone cell.</value>
        public virtual string PhoneCell { get; set; }
        
        /// <summary>
        /// Gets or sets the phone home.
        /// </summary>
        /// <value>The phone home.</value>
        public virtual string PhoneHome { get; set; }
        
        /// <summary>
        /// Gets or sets the phone work1.
        /// </summary>
        /// <value>The phone work1.</value>
        public virtual string PhoneWork1 { get; set; }
        
        /// <summary>
        /// Gets or sets the phone work2.
        /// </summary>
        /// <value>The phone work2.</value>
        public virtual string PhoneWork2 { get; set; }
        
        /// <summary>
        /// Gets or sets the phone work3.
        /// </summary>
        /// <value>The phone work3.</value>
        public virtual string PhoneWork3 { get; set; }
        
        /// <summary>
        /// Gets or sets the print name.
        /// </summary>
        /// <value>The print name.</value>
        public virtual string PrintName { get; set; }
        
        /// <summary>
        /// Gets or sets the name of the sort.
        /// </summary>
        /// <value>The name of the sort.</value>
        public virtual string SortName { get; set; }
        
        /// <summary>
        /// Gets or sets the zip.
        /// </summary>
        /// <value>The zip.</value>
        public virtual string Zip { get; set; }
        
        /// <summary>
        /// Gets or sets the type of the address.
        /// </summary>
        /// <value>The type of the address.</value>
        public virtual Guid AddressTypeId { get; set; }
        
        #endregion Getters
        
        #region Public functions
        /// <summary>
        /// Returns the address as line, zip and city.
        /// </summary>
        /// <returns>The formatted address.</returns>
        public override string ToString()
        {
            // Null parts print as empty, for example ", 12345, City" when Line1 is null.
            return string.Format("{0}, {1}, {2}", this.Line1, this.Zip, this.City);
        }
        #endregion Public functions
    }
	
	/// <summary>
	/// Geo unit dto.
	/// </summary>
	public class GeoUnitDto: OrderedKeyNameWithExtIdDto
	{
        /// <summary>
        /// Gets or sets the type of the geo unit.
        /// </summary>
        /// <value>The type of the geo unit.</value>
        public Guid GeoUnitType { get; set; }
	}

	/// <summary>
	/// Institution complete dto.
	/// </summary>
	public class InstitutionCompleteDto : InstitutionDto
    {
		#region Getters
		/// <summary>
		/// Gets or sets the chain institution.
		/// </summary>
		/// <value>The chain institution.</value>
		public virtual InstitutionDto ChainInstitution { get; set; }
		
		/// <summary>
		/// Gets or sets the type of the institution.
		/// </summary>
		/// <value>The type of the institution.</value>
		public virtual OrderedKeyNameDto InstitutionType { get; set; }
		
		/// <summary>
		/// Gets or sets the iban.
		/// </summary>
		/// <value>The iban.</value>
		public virtual string Iban { get; set; }
		
		/// <summary>
		/// Gets or sets the ico.
		/// </summary>
		/// <value>The ico.</value>
		public virtual string Ico { get; set; }
		
		/// <summary>
		/// Gets or sets the dic.
		/// </summary>
		/// <value>The dic.</value>
		public virtual string Dic { get; set; }
		#endregion Getters
	}
	
	/// <summary>
	/// Institution dto.
	/// </summary>
	public class InstitutionDto : ObjectWithIdDto 
    {
		#region Getters
		/// <summary>
		/// Gets or sets a value indicating whether this instance is unit.
		/// </summary>
		/// <value><c>true</c> if this instance is unit; otherwise, <c>false</c>.</value>
		public virtual bool IsUnit { get; set; }
		
		/// <summary>
		/// Gets or sets a value indicating whether this instance is from target group.
		/// </summary>
		/// <value><c>true</c> if this instance is from target group; otherwise, <c>false</c>.</value>
		public virtual bool IsFromTargetGroup { get; set; }
		
		/// <summary>
		/// Gets or sets the type of the comp.
		/// </summary>
		/// <value>The type of the comp.</value>
		public virtual string CompType { get; set; }
		
		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		public virtual string Name { get; set; }
		
		/// <summary>
		/// Gets or sets the name of the print.
		/// </summary>
		/// <value>The name of the print.</value>
		public virtual string PrintName { get; set; }
		
		/// <summary>
		/// Gets or sets the name of the sort.
		/// </summary>
		/// <value>The name of the sort.</value>
		public virtual string SortName { get; set; }
		
		/// <summary>
		/// Gets or sets the vdl.
		/// </summary>
		/// <value>The vdl.</value>
		public virtual Int32? Vdl { get; set; }
		
		/// <summary>
		/// Gets or sets the address.
		/// </summary>
		/// <value>The address.</value>
		public virtual AddressDto Address { get; set; }
		
		/// <summary>
		/// Gets or sets the type of the institution.
		/// </summary>
		/// <value>The type of the institution.</value>
		public virtual Guid InstitutionTypeId { get; set; }
		
		/// <summary>
		/// Gets or sets the name of the institution type.
		/// </summary>
		/// <value>The name of the institution type.</value>
		public virtual string InstitutionTypeName { get; set; }
		
		/// <summary>
		/// Gets or sets the workplace identifier.
		/// </summary>
		/// <value>The workplace identifier.</value>
		public virtual Guid? WorkplaceId { get; set; }
		
		/// <summary>
		/// Gets or sets the institution units.
		/// </summary>
		/// <value>The institution units.</value>
		public virtual System.Collections.Generic.IList<InstitutionDto> InstitutionUnits { get; set; }
		
		/// <summary>
		/// Gets or sets the ico.
		/// </summary>
		/// <value>The ico.</value>
		public virtual string Ico { get; set; }
		#endregion Getters
	}

	/// <summary>
	/// Institution simple dto.
	/// </summary>
	public class InstitutionSimpleDto : ObjectWithIdDto
    {
    }

	/// <summary>
	/// A Complete DTO extends its Simple base with nested records. The Workplace here is the full
	/// form.
	/// </summary>
	public class PersonCompleteDto : PersonSimpleDto
    {
        #region Getters
		
		/// <summary>
		/// Gets or sets the type of the person.
		/// </summary>
		/// <value>The type of the person.</value>
		public virtual OrderedKeyNameDto PersonType { get; set; }
		
		/// <summary>
		/// Gets or sets the latest workplace.
		/// </summary>
		/// <value>The latest workplace.</value>
		public virtual WorkplaceCompleteDto Workplace { get; set; }
		
        #endregion Getters
    }

	public class PersonSimpleDto : ObjectWithIdDto
    {
        #region Getters

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>The data.</value>
        public virtual string Data { get; set; }
        
        /// <summary>
        /// Gets or sets the first name.
        /// </summary>
        /// <value>The first name.</value>
        public virtual string FirstName { get; set; }
		
		/// <summary>
		/// Gets or sets the gender.
		/// </summary>
		/// <value>The gender.</value>
		public virtual string Gender { get; set; }
        
        /// <summary>
        /// Gets or sets the last name.
        /// </summary>
        /// <value>The last name.</value>
        public virtual string LastName { get; set; }
        
        /// <summary>
        /// Gets or sets the middle name.
        /// </summary>
        /// <value>The middle name.</value>
        public virtual string MiddleName { get; set; }
        
        /// <summary>
        /// Gets or sets the name of the print.
        /// </summary>
        /// <value>The name of the print.</value>
        public virtual string PrintName { get; set; }
        
        /// <summary>
        /// Gets or sets the name of the sort.
        /// </summary>
        /// <value>The name of the sort.</value>
        public virtual string SortName { get; set; }
        
        /// <summary>
        /// Gets or sets the title1.
        /// </summary>
        /// <value>The title1.</value>
        public virtual string Title1 { get; set; }
        
        /// <summary>
        /// Gets or sets the title2.
        /// </summary>
        /// <value>The title2.</value>
        public virtual string Title2 { get; set; }
		
		/// <summary>
		/// Gets or sets the person type identifier.
		/// </summary>
		/// <value>The person type identifier.</value>
		public virtual Guid PersonTypeId { get; set; }
		
		/// <summary>
		/// Gets or sets the name of the person type.
		/// </summary>
		/// <value>The name of the person type.</value>
		public virtual string PersonTypeName { get; set; }
		
        /// <summary>
        /// Gets or sets the workplace id.
        /// </summary>
        /// <value>The workplace id.</value>
        public virtual Guid? WorkplaceId { get; set; }
		
		/// <summary>
		/// Gets or sets the address.
		/// </summary>
		/// <value>The address.</value>
		public virtual AddressDto Address { get; set; }
		
		/// <summary>
		/// Gets or sets the specialization.
		/// </summary>
		/// <value>The specialization.</value>
		public virtual string Specialization { get; set; }
        
        #endregion Getters
    }

	/// <summary>
	/// This type adds institution, specification and address data to the workplace base.
	/// </summary>
	public class WorkplaceCompleteDto : WorkplaceDto
	{
        #region Getters
		
		/// <summary>
		/// Gets or sets the position.
		/// </summary>
		/// <value>The position.</value>
		public virtual OrderedKeyNameDto Position { get; set; }
		
		/// <summary>
		/// Gets or sets the institution identifier.
		/// </summary>
		/// <value>The institution identifier.</value>
		public virtual Guid InstitutionId { get; set; }
		
		/// <summary>
		/// Gets or sets the name of the institution.
		/// </summary>
		/// <value>The name of the institution.</value>
		public virtual string InstitutionName { get; set; }
		
		/// <summary>
		/// Gets or sets the spec1.
		/// </summary>
		/// <value>The spec1.</value>
		public virtual OrderedKeyNameDto Spec1 { get; set; }
		
		/// <summary>
		/// Gets or sets the spec2.
		/// </summary>
		/// <value>The spec2.</value>
		public virtual OrderedKeyNameDto Spec2 { get; set; }
		
		/// <summary>
		/// Gets or sets the spec3.
		/// </summary>
		/// <value>The spec3.</value>
		public virtual OrderedKeyNameDto Spec3 { get; set; }
		
		/// <summary>
		/// Gets or sets the address.
		/// </summary>
		/// <value>The address.</value>
		public virtual AddressDto Address { get; set; }
		
		/// <summary>
		/// Gets or sets the institution.		
		/// </summary>
		/// <value>The institution.</value>
		public virtual InstitutionDto Institution { get; set; }
		
		/// <summary>
		/// Gets or sets the ico.
		/// </summary>
		/// <value>The ico.</value>
		public virtual string Ico { get; set; }
		
		/// <summary>
		/// Gets or sets the iban.
		/// </summary>
		/// <value>The iban.</value>
		public virtual string Iban { get; set; }
		
		/// <summary>
		/// Gets or sets the dic.
		/// </summary>
		/// <value>The dic.</value>
		public virtual string Dic { get; set; }
        #endregion Getters
	}

	/// <summary>
	/// Workplace dto.
	/// </summary>
	public class WorkplaceDto : ObjectWithIdDto 
    {
        #region Getters
        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>The data.</value>
        public virtual string Data { get; set; }
        
        /// <summary>
        /// Gets or sets the first name.
        /// </summary>
        /// <value>The first name.</value>
        public virtual string FirstName { get; set; }
		
		/// <summary>
		/// Gets or sets the gender.
		/// </summary>
		/// <value>The gender.</value>
		public virtual string Gender { get; set; }
		
        /// <summary>
        /// Gets or sets the idno1.
        /// </summary>
        /// <value>The idno1.</value>
        public virtual string Idno1 { get; set; }
        
        /// <summary>
        /// Gets or sets the idno2.
        /// </summary>
        /// <value>The idno2.</value>
        public virtual string Idno2 { get; set; }
        
        /// <summary>
        /// Gets or sets the idno3.
        /// </summary>
        /// <value>The idno3.</value>
        public virtual string Idno3 { get; set; }
 
        /// <summary>
        /// Gets or sets the last name.
        /// </summary>
        /// <value>The last name.</value>
        public virtual string LastName { get; set; }
        
        /// <summary>
        /// Gets or sets the middle name.
        /// </summary>
        /// <value>The middle name.</value>
        public virtual string MiddleName { get; set; }
        
        /// <summary>
        /// Gets or sets the name of the print.
        /// </summary>
        /// <value>The name of the print.</value>
        public virtual string PrintName { get; set; }
        
        /// <summary>
        /// Gets or sets the name of the sort.
        /// </summary>
        /// <value>The name of the sort.</value>
        public virtual string SortName { get; set; }
        
        /// <summary>
        /// Gets or sets the title1.
        /// </summary>
        /// <value>The title1.</value>
        public virtual string Title1 { get; set; }
        
        /// <summary>
        /// Gets or sets the title2.
        /// </summary>
        /// <value>The title2.</value>
        public virtual string Title2 { get; set; }
        
        /// <summary>
        /// Gets or sets the type of the person.
        /// </summary>
        /// <value>The type of the person.</value>
        public virtual OrderedKeyNameDto PersonType { get; set; }
        #endregion Getters
    }
}
