using System.IO;
using System.Linq;
using Android.Media;
using PhotoManager.Services;
using Xamarin.Forms;
using Xunit;

namespace PhotoManager.Tests
{
    // The photo jobs, run from the device start on JPEGs the test makes; the EXIF is read back from the file.
    public class PhotoJobTests
    {
        readonly Phone phone = new Phone();

        static readonly string[] Sensors = { "allow", "gps -33.5 151.25 -12 4", "compass 90.5", "accel 0.5 6.9 6.9", "magnet 10 -20 -30" };

        // A photo saved earlier by the app: a position and a comment naming the Survey template.
        string Tagged()
        {
            string photo = phone.Jpeg("tagged.jpg");
            var exif = new ExifInterface(photo);
            exif.SetAttribute(ExifInterface.TagGpsLatitude, "10/1,30/1,0/100");
            exif.SetAttribute(ExifInterface.TagGpsLatitudeRef, "N");
            exif.SetAttribute(ExifInterface.TagGpsLongitude, "20/1,15/1,0/100");
            exif.SetAttribute(ExifInterface.TagGpsLongitudeRef, "W");
            exif.SetAttribute(ExifInterface.TagUserComment, "BELMETOComment::Site=North{Text},Inclination=3.00,Accuracy=5.00,Template=Survey");
            exif.SaveAttributes();
            PresetHelpers.SavePreset(new Preset
            {
                Name = "Survey", BackgroundColor = Color.Black, TextColor = Color.White,
                Comments = new[] { new Comment { CommentName = "Site", CommentValue = "South", CommentType = "Text" },
                    new Comment { CommentName = "Depth", CommentValue = "2", CommentType = "Number" } }.ToList()
            }, phone.DataFolder);
            return photo;
        }

        [Fact]
        public void TakePhotoWritesThePositionIntoTheShot()
        {
            string output = phone.Run(Sensors.Concat(new[] { "tap buttonTakePhoto", "OK", "allow", phone.Jpeg("shot.jpg") }).ToArray());

            Assert.Contains("? alert: Notice: Photo location", output);
            Assert.StartsWith("[PresetPage]", Phone.LastPage(output));
            Assert.Contains("button buttonNoPreset \"No Template\"", Phone.LastPage(output));
            var exif = new ExifInterface(phone.Shot);
            Assert.Equal("33/1,30/1,0/100", exif.GetAttribute(ExifInterface.TagGpsLatitude));
            Assert.Equal("S", exif.GetAttribute(ExifInterface.TagGpsLatitudeRef));
            Assert.Equal("151/1,15/1,0/100", exif.GetAttribute(ExifInterface.TagGpsLongitude));
            Assert.Equal("E", exif.GetAttribute(ExifInterface.TagGpsLongitudeRef));
            Assert.Equal("1", exif.GetAttribute(ExifInterface.TagGpsAltitudeRef));
            Assert.Equal("9050/100", exif.GetAttribute(ExifInterface.TagGpsDestBearing));
            Assert.Equal("BELMETOComment::Inclination=44.92,Accuracy=4.00", exif.GetAttribute(ExifInterface.TagUserComment));
        }

        [Fact]
        public void RefusedStorageShowsTheErrorAndOpensNoCamera()
        {
            string output = phone.Run("allow", "tap buttonTakePhoto", "OK", "deny", "tap buttonTakePhoto", "deny");

            Assert.Contains("? alert: Error: This app needs access to your storage to take and save photos [Cancel]", output);
            Assert.Single(output.Split("? alert: Notice").Skip(1));
            Assert.DoesNotContain("? camera", output);
        }

        [Fact]
        public void PickPhotoReadsItOrSaysItFailed()
        {
            File.WriteAllText(Path.Combine(phone.Folder, "notes.jpg"), "not a photo");

            string output = phone.Run("allow", "tap buttonPickPhoto", "allow", Path.Combine(phone.Folder, "notes.jpg"), "Ok",
                "tap buttonPickPhoto", phone.Jpeg("plain.jpg"));

            Assert.Contains("? alert: Failed to load the selected image [Ok]", output);
            Assert.StartsWith("[PresetPage]", Phone.LastPage(output));
        }

        [Fact]
        public void APhotoNamingATemplateGoesStraightToVariablesAndMergesItsComments()
        {
            string output = phone.Run("allow", "tap buttonPickPhoto", "allow", Tagged(), "tap buttonContinue");

            string variables = output.Substring(output.IndexOf("[VariablePage]"));
            Assert.DoesNotContain("[PresetPage]", output);
            Assert.Contains("entry entryLat \"10.5\"", variables);
            Assert.Contains("entry entryLng \"-20.25\"", variables);
            Assert.Contains("entry entryInc \"3.00\"", variables);
            string comments = Phone.LastPage(output);
            Assert.Contains("label \"Site\"\n#10 entry \"North\"", comments);
            Assert.Contains("label \"Depth\"\n#13 entry \"2\"", comments);
            Assert.Single(comments.Split("label \"Site\"").Skip(1));
        }

