/*
 * Picks the grid or the list template for each item from DocumentContent.IsGrid. Every item must
 * be a DocumentContent, or the cast throws.
 */
using ZalteDor.Models.Http.Response;

namespace ZalteDor.Helpers.DataTemplates
{
    public class DocumentsDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate GridTemplate { get; set; }
        public DataTemplate ListTemplace { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var isGrid = ((DocumentContent)item).IsGrid;
            if (!isGrid) return ListTemplace;
            return GridTemplate;
        }
    }
}
