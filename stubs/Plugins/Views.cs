// Stand-ins for Xamarin.Forms.PancakeView (a content view with rounded corners) and
// OxyPlot.Xamarin.Forms (PlotView showing a real OxyPlot.Core PlotModel; not drawn here).
using OxyPlot;

namespace Xamarin.Forms.PancakeView
{
    public class PancakeView : ContentView
    {
        public CornerRadius CornerRadius { get; set; }
    }
}

namespace OxyPlot.Xamarin.Forms
{
    public class PlotView : global::Xamarin.Forms.View
    {
        /// <summary>
        /// A plain property here. Real OxyPlot throws when one PlotModel is shown by two PlotViews.
        /// </summary>
        public PlotModel Model { get; set; }
    }
}
