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
                App.imageComments = new List<Comment>();
                App.imageVariables = new List<Comment>();

                var reader = new ExifInterface(filename);

                GetGpsMetadata(reader);
                GetExifMetadata(reader);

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
            if (!comments.Contains("BELMETOComment::"))
                return;

            var temp1 = comments.Split(new[] { "BELMETOComment::" }, StringSplitOptions.None);
            var array = temp1[1].Split(new[] { ',' });

            foreach (string item in array)
            {
                try
                {
                    var temp = item.Split(new[] { '=' });

                    if (temp.Count() == 2)
                    {
                        if (temp[1].Contains("{Text}"))
                        {
                            if (temp[0] == "Inclination" || temp[0] == "Accuracy")
                                App.imageVariables.Add(new Comment() { CommentName = temp[0], CommentValue = temp[1].Replace("{Text}", ""), CommentType = "Text" });
                            else if (temp[0] == "Template")
                                App.currentPreset = temp[1].Replace("{Text}", "");
                            else
                                App.imageComments.Add(new Comment() { CommentName = temp[0], CommentValue = temp[1].Replace("{Text}", ""), CommentType = "Text" });
                        }
                        else if (temp[1].Contains("{Number}"))
                        {
                            if (temp[0] == "Inclination" || temp[0] == "Accuracy")
                                App.imageVariables.Add(new Comment() { CommentName = temp[0], CommentValue = temp[1].Replace("{Number}", ""), CommentType = "Number" });
                            else if (temp[0] == "Template")
                                App.currentPreset = temp[1].Replace("{Number}", "");
                            else
                                App.imageComments.Add(new Comment() { CommentName = temp[0], CommentValue = temp[1].Replace("{Number}", ""), CommentType = "Number" });
                        }
                        else
                        {
                            if (temp[0] == "Inclination" || temp[0] == "Accuracy")
                                App.imageVariables.Add(new Comment() { CommentName = temp[0], CommentValue = temp[1], CommentType = "Text" });
                            else if (temp[0] == "Template")
                                App.currentPreset = temp[1];
                            else
                                App.imageComments.Add(new Comment() { CommentName = temp[0], CommentValue = temp[1], CommentType = "Text" });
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


            if (lat != null && lng != null && latRef != null && lngRef != null)
            {
                App.imageVariables.Add(new Comment() { CommentName = "Latitude", CommentValue = tagToLatLngAlt(lat, latRef) });
                App.imageVariables.Add(new Comment() { CommentName = "Longitude", CommentValue = tagToLatLngAlt(lng, lngRef) });
            }

            if (brg != null && brgRef != null)
            {
                App.imageVariables.Add(new Comment() { CommentName = "Bearing", CommentValue = parseBrg(brg) });
            }

            if (alt != null && altRef != null)
            {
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
            var array = tag.Split(new[] { ',' });
            // divide each part by its own denominator
            double dNum1 = rationalToDouble(array[0]);
            double dNum2 = rationalToDouble(array[1]);
            double dNum3 = rationalToDouble(array[2]);
            // convert to base 10
            double DD = dNum1 + (dNum2 / 60.00) + (dNum3 / 3600.00);
            return DD.ToString();
        }

        private string parseBrg(string brg)
        {
            var number1 = rationalToDouble(brg).ToString();

            return number1;

        }

        public void SaveMetadata(string filename)
        {
            try
            {
                // update image with changed data
                var exif = new ExifInterface(filename);

                AddGpsMetadata(exif);
                addComments(exif);

                exif.SaveAttributes();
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

                Xamarin.Forms.MessagingCenter.Send("Success", "SaveMetadata");
            }
            catch (Exception e)
            {
                Xamarin.Forms.MessagingCenter.Send("Failure", "SaveMetadata");
                Console.WriteLine(e.Message);
            }
        }

        private void AddGpsMetadata(ExifInterface reader)
        {
            foreach (Comment item in App.imageVariables)
            {
                if (!double.TryParse(item.CommentValue, out _))
                    continue;
                switch (item.CommentName)
                {
                    case "Latitude":
                        if (item.CommentValue.Contains('-'))
                            reader.SetAttribute(ExifInterface.TagGpsLatitudeRef, "S");
                        else
                            reader.SetAttribute(ExifInterface.TagGpsLatitudeRef, "N");
                        reader.SetAttribute(ExifInterface.TagGpsLatitude, latLngToTag(item.CommentValue));
                        break;
                    case "Longitude":
                        if (item.CommentValue.Contains('-'))
                            reader.SetAttribute(ExifInterface.TagGpsLongitudeRef, "W");
                        else
                            reader.SetAttribute(ExifInterface.TagGpsLongitudeRef, "E");
                        reader.SetAttribute(ExifInterface.TagGpsLongitude, latLngToTag(item.CommentValue));
                        break;
                    case "Bearing":
                        if (reader.GetAttribute(ExifInterface.TagGpsDestBearingRef) == null)
                            reader.SetAttribute(ExifInterface.TagGpsDestBearingRef, "M");
                        reader.SetAttribute(ExifInterface.TagGpsDestBearing, brgToTag(item.CommentValue));
                        break;
                    case "Distance":
                        reader.SetAttribute(ExifInterface.TagSubjectDistance, item.CommentValue);
                        break;
                    case "Altitude":
                        if (item.CommentValue != null)
                        {
                            if (item.CommentValue.Contains("-"))
                                reader.SetAttribute(ExifInterface.TagGpsAltitudeRef, "1");
                            else
                                reader.SetAttribute(ExifInterface.TagGpsAltitudeRef, "0");
                            reader.SetAttribute(ExifInterface.TagGpsAltitude, altToTag(item.CommentValue));
                        }
                        break;
                    default:
                        break;
                }

            }
        }

        private void AddExifMetadata(ExifInterface reader)
        {

        }

        private void addComments(ExifInterface reader)
        {
            var tempPhoto = reader.GetAttribute(ExifInterface.TagUserComment);
            if (tempPhoto != null)
            {
                if (tempPhoto.Contains("BELMETOComment::"))
                {
                    var temp1 = tempPhoto.Split(new[] { "BELMETOComment::" }, StringSplitOptions.None);
                    tempPhoto = temp1[0];
                }
            }
            else
            {
                tempPhoto = "";
            }

            string temp = "";
            if (App.fullComments != null)
            {
                if (App.fullComments.Count > 0)
                {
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

            if (temp.Contains("BELMETOComment::") && App.currentPreset != null)
            {
                temp += ",Template=" + App.currentPreset;
            }

            reader.SetAttribute(ExifInterface.TagUserComment, tempPhoto + temp);
        }

        private string latLngToTag(string value)
        {
            var dNum1 = 0.0;
            double.TryParse(value, out dNum1);
            var num1 = Math.Abs(dNum1);
            var floor = Math.Floor(num1);
            var temp2 = (num1 - floor) * 60;
            var floor2 = Math.Floor(temp2);
            var temp3 = (temp2 - floor2) * 60;

            return $"{floor}/1,{floor2}/1,{Math.Floor(temp3 * 100)}/100";
        }

        private string altToTag(string value)
        {
            var dNum1 = 0.0;
            double.TryParse(value, out dNum1);

            return $"{Math.Round(Math.Abs(dNum1) * 100)}/100";
        }

        private string tagToAlt(string tag)
        {
            return rationalToDouble(tag).ToString();
        }

        // "num/den" as a number
        private double rationalToDouble(string tag)
        {
            var array = tag.Split(new[] { '/' });
            double num, den;
            double.TryParse(array[0], out num);
            double.TryParse(array[1], out den);
            return num / den;
        }

        private string brgToTag(string brg)
        {
            var temp = "";
            var dNum1 = 0.0;
            double.TryParse(brg, out dNum1);

            dNum1 = Math.Round(dNum1 * 100);

            temp = $"{dNum1}/100";
            return temp;
        }
    }
}
