namespace Foundation.Backend.Antiblocking
{
	/// <summary>
	/// Switches the client to another backend domain.
	/// </summary>
	public interface IDomainCycler
	{
        /// <summary>
        /// Performs a domain cycle
        /// </summary>
        void CycleDomain();
    }
}
