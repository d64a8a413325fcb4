using System.Collections.Generic;

namespace Common.Data.DTO
{
    /// <summary>
    /// Maps domain entities to their DTOs and back, one at a time or many.
    /// </summary>
    /// <typeparam name="TDomainEntity">The domain (application) entity.</typeparam>
    /// <typeparam name="TDTOEntity">The associated DTO representation of the domain entity.</typeparam>
    public interface IDTOMapper<TDomainEntity, TDTOEntity>
    {
        TDTOEntity MapToDTO(TDomainEntity entity);

        TDomainEntity MapToDomain(TDTOEntity entity);

        IEnumerable<TDTOEntity> MapToDTO(IEnumerable<TDomainEntity> entities);

        IEnumerable<TDomainEntity> MapToDomain(IEnumerable<TDTOEntity> entities);
    }
}
