using AutoMapper;
using Common.Data;
using Common.Data.DTO;
using System;
using System.Collections.Generic;

namespace Common.Mapper.Support
{
    /// <summary>
    /// Provides support methods and variables for mapping application models (domain object instances) to the appropriate Data Transfer Objects (DTOs) and vice versa.
    /// Developers wanting to support mapping in their application should at least extend this class.
    /// </summary>
    /// <typeparam name="TDomainEntity">The domain (application) entity.</typeparam>
    /// <typeparam name="TDTOEntity">The associated DTO representation of the domain entity.</typeparam>
    public abstract class BaseDTOMapper<TDomainEntity, TDTOEntity> : IDTOMapper<TDomainEntity, TDTOEntity>
    {
        /// <summary>
        /// Created once per mapper, so changes made to the configuration afterwards do not affect
        /// it.
        /// </summary>
        protected readonly IMapper AutoMapper;

        /// <summary>
        /// A constructor for using Custom Mapper Configuration.
        /// </summary>
        /// <param name="autoMapper">An object correctly configured for mapping DTOs to domain entities and back</param>
        protected BaseDTOMapper(MapperConfiguration autoMapper)
        {
            // Each derived mapper decides what the configuration holds; mapping fails for any pair
            // it does not register.
            AutoMapper = autoMapper.CreateMapper();
        }

        /// <see cref="IDTOMapper{TDomainEntity, TDTOEntity}.MapToDTO(TDomainEntity)"/>
        public virtual TDTOEntity MapToDTO(TDomainEntity entity)
        {
            return AutoMapper.Map<TDTOEntity>(entity);
        }

        /// <see cref="IDTOMapper{TDomainEntity, TDTOEntity}.MapToDomain(TDTOEntity)"/>
        public virtual TDomainEntity MapToDomain(TDTOEntity entity)
        {
            return AutoMapper.Map<TDomainEntity>(entity);
        }

        /// <see cref="IDTOMapper{TDomainEntity, TDTOEntity}.MapToDTO(IEnumerable{TDomainEntity})"/>
        public virtual IEnumerable<TDTOEntity> MapToDTO(IEnumerable<TDomainEntity> entities)
        {
            // The list overloads map through AutoMapper's IEnumerable support, so the element maps
            // must be in the configuration.
            return AutoMapper.Map<IEnumerable<TDTOEntity>>(entities);
        }

        /// <see cref="IDTOMapper{TDomainEntity, TDTOEntity}.MapToDomain(IEnumerable{TDTOEntity})"/>
        public virtual IEnumerable<TDomainEntity> MapToDomain(IEnumerable<TDTOEntity> entities)
        {
            return AutoMapper.Map<IEnumerable<TDomainEntity>>(entities);
        }

        /// <summary>
        /// Method used in testing of Mapper methods. 
        /// This is for testing purposes only.
        /// </summary>
        /// <typeparam name="TInput">The source type.</typeparam>
        /// <typeparam name="TResult">The target type.</typeparam>
        /// <param name="input">The source instance.</param>
        /// <returns>The target instance, unless Source is null.</returns>
        [Obsolete("This method is for testing only")]
        internal TResult Map<TInput, TResult>(TInput input)
        {
            // Internal, so only this assembly and any assembly granted access can call it.
            return AutoMapper.Map<TInput, TResult>(input);
        }
    }
}
