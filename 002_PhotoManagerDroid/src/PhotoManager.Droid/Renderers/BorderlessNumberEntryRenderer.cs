/*
 * Android renderer registered for BorderlessNumberEntry: it applies the same styling as the text
 * entry, removing the native background, pulling the vertical padding in by 5 and limiting the
 * field to one line.
 */
using PhotoManager.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(PhotoManager.BorderlessNumberEntry), typeof(BorderlessNumberEntryRenderer))]
namespace PhotoManager.Droid.Renderers
{
    public class BorderlessNumberEntryRenderer:EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.Background = null;
                Control.SetPadding(0, -5, 0, -5);
                Control.SetMaxLines(1);
            }
        }
    }
}
