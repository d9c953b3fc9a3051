/*
 * Reads and writes a photo's EXIF data through Android's ExifInterface, exchanging values with the
 * shared App lists instead of return values. ReadMetadata resets App.imageVariables and
 * App.imageComments and fills them from GPS tags, subject distance and the user comment; it can
 * also set App.currentPreset. SaveMetadata writes App.imageVariables back as GPS tags and rebuilds
 * the user comment from App.fullComments. It then renames the file and asks the media scanner to
 * index it. Both report their outcome as a "Success" or "Failure" MessagingCenter message keyed
 * "ReadMetadata" or "SaveMetadata".
 */
using System;
using System.Collections.Generic;
using Android.Media;
using Android.OS;
using Android.Provider;
using PhotoManager.Droid;
using Xamarin.Forms;
using System.Linq;

[assembly: Dependency(typeof(ManipulateMetadata))]
namespace PhotoManager.Droid
{
    class ManipulateMetadata : IManipulateMetadata
    {
        public void ReadMetadata(string filename)
        {
            try
            {
                // The lists are replaced on each read so values from the previous photo never
                // carry over. If a later step throws, they keep whatever was added before the
                // exception.
                App.imageComments = new List<Comment>();
                App.imageVariables = new List<Comment>();

                var reader = new ExifInterface(filename);

                // GPS is read first, so App.imageVariables holds Latitude, Longitude, Bearing,
                // Altitude, then Distance, then Inclination and Accuracy from the comment.
                GetGpsMetadata(reader);
                GetExifMetadata(reader);

                // The message is marshalled to the UI thread so subscribers can update views
                // directly.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    Xamarin.Forms.MessagingCenter.Send("Success", "ReadMetadata");
                });
            }
            catch (Exception e)
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    Xamarin.Forms.MessagingCenter.Send("Failure", "ReadMetadata");
                });
                Console.WriteLine(e.Message);
                return;
            }
        }

        public void DeletePhoto(string filename)
        {

        }

        private void GetExifMetadata(ExifInterface reader)
        {
            var distance = reader.GetAttribute(ExifInterface.TagSubjectDistance);

            if (distance != null)
                App.imageVariables.Add(new Comment() { CommentName = "Distance", CommentValue = distance });

            var comment = reader.GetAttribute(ExifInterface.TagUserComment);

            if (comment != null)
                ParseUserComments(comment);
        }

        private void ParseUserComments(string comments)
        {
            // Comments without the marker are ignored here. Any text before the marker is not
            // parsed, but addComments keeps it when saving.
            if (!comments.Contains("BELMETOComment::"))
                return;

            var parts = comments.Split(new[] { "BELMETOComment::" }, StringSplitOptions.None);
            // Only the text after the first marker is parsed. It is split on commas, so a value
            // containing a comma is cut into separate items.
            var array = parts[1].Split(new[] { ',' });

            foreach (string item in array)
            {
                try
                {
                    var pair = item.Split(new[] { '=' });

                    // Items that do not split into exactly one name and one value are skipped, for
                    // example "Note" or "a=b=c". The {Text} or {Number} suffix is stripped and
                    // kept as CommentType. For example,
                    // "Note=tree{Text},Height=3{Number},Inclination=12.50" adds Note "tree" (Text)
                    // and Height "3" (Number) to imageComments, and Inclination "12.50" (Text) to
                    // imageVariables. A Template item sets App.currentPreset instead.
                    if (pair.Count() == 2)
                    {
                        if (pair[1].Contains("{Text}"))
                        {
                            if (pair[0] == "Inclination" || pair[0] == "Accuracy")
                                App.imageVariables.Add(new Comment() { CommentName = pair[0], CommentValue = pair[1].Replace("{Text}", ""), CommentType = "Text" });
                            else if (pair[0] == "Template")
                                App.currentPreset = pair[1].Replace("{Text}", "");
                            else
                                App.imageComments.Add(new Comment() { CommentName = pair[0], CommentValue = pair[1].Replace("{Text}", ""), CommentType = "Text" });
                        }
                        else if (pair[1].Contains("{Number}"))
                        {
                            if (pair[0] == "Inclination" || pair[0] == "Accuracy")
                                App.imageVariables.Add(new Comment() { CommentName = pair[0], CommentValue = pair[1].Replace("{Number}", ""), CommentType = "Number" });
                            else if (pair[0] == "Template")
                                App.currentPreset = pair[1].Replace("{Number}", "");
                            else
                                App.imageComments.Add(new Comment() { CommentName = pair[0], CommentValue = pair[1].Replace("{Number}", ""), CommentType = "Number" });
                        }
                        else
                        {
                            if (pair[0] == "Inclination" || pair[0] == "Accuracy")
                                App.imageVariables.Add(new Comment() { CommentName = pair[0], CommentValue = pair[1], CommentType = "Text" });
                            else if (pair[0] == "Template")
                                App.currentPreset = pair[1];
                            else
                                App.imageComments.Add(new Comment() { CommentName = pair[0], CommentValue = pair[1], CommentType = "Text" });
                        }

                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
        }

        private void GetGpsMetadata(ExifInterface reader)
        {
            var brg = reader.GetAttribute(ExifInterface.TagGpsDestBearing);
            var brgRef = reader.GetAttribute(ExifInterface.TagGpsDestBearingRef);

            var lat = reader.GetAttribute(ExifInterface.TagGpsLatitude);
            var latRef = reader.GetAttribute(ExifInterface.TagGpsLatitudeRef);

            var lng = reader.GetAttribute(ExifInterface.TagGpsLongitude);
            var lngRef = reader.GetAttribute(ExifInterface.TagGpsLongitudeRef);

            var alt = reader.GetAttribute(ExifInterface.TagGpsAltitude);
            var altRef = reader.GetAttribute(ExifInterface.TagGpsAltitudeRef);


            // Latitude and longitude are added only when all four tags exist, so a photo with a
            // partial position contributes neither.
            if (lat != null && lng != null && latRef != null && lngRef != null)
            {
                App.imageVariables.Add(new Comment() { CommentName = "Latitude", CommentValue = tagToLatLngAlt(lat, latRef) });
                App.imageVariables.Add(new Comment() { CommentName = "Longitude", CommentValue = tagToLatLngAlt(lng, lngRef) });
            }

            // The bearing ref must be present, but only the numeric bearing is kept.
            if (brg != null && brgRef != null)
            {
                App.imageVariables.Add(new Comment() { CommentName = "Bearing", CommentValue = parseBrg(brg) });
            }

            if (alt != null && altRef != null)
            {
                // Ref "1" marks below sea level, so the value is negated. For example, "12346/100"
                // with ref "1" gives "-123.46".
                if (altRef == "1")
                {
                    App.imageVariables.Add(new Comment() { CommentName = "Altitude", CommentValue = "-" + tagToAlt(alt) });
                }
                else
                {
                    App.imageVariables.Add(new Comment() { CommentName = "Altitude", CommentValue = tagToAlt(alt) });
                }
            }

        }

        private string tagToLatLngAlt(string tag, string refTag)
        {
            // S and W give negative decimal degrees, and N and E positive. For example,
            // "12/1,45/1,0/100" with "S" becomes "-12.75". An unknown ref yields "", which
            // AddGpsMetadata later skips because it does not parse as a number.
            switch (refTag)
            {
                case "0": // Above sea level
                    return tag;
                case "1": // Below sea level
                    return "-" + tag;
                case "S":
                    return "-" + parseLatLngDD(tag);
                case "W":
                    return "-" + parseLatLngDD(tag);
                case "N":
                    return parseLatLngDD(tag);
                case "E":
                    return parseLatLngDD(tag);
                default:
                    return "";
            }
        }

        private string parseLatLngDD(string tag)
        {
            // Expects three comma-separated rationals; fewer parts throw, and ReadMetadata's catch
            // turns that into a "Failure" message.
            var array = tag.Split(new[] { ',' });
            // divide each part by its own denominator
            double degrees = rationalToDouble(array[0]);
            double minutes = rationalToDouble(array[1]);
            double seconds = rationalToDouble(array[2]);
            // convert to base 10
            double DD = degrees + (minutes / 60.00) + (seconds / 3600.00);
            // ToString uses the current culture, which is the same culture double.TryParse uses in
            // AddGpsMetadata when the value is written back.
            return DD.ToString();
        }

        private string parseBrg(string brg)
        {
            return rationalToDouble(brg).ToString();

        }

        public void SaveMetadata(string filename)
        {
            try
            {
                // update image with changed data
                var exif = new ExifInterface(filename);

                // GPS tags and the comment are set on the in-memory ExifInterface first; nothing
                // reaches the file until SaveAttributes runs.
                AddGpsMetadata(exif);
                addComments(exif);

                exif.SaveAttributes();
                // When the name changed, App.imageName is moved to App.newImageName. Both paths
                // are then scanned so the media index drops the old entry and picks up the new
                // one.
                if (filename != App.newImageName)
                {
                    System.IO.File.Move(App.imageName, App.newImageName);
                    if (System.IO.File.Exists(App.imageName))
                        System.IO.File.Delete(App.imageName);

                    MediaScannerConnection.ScanFile(Android.App.Application.Context, new[] { filename }, null, null);
                    MediaScannerConnection.ScanFile(Android.App.Application.Context, new[] { App.newImageName }, null, null);
                }
                else
                {
                    MediaScannerConnection.ScanFile(Android.App.Application.Context, new[] { filename }, null, null);
                }

                // Unlike ReadMetadata, these messages are sent on the calling thread.
                Xamarin.Forms.MessagingCenter.Send("Success", "SaveMetadata");
            }
            catch (Exception e)
            {
                Xamarin.Forms.MessagingCenter.Send("Failure", "SaveMetadata");
                Console.WriteLine(e.Message);
            }
        }

        private void AddGpsMetadata(ExifInterface exif)
        {
            foreach (Comment item in App.imageVariables)
            {
                // Entries whose value does not parse as a number are skipped, such as an empty
                // latitude from an unknown ref. Inclination and Accuracy do parse, but fall
                // through to the default case because they are stored in the comment instead.
                if (!double.TryParse(item.CommentValue, out _))
                    continue;
                switch (item.CommentName)
                {
                    case "Latitude":
                        // The hemisphere comes from a minus sign in the text, because latLngToTag
                        // stores only the absolute value.
                        if (item.CommentValue.Contains('-'))
                            exif.SetAttribute(ExifInterface.TagGpsLatitudeRef, "S");
                        else
                            exif.SetAttribute(ExifInterface.TagGpsLatitudeRef, "N");
                        exif.SetAttribute(ExifInterface.TagGpsLatitude, latLngToTag(item.CommentValue));
                        break;
                    case "Longitude":
                        if (item.CommentValue.Contains('-'))
                            exif.SetAttribute(ExifInterface.TagGpsLongitudeRef, "W");
                        else
                            exif.SetAttribute(ExifInterface.TagGpsLongitudeRef, "E");
                        exif.SetAttribute(ExifInterface.TagGpsLongitude, latLngToTag(item.CommentValue));
                        break;
                    case "Bearing":
                        // An existing bearing ref is left as it is; "M" is written only when the
                        // photo had none.
                        if (exif.GetAttribute(ExifInterface.TagGpsDestBearingRef) == null)
                            exif.SetAttribute(ExifInterface.TagGpsDestBearingRef, "M");
                        exif.SetAttribute(ExifInterface.TagGpsDestBearing, brgToTag(item.CommentValue));
                        break;
                    case "Distance":
                        // The distance string is written back unchanged, in the same format it was
                        // read.
                        exif.SetAttribute(ExifInterface.TagSubjectDistance, item.CommentValue);
                        break;
                    case "Altitude":
                        if (item.CommentValue != null)
                        {
                            if (item.CommentValue.Contains("-"))
                                exif.SetAttribute(ExifInterface.TagGpsAltitudeRef, "1");
                            else
                                exif.SetAttribute(ExifInterface.TagGpsAltitudeRef, "0");
                            exif.SetAttribute(ExifInterface.TagGpsAltitude, altToTag(item.CommentValue));
                        }
                        break;
                    default:
                        break;
                }

            }
        }

        private void AddExifMetadata(ExifInterface exif)
        {

        }

        private void addComments(ExifInterface exif)
        {
            // Any user text before the marker is preserved. Only the marker section is rebuilt, so
            // saving twice does not duplicate it.
            var photoComment = exif.GetAttribute(ExifInterface.TagUserComment);
            if (photoComment != null)
            {
                if (photoComment.Contains("BELMETOComment::"))
                {
                    var parts = photoComment.Split(new[] { "BELMETOComment::" }, StringSplitOptions.None);
                    photoComment = parts[0];
                }
            }
            else
            {
                photoComment = "";
            }

            string temp = "";
            if (App.fullComments != null)
            {
                if (App.fullComments.Count > 0)
                {
                    // With form fields present, each is written as name=value{Type}. Accuracy and
                    // Inclination are then appended without a type suffix, so ParseUserComments
                    // reads them back as Text. For example, Note=tree (Text) plus Accuracy 5.00
                    // gives "BELMETOComment::Note=tree{Text},Accuracy=5.00".
                    temp += "BELMETOComment::";

                    for (int i = 0; i < App.fullComments.Count; i++)
                    {
                        if (App.fullComments[i].CommentType != null)
                            temp += App.fullComments[i].FieldName + "=" + App.fullComments[i].FieldValue + "{" + App.fullComments[i].CommentType + "}";
                        else
                            temp += App.fullComments[i].FieldName + "=" + App.fullComments[i].FieldValue;

                        if (i + 1 < App.fullComments.Count)
                            temp += ",";
                    }

                    if (App.imageVariables != null)
                    {
                        for (int i = 0; i < App.imageVariables.Count; i++)
                        {
                            if (App.imageVariables[i].CommentName == "Accuracy" || App.imageVariables[i].CommentName == "Inclination")
                            {
                                temp += "," + App.imageVariables[i].CommentName + "=" + App.imageVariables[i].CommentValue;
                            }
                        }
                    }
                }
                else
                {
                    if (App.imageVariables != null)
                    {
                        // j counts Accuracy and Inclination entries already written. The marker
                        // goes before the first one, and a comma is added only while another such
                        // entry remains. Two entries give
                        // "BELMETOComment::Accuracy=5.00,Inclination=12.50"; none leaves temp
                        // empty.
                        int j = 0;
                        for (int i = 0; i < App.imageVariables.Count; i++)
                        {
                            if (App.imageVariables[i].CommentName == "Accuracy" || App.imageVariables[i].CommentName == "Inclination")
                            {
                                if (j == 0)
                                    temp += "BELMETOComment::";

                                j++;
                                temp += App.imageVariables[i].CommentName + "=" + App.imageVariables[i].CommentValue;

                                if (j < 2 && App.imageVariables.Count(v => v.CommentName == "Accuracy" || v.CommentName == "Inclination") > j)
                                    temp += ",";
                            }
                        }
                    }
                }
            }
            else
            {
                if (App.imageVariables != null)
                {
                    int j = 0;
                    for (int i = 0; i < App.imageVariables.Count; i++)
                    {
                        if (App.imageVariables[i].CommentName == "Accuracy" || App.imageVariables[i].CommentName == "Inclination")
                        {
                            if (j == 0)
                                temp += "BELMETOComment::";

                            j++;
                            temp += App.imageVariables[i].CommentName + "=" + App.imageVariables[i].CommentValue;

                            if (j < 2 && App.imageVariables.Count(v => v.CommentName == "Accuracy" || v.CommentName == "Inclination") > j)
                                temp += ",";
                        }
                    }
                }
            }

            // The template is appended only when a marker section exists, so a photo with no
            // fields and no variables gets no Template entry.
            if (temp.Contains("BELMETOComment::") && App.currentPreset != null)
            {
                temp += ",Template=" + App.currentPreset;
            }

            exif.SetAttribute(ExifInterface.TagUserComment, photoComment + temp);
        }

        private string latLngToTag(string value)
        {
            var coordinate = 0.0;
            double.TryParse(value, out coordinate);
            // Same degrees/minutes/hundredths-of-seconds layout as GeoTagging.ConvertLat. For
            // example, "-12.75" becomes "12/1,45/1,0/100", with the sign already moved into the
            // ref tag.
            var decimalDegrees = Math.Abs(coordinate);
            var degrees = Math.Floor(decimalDegrees);
            var minutes = (decimalDegrees - degrees) * 60;
            var wholeMinutes = Math.Floor(minutes);
            var seconds = (minutes - wholeMinutes) * 60;

            return $"{degrees}/1,{wholeMinutes}/1,{Math.Floor(seconds * 100)}/100";
        }

        private string altToTag(string value)
        {
            var altitude = 0.0;
            double.TryParse(value, out altitude);

            // For example, "-123.456" becomes "12346/100", with the sign held in the altitude ref.
            return $"{Math.Round(Math.Abs(altitude) * 100)}/100";
        }

        private string tagToAlt(string tag)
        {
            // For example, "12346/100" gives 123.46.
            return rationalToDouble(tag).ToString();
        }

        // "num/den" as a number
        private double rationalToDouble(string tag)
        {
            // A tag without "/" throws when reading array[1]. A denominator that fails to parse is
            // 0, and dividing by it yields an infinite or NaN double rather than an exception.
            var array = tag.Split(new[] { '/' });
            double num, den;
            double.TryParse(array[0], out num);
            double.TryParse(array[1], out den);
            return num / den;
        }

        private string brgToTag(string brg)
        {
            var bearing = 0.0;
            double.TryParse(brg, out bearing);

            // Rounds to hundredths, so "90.567" becomes "9057/100".
            bearing = Math.Round(bearing * 100);

            return $"{bearing}/100";
        }
    }
}
