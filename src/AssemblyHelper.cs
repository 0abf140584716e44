/*
 * Reads an assembly's title attribute, returning null when the assembly is null or when the title
 * attribute isn't found exactly once.
 */
namespace Renlezo.Util
{
    using System.Reflection;

    internal static class AssemblyHelper
    {
        internal static string GetAssemblyTitle(Assembly assembly)
        {
            if (assembly == null)
            {
                return null;
            }

            // Passing false means attributes inherited from a base are not searched.
            var attributes = assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false);

            if (attributes.Length == 1)
            {
                // ReSharper disable once PossibleNullReferenceException
                return ((AssemblyTitleAttribute)attributes[0]).Title;
            }

            return null;
        }
    }
}
