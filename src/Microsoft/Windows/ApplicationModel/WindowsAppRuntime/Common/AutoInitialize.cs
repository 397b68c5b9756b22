/*
 * Runs automatically when this assembly loads, before any other code in it, and calls the Windows
 * App SDK access routine.
 */
using System.Runtime.CompilerServices;
using Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS;

namespace Microsoft.Windows.ApplicationModel.WindowsAppRuntime.Common;
class AutoInitialize
{
    [ModuleInitializer]
    internal static void InitializeWindowsAppSDK() => Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS.AutoInitialize.AccessWindowsAppSDK();
}
