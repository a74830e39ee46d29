// Stands in for Java.Lang.Object and Java.Util.Locale of Mono.Android (the Java peers the app names).
namespace Java.Lang
{
    public class Object
    {
        public Object() { }
        public Object(IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) { }
    }
}

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        Locale(string tag) => Tag = tag;
        public string Tag { get; }
        public static Locale Default => new(System.Globalization.CultureInfo.CurrentCulture.Name);
        public static Locale ForLanguageTag(string languageTag) => new(languageTag);
        public override string ToString() => Tag;
    }
}
