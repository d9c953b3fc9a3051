/*
 * Saves and loads template files in a fresh temporary folder through PresetHelpers: a colour round
 * trip, missing or odd Type values, and a folder scan. The attribute below turns off parallel runs
 * for the whole test assembly. This matters because the tests share static state such as App's
 * fields and MessagingCenter's subscriptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PhotoManager;
using PhotoManager.Services;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PhotoManager.Tests
{
    // The template files (NAME.xml in the app's data folder) as the pages save and load them.
    public class TemplateFileTests
    {
        readonly string folder = Directory.CreateTempSubdirectory("templates").FullName;

        [Fact]
        public void SavedBackgroundColourReadsBack()
        {
            var preset = new Preset { Name = "Survey", BackgroundColor = Color.FromHex("#FFE119"), TextColor = Color.Black, Comments = new List<Comment>() };
            // SavePreset reports success as true, and the file is then found as the template's
            // name plus .xml.
            Assert.True(PresetHelpers.SavePreset(preset, folder));

            Preset loaded = PresetHelpers.LoadPreset(folder + "/Survey.xml");
            Assert.Equal("#FFE119", PresetHelpers.HexFromXamarinRGB(loaded.BackgroundColor.R, loaded.BackgroundColor.G, loaded.BackgroundColor.B));
        }

        [Fact]
        public void MissingOrUnknownTypeLoadsAsText()
        {
            File.WriteAllText(folder + "/Old.xml",
                "<BELMETOTemplate><TemplateName>Old</TemplateName><TemplateBackgroundColor>#000000</TemplateBackgroundColor>" +
                "<TemplateTextColor>#FFFFFF</TemplateTextColor><TemplateFields>" +
                "<Comment><Name>A</Name><Value>1</Value></Comment>" +
                "<Comment><Name>B</Name><Value>2</Value><Type>Date</Type></Comment>" +
                "</TemplateFields></BELMETOTemplate>");

            Preset loaded = PresetHelpers.LoadPreset(folder + "/Old.xml");

            Assert.Equal(new[] { "Text", "Text" }, loaded.Comments.Select(c => c.CommentType));
        }

        [Fact]
        public void LoadAllPresetsReadsTheDataFolderAndSkipsBrokenFiles()
        {
            App.datapath = folder;
            foreach (string name in new[] { "First", "Second" })
                PresetHelpers.SavePreset(new Preset { Name = name, BackgroundColor = Color.Black, TextColor = Color.White, Comments = new List<Comment>() }, folder);
            // A cut-off XML file and a non-XML file lie beside the two good templates. Neither may
            // appear in the result or make the scan fail.
            File.WriteAllText(folder + "/Broken.xml", "<BELMETOTemplate><TemplateName>Broken");
            File.WriteAllText(folder + "/notes.txt", "not a template");

            List<Preset> presets = PresetHelpers.LoadAllPresets(folder);

            Assert.Equal(new[] { "First", "Second" }, presets.Select(p => p.Name).OrderBy(n => n));
            Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            // An emptied folder gives null, not an empty list.
            Assert.Null(PresetHelpers.LoadAllPresets(folder));
        }
    }
}
