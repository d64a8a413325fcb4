/*
 * Resolves a full type name by searching the given assemblies in array order and returning the
 * first match.
 */
using System;
using System.Reflection;

namespace Common.Support
{
    public class TypeFinder
    {
        readonly Assembly[] _typeLookupAssemblies;

        public TypeFinder(Assembly[] typeLookupAssemblies)
        {
            if (typeLookupAssemblies == null)
            {
                throw new Exception("No typeLookupAssemblies were specified.");
            }

            _typeLookupAssemblies = typeLookupAssemblies;
        }

        public Type GetTypeFromFullName(string fullClassName)
        {
            foreach (var assembly in _typeLookupAssemblies)
            {
                // GetType returns null when the name is absent, so the search moves on, and the
                // lookup throws only if no assembly has the type.
                var type = assembly.GetType(fullClassName);
                if (type != null)
                {
                    return type;
                }
            }
            throw new Exception(string.Format("Type {0} was not found in any specified assemblies", fullClassName));
        }

    }
}
