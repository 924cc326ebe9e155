// Stand-in for the ImageCircle.Forms plug-in, which no registry here serves: a plain image; the
// circular clip is only drawn by the plug-in's platform renderers.
using Xamarin.Forms;

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Image
    {
    }
}
