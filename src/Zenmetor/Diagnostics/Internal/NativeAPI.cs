/*
 * Keeps a private constant that names the native import for diagnostics.
 */
namespace Zenmetor.Diagnostics.Internal
{
    public static class NativeAPI
    {
        private const string __importName = "ZenmetorDiagnostics";
    }
}
