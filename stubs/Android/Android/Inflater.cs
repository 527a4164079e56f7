// Stand-in for the layout inflater's XML reading: maps layout tags to view classes (framework
// stand-ins and the app's own views), applies the common attributes and builds the tree.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidStandIn
{
    /// <summary>The attributes of one layout element, by local name.</summary>
    class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        readonly XElement _element;

        public XmlAttributeSet(XElement element)
        {
            _element = element;
        }

        public string Get(string name) => (string)_element.Attributes().FirstOrDefault(a => a.Name.LocalName == name);
    }

    static class Inflater
    {
        static Dictionary<string, Type> _types;

        public static View Inflate(LayoutInflater inflater, XElement element, ViewGroup root, bool attachToRoot)
        {
            if (element.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot)
                {
                    throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                }
                AddChildren(inflater, element, root);
                return root;
            }
            var view = Create(inflater, element, root, false);
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        static void AddChildren(LayoutInflater inflater, XElement element, ViewGroup parent)
        {
            foreach (var child in element.Elements())
            {
                var view = Create(inflater, child, parent, true);
                if (view != null && view.ParentGroup == null)
                {
                    parent.AddView(view);
                }
            }
        }

        /// <summary>Makes the view of an element; null when an include of a merge added its children already.</summary>
        static View Create(LayoutInflater inflater, XElement element, ViewGroup parent, bool inParent)
        {
            var attrs = new XmlAttributeSet(element);
            var tag = element.Name.LocalName;
            if (tag == "include")
            {
                var layout = attrs.Get("layout");
                var file = Platform.Res.FileOf("layout", layout.Substring(layout.IndexOf('/') + 1));
                if (file == null)
                {
                    throw new InflateException("included layout " + layout + " not found");
                }
                var included = XDocument.Load(file).Root;
                if (included.Name.LocalName == "merge")
                {
                    AddChildren(inflater, included, parent);
                    return null;
                }
                var view = Create(inflater, included, parent, inParent);
                var includeId = attrs.Get("id");
                if (includeId != null)
                {
                    view.Id = Platform.Res.ViewId(includeId.Substring(includeId.IndexOf('/') + 1));
                }
                return view;
            }
            if (tag == "fragment")
            {
                var id = attrs.Get("id");
                var manager = inflater.FragmentManager ?? (inflater.Context as Android.Support.V4.App.FragmentActivity)?.SupportFragmentManager;
                return manager.InflateFragment(attrs.Get("name") ?? attrs.Get("class"), id == null ? View.NoId : Platform.Res.ViewId(id.Substring(id.IndexOf('/') + 1)), attrs.Get("tag"), parent);
            }
            var type = Resolve(tag == "view" ? attrs.Get("class") : tag);
            if (type == null)
            {
                throw new InflateException("Error inflating class " + tag);
            }
            var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            var result = ctor != null
                ? (View)ctor.Invoke(new object[] { inflater.Context, attrs })
                : (View)Activator.CreateInstance(type, inflater.Context);
            Apply(result, attrs, parent);
            if (result is ViewGroup group && !(result is AdapterView) && !(result is Android.Support.V7.Widget.RecyclerView))
            {
                AddChildren(inflater, element, group);
            }
            return result;
        }

        static void Apply(View view, XmlAttributeSet attrs, ViewGroup parent)
        {
            var id = attrs.Get("id");
            if (id != null)
            {
                view.Id = Platform.Res.ViewId(id.Substring(id.IndexOf('/') + 1));
            }
            var width = Size(attrs.Get("layout_width"));
            var height = Size(attrs.Get("layout_height"));
            view.LayoutParameters = parent != null ? parent.GenerateLayoutParams(width, height) : new ViewGroup.MarginLayoutParams(width, height);
            switch (attrs.Get("visibility"))
            {
                case "gone":
                    view.Visibility = ViewStates.Gone;
                    break;
                case "invisible":
                    view.Visibility = ViewStates.Invisible;
                    break;
            }
            if (attrs.Get("enabled") == "false")
            {
                view.Enabled = false;
            }
            if (attrs.Get("clickable") == "true")
            {
                view.Clickable = true;
            }
            if (attrs.Get("tag") is string tagValue)
            {
                view.Tag = Platform.Res.Resolve(tagValue);
            }
            if (view is TextView text)
            {
                if (attrs.Get("text") is string value)
                {
                    text.Text = Platform.Res.Resolve(value);
                }
                if (attrs.Get("hint") is string hint)
                {
                    text.Hint = Platform.Res.Resolve(hint);
                }
            }
            if (view is CompoundButton button && attrs.Get("checked") == "true")
            {
                button.Checked = true;
            }
            if (view is ImageView image && attrs.Get("src") is string src)
            {
                image.Source = src.Substring(src.IndexOf('/') + 1);
            }
        }

        static int Size(string value)
        {
            switch (value)
            {
                case null:
                case "wrap_content":
                    return ViewGroup.LayoutParams.WrapContent;
                case "match_parent":
                case "fill_parent":
                    return ViewGroup.LayoutParams.MatchParent;
                default:
                    return (int)ResourceTable.ParseDimension(Platform.Res.Resolve(value));
            }
        }

        /// <summary>A tag is a Java class name (android.widget.X, android.support.*, app.namespace.View) or a bare widget name.</summary>
        static Type Resolve(string name)
        {
            if (_types == null)
            {
                _types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
                var candidates = typeof(View).Assembly.GetTypes().Concat(AppTypes()).Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract);
                foreach (var type in candidates)
                {
                    _types[type.FullName.Replace('+', '.')] = type;
                    _types.TryAdd(type.Name, type);
                }
            }
            if (_types.TryGetValue(name, out var found))
            {
                return found;
            }
            var simple = name.Substring(name.LastIndexOf('.') + 1);
            return _types.TryGetValue(simple, out found) ? found : null;
        }

        static IEnumerable<Type> AppTypes()
        {
            try
            {
                return Platform.AppAssembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null);
            }
        }
    }
}
