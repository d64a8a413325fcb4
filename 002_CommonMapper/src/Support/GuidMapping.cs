/*
 * Registers AutoMapper conversions between strings and Guid or Guid? on a configuration expression
 * that the caller supplies.
 */
using AutoMapper;
using Common.Support.Extensions;
using System;

namespace Common.Mapper.Support
{
    public static class GuidMapping
    {
        public static void Configure(IMapperConfigurationExpression cfg)
        {
            // A null or empty string becomes a freshly generated Guid. Other text goes to the Guid
            // constructor, which throws on an unreadable format.
            cfg.CreateMap<string, Guid>().ConvertUsing(src => string.IsNullOrEmpty(src) ? Guid.NewGuid() : new Guid(src));
            cfg.CreateMap<string, Guid?>().ConvertUsing(
                src => src == null ? (Guid?)null : src.ToGuid(false)
                );

            cfg.CreateMap<Guid, string>().ConvertUsing(src => src.ToString());
            cfg.CreateMap<Guid?, string>().ConvertUsing(
                src => src == null ? null : src.ToString()
                );
        }
    }
}
