// Stand-in for the Nevron charting library (a renderer, not rebuilt): NChartControl, a chart control of a web page; it holds one chart and one legend from the start.
using System;
using System.Web.UI.WebControls;
using Nevron.Chart;
using Nevron.GraphicsCore;

namespace Nevron.Chart.WebForm
{
    public class NChartControl : WebControl
    {
        public NChartControl()
        {
            Charts.Add(new NCartesianChart());
            Legends.Add(new NLegend());
        }
        public NChartCollection Charts { get; set; } = new NChartCollection();
        public NLegendCollection Legends { get; set; } = new NLegendCollection();
        public NSettings Settings { get; set; } = new NSettings();
        public NServerSettings ServerSettings { get; set; } = new NServerSettings();
        public NBackgroundStyle BackgroundStyle { get; set; } = new NBackgroundStyle();
        public NImageExporter ImageExporter { get; set; } = new NImageExporter();
    }
}
