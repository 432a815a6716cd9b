/*
 * Empty implementation of IContractorDelegate: it holds no state, and its constructor does
 * nothing.
 */
using MelneTix.Core.Contractor.Contract;
using MelneTix.Core.Contractor.Contract.Dto;
using Calnetro.Core.Core;
using Calnetro.Core.Core.Dto;
using Calnetro.Core.Network;

namespace MelneTix.Core.Contractor
{
    public class ContractorDelegate:IContractorDelegate
    {
        public ContractorDelegate()
        {
           
        }
    }
            
}
