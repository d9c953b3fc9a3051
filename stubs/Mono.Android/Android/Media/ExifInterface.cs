// Stand-in for Android.Media.ExifInterface: reads and writes the JPEG's EXIF through SixLabors.ImageSharp, in Android's string forms.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.Metadata.Profiles.Exif;

namespace Android.Media
{
    public class ExifInterface
    {
        public const string TagGpsLatitude = "GPSLatitude";
        public const string TagGpsLatitudeRef = "GPSLatitudeRef";
        public const string TagGpsLongitude = "GPSLongitude";
        public const string TagGpsLongitudeRef = "GPSLongitudeRef";
        public const string TagGpsAltitude = "GPSAltitude";
        public const string TagGpsAltitudeRef = "GPSAltitudeRef";
        public const string TagGpsDestBearing = "GPSDestBearing";
        public const string TagGpsDestBearingRef = "GPSDestBearingRef";
        public const string TagSubjectDistance = "SubjectDistance";
        public const string TagUserComment = "UserComment";

        private readonly string filename;
        private readonly ExifProfile profile;

        public ExifInterface(string filename)
        {
            this.filename = filename ?? throw new ArgumentNullException(nameof(filename));
            IImageInfo info;
            try
            {
                info = Image.Identify(filename);
            }
            catch (Exception e) when (e is ImageFormatException || e is NotSupportedException)
            {
                throw new IOException("Not a readable image: " + filename, e);
            }
            if (info == null)
            {
                throw new IOException("Not a readable image: " + filename);
            }
            profile = info.Metadata.ExifProfile ?? new ExifProfile();
        }

        public string GetAttribute(string tag)
        {
            switch (tag)
            {
                case TagGpsLatitude: return FormatRationals(profile.GetValue(ExifTag.GPSLatitude)?.Value);
                case TagGpsLongitude: return FormatRationals(profile.GetValue(ExifTag.GPSLongitude)?.Value);
                case TagGpsLatitudeRef: return profile.GetValue(ExifTag.GPSLatitudeRef)?.Value;
                case TagGpsLongitudeRef: return profile.GetValue(ExifTag.GPSLongitudeRef)?.Value;
                case TagGpsDestBearingRef: return profile.GetValue(ExifTag.GPSDestBearingRef)?.Value;
                case TagGpsAltitude: return FormatRational(profile.GetValue(ExifTag.GPSAltitude));
                case TagGpsDestBearing: return FormatRational(profile.GetValue(ExifTag.GPSDestBearing));
                case TagSubjectDistance:
                    // Read as the decimal the Variables page shows and takes back, as Android reads this tag.
                    IExifValue<Rational> distance = profile.GetValue(ExifTag.SubjectDistance);
                    return distance == null ? null : (distance.Value.Numerator / (double)distance.Value.Denominator).ToString(CultureInfo.InvariantCulture);
                case TagGpsAltitudeRef:
                    var altitudeRef = profile.GetValue(ExifTag.GPSAltitudeRef);
                    return altitudeRef == null ? null : altitudeRef.Value.ToString(CultureInfo.InvariantCulture);
                case TagUserComment:
                    var comment = profile.GetValue(ExifTag.UserComment);
                    return comment == null ? null : comment.Value.Text?.TrimEnd('\0');
                default: return null;
            }
        }

