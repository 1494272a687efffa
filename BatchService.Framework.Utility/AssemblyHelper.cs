using System;
using System.IO;

namespace BatchService.Framework.Utility
{
    public static class AssemblyHelper
    {
        /// <summary>
        /// The folder this library was loaded from (a site's bin/), not its shadow copy.
        /// </summary>
        public static string GetBaseDirectory()
        {
            return Path.GetDirectoryName(new Uri(typeof(AssemblyHelper).Assembly.CodeBase).LocalPath);
        }
    }
}
