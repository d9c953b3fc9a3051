// Stand-in for Xamarin.Forms.Xaml: the run-time XAML loader that builds the real element tree
// (x:Name, attached properties, property elements, event handlers, converted values) and name scopes.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    /// <summary>
    /// Loads XAML at run time by walking the parsed XML with reflection: it sets plain properties,
    /// attached properties and event handlers on each element, creates and adds child elements, and
    /// registers x:Name entries in a name scope attached to the root.
    /// </summary>
    public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { XamlCompilationOptions = xamlCompilationOptions; }
        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class XamlResourceIdAttribute : Attribute
    {
        public XamlResourceIdAttribute(string resourceId, string path, Type type)
        {
            ResourceId = resourceId;
            Path = path;
            Type = type;
        }
        public string ResourceId { get; }
        public string Path { get; }
        public Type Type { get; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class XamlFilePathAttribute : Attribute
    {
        public XamlFilePathAttribute(string filePath) { FilePath = filePath; }
        public string FilePath { get; }
    }

    public static class Extensions
    {
        // Loads the XAML embedded for callingType (named by its XamlResourceId).
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            // This stub reads only the assembly attribute and the embedded resource, and never
            // reads XamlFileProvider or ResourceLoader.ResourceProvider. Xamarin.Forms checks
            // those providers before it falls back to the resource.
            var id = callingType.Assembly.GetCustomAttributes<XamlResourceIdAttribute>().First(a => a.Type == callingType);
            using (var reader = new StreamReader(callingType.Assembly.GetManifestResourceStream(id.ResourceId)))
                return LoadFromXaml(view, reader.ReadToEnd());
        }

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, string xaml)
        {
            Internals.XamlLoader.Load(view, xaml);
            return view;
        }
    }
}

namespace Xamarin.Forms.Xaml.Internals
{
    public static class XamlLoader
    {
        const string X = "http://schemas.microsoft.com/winfx/2009/xaml";
        const string Forms = "http://xamarin.com/schemas/2014/forms";

        public static Func<Type, string> XamlFileProvider { get; internal set; }

        internal static void Load(object root, string xaml)
        {
            var scope = new NameScope();
            NameScope.SetNameScope((BindableObject)root, scope);
            Apply(root, XDocument.Parse(xaml).Root, root, scope);
        }

        static void Apply(object target, XElement element, object root, NameScope scope)
        {
            foreach (XAttribute attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                string name = attribute.Name.LocalName;
                if (attribute.Name.Namespace == X)
                {
                    if (name == "Name")
                        scope.RegisterName(attribute.Value, target);
                }
                else if (name.Contains("."))
                {
                    string[] parts = name.Split('.');
                    MethodInfo setter = FormsType(parts[0]).GetMethod("Set" + parts[1], BindingFlags.Public | BindingFlags.Static);
                    setter.Invoke(null, new[] { target, Convert(attribute.Value, setter.GetParameters()[1].ParameterType, parts[1]) });
                }
                else if (target.GetType().GetEvent(name) is EventInfo e)
                {
                    MethodInfo handler = root.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    e.AddEventHandler(target, Delegate.CreateDelegate(e.EventHandlerType, root, handler));
                }
                else
                {
                    PropertyInfo property = target.GetType().GetProperty(name);
                    property.SetValue(target, Convert(attribute.Value, property.PropertyType, name));
                }
            }

            foreach (XElement child in element.Elements())
            {
                string name = child.Name.LocalName;
                if (name.Contains("."))
                {
                    PropertyInfo property = target.GetType().GetProperty(name.Split('.')[1]);
                    if (property.GetValue(target) is IList list)
                        foreach (XElement item in child.Elements())
                            list.Add(Create(item, root, scope));
                    else
                        property.SetValue(target, Create(child.Elements().Single(), root, scope));
                }
                else
                {
                    object content = Create(child, root, scope);
                    if (target is Layout<View> layout)
                        layout.Children.Add((View)content);
                    else
                        target.GetType().GetProperty("Content").SetValue(target, content);
                }
            }
        }

        static object Create(XElement element, object root, NameScope scope)
        {
            Type type = element.Name.NamespaceName == Forms ? FormsType(element.Name.LocalName) : ClrType(element.Name, root);
            object created = Activator.CreateInstance(type);
            Apply(created, element, root, scope);
            return created;
        }

        static Type FormsType(string name) => typeof(Element).Assembly.GetType("Xamarin.Forms." + name, true);

        // xmlns:local="clr-namespace:NS;assembly=ASM"
        static Type ClrType(XName name, object root)
        {
            string ns = name.NamespaceName.Split(';')[0].Substring("clr-namespace:".Length);
            return new[] { root.GetType().Assembly }.Concat(AppDomain.CurrentDomain.GetAssemblies())
                .Select(a => a.GetType(ns + "." + name.LocalName)).First(t => t != null);
        }

        /// <summary>
        /// This stub chooses converters from a fixed list of types. Xamarin.Forms finds converters
        /// through TypeConverter attributes and also evaluates markup extensions such as {Binding}
        /// and {StaticResource}, which this stub does not.
        /// </summary>
        static object Convert(string value, Type type, string property)
        {
            if (type == typeof(string))
                return value;
            if (type == typeof(double))
                return property == "FontSize" ? new FontSizeConverter().ConvertFromInvariantString(value) : double.Parse(value, CultureInfo.InvariantCulture);
            if (type == typeof(int))
                return int.Parse(value, CultureInfo.InvariantCulture);
            if (type == typeof(bool))
                return bool.Parse(value);
            if (type.IsEnum)
                return Enum.Parse(type, value);
            if (type == typeof(Color))
                return value.StartsWith("#") ? Color.FromHex(value) : type.GetProperty(value).GetValue(null);
            if (type == typeof(Thickness))
                return Thickness.Parse(value);
            if (type == typeof(GridLength))
                return new GridLengthTypeConverter().ConvertFromInvariantString(value);
            if (typeof(ImageSource).IsAssignableFrom(type))
                return new FileImageSource { File = value };
            // LayoutOptions, Keyboard: named static members
            return (object)type.GetField(value)?.GetValue(null) ?? type.GetProperty(value).GetValue(null);
        }
    }
}

namespace Xamarin.Forms.Internals
{
    public interface INameScope
    {
        void RegisterName(string name, object scopedElement);
        object FindByName(string name);
    }

    public class NameScope : INameScope
    {
        static readonly BindableProperty NameScopeProperty = BindableProperty.CreateAttached("NameScope", typeof(INameScope), typeof(NameScope));
        readonly System.Collections.Generic.Dictionary<string, object> names = new System.Collections.Generic.Dictionary<string, object>();

        public void RegisterName(string name, object scopedElement)
        {
            // A name that is already registered is silently overwritten in this stub, whereas
            // Xamarin.Forms throws an ArgumentException for a duplicate name.
            names[name] = scopedElement;
            if (scopedElement is Element element && element.StyleId == null)
                element.StyleId = name;
        }

        public object FindByName(string name) => names.TryGetValue(name, out object found) ? found : null;

        public static INameScope GetNameScope(BindableObject bindable) => (INameScope)bindable.GetValue(NameScopeProperty);
        public static void SetNameScope(BindableObject bindable, INameScope value) => bindable.SetValue(NameScopeProperty, value);
    }

    public static class ResourceLoader
    {
        public static Func<string, string> ResourceProvider { get; internal set; }
    }
}

namespace Xamarin.Forms
{
    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name)
            => (T)Internals.NameScope.GetNameScope(element)?.FindByName(name);
    }
}
