// Stand-in for the ZXing.Net.Mobile.Forms package: a scanner page whose camera sees the text the phone gives to Scan.
using Xamarin.Forms;
using ZXing;

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerPage : ContentPage
    {
        static ZXingScannerPage s_last;

        public ZXingScannerPage()
        {
            s_last = this;
        }

        public event ScanResultDelegate OnScanResult;

        public bool IsScanning { get; set; } = true;

        // The camera of the last opened scanner page reads a QR code with this text; false when no page is scanning.
        public static bool Scan(string text)
        {
            ZXingScannerPage page = s_last;
            if (page == null || page.Parent == null || !page.IsScanning)
                return false;
            page.OnScanResult?.Invoke(new Result(text, null, null, BarcodeFormat.QR_CODE));
            return true;
        }
    }
}
