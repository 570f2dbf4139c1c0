/*
 * Resolver for assembly-load events that looks for "<simple name>.dll" in the folder holding the
 * executing assembly and loads it from there. If no such file is found, it returns null, which
 * lets the runtime report the failure.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ZENVERO.BusinessLogic.Utils.Helpers
{
    public static class AssemblyResolve
    {
        public static Assembly Resolve(object sender, ResolveEventArgs args)
        {
            AssemblyName assemblyName     = new AssemblyName(args.Name);
            // Version, culture and key are dropped, so any version of the same simple name
            // matches.
            string       assemblyFileName = $"{assemblyName.Name}.dll";
            string       assemblyFolder   = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            if (assemblyFolder == null)
            {
                return null;
            }

            // The search walks every subfolder, but a file counts only if its path equals folder
            // plus file name, compared without regard to case.
            string assemblyFile = Directory.EnumerateFiles(assemblyFolder, "*.dll", SearchOption.AllDirectories).FirstOrDefault(file => file.Equals(Path.Combine(assemblyFolder, assemblyFileName), StringComparison.InvariantCultureIgnoreCase));

            if (assemblyFile == null && assemblyFileName.ToLower().StartsWith("microsoft"))
            {
                return null;
            }

            return assemblyFile != null ? Assembly.LoadFrom(assemblyFile) : null;
        }
    }
}
