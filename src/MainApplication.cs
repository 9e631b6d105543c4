/*
 * Android application entry that builds the MAUI app through MauiProgram.CreateMauiApp; the
 * runtime creates it through the handle constructor.
 */
using Android.App;
using Android.Runtime;

namespace ObdeTra
{
    [Application]
    public class MainApplication : MauiApplication
    {
        public MainApplication(IntPtr handle, JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }

        protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
    }
}
