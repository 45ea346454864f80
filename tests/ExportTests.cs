/*
 * Checks that the native library ObsariaRdLib.dll.so, loaded from the test output directory,
 * exports every DllImport entry point declared on static methods in the assembly that holds
 * Status_t. Reflection gathers the distinct names, and the test lists in sorted order each one
 * that TryGetExport cannot resolve.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using BraviNor;
using Xunit;

namespace BraviNor.Tests
{
    public class ExportTests
    {
        [Fact]
        public void StandInExportsEveryDllImport()
        {
            string[] aEntryPoints = typeof(Status_t).Assembly.GetTypes()
                .SelectMany(oType => oType.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Select(oMethod => oMethod.GetCustomAttribute<DllImportAttribute>())
                .Where(oImport => oImport != null)
                .Select(oImport => oImport.EntryPoint)
                .Distinct()
                .ToArray();
            // This floor on the count stops an empty reflection result from passing the export
            // check with nothing to look up.
            Assert.True(aEntryPoints.Length > 1000, "only " + aEntryPoints.Length + " DllImports found");

            IntPtr pLibrary = NativeLibrary.Load(Path.Combine(AppContext.BaseDirectory, "ObsariaRdLib.dll.so"));
            try
            {
                string[] aMissing = aEntryPoints.Where(sName => !NativeLibrary.TryGetExport(pLibrary, sName, out IntPtr pExport)).OrderBy(sName => sName).ToArray();
                Assert.True(aMissing.Length == 0, "the stand-in lacks: " + string.Join(", ", aMissing));
            }
            finally
            {
                // The library is freed in finally, so it is released even when an assertion
                // throws.
                NativeLibrary.Free(pLibrary);
            }
        }
    }
}
