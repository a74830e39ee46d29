#pragma warning disable 1591
namespace ZalteDor {
    public class Resource : global::_Microsoft.Android.Resource.Designer.ResourceConstant {
        public Resource() {
        }
    }
}