        [Fact]
        public void TemplatesPageInThePhotoFlowChoosesATemplateOrNone()
        {
            Tagged();
            string output = phone.Run("allow", "tap buttonPickPhoto", "allow", phone.Jpeg("plain.jpg"), "tap Survey", "tap buttonContinue");
            Assert.Contains("entry \"South\"", Phone.LastPage(output));

            output = phone.Run("allow", "tap buttonPickPhoto", "allow", phone.Jpeg("plain.jpg"), "tap buttonNoPreset", "tap buttonContinue");
            Assert.StartsWith("[CommentPage]", Phone.LastPage(output));
            Assert.DoesNotContain("South", Phone.LastPage(output));
        }

        [Fact]
        public void GpsPanelWaitsShowsLiveValuesAcceptsAndCancels()
        {
            string output = phone.Run("allow", "tap buttonPickPhoto", "allow", phone.Jpeg("plain.jpg"), "tap buttonNoPreset",
                "tap buttonLocation", "gps 51.5 -0.125 35 4", "tap buttonLocAccept",
                "tap buttonLocation", "gps 1 2 3 4", "tap buttonLocCancel", "tap buttonBack", "Leave");

            Assert.Contains("label labelLat \"Waiting for GPS\"", output);
            Assert.Contains("label labelLat \"51.50000000\"", output);
            string accepted = output.Substring(output.IndexOf("> tap buttonLocAccept"));
            Assert.Contains("entry entryLat \"51.50000000\"", accepted);
            Assert.Contains("entry entryLng \"-0.12500000\"", accepted);
            Assert.Contains("entry entryAcc \"4.00\"", accepted);
            Assert.Contains("entry entryAlt \"35.00\"", accepted);
            Assert.Contains("entry entryLat \"51.50000000\"", output.Substring(output.IndexOf("> tap buttonLocCancel")));
            Assert.Contains("? alert: Leave without saving changes? [Leave|Stay]", output);
            Assert.StartsWith("[MainMenu]", Phone.LastPage(output));
        }

        [Fact]
        public void SaveWritesTheEditedDataIntoThePhoto()
        {
            string photo = Tagged();
            string output = phone.Run("allow", "tap buttonPickPhoto", "allow", photo, "type entryDis 7.5", "type entryBrg 45",
                "tap buttonContinue", "type #13 3.5", "tap buttonSave");

            Assert.Contains("toast: Saved tagged.jpg.", output);
            Assert.StartsWith("[MainMenu]", Phone.LastPage(output));
            var exif = new ExifInterface(photo);
            Assert.Equal("7.5", exif.GetAttribute(ExifInterface.TagSubjectDistance));
            Assert.Equal("4500/100", exif.GetAttribute(ExifInterface.TagGpsDestBearing));
            Assert.Equal("10/1,30/1,0/100", exif.GetAttribute(ExifInterface.TagGpsLatitude));
            Assert.Equal("BELMETOComment::Site=North{Text},Depth=3.5{Number},Accuracy=5.00,Inclination=3.00,Template=Survey",
                exif.GetAttribute(ExifInterface.TagUserComment));
        }

        [Fact]
        public void PhotoWithoutPositionOrTemplateSavesItsComments()
        {
            string photo = phone.Jpeg("plain.jpg");
            string output = phone.Run("allow", "tap buttonPickPhoto", "allow", photo, "tap buttonNoPreset", "tap buttonContinue",
                "tap buttonAdd", "type entryName Site", "type entryValue North", "tap buttonConfirm", "type #8 South", "tap buttonSave");

            Assert.Contains("toast: Saved plain.jpg.", output);
            var exif = new ExifInterface(photo);
            Assert.Null(exif.GetAttribute(ExifInterface.TagGpsLatitude));
            Assert.Equal("BELMETOComment::Site=South{Text},Accuracy=,Inclination=", exif.GetAttribute(ExifInterface.TagUserComment));
        }

        [Fact]
        public void RenameAddsTheExtensionAndMovesThePhoto()
        {
            string photo = phone.Jpeg("plain.jpg");
            string output = phone.Run("allow", "tap buttonPickPhoto", "allow", photo, "tap buttonNoPreset", "type entryDis 2",
                "tap buttonContinue", "tap buttonSaveRename", "renamed");

            string renamed = Path.Combine(phone.Folder, "renamed.JPG");
            Assert.Contains("toast: Saved renamed.JPG.", output);
            Assert.False(File.Exists(photo));
            Assert.Equal("2", new ExifInterface(renamed).GetAttribute(ExifInterface.TagSubjectDistance));
        }
    }
}
