/*
 * Declares another Entry subtype that adds no behaviour of its own.
 */
using Xamarin.Forms;

namespace PhotoManager
{
    public class BorderlessNumberEntry : Entry
    {
        public BorderlessNumberEntry()
        {

        }
    }
}
