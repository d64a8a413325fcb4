/*
 * Converts between a domain type and a DTO type by registering two ValueInjecter maps on the
 * shared Mapper.Instance when a SimpleMapper is constructed. The Map calls then use those
 * registered maps, so a SimpleMapper must be constructed before mapping. Each map creates a fresh
 * target and copies the matching properties. It then runs this file's injections to turn Guid and
 * DateTime properties into strings and back.
 */
using Common.Support.Extensions;
using Omu.ValueInjecter;
using System.Collections.Generic;
using System.Linq;

namespace Common.Mapper
{
    /// <summary>
    /// Both type parameters need parameterless constructors because each registered map starts by
    /// creating a new instance of its target type.
    /// </summary>
    public class SimpleMapper<TDomain, TDTO> where TDomain : new() where TDTO : new()
    {
        public SimpleMapper()
        {
            // Registration goes to a process-wide instance, so every user of Mapper.Instance sees
            // these maps, and each new SimpleMapper registers them again.
            Omu.ValueInjecter.Mapper.Instance.AddMap((TDomain src) =>
            {
                var result = new TDTO();

                // The plain InjectFrom copies properties that share both name and type. The next
                // two calls fill same-named properties whose types differ, Guid to string and
                // DateTime to string.
                result.InjectFrom(src);
                result.InjectFrom<IdentifierGuidToStringInjection>(src);
                result.InjectFrom<DateToStrInjection>(src);

                return result;
            });

            Omu.ValueInjecter.Mapper.Instance.AddMap((TDTO src) =>
            {
                var result = new TDomain();

                // Same-typed properties are copied first, then string identifiers become Guid or
                // Guid?, and strings become DateTime.
                result.InjectFrom(src);
                result.InjectFrom<IdentifierStringToGuidInjection>(src);
                result.InjectFrom<StrToDateInjection>(src);

                return result;
            });
        }

        public TDTO MapToDTO(TDomain domainObject)
        {
            return Omu.ValueInjecter.Mapper.Instance.Map<TDTO>(domainObject);
        }

        public IEnumerable<TDTO> MapToDTO(IEnumerable<TDomain> domainObjects)
        {
            // Select is deferred, so each item is mapped only when the result is enumerated, and
            // again on every enumeration.
            return domainObjects.Select(x => MapToDTO(x));
        }

        public TDomain MapToDomain(TDTO dto)
        {
            return Omu.ValueInjecter.Mapper.Instance.Map<TDomain>(dto);
        }

        public IEnumerable<TDomain> MapToDomain(IEnumerable<TDTO> dtos)
        {
            return dtos.Select(x => MapToDomain(x));
        }
    }

    public class DateToStrInjection : Omu.ValueInjecter.Injections.LoopInjection
    {
        protected override bool MatchTypes(System.Type source, System.Type target)
        {
            // Only non-nullable DateTime sources match, which keeps the cast in SetValue valid;
            // DateTime? properties are not touched.
            return source == typeof(System.DateTime) && target == typeof(string);
        }

        protected override void SetValue(object source, object target, System.Reflection.PropertyInfo sp, System.Reflection.PropertyInfo tp)
        {
            var date = (System.DateTime)sp.GetValue(source);
            tp.SetValue(target, date.ToStandardizedString());
        }
    }

    public class StrToDateInjection : Omu.ValueInjecter.Injections.LoopInjection
    {
        protected override bool MatchTypes(System.Type source, System.Type target)
        {
            return source == typeof(string) && target == typeof(System.DateTime);
        }

        protected override void SetValue(object source, object target, System.Reflection.PropertyInfo sp, System.Reflection.PropertyInfo tp)
        {
            var date = (string)sp.GetValue(source);
            tp.SetValue(target, date.ToStandardizedDateTimeSilently());
        }
    }

    public class IdentifierStringToGuidInjection : Omu.ValueInjecter.Injections.LoopInjection
    {
        protected override bool MatchTypes(System.Type source, System.Type target)
        {
            return source == typeof(string) && (target == typeof(System.Guid) || target == typeof(System.Guid?));
        }

        protected override void SetValue(object source, object target, System.Reflection.PropertyInfo sp, System.Reflection.PropertyInfo tp)
        {
            var guid = (string)sp.GetValue(source);
            // A null string yields null; any other text, empty included, goes through ToGuid with
            // allowEmpty set.
            tp.SetValue(target, guid == null ? (System.Guid?)null : guid.ToGuid(allowEmpty: true));
        }
    }

    public class IdentifierGuidToStringInjection : Omu.ValueInjecter.Injections.LoopInjection
    {
        protected override bool MatchTypes(System.Type source, System.Type target)
        {
            // Both Guid and Guid? source properties match a same-named string target.
            return (source == typeof(System.Guid) || source == typeof(System.Guid?)) && target == typeof(string);
        }

        protected override void SetValue(object source, object target, System.Reflection.PropertyInfo sp, System.Reflection.PropertyInfo tp)
        {
            if (source is System.Guid)
            {
                var guid = (System.Guid)sp.GetValue(source);
                tp.SetValue(target, guid.ToString());
            }
            else
            {
                var guid = (System.Guid?)sp.GetValue(source);
                tp.SetValue(target, guid == null ? null : guid.ToString());
            }
        }
    }
}
