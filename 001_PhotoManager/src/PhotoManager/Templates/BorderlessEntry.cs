/*
 * Declares a distinct Entry subtype that adds no behaviour of its own.
 */
using Xamarin.Forms;

namespace PhotoManager
{
    public class BorderlessEntry : Entry
    {
        public BorderlessEntry()
        {
            
        }
    }
}
