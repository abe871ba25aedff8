/*
 * Bundles a title, an icon source and a target Type for one item.
 */
using System;
using Xamarin.Forms;

namespace Nortabex
{
    public class MasterPageItem
    {
        public string Title { get; set; }
        public string IconSource { get; set; }
        public Type TargetType { get; set; }
    }
}
