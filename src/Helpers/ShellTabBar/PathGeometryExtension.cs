/*
 * XAML markup extension that turns the path markup in Path into a Geometry with
 * PathGeometryConverter. The non-generic ProvideValue forwards to the generic one, so both give
 * the same result.
 */
using Microsoft.Maui.Controls.Shapes;

namespace ZalteDor.Helpers.ShellTabBar
{
    public class PathGeometryExtension : IMarkupExtension<Geometry>
    {
        private readonly PathGeometryConverter pathGeometryConverter = new();

        public string Path { get; set; }

        public Geometry ProvideValue(IServiceProvider serviceProvider)
        {
            return pathGeometryConverter.ConvertFromInvariantString(Path) as Geometry;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return (this as IMarkupExtension<Geometry>).ProvideValue(serviceProvider);
        }
    }
}
