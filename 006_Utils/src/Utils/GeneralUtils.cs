using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Utils
{
    public static class GeneralUtils
    {
        /// <summary>The name of the method that calls this one, as "Class.Method".</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCurrentMethodName()
        {
            var method = new StackTrace().GetFrame(1)?.GetMethod();
            return method == null ? "" : method.DeclaringType?.Name + "." + method.Name;
        }
    }
}
