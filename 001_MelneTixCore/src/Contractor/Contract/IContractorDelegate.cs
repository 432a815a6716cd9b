namespace MelneTix.Core.Contractor.Contract
{
    /// <summary>
    /// Contractor calls; none yet (ContractorDelegate implements it empty).
    /// </summary>
    public interface IContractorDelegate
    {
    }
}
