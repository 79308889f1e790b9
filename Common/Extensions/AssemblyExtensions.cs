/*
 * Reads an assembly's company and product names. GetCustomAttribute returns null when the
 * attribute is absent, so these throw NullReferenceException in that case.
 */
using System.Reflection;

namespace Lantevan.Lss.Common.Extensions
{
    public static class AssemblyExtensions
    {
        public static string GetCompanyName(this Assembly assembly)
        {
            return assembly.GetCustomAttribute<AssemblyCompanyAttribute>().Company;
        }

        public static string GetProductName(this Assembly assembly)
        {
            return assembly.GetCustomAttribute<AssemblyProductAttribute>().Product;
        }
    }
}
