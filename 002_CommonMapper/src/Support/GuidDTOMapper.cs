using Common.Support.Extensions;
using System;

namespace Common.Mapper.Support
{
    /// <summary>
    /// A mapper that converts DTO IDs to domain entity IDs and back.
    /// </summary>
    public class GuidDTOMapper : IDTOIdentityMapper<Guid, string>
    {
        public Guid MapToDomainID(string id)
        {
            // allowEmpty is false here, while SimpleMapper passes true when it reads identifiers.
            return id.ToGuid(allowEmpty: false);
        }

        public string MapToDTOID(Guid id)
        {
            return id.ToString();
        }
    }
}
