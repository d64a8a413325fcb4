// Stand-in for the Omu.ValueInjecter package (not served by any registry here): only the
// members that Common.Mapper's SimpleMapper calls, written from those callers.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using Omu.ValueInjecter.Injections;

namespace Omu.ValueInjecter
{
    /// <summary>
    /// Holds one map function for each source and result type pair.
    /// </summary>
    public class Mapper
    {
        public static readonly Mapper Instance = new Mapper();

        readonly ConcurrentDictionary<Tuple<Type, Type>, Func<object, object>> _maps = new ConcurrentDictionary<Tuple<Type, Type>, Func<object, object>>();

        /// <summary>
        /// Registers the map for this type pair, replacing any earlier one.
        /// </summary>
        public void AddMap<TSource, TResult>(Func<TSource, TResult> map)
        {
            _maps[Tuple.Create(typeof(TSource), typeof(TResult))] = source => map((TSource)source);
        }

        /// <summary>
        /// Maps through the map registered for the source's type and TResult.
        /// </summary>
        public TResult Map<TResult>(object source)
        {
            Func<object, object> map;
            if (!_maps.TryGetValue(Tuple.Create(source.GetType(), typeof(TResult)), out map))
            {
                throw new InvalidOperationException($"No map from {source.GetType()} to {typeof(TResult)} was added.");
            }

            return (TResult)map(source);
        }
    }

    public static class ObjectExtensions
    {
        /// <summary>
        /// Copies the source's properties onto the target's properties of the same name and type.
        /// </summary>
        public static object InjectFrom(this object target, object source)
        {
            return target.InjectFrom<LoopInjection>(source);
        }

        public static object InjectFrom<TInjection>(this object target, object source) where TInjection : LoopInjection, new()
        {
            new TInjection().Inject(source, target);
            return target;
        }
    }
}

namespace Omu.ValueInjecter.Injections
{
    /// <summary>
    /// Applies SetValue to each readable source property and writable target property of the same
    /// name whose types match.
    /// </summary>
    public class LoopInjection
    {
        public void Inject(object source, object target)
        {
            foreach (var tp in target.GetType().GetProperties().Where(p => p.CanWrite))
            {
                var sp = source.GetType().GetProperty(tp.Name);
                if (sp != null && sp.CanRead && MatchTypes(sp.PropertyType, tp.PropertyType))
                {
                    SetValue(source, target, sp, tp);
                }
            }
        }

        protected virtual bool MatchTypes(Type source, Type target)
        {
            return source == target;
        }

        protected virtual void SetValue(object source, object target, PropertyInfo sp, PropertyInfo tp)
        {
            tp.SetValue(target, sp.GetValue(source));
        }
    }
}
