// Stands in for ZXing.Net.MAUI.Controls' BarcodeGeneratorView: encodes its value with ZXing.Net whenever Value or Format changes.
using ZXing.Common;
using ZXing.Net.Maui;

namespace ZXing.Net.Maui
{
    /// <summary>
    /// Only QrCode exists in this stub's enum, unlike ZXing.Net.MAUI's BarcodeFormat, which has
    /// many formats such as Code128 and Aztec.
    /// </summary>
    public enum BarcodeFormat { QrCode }
}

namespace ZXing.Net.Maui.Controls
{
    public class BarcodeGeneratorView : View
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(string), typeof(BarcodeGeneratorView),
            propertyChanged: (b, _, _) => ((BarcodeGeneratorView)b).Encode());
        public static readonly BindableProperty FormatProperty = BindableProperty.Create(nameof(Format), typeof(BarcodeFormat), typeof(BarcodeGeneratorView), BarcodeFormat.QrCode,
            propertyChanged: (b, _, _) => ((BarcodeGeneratorView)b).Encode());
        public static readonly BindableProperty ForegroundColorProperty = BindableProperty.Create(nameof(ForegroundColor), typeof(Color), typeof(BarcodeGeneratorView), Colors.Black);

        public string Value { get => (string)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public BarcodeFormat Format { get => (BarcodeFormat)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }
        public Color ForegroundColor { get => (Color)GetValue(ForegroundColorProperty); set => SetValue(ForegroundColorProperty, value); }

        /// <summary>The encoded modules (true = dark), null while Value is empty.</summary>
        public BitMatrix Matrix { get; private set; }

        void Encode()
        {
            Matrix = string.IsNullOrEmpty(Value) ? null : new MultiFormatWriter().encode(Value, Format switch
            {
                BarcodeFormat.QrCode => global::ZXing.BarcodeFormat.QR_CODE,
                _ => throw new NotSupportedException(Format.ToString()),
            }, 0, 0);
            OnPropertyChanged(nameof(Matrix));
        }
    }
}
