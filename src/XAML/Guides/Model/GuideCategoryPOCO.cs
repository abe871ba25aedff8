/*
 * Deserialization targets for the guide JSON: a category tree where each node has a name, an
 * optional image, child categories and, on leaves, a Guide with a Source path.
 */
using System.Collections.Generic;

namespace Nortabex.XAML.Guides.Model
{
    public class GuideCategoryPOCO
    {
        public string Name { get; set; }
        public List<GuideCategoryPOCO> Categories { get; set; }
        public GuidePOCO Guide { get; set; }
        public string Image { get; set; }
    }

    public class GuidePOCO
    {
        public string Name { get; set; }
        public string Source { get; set; }
    }
}
