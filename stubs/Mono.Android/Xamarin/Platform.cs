// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init, the activity that loads the Forms application,
// and renderers, which run for their elements when a page is shown. A field keeps the background its renderer sets.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object { }
}

namespace Android.Widget
{
    public class EditText : Java.Lang.Object
    {
        public Android.Graphics.Drawables.Drawable Background { get; set; } = new Android.Graphics.Drawables.Drawable();

        /// <summary>
        /// Both do nothing here. Android's EditText changes its padding and its line limit.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom) { }
        public void SetMaxLines(int maxLines) { }
    }
}

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static global::Android.Content.Context Context { get; private set; }

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Context = activity;
            Device.RuntimePlatform = "Android";
            Platform.Android.Platform.Register(activity.GetType().Assembly);
            Host.Rendered = Platform.Android.Platform.Render;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsApplicationActivity : global::Android.App.Activity
    {
        protected void LoadApplication(Application application)
        {
            Application.Current = application;
            application.MainPage.SendAppearing();
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        /// <summary>
        /// The old element is dropped here. Xamarin.Forms keeps it as OldElement.
        /// </summary>
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { NewElement = newElement; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer
    {
        void SetElement(VisualElement element);
    }

    public abstract class ViewRenderer<TView, TNativeView> : IVisualElementRenderer where TView : View
    {
        public TView Element { get; private set; }
        public TNativeView Control { get; protected set; }

        public void SetElement(VisualElement element)
        {
            TView old = Element;
            Element = (TView)element;
            OnElementChanged(new ElementChangedEventArgs<TView>(old, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e) { }
    }

    public class EntryRenderer : ViewRenderer<Entry, global::Android.Widget.EditText>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            if (Control == null && e.NewElement != null)
                Control = new global::Android.Widget.EditText();
            base.OnElementChanged(e);
        }
    }

    public static class Platform
    {
        static readonly Dictionary<Type, Type> handlers = new Dictionary<Type, Type>();
        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();

        public static IVisualElementRenderer GetRenderer(VisualElement element)
            => renderers.TryGetValue(element, out IVisualElementRenderer renderer) ? renderer : null;

        internal static void Register(Assembly assembly)
        {
            foreach (ExportRendererAttribute export in assembly.GetCustomAttributes<ExportRendererAttribute>())
                handlers[export.Handler] = export.Target;
        }

        // Each element of the shown page whose type (or a base of it) has an exported renderer gets one.
        internal static void Render(Page page)
        {
            // Elements without an exported renderer get none here, while Xamarin.Forms gives every
            // element a default renderer.
            foreach (VisualElement element in page.Descendants().OfType<VisualElement>())
            {
                if (GetRenderer(element) != null)
                    continue;
                Type type = element.GetType();
                while (type != null && !handlers.ContainsKey(type))
                    type = type.BaseType;
                if (type == null)
                    continue;
                var renderer = (IVisualElementRenderer)Activator.CreateInstance(handlers[type]);
                renderers.Add(element, renderer);
                renderer.SetElement(element);
            }
        }
    }
}
