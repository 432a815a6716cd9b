/*
 * Contract for a data object with a settable Guid identifier.
 */
using System;

namespace Calnetro.Core.CommonBusiness.Dao.Contract.DataObject
{
    public interface IDataObject
    {
        System.Guid ObjectId { get; set; }
    }
}
