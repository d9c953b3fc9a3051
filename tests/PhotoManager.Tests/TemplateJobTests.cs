/*
 * Each test drives a simulated phone through a script of taps, typed entries and alert answers,
 * then checks the text transcript it returns and the template XML files left in its data folder.
 * Helpers seed templates straight onto disk through PresetHelpers.SavePreset, read saved files
 * back, build the step list for one New Comment dialog and flatten mixed strings and arrays into a
 * single script. Alerts appear in the transcript as "? alert: text [choices]", and the script line
 * after the step that raises one answers it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PhotoManager.Services;
using Xamarin.Forms;
using Xunit;

namespace PhotoManager.Tests
{
    // The template jobs, run from the device start: the Templates page, New/Edit Template, the colour
    // picker, the comments in template mode, New Comment, Settings, and the manual and logo buttons.
    public class TemplateJobTests
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so every test gets its own
        /// Phone.
        /// </summary>
        readonly Phone phone = new Phone();

        /// <summary>
        /// Seeds a template without going through the UI, always with a black background and white
        /// text, so a test can start from existing templates.
        /// </summary>
        void Template(string name, params Comment[] comments)
            => PresetHelpers.SavePreset(new Preset { Name = name, BackgroundColor = Color.Black, TextColor = Color.White, Comments = comments.ToList() }, phone.DataFolder);

        static Comment Text(string name, string value) => new Comment { CommentName = name, CommentValue = value, CommentType = "Text" };

        /// <summary>
        /// Loads the saved file named name + ".xml" from the data folder and returns its root
        /// element.
        /// </summary>
        XElement Saved(string name) => XDocument.Load(Path.Combine(phone.DataFolder, name + ".xml")).Root;

        /// <summary>
        /// Flattens each Comment element to "Name=Value:Type", so Site, North, Text becomes
        /// "Site=North:Text". Document order is kept, so the assertions also check comment order.
        /// </summary>
        static IEnumerable<string> Comments(XElement template)
            => template.Descendants("Comment").Select(c => c.Element("Name").Value + "=" + c.Element("Value").Value + ":" + c.Element("Type").Value);

        /// <summary>
        /// For "Number" it taps the type button and answers "Number". Any other type adds no type
        /// steps and keeps the dialog's default type.
        /// </summary>
        static string[] NewComment(string name, string value, string type = "Text")
            => new[] { "tap buttonAdd", "type entryName " + name, "type entryValue " + value }
                .Concat(type == "Number" ? new[] { "tap buttonType", "Number" } : new string[0]).Concat(new[] { "tap buttonConfirm" }).ToArray();

        /// <summary>
        /// A step is either a string or a string[], and arrays are spliced in place, so Script("a",
        /// new[] { "b", "c" }) yields a, b, c. A step of any other type fails the cast.
        /// </summary>
        static string[] Script(params object[] steps) => steps.SelectMany(s => s as string[] ?? new[] { (string)s }).ToArray();

        [Fact]
        public void TemplatesPageListsSelectsAndDeletes()
        {
            Template("Survey", Text("Site", "North"));
            Template("Trees", Text("Kind", "Oak"));

            // The final "Delete" answers the confirmation alert raised by the delete button.
            string output = phone.Run("deny", "tap buttonPresets", "tap Trees", "tap buttonDeletePreset", "Delete");

            // Only the transcript from the first Templates page dump onward is searched, so the
            // list is checked where the page shows it.
            string listed = output.Substring(output.IndexOf("[PresetPage]"));
            Assert.All(new[] { "Survey", "Trees", "Create New" }, name => Assert.Contains("button \"" + name + "\"", listed));
            Assert.Contains("? alert: Are you sure you want to delete Trees? [Delete|Keep]", output);
            Assert.False(File.Exists(Path.Combine(phone.DataFolder, "Trees.xml")));
            // LastPage gives the page state after the deletion, so the removed template must be
            // gone from the list while the other stays.
            Assert.DoesNotContain("Trees", Phone.LastPage(output));
            Assert.Contains("button \"Survey\"", Phone.LastPage(output));
        }

        [Fact]
        public void NewTemplateIsSavedWithItsColoursAndComments()
        {
            // Create is tapped twice before the template is valid. The first tap has no name and
            // the second has a name but no comments, which raises both validation alerts. The RGB
            // entries are deliberately out of range.
            string output = phone.Run(Script("deny", "tap buttonPresets", "tap Create New", "tap ButtonCreate", "Ok",
                "type entryName Survey", "tap ButtonCreate", "Ok",
                "tap buttonBackgroundColor", "type entryR 300", "type entryG 20", "type entryB -4", "tap buttonSelect",
                "tap buttonComments", NewComment("Site", "North"), NewComment("Depth", "2.5", "Number"), "back", "tap ButtonCreate"));

            Assert.Contains("? alert: You must enter a name first [Ok]", output);
            Assert.Contains("? alert: A template must have one or more comments [Ok]", output);
            // The search starts after the last out-of-range entry, where 300 must read back as
            // 255.
            string picker = output.Substring(output.IndexOf("> type entryB -4"));
            Assert.Contains("entry entryR \"255\"", picker);
            Assert.Contains("entry entryHex \"#FF", picker);
            Assert.Contains("toast: Saved Survey.", output);
            XElement saved = Saved("Survey");
            // 300 is clamped to 255 (FF), 20 is 14 in hex, and -4 becomes 0, giving #FF1400.
            Assert.Equal("#FF1400", saved.Element("TemplateBackgroundColor").Value);
            Assert.Equal(new[] { "Site=North:Text", "Depth=2.5:Number" }, Comments(saved));
            Assert.Contains("button \"Survey\"", Phone.LastPage(output));
            // Exactly one piece after splitting on "Create New" means the button appears once, so
            // returning to the list did not duplicate it.
            Assert.Single(Phone.LastPage(output).Split("\"Create New\"").Skip(1));
        }

        [Fact]
        public void NameClashAsksBeforeOverwriting()
        {
            Template("Survey", Text("Old", "1"));
            // The same script is used for both runs. Only the answer to the overwrite alert
            // differs.
            string[] create = Script("deny", "tap buttonPresets", "tap Create New", "type entryName Survey", "tap buttonComments", NewComment("New", "2"), "back", "tap ButtonCreate");

            string output = phone.Run(Script(create, "No"));
            Assert.Contains("? alert: A template with the name Survey already exists. Overwrite it? [Yes|No]", output);
            // Answering "No" leaves the seeded file unchanged.
            Assert.Equal(new[] { "Old=1:Text" }, Comments(Saved("Survey")));

            phone.Run(Script(create, "Yes"));
            Assert.Equal(new[] { "New=2:Text" }, Comments(Saved("Survey")));
        }

        [Fact]
        public void RenamingOnEditRemovesTheOldFileAndBackAsksToLeave()
        {
            Template("Survey", Text("Site", "North"));

            // "Stay" cancels leaving the page, so the later Create still saves under the new name.
            string output = phone.Run("deny", "tap buttonPresets", "tap Survey", "tap buttonEditPreset", "type entryName Plots",
                "tap buttonBack", "Stay", "tap ButtonCreate");

            Assert.Contains("? alert: Leave without saving changes? [Leave|Stay]", output);
            Assert.False(File.Exists(Path.Combine(phone.DataFolder, "Survey.xml")));
            Assert.Equal(new[] { "Site=North:Text" }, Comments(Saved("Plots")));

            // onto another template's name, overwriting it
            Template("Trees", Text("Kind", "Oak"));
            // Renaming onto an existing name raises the overwrite alert, answered "Yes". The
            // renamed file must disappear, and the target takes the renamed template's comments.
            phone.Run("deny", "tap buttonPresets", "tap Plots", "tap buttonEditPreset", "type entryName Trees", "tap ButtonCreate", "Yes");
            Assert.False(File.Exists(Path.Combine(phone.DataFolder, "Plots.xml")));
            Assert.Equal(new[] { "Site=North:Text" }, Comments(Saved("Trees")));
        }

        [Fact]
        public void ColourPickerPaletteSlidersAndHex()
        {
            Template("Survey", Text("Site", "North"));
            string[] edit = { "deny", "tap buttonPresets", "tap Survey", "tap buttonEditPreset" };

            // Starting from white, moving G to 128 (0x80) gives #FF80FF. The partial hex "#12"
            // must not be applied, so the entry still shows #FF80FF after it.
            string output = phone.Run(Script(edit, "tap buttonTextColor", "slide sliderG 128", "type entryHex #12", "tap buttonSelect", "tap ButtonCreate"));
            Assert.Contains("entry entryHex \"#FF80FF\"", output);
            Assert.Contains("entry entryHex \"#FF80FF\"", output.Substring(output.IndexOf("> type entryHex #12")));
            Assert.Equal("#FF80FF", Saved("Survey").Element("TemplateTextColor").Value);

            // Here a full hex code is applied to the text colour, and a palette button sets the
            // background.
            phone.Run(Script(edit, "tap buttonTextColor", "type entryHex #0A0B0C", "tap buttonSelect", "tap buttonBackgroundColor", "tap #6", "tap ButtonCreate"));
            Assert.Equal("#0A0B0C", Saved("Survey").Element("TemplateTextColor").Value);
            Assert.Equal("#911EB4", Saved("Survey").Element("TemplateBackgroundColor").Value);
        }

        [Fact]
        public void CommentsInTemplateModeSaveClearAndLoad()
        {
            Template("Trees", Text("Kind", "Oak"), new Comment { CommentName = "Height", CommentValue = "12", CommentType = "Number" });

            // Saving with no comments raises an alert first, and "Delete all" then clears the
            // added comment. Next the Trees template is loaded. Saving with an empty name ("")
            // raises the name alert before "Forest" succeeds.
            string output = phone.Run(Script("deny", "tap buttonPresets", "tap Create New", "tap buttonComments", "tap buttonSavePreset", "Ok",
                NewComment("Gone", "x"), "tap buttonDeleteAll", "Yes",
                "tap buttonLoadPreset", "tap Trees", "tap buttonSavePreset", "", "Ok", "tap buttonSavePreset", "Forest"));

            Assert.Contains("? alert: A preset must contain atleast one comment [Ok]", output);
            Assert.Contains("? alert: The preset must have a name [Ok]", output);
            // The text from the "> Yes" answer up to the next script step is the page printed
            // right after the clear.
            string cleared = output.Substring(output.IndexOf("> Yes"));
            Assert.DoesNotContain("Gone", cleared.Substring(0, cleared.IndexOf("\n> ")));
            Assert.Contains("toast: Saved Forest.", output);
            Assert.Equal(new[] { "Kind=Oak:Text", "Height=12:Number" }, Comments(Saved("Forest")));
            Assert.StartsWith("[PresetPage]", Phone.LastPage(output));
        }

        [Fact]
        public void NewCommentStripsCharactersAndChecksNumbers()
        {
            // After the stripped name, an empty Number comment is confirmed and its alert is
            // answered "Ok". The value "deep" is then rejected before 2.5 is accepted.
            string output = phone.Run(Script("deny", "tap buttonPresets", "tap Create New", "type entryName Survey", "tap buttonComments",
                NewComment("S,i.t\\e/", "North"), "OK", "tap buttonAdd", "tap buttonType", "Number", "tap buttonConfirm", "Ok",
                "type entryName Depth", "type entryValue deep", "tap buttonConfirm", "Ok", "type entryValue 2.5", "tap buttonConfirm",
                "back", "tap ButtonCreate"));

            Assert.Contains("? alert: Notice: The chosen name contains an unsupported character: ',', '.', '\\' or '/'. This character has been removed [OK]", output);
            Assert.Contains("? alert: Error: Value must be a number [Ok]", output);
            // The C# literal is S,i.t\e/, and removing ',', '.', '\' and '/' leaves "Site".
            Assert.Equal(new[] { "Site=North:Text", "Depth=2.5:Number" }, Comments(Saved("Survey")));
        }

        [Fact]
        public void SettingsSliderSetsTheFontSize()
        {
            // The slider is moved to 4.6 within its 1..5 range.
            string output = phone.Run("deny", "tap buttonSettings", "slide sliderFontSize 4.6");

            // The slider then reads 5, and the label next to it shows "Huge".
            Assert.Contains("#2 slider sliderFontSize 5 [1..5]\n#3 label labelFontsize \"Huge\"", Phone.LastPage(output));
        }

        [Fact]
        public void ManualAndLogoOpenTheBrowser()
        {
            // The manual button and the logo button are each expected to open a browser page.
            string output = phone.Run("deny", "tap buttonManual", "tap buttonBELMETOIcon");

            Assert.Contains("browser: http://www.fieldmapping.example/downloads/PictureMapperMobile.pdf", output);
            // Matching a whole transcript line, not a substring, stops the manual's longer link
            // from also satisfying the site-root check.
            Assert.Contains("browser: http://www.fieldmapping.example/", output.Split('\n'));
        }
    }
}
