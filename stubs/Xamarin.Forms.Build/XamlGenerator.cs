// Stand-in for Xamarin.Forms' XamlG build task: gives each .xaml page its x:Name fields, typed from
// their elements, and an InitializeComponent that loads the page's XAML at run time.
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;

namespace Xamarin.Forms.Build
{
    [Generator]
    public class XamlGenerator : IIncrementalGenerator
    {
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
        const string Forms = "http://xamarin.com/schemas/2014/forms";

        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            var pages = context.AdditionalTextsProvider
                .Where(file => file.Path.EndsWith(".xaml"))
                .Select((file, token) => (file.Path, Text: file.GetText(token)?.ToString()));
            context.RegisterSourceOutput(pages, (output, page) =>
            {
                string name = System.IO.Path.GetFileName(page.Path);
                output.AddSource(name + ".g.cs", Generate(page.Text));
            });
        }

        static string Generate(string xaml)
        {
            XElement root = XDocument.Parse(xaml).Root;
            string fullName = (string)root.Attribute(X + "Class");
            int dot = fullName.LastIndexOf('.');
            var named = root.DescendantsAndSelf().Where(e => e != root && e.Attribute(X + "Name") != null)
                .Select(e => (Type: TypeOf(e), Name: (string)e.Attribute(X + "Name"))).ToList();

            var code = new StringBuilder();
            code.AppendLine("namespace " + fullName.Substring(0, dot));
            code.AppendLine("{");
            code.AppendLine("    partial class " + fullName.Substring(dot + 1));
            code.AppendLine("    {");
            foreach (var field in named)
                code.AppendLine("        private " + field.Type + " " + field.Name + ";");
            code.AppendLine();
            code.AppendLine("        private void InitializeComponent()");
            code.AppendLine("        {");
            // The XAML is written into the generated code as a verbatim string with its quotes
            // doubled, and it is parsed from there at run time. Xamarin.Forms' XamlG instead emits
            // LoadFromXaml(this, typeof(page)), which loads the XAML from an embedded resource.
            code.AppendLine("            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, @\"" + xaml.Replace("\"", "\"\"") + "\");");
            foreach (var field in named)
                code.AppendLine("            " + field.Name + " = global::Xamarin.Forms.NameScopeExtensions.FindByName<" + field.Type + ">(this, \"" + field.Name + "\");");
            code.AppendLine("        }");
            code.AppendLine("    }");
            code.AppendLine("}");
            return code.ToString();
        }

        // xmlns:local="clr-namespace:PhotoManager;assembly=PhotoManager" gives global::PhotoManager.X
        static string TypeOf(XElement element)
        {
            string ns = element.Name.NamespaceName;
            if (ns == Forms)
                return "global::Xamarin.Forms." + element.Name.LocalName;
            return "global::" + ns.Split(';')[0].Substring("clr-namespace:".Length) + "." + element.Name.LocalName;
        }
    }
}
