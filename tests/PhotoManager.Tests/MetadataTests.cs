/*
 * Saves variables, template and fields into a small JPEG through the Android head's metadata
 * service, then clears the template and reads the file back. DependencyService finds that service
 * only because the constructor first loads the head's assembly. The constructor also collects the
 * strings sent under ReadMetadata and SaveMetadata, and one Success is expected from each call.
 * The values are passed in and come back through App's static fields.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PhotoManager.Droid;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Xamarin.Forms;
using Xunit;

namespace PhotoManager.Tests
{
    // ManipulateMetadata, as the pages reach it through DependencyService, on a JPEG the test makes.
    public class MetadataTests
    {
        readonly List<string> answers = new List<string>();
        readonly string folder = Directory.CreateTempSubdirectory("exif").FullName;

        public MetadataTests()
        {
            typeof(MainActivity).ToString(); // loads the Android head's assembly, whose [assembly: Dependency] lines name its services
            // answers.Add is not a method of this test, so the stub MessagingCenter keeps it as a
            // strong callback and holds only the test object weakly.
            MessagingCenter.Subscribe<string>(this, "ReadMetadata", answers.Add);
            MessagingCenter.Subscribe<string>(this, "SaveMetadata", answers.Add);
        }

        static Comment Variable(string name, string value) => new Comment { CommentName = name, CommentValue = value };

        [Fact]
        public void SavedPhotoDataReadsBack()
        {
            string photo = Path.Combine(folder, "photo.jpg");
            using (var image = new Image<Rgba32>(8, 8))
                image.SaveAsJpeg(photo);
            App.imageName = App.newImageName = photo;
            App.currentPreset = "Survey";
            App.imageVariables = new List<Comment>
            {
                Variable("Latitude", "-33.8688"), Variable("Longitude", "-70.25"), Variable("Altitude", "-12"),
                Variable("Bearing", "123.45"), Variable("Distance", "7.5"), Variable("Accuracy", "4.20"), Variable("Inclination", "12.50")
            };
            App.fullComments = new List<Field>
            {
                new Field { FieldName = "Site", FieldValue = "North", CommentType = "Text" },
                new Field { FieldName = "Depth", FieldValue = "2.5", CommentType = "Number" }
            };
            IManipulateMetadata metadata = DependencyService.Get<IManipulateMetadata>();

            metadata.SaveMetadata(photo);
            // Cleared so that the last assert can pass only if ReadMetadata takes Survey back from
            // the photo.
            App.currentPreset = null;
            metadata.ReadMetadata(photo);

            Assert.Equal(new[] { "Success", "Success" }, answers);
            var read = App.imageVariables.ToDictionary(v => v.CommentName, v => v.CommentValue);
            // Latitude and longitude are compared as numbers to four decimal places. The other
            // variables must come back as the exact text saved, trailing zeros included, such as
            // 4.20.
            Assert.Equal(-33.8688, double.Parse(read["Latitude"]), 4);
            Assert.Equal(-70.25, double.Parse(read["Longitude"]), 4);
            Assert.Equal("-12", read["Altitude"]);
            Assert.Equal("123.45", read["Bearing"]);
            Assert.Equal("7.5", read["Distance"]);
            Assert.Equal("4.20", read["Accuracy"]);
            Assert.Equal("12.50", read["Inclination"]);
            // The fields come back in App.imageComments, not App.fullComments, each with its name,
            // value and type.
            Assert.Equal(new[] { "Site=North:Text", "Depth=2.5:Number" }, App.imageComments.Select(c => c.CommentName + "=" + c.CommentValue + ":" + c.CommentType));
            Assert.Equal("Survey", App.currentPreset);
        }
    }
}
