// Stand-in for Xamarin.Forms' element tree: bindable properties, layouts and controls, with their events.
// Nothing is drawn: the state the app reads and the events it listens to behave as on a phone.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public class BindableProperty
    {
        public Type ReturnType { get; }
        public object DefaultValue { get; }
        internal Action<BindableObject, object, object> Changed;
        internal Func<BindableObject, object, object> Coerce;

        /// <summary>
        /// The property name and declaring type are dropped here. Xamarin.Forms keeps them as
        /// PropertyName and DeclaringType.
        /// </summary>
        BindableProperty(string name, Type returnType, Type declaringType, object defaultValue)
        {
            ReturnType = returnType;
            DefaultValue = defaultValue ?? (returnType.IsValueType ? Activator.CreateInstance(returnType) : null);
        }

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue);

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue);

        internal static BindableProperty Create<TOwner, TValue>(string name, TValue defaultValue = default(TValue), Action<TOwner, TValue, TValue> changed = null) where TOwner : BindableObject
        {
            var p = new BindableProperty(name, typeof(TValue), typeof(TOwner), defaultValue);
            if (changed != null)
                p.Changed = (b, o, n) => changed((TOwner)b, (TValue)o, (TValue)n);
            return p;
        }
    }

    public class BindableObject
    {
        readonly Dictionary<BindableProperty, object> values = new Dictionary<BindableProperty, object>();

        public object GetValue(BindableProperty property)
            => values.TryGetValue(property, out object value) ? value : property.DefaultValue;

        /// <summary>
        /// No PropertyChanging or PropertyChanged event is raised here, and no bindings exist.
        /// Xamarin.Forms' BindableObject raises both around each change.
        /// </summary>
        public void SetValue(BindableProperty property, object value)
        {
            if (value != null && !property.ReturnType.IsInstanceOfType(value) && value is IConvertible)
                value = Convert.ChangeType(value, property.ReturnType, System.Globalization.CultureInfo.InvariantCulture);
            if (property.Coerce != null)
                value = property.Coerce(this, value);
            object old = GetValue(property);
            values[property] = value;
            if (!Equals(old, value))
                property.Changed?.Invoke(this, old, value);
        }

        internal T Get<T>(BindableProperty property) => (T)GetValue(property);
    }

    public class Element : BindableObject
    {
        public Element Parent { get; set; }
        public string StyleId { get; set; }

        internal virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();

        internal IEnumerable<Element> Descendants()
        {
            foreach (Element child in LogicalChildren)
            {
                yield return child;
                foreach (Element d in child.Descendants())
                    yield return d;
            }
        }
    }

    public class FocusEventArgs : EventArgs
    {
        /// <summary>
        /// The arguments are dropped here. Xamarin.Forms exposes them as VisualElement and
        /// IsFocused.
        /// </summary>
        public FocusEventArgs(VisualElement visualElement, bool isFocused) { }
    }

    public class VisualElement : Element
    {
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create("BackgroundColor", typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create("IsVisible", typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty InputTransparentProperty = BindableProperty.Create("InputTransparent", typeof(bool), typeof(VisualElement), false);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create("HeightRequest", typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create("WidthRequest", typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty ScaleProperty = BindableProperty.Create("Scale", typeof(double), typeof(VisualElement), 1d);

        public Color BackgroundColor { get => Get<Color>(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public bool IsVisible { get => Get<bool>(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool InputTransparent { get => Get<bool>(InputTransparentProperty); set => SetValue(InputTransparentProperty, value); }
        public double HeightRequest { get => Get<double>(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double WidthRequest { get => Get<double>(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double Scale { get => Get<double>(ScaleProperty); set => SetValue(ScaleProperty, value); }

        public bool IsFocused { get; private set; }
        public event EventHandler<FocusEventArgs> Unfocused;

        /// <summary>
        /// Focus is granted at once here and there is no Focused event. In Xamarin.Forms, focus
        /// goes through the platform and raises Focused.
        /// </summary>
        public bool Focus()
        {
            if (!IsFocused)
            {
                IsFocused = true;
                OnFocusedByUser();
            }
            return true;
        }

        public void Unfocus()
        {
            if (!IsFocused)
                return;
            IsFocused = false;
            Unfocused?.Invoke(this, new FocusEventArgs(this, false));
        }

        internal virtual void OnFocusedByUser() { }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty MarginProperty = BindableProperty.Create("Margin", typeof(Thickness), typeof(View));
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create("HorizontalOptions", typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create("VerticalOptions", typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);

        public Thickness Margin { get => Get<Thickness>(MarginProperty); set => SetValue(MarginProperty, value); }
        public LayoutOptions HorizontalOptions { get => Get<LayoutOptions>(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => Get<LayoutOptions>(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
    }

    // A list of child elements that sets and clears their Parent.
    public class ElementCollection<T> : Collection<T> where T : Element
    {
        readonly Element owner;
        internal ElementCollection(Element owner) { this.owner = owner; }

        protected override void InsertItem(int index, T item)
        {
            item.Parent = owner;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, T item)
        {
            this[index].Parent = null;
            item.Parent = owner;
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (T item in this)
                item.Parent = null;
            base.ClearItems();
        }
    }

    public abstract class Layout : View
    {
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create("Padding", typeof(Thickness), typeof(Layout));
        public Thickness Padding { get => Get<Thickness>(PaddingProperty); set => SetValue(PaddingProperty, value); }
    }

    public abstract class Layout<T> : Layout where T : View
    {
        internal Layout() { Children = new ElementCollection<T>(this); }
        public IList<T> Children { get; protected set; }
        internal override IEnumerable<Element> LogicalChildren => Children;
    }

    public class RowDefinition : BindableObject
    {
        public static readonly BindableProperty HeightProperty = BindableProperty.Create("Height", typeof(GridLength), typeof(RowDefinition), GridLength.Star);
        public GridLength Height { get => Get<GridLength>(HeightProperty); set => SetValue(HeightProperty, value); }
    }

    public class ColumnDefinition : BindableObject
    {
        public static readonly BindableProperty WidthProperty = BindableProperty.Create("Width", typeof(GridLength), typeof(ColumnDefinition), GridLength.Star);
        public GridLength Width { get => Get<GridLength>(WidthProperty); set => SetValue(WidthProperty, value); }
    }

    public class RowDefinitionCollection : List<RowDefinition> { }
    public class ColumnDefinitionCollection : List<ColumnDefinition> { }

    public class Grid : Layout<View>
    {
        public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty RowSpacingProperty = BindableProperty.Create("RowSpacing", typeof(double), typeof(Grid), 6d);
        public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.Create("ColumnSpacing", typeof(double), typeof(Grid), 6d);

        public Grid() { Children = new GridList(this); }

        public new GridList Children { get => (GridList)base.Children; private set => base.Children = value; }
        public RowDefinitionCollection RowDefinitions { get; set; } = new RowDefinitionCollection();
        public ColumnDefinitionCollection ColumnDefinitions { get; set; } = new ColumnDefinitionCollection();
        public double RowSpacing { get => Get<double>(RowSpacingProperty); set => SetValue(RowSpacingProperty, value); }
        public double ColumnSpacing { get => Get<double>(ColumnSpacingProperty); set => SetValue(ColumnSpacingProperty, value); }

        public static int GetRow(BindableObject bindable) => (int)bindable.GetValue(RowProperty);
        public static void SetRow(BindableObject bindable, int value) => bindable.SetValue(RowProperty, value);
        public static int GetColumn(BindableObject bindable) => (int)bindable.GetValue(ColumnProperty);
        public static void SetColumn(BindableObject bindable, int value) => bindable.SetValue(ColumnProperty, value);

        public class GridList : ElementCollection<View>
        {
            internal GridList(Grid owner) : base(owner) { }

            public void Add(View view, int left, int top)
            {
                SetColumn(view, left);
                SetRow(view, top);
                Add(view);
            }
        }
    }

    public class StackLayout : Layout<View>
    {
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create("Spacing", typeof(double), typeof(StackLayout), 6d);
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create("Orientation", typeof(StackOrientation), typeof(StackLayout));

        public double Spacing { get => Get<double>(SpacingProperty); set => SetValue(SpacingProperty, value); }
        public StackOrientation Orientation { get => Get<StackOrientation>(OrientationProperty); set => SetValue(OrientationProperty, value); }
    }

    public class ScrollView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create<ScrollView, View>("Content", null, (s, o, n) => Reparent(s, o, n));
        public View Content { get => Get<View>(ContentProperty); set => SetValue(ContentProperty, value); }
        internal override IEnumerable<Element> LogicalChildren => Content == null ? Enumerable.Empty<Element>() : new Element[] { Content };

        internal static void Reparent(Element owner, Element old, Element now)
        {
            if (old != null)
                old.Parent = null;
            if (now != null)
                now.Parent = owner;
        }
    }

    public class BoxView : View { }

    public class Image : View
    {
        public ImageSource Source { get; set; }
    }

    public class Label : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(Label));
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(Label), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(Label), 14d);

        public string Text { get => Get<string>(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => Get<Color>(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => Get<double>(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public TextAlignment HorizontalTextAlignment { get; set; }
        public TextAlignment VerticalTextAlignment { get; set; }
        public LineBreakMode LineBreakMode { get; set; }
    }

    public class Button : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(Button));
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(Button), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(Button), 14d);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create("BorderColor", typeof(Color), typeof(Button), Color.Default);
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create("BorderWidth", typeof(double), typeof(Button), -1d);
        public static readonly BindableProperty BorderRadiusProperty = BindableProperty.Create("BorderRadius", typeof(int), typeof(Button), 5);
        public static readonly BindableProperty ImageProperty = BindableProperty.Create("Image", typeof(FileImageSource), typeof(Button));

        public string Text { get => Get<string>(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => Get<Color>(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => Get<double>(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public Color BorderColor { get => Get<Color>(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public double BorderWidth { get => Get<double>(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public int BorderRadius { get => Get<int>(BorderRadiusProperty); set => SetValue(BorderRadiusProperty, value); }
        public FileImageSource Image { get => Get<FileImageSource>(ImageProperty); set => SetValue(ImageProperty, value); }

        public event EventHandler Clicked;

        internal void SendClicked() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public class Entry : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(Entry));
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create("Placeholder", typeof(string), typeof(Entry));
        public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.Create("PlaceholderColor", typeof(Color), typeof(Entry), Color.Default);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(Entry), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(Entry), 14d);

        /// <summary>
        /// Changing Text raises no TextChanged event here, and there is no Completed event, unlike
        /// Xamarin.Forms' Entry.
        /// </summary>
        public string Text { get => Get<string>(TextProperty); set => SetValue(TextProperty, value); }
        public string Placeholder { get => Get<string>(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
        public Color PlaceholderColor { get => Get<Color>(PlaceholderColorProperty); set => SetValue(PlaceholderColorProperty, value); }
        public Color TextColor { get => Get<Color>(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => Get<double>(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public Keyboard Keyboard { get; set; } = Keyboard.Default;
        public TextAlignment HorizontalTextAlignment { get; set; }
    }

    public class Picker : View
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(Picker));
        /// <summary>
        /// There is no coercion here. Xamarin.Forms clamps SelectedIndex to between -1 and the last
        /// item's index, while here an index past the items stays as set.
        /// </summary>
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create<Picker, int>("SelectedIndex", -1, (p, o, n) => p.SelectedIndexChanged?.Invoke(p, EventArgs.Empty));

        public string Title { get => Get<string>(TitleProperty); set => SetValue(TitleProperty, value); }
        public IList<string> Items { get; } = new List<string>();
        public int SelectedIndex { get => Get<int>(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public event EventHandler SelectedIndexChanged;

        // The phone opens the list; the user's choice selects an item.
        internal override void OnFocusedByUser()
        {
            string answer = Host.Ask("picker: " + Title + " [" + string.Join("|", Items) + "]");
            int index = Items.IndexOf(answer);
            if (index >= 0)
                SelectedIndex = index;
            Unfocus();
        }
    }

    public class ValueChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The old value is dropped here. Xamarin.Forms exposes it as OldValue.
        /// </summary>
        public ValueChangedEventArgs(double oldValue, double newValue) { NewValue = newValue; }
        public double NewValue { get; }
    }

    public class Slider : View
    {
        public static readonly BindableProperty MinimumProperty = BindableProperty.Create<Slider, double>("Minimum", 0d, (s, o, n) => s.Value = s.Value);
        public static readonly BindableProperty MaximumProperty = BindableProperty.Create<Slider, double>("Maximum", 1d, (s, o, n) => s.Value = s.Value);
        public static readonly BindableProperty ValueProperty = BindableProperty.Create<Slider, double>("Value", 0d, (s, o, n) => s.ValueChanged?.Invoke(s, new ValueChangedEventArgs(o, n)));

        static Slider()
        {
            ValueProperty.Coerce = (b, v) => Math.Max(((Slider)b).Minimum, Math.Min(((Slider)b).Maximum, (double)v));
        }

        public double Minimum { get => Get<double>(MinimumProperty); set => SetValue(MinimumProperty, value); }
        public double Maximum { get => Get<double>(MaximumProperty); set => SetValue(MaximumProperty, value); }
        public double Value { get => Get<double>(ValueProperty); set => SetValue(ValueProperty, value); }
        public event EventHandler<ValueChangedEventArgs> ValueChanged;
    }
}
