// Stand-in for the Nevron charting library (a renderer, not rebuilt): RenderDevice, render devices.
using System;

namespace Nevron.GraphicsCore
{
    public enum RenderDevice
    {
        GDI,
        GDIPlus,
        Win32,
        OpenGL
    }
}
