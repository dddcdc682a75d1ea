// Stand-in for the Nevron charting library (a renderer, not rebuilt): NProjection, a chart projection.
using System;

namespace Nevron.Chart
{
    public class NProjection
    {
        public PredefinedProjection Preset { get; set; }
        public ProjectionType Type
        {
            get { return Preset == PredefinedProjection.Default || Preset == PredefinedProjection.Orthogonal || Preset == PredefinedProjection.Planar || Preset == PredefinedProjection.Isometric ? ProjectionType.Parallel : ProjectionType.Perspective; }
        }
        public void SetPredefinedProjection(PredefinedProjection preset) { Preset = preset; }
    }
}