        // A null value removes the tag; a value that cannot be parsed for a rational or byte tag is ignored, as Android does.
        public void SetAttribute(string tag, string value)
        {
            switch (tag)
            {
                case TagGpsLatitude: SetRationals(ExifTag.GPSLatitude, value); break;
                case TagGpsLongitude: SetRationals(ExifTag.GPSLongitude, value); break;
                case TagGpsLatitudeRef: SetString(ExifTag.GPSLatitudeRef, value); break;
                case TagGpsLongitudeRef: SetString(ExifTag.GPSLongitudeRef, value); break;
                case TagGpsDestBearingRef: SetString(ExifTag.GPSDestBearingRef, value); break;
                case TagGpsAltitude: SetRational(ExifTag.GPSAltitude, value); break;
                case TagGpsDestBearing: SetRational(ExifTag.GPSDestBearing, value); break;
                case TagSubjectDistance: SetRational(ExifTag.SubjectDistance, value); break;
                case TagGpsAltitudeRef:
                    if (value == null)
                    {
                        profile.RemoveValue(ExifTag.GPSAltitudeRef);
                    }
                    else if (byte.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out byte b))
                    {
                        profile.SetValue(ExifTag.GPSAltitudeRef, b);
                    }
                    break;
                case TagUserComment:
                    if (value == null)
                    {
                        profile.RemoveValue(ExifTag.UserComment);
                    }
                    else
                    {
                        // ASCII when it fits, so other readers see plain text; Unicode otherwise.
                        var code = value.All(c => c < 128) ? EncodedString.CharacterCode.ASCII : EncodedString.CharacterCode.Unicode;
                        profile.SetValue(ExifTag.UserComment, new EncodedString(code, value));
                    }
                    break;
            }
        }

        public void SaveAttributes()
        {
            try
            {
                using (var image = Image.Load(filename, out IImageFormat format))
                {
                    if (!(format is JpegFormat))
                    {
                        throw new IOException("ExifInterface can only save JPEG files: " + filename);
                    }
                    image.Metadata.ExifProfile = profile;
                    image.Save(filename, new JpegEncoder());
                }
            }
            catch (Exception e) when (e is ImageFormatException || e is NotSupportedException)
            {
                throw new IOException("Cannot save EXIF to " + filename, e);
            }
        }

        private void SetString(ExifTag<string> tag, string value)
        {
            if (value == null)
            {
                profile.RemoveValue(tag);
            }
            else
            {
                profile.SetValue(tag, value);
            }
        }

        private void SetRational(ExifTag<Rational> tag, string value)
        {
            if (value == null)
            {
                profile.RemoveValue(tag);
            }
            else if (TryParseRational(value, out Rational r))
            {
                profile.SetValue(tag, r);
            }
        }

        private void SetRationals(ExifTag<Rational[]> tag, string value)
        {
            if (value == null)
            {
                profile.RemoveValue(tag);
                return;
            }
            var parts = value.Split(',');
            var rationals = new Rational[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                if (!TryParseRational(parts[i], out rationals[i]))
                {
                    return;
                }
            }
            if (rationals.Length == 3)
            {
                profile.SetValue(tag, rationals);
            }
        }

        // "num/den" (the numerator truncated to an integer, as Android parses a long) or a plain decimal such as "12.34".
        private static bool TryParseRational(string text, out Rational result)
        {
            result = default;
            var parts = text.Trim().Split('/');
            if (parts.Length == 2)
            {
                if (!double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double num)
                    || !uint.TryParse(parts[1].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out uint den)
                    || num < 0 || num > uint.MaxValue)
                {
                    return false;
                }
                result = new Rational((uint)Math.Truncate(num), den, false);
                return true;
            }
            if (parts.Length != 1 || !decimal.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out decimal value) || value < 0)
            {
                return false;
            }
            uint denominator = 1;
            while (value != decimal.Truncate(value) && denominator < 1000000)
            {
                value *= 10;
                denominator *= 10;
            }
            if (value > uint.MaxValue)
            {
                return false;
            }
            result = new Rational((uint)decimal.Truncate(value), denominator, false);
            return true;
        }

        private static string FormatRational(IExifValue<Rational> value)
        {
            return value == null ? null : FormatRational(value.Value);
        }

        private static string FormatRational(Rational r)
        {
            return r.Numerator.ToString(CultureInfo.InvariantCulture) + "/" + r.Denominator.ToString(CultureInfo.InvariantCulture);
        }

        private static string FormatRationals(Rational[] values)
        {
            return values == null ? null : string.Join(",", values.Select(FormatRational));
        }
    }
}
