/*
 * Converts presets, each a name, background and text colors and a list of comments, to and from
 * XML files rooted at BELMETOTemplate. LoadPreset parses one file, and LoadAllPresets runs it over
 * every .xml file in a directory and drops any that fail. SavePreset builds the tree, deletes any
 * existing file of the same name, then writes through FileOperation.stringToStream. Colors are
 * stored as #RRGGBB text, with Xamarin's 0–1 components scaled by HexFromXamarinRGB. Comment types
 * are narrowed to Text or Number on load.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.IO;
using System.Linq;
using Xamarin.Forms;

namespace PhotoManager.Services
{
    public static class PresetHelpers
    {
        /// <summary>
        /// Returns null both when the file is missing and when parsing fails, so callers cannot
        /// tell the two cases apart.
        /// </summary>
        public static Preset LoadPreset(string filename)
        {
            if(!File.Exists(filename))
            {
                return null;
            }
            try
            {
                Preset preset = new Preset();
                XDocument loaded_preset = XDocument.Load(filename);
                // A missing element makes Element return null and .Value throw, which the catch
                // below turns into a null result.
                preset.Name = loaded_preset.Element("BELMETOTemplate").Element("TemplateName").Value;
                preset.BackgroundColor = Color.FromHex(loaded_preset.Element("BELMETOTemplate").Element("TemplateBackgroundColor").Value);
                preset.TextColor = Color.FromHex(loaded_preset.Element("BELMETOTemplate").Element("TemplateTextColor").Value);

                List<Comment> comments = new List<Comment>();
                // Descendants searches the whole tree, so Comment elements nested under
                // TemplateFields, as SavePreset writes them, are found.
                foreach(var _comment in loaded_preset.Descendants("Comment"))
                {
                    Comment comment = new Comment();
                    comment.CommentName = _comment.Element("Name").Value;
                    comment.CommentValue = _comment.Element("Value").Value;
                    // Type is optional. An absent Type, or any value other than Text or Number,
                    // becomes Text, so Date loads as Text.
                    if(_comment.Elements("Type").Any())
                    {
                        string temp = _comment.Element("Type").Value;
                        if (temp != "Text" && temp != "Number")
                        {
                            comment.CommentType = "Text";
                        }
                        else
                        {
                            comment.CommentType = temp;
                        }
                    }
                    else
                    {
                        comment.CommentType = "Text";
                    }
                    comments.Add(comment);
                }
                preset.Comments = comments;
                return preset;
            }
            catch(Exception e)
            {
                System.Console.WriteLine(e.Message);
                return null;
            }
        }
        /// <summary>
        /// Writes directory/Name.xml and returns false instead of throwing on failure. Comments
        /// with a null type are set to Text on the preset object itself.
        /// </summary>
        public static bool SavePreset(Preset preset, string directory)
        {
            try
            {
                XDocument xmlTree = new XDocument();
                xmlTree.Add(new XElement("BELMETOTemplate"));
                xmlTree.Element("BELMETOTemplate").Add(new XElement("TemplateName", preset.Name));
                // Color components are 0–1 doubles, scaled to 0–255 inside HexFromXamarinRGB.
                xmlTree.Element("BELMETOTemplate").Add(new XElement("TemplateBackgroundColor", HexFromXamarinRGB(preset.BackgroundColor.R, preset.BackgroundColor.G, preset.BackgroundColor.B)));
                xmlTree.Element("BELMETOTemplate").Add(new XElement("TemplateTextColor", HexFromXamarinRGB(preset.TextColor.R, preset.TextColor.G, preset.TextColor.B)));
                xmlTree.Element("BELMETOTemplate").Add(new XElement("TemplateFields"));

                foreach(Comment comment in preset.Comments)
                {
                    if(comment.CommentType == null)
                    {
                        comment.CommentType = "Text";
                    }
                    XElement comment_added = new XElement("Comment", new XElement("Name", comment.CommentName),
                        new XElement("Value", comment.CommentValue), new XElement("Type", comment.CommentType));
                    xmlTree.Element("BELMETOTemplate").Element("TemplateFields").Add(comment_added);
                }

                // The old file is removed because stringToStream appends, so saving twice would
                // otherwise put two XML documents in one file.
                if(File.Exists(directory + "/" + preset.Name + ".xml"))
                {

                    File.Delete(directory + "/" + preset.Name + ".xml");
                }
                FileOperation.stringToStream(directory + "/" + preset.Name + ".xml", xmlTree.ToString(SaveOptions.None));
                return true;
            }
            catch(Exception e)
            {
                System.Console.WriteLine(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns null rather than an empty list when the directory cannot be listed, holds no
        /// .xml files, or none of them parse.
        /// </summary>
        public static List<Preset> LoadAllPresets(string directory)
        {
            List<Preset> presets = new List<Preset>();
            foreach(string file in FileOperation.listFiles(directory) ?? new List<string>())
            {
                // The extension match ignores case, so both .XML and .xml files are loaded.
                if(file.ToUpper().EndsWith(".XML"))
                {
                    Preset preset = LoadPreset(file);
                    if(preset != null)
                    {
                        presets.Add(preset);
                    }
                }
            }
            if(presets.Count == 0 || presets == null)
            {
                return null;
            }
            return presets;
        }

        /// <summary>
        /// Example: (1.0, 0.5, 0) scales to 255, 127.5 and 0, which truncate to FF, 7F and 00,
        /// giving #FF7F00.
        /// </summary>
        public static string HexFromXamarinRGB(double r, double g, double b)
        {
            string xml_string = "#";
            string r_str = toHex(r * 255);
            string g_str = toHex(g * 255);
            string b_str = toHex(b * 255);
            return xml_string + r_str + g_str + b_str;
        }

        /// <summary>
        /// The cast truncates, and single-digit results are zero-padded, so 10 gives 0A. Values
        /// above 255 yield more than two digits, so 300 gives 12C.
        /// </summary>
        private static string toHex(double rgb)
        {
            string ans = ((int)rgb).ToString("X").ToUpper();
            if (ans.Length == 1)
            {
                ans = "0" + ans;
            }
            else if(ans.Length == 0)
            {
                ans = "00";
            }
            return ans;
        }

        /// <summary>
        /// Unlike HexFromXamarinRGB, this expects components already in 0–255, so (255, 128, 0)
        /// gives #FF8000.
        /// </summary>
        public static string RGBtoHex(double r, double g, double b)
        {
            string xml_string = "#";
            string r_str = toHex(r);
            string g_str = toHex(g);
            string b_str = toHex(b);
            return xml_string + r_str + g_str + b_str;
        }
    }


}
