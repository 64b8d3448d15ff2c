/*
 * Gets an assembly's file name, minus directory and extension, from its Location.
 */
using System.IO;
using System.Reflection;

namespace Blendgine.Core
{
    public static class CoreExtensions
    {
        public static string GetNamespace(this Assembly assembly)
        {
            return Path.GetFileNameWithoutExtension(assembly.Location);
        }
    }
}
