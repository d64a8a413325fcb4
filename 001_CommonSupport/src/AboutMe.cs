/*
 * Exposes the assembly that holds AboutMe, found through reflection.
 */
using System.Reflection;

namespace Common.Support
{
    public static class AboutMe
    {
        public static Assembly Assembly
        {
            get { return typeof (AboutMe).GetTypeInfo().Assembly; }
        }
    }
}
