/*
 * Reads a JSON resource embedded in this assembly into a tree of guide categories. It keeps the
 * root in a static field, so pages can reuse it instead of reading the resource again.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using Nortabex.XAML.Guides.Model;
using Newtonsoft.Json;

namespace Nortabex.XAML.Guides.Assets
{
    public static class AssetsManager
    {
        public static GuideCategoryPOCO RootGuideCategory;
        /// <summary>
        /// The load method does not set this. GuideCategorySelectPage stores the installed UI
        /// culture here after a load, so it can tell when a reload is needed.
        /// </summary>
        public static CultureInfo AssociatedCulture;

        public static async Task<GuideCategoryPOCO> LoadRootGuideCategory()
        {
            var assembly = typeof(AssetsManager).GetTypeInfo().Assembly;

            // The resource name is the namespace path, then the Lang.Lang suffix, then ".json".
            string resource = "Nortabex.XAML.Guides.Assets.GuideCategories" + Lang.Lang.guideCategoriesJSONSuffix + ".json";

            string jsonContent;
            using (System.IO.Stream stream = assembly.GetManifestResourceStream(resource))
            using (var reader = new System.IO.StreamReader(stream))
            {
                jsonContent = await reader.ReadToEndAsync();
            }

            // Replaces any earlier cached tree. Each call reads and parses the resource again.
            RootGuideCategory = JsonConvert.DeserializeObject<GuideCategoryPOCO>(jsonContent);

            return RootGuideCategory;
        }

    }
}
