/*
 * Checks what the app shows first, given only start answers: the location question as the very
 * first output, then the main menu. A second test checks that entries on two pages print as
 * borderless.
 */
using Xunit;

namespace PhotoManager.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartAsksForLocationAndShowsTheMainMenu()
        {
            string output = new Phone().Run("allow");

            Assert.StartsWith("? permission: android.permission.ACCESS_FINE_LOCATION", output);
            string menu = Phone.LastPage(output);
            Assert.StartsWith("[MainMenu]", menu);
            Assert.Contains("button buttonTakePhoto", menu);
            Assert.Contains("button buttonPickPhoto", menu);
            Assert.Contains("button buttonPresets", menu);
        }

        [Fact]
        public void BorderlessEntriesGetTheirAndroidRenderers()
        {
            var phone = new Phone();
            string output = phone.Run("deny", "tap buttonPresets", "tap Create New");
            Assert.Contains("entry entryName (Enter a name) [borderless]", Phone.LastPage(output));

            // The same phone runs again with its folder kept. Here allow answers the storage
            // question asked by the pick.
            output = phone.Run("deny", "tap buttonPickPhoto", "allow", phone.Jpeg("plain.jpg"), "tap buttonNoPreset");
            Assert.Contains("entry entryLat (Unknown) [borderless]", Phone.LastPage(output));
        }
    }
}
