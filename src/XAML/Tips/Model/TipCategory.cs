/*
 * Shapes that the tips JSON is read into: named categories, each holding tips with an id, a name
 * and a web address.
 */
using System.Collections.Generic;

namespace Nortabex.XAML.Tips.Model
{
    public class TipCategory
    {
        public string Name { get; set; }
        public List<Tip> Tips { get; set; }
    }

    public class Tip
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
    }
}
