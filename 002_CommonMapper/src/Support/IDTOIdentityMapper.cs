namespace Common.Mapper.Support
{
    /// <summary>
    /// An interface used to map the identifiers of DTOs to Domain Entities and vice versa. 
    /// </summary>
    /// <typeparam name="TDomainIdentifier">The domain entity identifier.</typeparam>
    /// <typeparam name="TDTOIdentifier">The DTO identifier.</typeparam>
    public interface IDTOIdentityMapper<TDomainIdentifier, TDTOIdentifier>
    {
        /// <summary>
        /// Maps the provided DTO identifier to the corresponding domain object's identifier.
        /// </summary>
        /// <param name="id">The DTO identifier.</param>
        /// <returns>The corresponding domain object's identifier.</returns>
        TDomainIdentifier MapToDomainID(TDTOIdentifier id);

        /// <summary>
        /// Maps the provided domain object's identifier to the corresponding DTO's identifier.
        /// </summary>
        /// <param name="id">The domain object's identifier.</param>
        /// <returns>The corresponding DTO's identifier.</returns>
        TDTOIdentifier MapToDTOID(TDomainIdentifier id);
    }
}
