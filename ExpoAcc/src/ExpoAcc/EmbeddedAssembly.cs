using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.VisualBasic.CompilerServices;

namespace ExpoAcc
{
    /// <summary>
    /// Embedded Assembly Class
    /// </summary>
    /// <remarks>Carica assemblies embedded.</remarks>
    public class EmbeddedAssembly
    {
        public const string RESOURCES_NAMESPACE = "ExpoAcc";

        /// <summary>
        /// Shared by all callers and never cleared, so loaded assemblies stay cached for the
        /// process lifetime.
        /// </summary>
        static Dictionary<string, Assembly> dic = new Dictionary<string, Assembly>();

        [DebuggerNonUserCode()]
        public EmbeddedAssembly()
        {
        }

        /// <summary>
        /// Enumerates the resources.
        /// </summary>
        /// <remarks>
        /// Lista delle resources dell'assembly per debug.
        /// Uso: Console.WriteLine(EnumerateResources());
        /// </remarks>
        static string EnumerateResources()
        {
            string[] arResources = Assembly.GetExecutingAssembly().GetManifestResourceNames();
            var sb = new System.Text.StringBuilder();
            foreach (string strResource in arResources)
            {
                sb.AppendLine(strResource);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Loads the specified full assembly name.
        /// </summary>
        /// <param name="fullAssemblyName">Full name of the assembly.</param>
        private static bool Load(string fullAssemblyName)
        {
            // Cached assemblies are returned without reading the resource again, so each one is
            // loaded once per name.
            if (dic.ContainsKey(fullAssemblyName))
            {
                return true;
            }

            Console.WriteLine(fullAssemblyName);

            Assembly owner = Assembly.GetExecutingAssembly();

            // Keeps only the simple name before the first comma; a name with no comma is already
            // the simple name.
            string simpleName = fullAssemblyName.Split(',')[0];

            // The resource must be named namespace, simple name, ".dll", e.g. "ExpoAcc.Foo.dll"
            // for "Foo, Version=...".
            string resName = $"{RESOURCES_NAMESPACE}.{simpleName}.dll";
            byte[] assemblyData = null;

            Assembly assembly = null;
            using (Stream stream = owner.GetManifestResourceStream(resName))
            {
                // Either the file is not existed or it is not mark as embedded resource
                if (stream == null)
                    return false;

                // Get byte[] from the file from embedded resource
                assemblyData = new byte[checked((int)stream.Length)];
                // A single Read call is assumed to fill the whole buffer; the byte count is not
                // checked.
                stream.Read(assemblyData, 0, checked((int)stream.Length));
                try
                {
                    assembly = Assembly.Load(assemblyData);
                    // Add the assembly/dll into dictionary, under the name it was asked for
                    dic.Add(fullAssemblyName, assembly);
                    return true;
                }
                catch (Exception)
                {
                    // A load failure is dropped, so the caller only sees false.
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the specified assembly.
        /// </summary>
        /// <param name="fullAssemblyName">Full name of the assembly.</param>
        public static Assembly GetAssembly(string fullAssemblyName)
        {
            if (Load(fullAssemblyName))
            {
                // The cache is keyed by the requested name, as Load stores it.
                return dic[fullAssemblyName];
            }
            else
            {
                return null;
            }
        }
    }
}
