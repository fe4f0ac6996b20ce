/*
 * Declares an internal static Initialize hook beside a private static flag that starts false.
 */
namespace AppStartup {
    class StartupHook {
        private static bool initialized = false;
        internal static void Initialize() {
        }
    }
}
