/*
 * Reports the entry assembly's simple name, product attribute and version, plus the directory
 * holding the assembly that contains this class. Both assemblies are looked up once when the
 * static class is initialized and reused by every property.
 */
using System;
using System.IO;
using System.Reflection;

namespace ReaderStartV3.Classes
{
    public static class AssemblyInformationClass
    {
        //* Fields
        private static readonly Assembly _entryAssembly = Assembly.GetEntryAssembly();
        /// <summary>
        /// This is the assembly holding this class, not necessarily the entry assembly, so Location
        /// can point elsewhere than Name and Version describe.
        /// </summary>
        private static readonly Assembly _executingAssembly = Assembly.GetExecutingAssembly();


        //* Properties
        public static string Name
        {
            get
            {
                return _entryAssembly.GetName(true).Name;
            }
        }



        public static string Product
        {
            get
            {
                var assemblyProductAttributeList = _entryAssembly.GetCustomAttributes(typeof(AssemblyProductAttribute), inherit: true);
                // With no AssemblyProductAttribute the result is an empty string. With several,
                // only the first returned is used.
                if (assemblyProductAttributeList.Length == 0)
                {
                    return string.Empty;
                }
                return ((AssemblyProductAttribute)assemblyProductAttributeList[0]).Product;
            }
        }



        public static string Version
        {
            get
            {
                return _entryAssembly.GetName().Version.ToString();
            }
        }



        public static string Location
        {
            get
            {
                // Strips the file name, leaving only the folder path of the assembly file.
                return Path.GetDirectoryName(_executingAssembly.Location);
            }
        }
    }
}
