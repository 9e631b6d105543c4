// Stand-in for BarcodeScanner.Mobile.Maui. The camera is a device: here it sees the codes that the host
// (stubs/Phone) shows it through Detect, one result each, and only while the view is scanning.
using BarcodeScanner.Mobile.Maui;
using Microsoft.Maui.Handlers;

namespace BarcodeScanner.Mobile
{
    public class CameraView : View
    {
        public bool TorchOn { get; set; }
        public bool VibrationOnDetected { get; set; }
        public int ScanInterval { get; set; }
        public bool IsScanning { get; set; } = true;

        public event EventHandler<OnDetectedEventArg>? OnDetected;

        /// <summary>The camera sees these QR codes; it reads them when that format is asked for.</summary>
        public void Detect(params string[] codes)
        {
            if (IsScanning && Methods.SupportedFormats.HasFlag(BarcodeFormats.QRCode))
            {
                OnDetected?.Invoke(this, new OnDetectedEventArg(codes.Select(code => new BarcodeResult(code)).ToList()));
            }
        }
    }

    public class BarcodeResult(string displayValue)
    {
        public string DisplayValue { get; } = displayValue;
    }

    public class OnDetectedEventArg(List<BarcodeResult> barcodeResults) : EventArgs
    {
        public List<BarcodeResult> BarcodeResults { get; } = barcodeResults;
    }

    [Flags]
    public enum BarcodeFormats
    {
        QRCode = 0x100,
    }

    public static class Methods
    {
        /// <summary>The stand-in camera needs no permission.</summary>
        public static Task<bool> AskForRequiredPermission() => Task.FromResult(true);

        internal static BarcodeFormats SupportedFormats = BarcodeFormats.QRCode;

        public static void SetSupportBarcodeFormat(BarcodeFormats formats) => SupportedFormats = formats;
    }

    public static class HandlersExtensions
    {
        public static IMauiHandlersCollection AddBarcodeScannerHandler(this IMauiHandlersCollection handlers) =>
            handlers.AddHandler<CameraView, CameraViewHandler>();
    }
}

namespace BarcodeScanner.Mobile.Maui
{
    /// <summary>The camera view's handler; there is no camera preview to draw.</summary>
    public class CameraViewHandler() : ViewHandler<CameraView, object>(ViewMapper)
    {
        protected override object CreatePlatformView() => new();
    }
}
