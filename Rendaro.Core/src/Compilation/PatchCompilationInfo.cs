/*
 * Holds the random suffix that names each compiled patch assembly; BeginNewCompilationCycle must
 * run first, as CountingSuffix is null until then.
 */
using System;

namespace Rendaro.Compilation
{
    class PatchCompilationInfo
    {
        public const string DynamicAssemblyCountingName = "RENDARO_Dynamic_Assembly_";
        public const int CountingDigits = 8;

        public string CountingSuffix { get; private set; }

        public void BeginNewCompilationCycle()
        {
            // The first 8 characters of a new GUID, such as "3f2a9c1b".
            CountingSuffix = Guid.NewGuid().ToString().Substring(0, CountingDigits);
        }
    }
}
