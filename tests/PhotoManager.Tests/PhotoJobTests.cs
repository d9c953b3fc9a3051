/*
 * Runs the photo flows end to end on a fresh Phone. Each script feeds the app's questions their
 * answers in the order it asks them, together with sensor readings, taps and typed text. Each test
 * then checks the printed pages and the EXIF tags read back with ExifInterface. Photo writes a
 * JPEG with chosen tags. Tagged also saves the Survey template into the phone's data folder, so it
 * must run before Run.
 */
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
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own phone folder.
        /// </summary>
        readonly Phone phone = new Phone();

        /// <summary>
        /// These lines allow the location question, then feed one fix (latitude, longitude,
        /// altitude, accuracy), a compass heading, and accelerometer and magnetometer readings. In
        /// the shot, -33.5 becomes 33/1,30/1 with S, and -12.5 becomes 1250/100 with ref 1, below
        /// sea level. Heading 90.5 becomes 9050/100, and accuracy 4 becomes Accuracy=4.00.
        /// </summary>
        static readonly string[] Sensors = { "allow", "gps -33.5 151.25 -12.5 4", "compass 90.5", "accel 0.5 6.9 6.9", "magnet 10 -20 -30" };

        // A JPEG with these EXIF tags: tag, value, tag, value...
        string Photo(string name, params string[] tags)
        {
            string photo = phone.Jpeg(name);
            var exif = new ExifInterface(photo);
            // Tags are taken in pairs; an odd count throws on the missing value.
            for (int i = 0; i < tags.Length; i += 2)
                exif.SetAttribute(tags[i], tags[i + 1]);
            exif.SaveAttributes();
            return photo;
        }

        // Stands for a photo the app tagged earlier: its position and its comment, in the app's format but written here
        // by hand, name the Survey template, which is saved in the data folder.
        string Tagged()
        {
            // This reads back as 10/1,30/1 N = 10.5 and 20/1,15/1 W = -20.25. Because the comment
            // names Survey, opening this photo skips the template page.
            string photo = Photo("tagged.jpg", ExifInterface.TagGpsLatitude, "10/1,30/1,0/100", ExifInterface.TagGpsLatitudeRef, "N",
                ExifInterface.TagGpsLongitude, "20/1,15/1,0/100", ExifInterface.TagGpsLongitudeRef, "W",
                ExifInterface.TagUserComment, "BELMETOComment::Site=North{Text},Inclination=3.00,Accuracy=5.00,Template=Survey");
            // Survey's own fields are Site=South and Depth=2.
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
            // The process gets LC_ALL with this value, yet the rationals and the comment below are
            // still expected with plain digits and dots.
            phone.Locale = "de_DE.UTF-8"; // decimal commas
            // After the sensors, the script taps Take Photo, answers OK to the notice and allows
            // storage, and the camera then hands back shot.jpg. That file is made while the array
            // is built, before the process starts, and the result is read from phone.Shot.
            string output = phone.Run(Sensors.Concat(new[] { "tap buttonTakePhoto", "OK", "allow", phone.Jpeg("shot.jpg") }).ToArray());

            Assert.Contains("? alert: Notice: Photo location", output);
            Assert.StartsWith("[PresetPage]", Phone.LastPage(output));
            Assert.Contains("button buttonNoPreset \"No Template\"", Phone.LastPage(output));
            var exif = new ExifInterface(phone.Shot);
            Assert.Equal("33/1,30/1,0/100", exif.GetAttribute(ExifInterface.TagGpsLatitude));
            Assert.Equal("S", exif.GetAttribute(ExifInterface.TagGpsLatitudeRef));
            Assert.Equal("151/1,15/1,0/100", exif.GetAttribute(ExifInterface.TagGpsLongitude));
            Assert.Equal("E", exif.GetAttribute(ExifInterface.TagGpsLongitudeRef));
            Assert.Equal("1250/100", exif.GetAttribute(ExifInterface.TagGpsAltitude));
            Assert.Equal("1", exif.GetAttribute(ExifInterface.TagGpsAltitudeRef));
            Assert.Equal("9050/100", exif.GetAttribute(ExifInterface.TagGpsDestBearing));
            Assert.Equal("M", exif.GetAttribute(ExifInterface.TagGpsDestBearingRef));
            Assert.Equal("BELMETOComment::Inclination=44.92,Accuracy=4.00", exif.GetAttribute(ExifInterface.TagUserComment));
        }

        [Fact]
        public void CancelledCameraStopsTheSensorsAndRefusedLocationGivesNoPosition()
        {
            // An empty answer to the camera cancels it, which leads back to the main menu.
            string output = phone.Run(Sensors.Concat(new[] { "tap buttonTakePhoto", "OK", "allow", "" }).ToArray());
            Assert.StartsWith("[MainMenu]\n", Phone.LastPage(output));

            var refused = new Phone();
            // deny replaces the first allow, refusing location while the same readings are still
            // fed. Once the GPS panel is open, even a new fix is not shown, though the compass
            // still gives the bearing.
            output = refused.Run(Sensors.Skip(1).Prepend("deny").Concat(new[] { "tap buttonTakePhoto", "OK", "allow", refused.Jpeg("shot.jpg"),
                "tap buttonNoPreset", "tap buttonLocation", "gps 1 2 3 4" }).ToArray());
            var exif = new ExifInterface(refused.Shot);
            Assert.Null(exif.GetAttribute(ExifInterface.TagGpsLatitude));
            Assert.Null(exif.GetAttribute(ExifInterface.TagGpsAltitude));
            Assert.Equal("9050/100", exif.GetAttribute(ExifInterface.TagGpsDestBearing));
            Assert.Contains("label labelLat \"Waiting for GPS\"", Phone.LastPage(output));
        }

        [Fact]
        public void RefusedStorageShowsTheErrorAndOpensNoCamera()
        {
            string output = phone.Run("allow", "tap buttonTakePhoto", "OK", "deny", "Cancel", "tap buttonTakePhoto", "deny", "Cancel");

            Assert.Contains("? alert: Error: This app needs access to your storage to take and save photos [Cancel]", output);
            // Splitting and dropping the first piece leaves one piece per occurrence, so the
            // notice shows only on the first tap.
            Assert.Single(output.Split("? alert: Notice").Skip(1));
            Assert.DoesNotContain("? camera", output);
        }

        [Fact]
        public void PickPhotoGoneCancelledOrNoImage()
        {
            File.WriteAllText(Path.Combine(phone.Folder, "notes.jpg"), "not a photo");

            // Storage is asked only on the first pick. The four picks are a content URI that can't
            // be opened, a missing file, an empty answer that cancels without an alert, and
            // notes.jpg, which loads but fails when saved.
            string output = phone.Run("allow", "tap buttonPickPhoto", "allow", "content://com.google.android.apps.docs.storage/document/7", "Ok",
                "tap buttonPickPhoto", Path.Combine(phone.Folder, "gone.jpg"), "Ok",
                "tap buttonPickPhoto", "", "tap buttonPickPhoto", Path.Combine(phone.Folder, "notes.jpg"),
                "tap buttonNoPreset", "tap buttonContinue", "tap buttonSave", "Ok");

            // Split gives one piece more than the number of occurrences, so this means exactly two
            // load failures.
            Assert.Equal(2, output.Split("? alert: Failed to load the selected image [Ok]").Length - 1);
            Assert.Contains("? alert: Failed to save notes.jpg [Ok]", output);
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
            // Site keeps the photo's North over the template's South, and Depth is added from the
            // template. #10 and #13 are the printed entry numbers that type commands aim at.
            Assert.Contains("label \"Site\"\n#10 entry \"North\"", comments);
            Assert.Contains("label \"Depth\"\n#13 entry \"2\"", comments);
            // Site is listed once, not once from the photo and once from the template.
            Assert.Single(comments.Split("label \"Site\"").Skip(1));
        }

        [Fact]
        public void TemplatesPageInThePhotoFlowChoosesATemplate()
        {
            Tagged();
            // A plain photo names no template, so the template page shows and Survey is chosen by
            // its name.
            string output = phone.Run("allow", "tap buttonPickPhoto", "allow", phone.Jpeg("plain.jpg"), "tap Survey", "tap buttonContinue");
            Assert.Contains("entry \"South\"", Phone.LastPage(output));
        }

        [Fact]
        public void TemplateCreatedInThePhotoFlowIsUsed()
        {
            string photo = phone.Jpeg("plain.jpg");
            // Creates Trees within the photo flow: a name, then the comments page with
            // Species=Oak, back, create, continue and save.
            string output = phone.Run("allow", "tap buttonPickPhoto", "allow", photo, "tap Create New", "type entryName Trees", "tap buttonComments",
                "tap buttonAdd", "type entryName Species", "type entryValue Oak", "tap buttonConfirm", "back", "tap ButtonCreate", "tap buttonContinue", "tap buttonSave");

            string comments = output.Substring(output.LastIndexOf("[CommentPage]"));
            Assert.Contains("label \"Species\"", comments);
            Assert.Contains("button buttonLoadPreset", comments);
            Assert.EndsWith(",Template=Trees", new ExifInterface(photo).GetAttribute(ExifInterface.TagUserComment));
        }

        [Fact]
        public void LoadedTemplateKeepsItsNumberComments()
        {
            // Trees is saved after Tagged saves Survey, so both templates are in the data folder.
            string photo = Tagged();
            PresetHelpers.SavePreset(new Preset { Name = "Trees", BackgroundColor = Color.Black, TextColor = Color.White,
                Comments = new[] { new Comment { CommentName = "Height", CommentValue = "12", CommentType = "Number" } }.ToList() }, phone.DataFolder);

            phone.Run("allow", "tap buttonPickPhoto", "allow", photo, "tap buttonContinue", "tap buttonLoadPreset", "tap Trees", "tap buttonSave");

            Assert.Contains("Height=12{Number}", new ExifInterface(photo).GetAttribute(ExifInterface.TagUserComment));
        }

        [Fact]
        public void PositionFractionsAreReadByTheirOwnDenominators()
        {
            // as another camera stores them
            string photo = Photo("camera.jpg", ExifInterface.TagGpsLatitude, "48/1,51/1,756/25", ExifInterface.TagGpsLatitudeRef, "N",
                ExifInterface.TagGpsLongitude, "2/1,17/1,40/1", ExifInterface.TagGpsLongitudeRef, "E", ExifInterface.TagGpsAltitude, "355/10",
                ExifInterface.TagGpsAltitudeRef, "0", ExifInterface.TagGpsDestBearing, "181/2", ExifInterface.TagGpsDestBearingRef, "M");

            string variables = Phone.LastPage(phone.Run("allow", "tap buttonPickPhoto", "allow", photo, "tap buttonNoPreset"));

            // Worked values: 48 + 51/60 + (756/25 = 30.24)/3600 = 48.8584, altitude 355/10 = 35.5
            // and bearing 181/2 = 90.5. Only the leading digits are checked.
            Assert.Contains("entry entryLat \"48.858", variables);
            Assert.Contains("entry entryAlt \"35.5", variables);
            Assert.Contains("entry entryBrg \"90.5", variables);
        }

        [Fact]
        public void GpsPanelWaitsShowsLiveValuesAcceptsAndCancels()
        {
            // 5a is refused by the numeric keyboard. The panel waits, then shows the fix live, and
            // Accept copies it into the entries. A second fix is dropped by Cancel, and Back then
            // asks before leaving the unsaved page.
            string output = phone.Run("allow", "tap buttonPickPhoto", "allow", phone.Jpeg("plain.jpg"), "tap buttonNoPreset",
                "type entryLat 5a", "tap buttonLocation", "gps 51.5 -0.125 35 4", "tap buttonLocAccept",
                "tap buttonLocation", "gps 1 2 3 4", "tap buttonLocCancel", "tap buttonLocation", "tap buttonBack", "Leave");

            Assert.Contains("the numeric keyboard can't type: 5a", output);
            Assert.Contains("label labelLat \"Waiting for GPS\"", output);
            Assert.Contains("label labelLat \"51.50000000\"", output);
            string accepted = output.Substring(output.IndexOf("> tap buttonLocAccept"));
            // Latitude and longitude get eight decimals, accuracy and altitude two.
            Assert.Contains("entry entryLat \"51.50000000\"", accepted);
            Assert.Contains("entry entryLng \"-0.12500000\"", accepted);
            Assert.Contains("entry entryAcc \"4.00\"", accepted);
            Assert.Contains("entry entryAlt \"35.00\"", accepted);
            // Only the output after Cancel is searched, and it still holds the accepted fix.
            Assert.Contains("entry entryLat \"51.50000000\"", output.Substring(output.IndexOf("> tap buttonLocCancel")));
            Assert.Contains("? alert: Leave without saving changes? [Leave|Stay]", output);
            Assert.StartsWith("[MainMenu]\n", Phone.LastPage(output));
        }

        [Fact]
        public void SaveWritesTheEditedDataIntoThePhoto()
        {
            string photo = Tagged();
            // #13 is the Depth entry on the comment page.
            string output = phone.Run("allow", "tap buttonPickPhoto", "allow", photo, "type entryDis 7.5", "type entryBrg 45", "type entryAlt 35.5",
                "tap buttonContinue", "type #13 3.5", "tap buttonSave");

            Assert.Contains("toast: Saved tagged.jpg.", output);
            Assert.StartsWith("[MainMenu]", Phone.LastPage(output));
            var exif = new ExifInterface(photo);
            Assert.Equal("7.5", exif.GetAttribute(ExifInterface.TagSubjectDistance));
            // Typed values are stored over 100: 45 is 4500/100 and 35.5 is 3550/100. The untouched
            // latitude stays as the photo had it.
            Assert.Equal("4500/100", exif.GetAttribute(ExifInterface.TagGpsDestBearing));
            Assert.Equal("3550/100", exif.GetAttribute(ExifInterface.TagGpsAltitude));
            Assert.Equal("10/1,30/1,0/100", exif.GetAttribute(ExifInterface.TagGpsLatitude));
            // Site keeps North, and Depth joins from the template with its new value. Accuracy and
            // Inclination keep the photo's values but now come in the other order.
            Assert.Equal("BELMETOComment::Site=North{Text},Depth=3.5{Number},Accuracy=5.00,Inclination=3.00,Template=Survey",
                exif.GetAttribute(ExifInterface.TagUserComment));
        }

        [Fact]
        public void PhotoWithoutPositionOrTemplateSavesItsComments()
        {
            string photo = phone.Jpeg("plain.jpg");
            // The added comment's entry is printed as #8, and it is changed to South before
            // saving.
            string output = phone.Run("allow", "tap buttonPickPhoto", "allow", photo, "tap buttonNoPreset", "tap buttonContinue",
                "tap buttonAdd", "type entryName Site", "type entryValue North", "tap buttonConfirm", "type #8 South", "tap buttonSave");

            Assert.Contains("toast: Saved plain.jpg.", output);
            var exif = new ExifInterface(photo);
            Assert.Null(exif.GetAttribute(ExifInterface.TagGpsLatitude));
            // With no position, Accuracy and Inclination are saved empty.
            Assert.Equal("BELMETOComment::Site=South{Text},Accuracy=,Inclination=", exif.GetAttribute(ExifInterface.TagUserComment));
        }

        [Fact]
        public void RenameAddsTheExtensionAndMovesThePhoto()
        {
            string photo = phone.Jpeg("plain.jpg");
            // Save and Rename asks for a name, and .JPG is appended to it.
            string output = phone.Run("allow", "tap buttonPickPhoto", "allow", photo, "tap buttonNoPreset", "type entryDis 2",
                "tap buttonContinue", "tap buttonSaveRename", "renamed");

            string renamed = Path.Combine(phone.Folder, "renamed.JPG");
            Assert.Contains("toast: Saved renamed.JPG.", output);
            Assert.False(File.Exists(photo));
            Assert.Equal("2", new ExifInterface(renamed).GetAttribute(ExifInterface.TagSubjectDistance));
        }
    }
}
