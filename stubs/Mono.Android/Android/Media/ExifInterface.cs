// Stand-in for Android.Media.ExifInterface: reads the JPEG's EXIF through SixLabors.ImageSharp, in Android's string forms, and writes the EXIF block in place, leaving the image's bytes as they were.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using SixLabors.ImageSharp;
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

        // An APP1 segment's marker, length and "Exif\0\0" come before its TIFF data.
        private const int ExifHeaderEnd = 10;
        private static readonly byte[] ExifId = { (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0 };

        private readonly string filename;
        private readonly ExifProfile profile;

        // Throws only when the file cannot be opened; a file that is not a JPEG, or has no EXIF, loads no tags.
        public ExifInterface(string filename)
        {
            this.filename = filename ?? throw new ArgumentNullException(nameof(filename));
            byte[] data;
            try
            {
                data = File.ReadAllBytes(filename);
            }
            catch (UnauthorizedAccessException e)
            {
                throw new FileNotFoundException(e.Message, filename, e);
            }
            // Only JPEG files are read here. Android's ExifInterface also reads EXIF from other
            // formats, such as DNG and other raw camera files.
            var segments = ExifSegments(data, out _);
            profile = segments == null || segments.Count == 0
                ? new ExifProfile()
                : new ExifProfile(data.Skip(segments[0].Start + ExifHeaderEnd).Take(segments[0].End - segments[0].Start - ExifHeaderEnd).ToArray());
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
                // Only the ten tags above are read here. Android returns values for every EXIF tag
                // it knows.
                default: return null;
            }
        }

        // A null value removes the tag; a value that cannot be parsed for a rational or byte tag is ignored, as Android does.
        public void SetAttribute(string tag, string value)
        {
            // Tags outside the ten above are ignored here, while Android stores any tag it knows.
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

        // Replaces the JPEG's EXIF segment with the current tags without decoding the image: every other byte stays as it was.
        public void SaveAttributes()
        {
            try
            {
                byte[] data = File.ReadAllBytes(filename);
                var segments = ExifSegments(data, out int insertAt) ?? throw new IOException("Not a JPEG: " + filename);
                // ImageSharp writes values in the order it holds them but reads short ones back first: write what a re-read
                // holds, so that saving the file again gives the same bytes.
                var reread = new ExifProfile(profile.ToByteArray());
                byte[] tiff = reread.Values.Count == 0 ? null : reread.ToByteArray();
                using (var output = new MemoryStream(data.Length + (tiff?.Length ?? 0) + ExifHeaderEnd))
                {
                    output.Write(data, 0, insertAt);
                    if (tiff != null)
                    {
                        int length = 2 + ExifId.Length + tiff.Length;
                        if (length > ushort.MaxValue)
                        {
                            throw new IOException("EXIF data too large to save: " + filename);
                        }
                        output.Write(new byte[] { 0xFF, 0xE1, (byte)(length >> 8), (byte)length }, 0, 4);
                        output.Write(ExifId, 0, ExifId.Length);
                        output.Write(tiff, 0, tiff.Length);
                    }
                    int pos = insertAt;
                    foreach (var (start, end) in segments)
                    {
                        output.Write(data, pos, start - pos);
                        pos = end;
                    }
                    output.Write(data, pos, data.Length - pos);
                    File.WriteAllBytes(filename, output.ToArray());
                }
            }
            catch (UnauthorizedAccessException e)
            {
                throw new IOException("Cannot save EXIF to " + filename, e);
            }
        }

        // Walks the marker segments before the image data (SOS) and returns the [Start, End) byte ranges of the APP1 "Exif\0\0"
        // ones, or null when the bytes do not start with SOI. A new EXIF segment goes after SOI and a leading APP0 (JFIF).
        private static List<(int Start, int End)> ExifSegments(byte[] data, out int insertAt)
        {
            insertAt = 2;
            if (data.Length < 2 || data[0] != 0xFF || data[1] != 0xD8)
            {
                return null;
            }
            var found = new List<(int Start, int End)>();
            int pos = 2;
            while (pos + 4 <= data.Length && data[pos] == 0xFF && data[pos + 1] != 0xDA && data[pos + 1] != 0xD9)
            {
                if (data[pos + 1] == 0xFF)
                {
                    pos++; // a fill byte before the marker
                    continue;
                }
                int end = pos + 2 + (data[pos + 2] << 8 | data[pos + 3]);
                if (end < pos + 4 || end > data.Length)
                {
                    break;
                }
                if (data[pos + 1] == 0xE0 && pos == 2)
                {
                    insertAt = end;
                }
                else if (data[pos + 1] == 0xE1 && end - pos >= ExifHeaderEnd && data.Skip(pos + 4).Take(ExifId.Length).SequenceEqual(ExifId))
                {
                    found.Add((pos, end));
                }
                pos = end;
            }
            return found;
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
