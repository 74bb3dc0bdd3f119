// Stand-in for the phone's XAML parser behind Application.LoadComponent: builds the element tree
// of an embedded XAML file by reflection.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class XamlLoader
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private const string XamlNs = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly string[] DefaultNamespaces = { "System.Windows", "System.Windows.Controls", "System.Windows.Media", "System.Windows.Media.Animation", "System.Windows.Media.Imaging" };

        /// <summary>
        /// What building one XAML file needs: its root object (for handlers), its assembly, the
        /// names it defines and the objects above the one being built (for resources).
        /// </summary>
        private class Context
        {
            public object Root;
            public Assembly Assembly;
            public Dictionary<string, object> Names = new Dictionary<string, object>();
            public List<object> Ancestors = new List<object>();
        }

        internal static XElement Read(Assembly assembly, string path)
        {
            var stream = assembly.GetManifestResourceStream(path);
            if (stream == null)
                throw new InvalidOperationException("No page at /" + path);
            using (stream)
                return XDocument.Load(stream).Root;
        }

        /// <summary>
        /// Makes the x:Class of the XAML file, whose constructor loads the file into itself.
        /// </summary>
        internal static object Create(Assembly assembly, string path)
        {
            var type = assembly.GetType((string)Read(assembly, path).Attribute(XName.Get("Class", XamlNs)));
            try
            {
                return Activator.CreateInstance(type);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        internal static void Load(object component, XElement root)
        {
            var ctx = new Context { Root = component, Assembly = component.GetType().Assembly };
            var fe = component as FrameworkElement;
            if (fe != null)
                fe.NameScope = ctx.Names;
            Apply(ctx, component, root);
        }

        internal static IEnumerable<FrameworkElement> Descendants(FrameworkElement e)
        {
            yield return e;
            foreach (var c in e.LogicalChildren.ToList())
                foreach (var d in Descendants(c))
                    yield return d;
        }

        private static Type ResolveType(Context ctx, string ns, string name)
        {
            if (ns == Presentation)
                return DefaultNamespaces.Select(n => typeof(XamlLoader).Assembly.GetType(n + "." + name)).FirstOrDefault(t => t != null)
                    ?? throw new InvalidOperationException("No XAML type " + name);
            // Only the namespace part of a clr-namespace is used here. An ;assembly= part is
            // dropped, and the type is looked up in the page's assembly, then this stub's
            // assembly, then every loaded assembly. The XAML parser looks only in the named
            // assembly.
            var clr = ns.Substring("clr-namespace:".Length).Split(';')[0] + "." + name;
            return new[] { ctx.Assembly, typeof(XamlLoader).Assembly }.Concat(AppDomain.CurrentDomain.GetAssemblies())
                .Select(a => a.GetType(clr)).FirstOrDefault(t => t != null)
                ?? throw new InvalidOperationException("No XAML type " + clr);
        }

        private static object Build(Context ctx, XElement e)
        {
            var type = ResolveType(ctx, e.Name.NamespaceName, e.Name.LocalName);
            if (type == typeof(DataTemplate))
            {
                var content = e.Elements().First();
                var ancestors = ctx.Ancestors.ToList();
                return new DataTemplate
                {
                    Factory = () =>
                    {
                        var inner = new Context { Root = ctx.Root, Assembly = ctx.Assembly, Ancestors = ancestors };
                        var element = (FrameworkElement)Build(inner, content);
                        // A user control keeps the names of its own XAML.
                        element.NameScope = element.NameScope ?? inner.Names;
                        return element;
                    }
                };
            }
            var obj = Activator.CreateInstance(type);
            Apply(ctx, obj, e);
            return obj;
        }

        private static void Apply(Context ctx, object obj, XElement e)
        {
            var type = obj.GetType();
            ctx.Ancestors.Add(obj);
            // An attribute that names neither an event nor a writable property is skipped here
            // without a word, while the XAML parser rejects it with a parse error.
            foreach (var a in e.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                var ns = a.Name.NamespaceName;
                var local = a.Name.LocalName;
                if (ns == XamlNs && local == "Name" || ns == "" && local == "Name")
                {
                    ctx.Names[a.Value] = obj;
                    if (obj is FrameworkElement)
                        ((FrameworkElement)obj).Name = a.Value;
                }
                else if (local.Contains('.'))
                    SetAttached(ctx, ns == "" ? Presentation : ns, local, obj, a.Value);
                else if (ns != "")
                    continue;
                else if (type.GetEvent(local) != null)
                {
                    var ev = type.GetEvent(local);
                    var handler = ctx.Root.GetType().GetMethod(a.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    ev.AddEventHandler(obj, Delegate.CreateDelegate(ev.EventHandlerType, ctx.Root, handler));
                }
                else if (type.GetProperty(local) != null && type.GetProperty(local).CanWrite)
                    SetProperty(ctx, obj, type.GetProperty(local), a.Value);
            }

            foreach (var child in e.Elements())
            {
                var local = child.Name.LocalName;
                if (!local.Contains('.'))
                {
                    AddContent(obj, Build(ctx, child));
                    continue;
                }
                var owner = ResolveType(ctx, child.Name.NamespaceName, local.Substring(0, local.IndexOf('.')));
                var name = local.Substring(local.IndexOf('.') + 1);
                var prop = owner.IsAssignableFrom(type) ? type.GetProperty(name) : null;
                if (name == "Resources")
                {
                    var resources = obj is Application ? ((Application)obj).Resources : ((FrameworkElement)obj).Resources;
                    foreach (var r in child.Elements())
                        resources[(string)r.Attribute(XName.Get("Key", XamlNs))] = Build(ctx, r);
                }
                else if (prop != null && prop.GetValue(obj) is IList && !(prop.GetValue(obj) is Array))
                    foreach (var item in child.Elements())
                        ((IList)prop.GetValue(obj)).Add(Build(ctx, item));
                else if (prop != null && prop.CanWrite)
                    prop.SetValue(obj, Build(ctx, child.Elements().First()));
                else if (prop == null)
                {
                    var setter = owner.GetMethod("Set" + name, BindingFlags.Static | BindingFlags.Public);
                    if (setter != null)
                        setter.Invoke(null, new[] { obj, Build(ctx, child.Elements().First()) });
                }
            }
            ctx.Ancestors.Remove(obj);
        }

        private static void SetAttached(Context ctx, string ns, string local, object obj, string value)
        {
            var owner = ResolveType(ctx, ns, local.Substring(0, local.IndexOf('.')));
            var setter = owner.GetMethod("Set" + local.Substring(local.IndexOf('.') + 1), BindingFlags.Static | BindingFlags.Public);
            if (setter != null)
                setter.Invoke(null, new[] { obj, Convert(value, setter.GetParameters()[1].ParameterType) });
        }

        private static void AddContent(object parent, object child)
        {
            if (parent is Panel)
                ((Panel)parent).Children.Add((UIElement)child);
            else if (parent is ItemsControl)
                ((ItemsControl)parent).Items.Add(child);
            else if (parent is ContentControl)
                ((ContentControl)parent).Content = child;
            else if (parent is UserControl)
                ((UserControl)parent).Content = (UIElement)child;
        }

        private static void SetProperty(Context ctx, object obj, PropertyInfo prop, string value)
        {
            if (!value.StartsWith("{"))
            {
                prop.SetValue(obj, Convert(value, prop.PropertyType));
                return;
            }
            // Two cases come back null here and leave the property untouched: a {StaticResource}
            // key found on no ancestor and not in the application, and any extension other than
            // StaticResource and Binding, such as {x:Null}. The XAML parser raises an error for
            // the missing key and sets null for {x:Null}.
            var markup = Markup(ctx, value);
            if (markup is Binding)
            {
                if (obj is FrameworkElement)
                    ((FrameworkElement)obj).SetBinding(prop.Name, (Binding)markup);
            }
            else if (markup != null)
                prop.SetValue(obj, Convert(markup, prop.PropertyType));
        }

        /// <summary>
        /// {StaticResource key}, found on the objects above, then in the application; or
        /// {Binding Path, Name=Value, ...}.
        /// </summary>
        private static object Markup(Context ctx, string text)
        {
            text = text.Trim().Substring(1, text.Trim().Length - 2).Trim();
            var space = text.IndexOf(' ');
            var kind = space < 0 ? text : text.Substring(0, space);
            var rest = space < 0 ? "" : text.Substring(space + 1).Trim();
            if (kind == "StaticResource")
            {
                foreach (var a in Enumerable.Reverse(ctx.Ancestors))
                {
                    var fe = a as FrameworkElement;
                    if (fe != null && fe.Resources.ContainsKey(rest))
                        return fe.Resources[rest];
                }
                var app = Application.Current;
                return app != null && app.Resources.ContainsKey(rest) ? app.Resources[rest] : null;
            }
            if (kind != "Binding")
                return null;

            var binding = new Binding();
            foreach (var part in SplitTopLevel(rest))
            {
                var eq = part.IndexOf('=');
                var key = eq < 0 ? "Path" : part.Substring(0, eq).Trim();
                var val = eq < 0 ? part : part.Substring(eq + 1).Trim();
                object v = val.StartsWith("{") ? Markup(ctx, val) : val;
                var p = typeof(Binding).GetProperty(key);
                if (p != null)
                    p.SetValue(binding, v);
            }
            return binding;
        }

        private static IEnumerable<string> SplitTopLevel(string text)
        {
            int depth = 0, start = 0;
            for (int i = 0; i <= text.Length; i++)
            {
                if (i == text.Length || text[i] == ',' && depth == 0)
                {
                    var part = text.Substring(start, i - start).Trim();
                    if (part.Length > 0)
                        yield return part;
                    start = i + 1;
                }
                else if (i < text.Length && text[i] == '{')
                    depth++;
                else if (i < text.Length && text[i] == '}')
                    depth--;
            }
        }

        /// <summary>
        /// A value for a property of the type: text parsed as enums, numbers, booleans, addresses,
        /// thicknesses, colours and images; anything else made into text when text is wanted.
        /// </summary>
        internal static object Convert(object value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            var s = value as string;
            if (type == typeof(string))
                return value.ToString();
            if (s == null)
                return type == typeof(ImageSource) ? Convert(value.ToString(), type) : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            if (type.IsEnum)
                return Enum.Parse(type, s);
            if (type == typeof(Uri))
                return new Uri(s, UriKind.RelativeOrAbsolute);
            if (type == typeof(ImageSource))
                return s.Length == 0 ? null : new BitmapImage(new Uri(s, UriKind.RelativeOrAbsolute));
            if (type == typeof(Thickness))
            {
                var n = s.Split(',').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
                return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
            }
            if (type == typeof(Color) || type == typeof(Brush))
            {
                var named = typeof(Colors).GetProperty(s);
                // A hex colour always gets alpha 255 here, read from its last six digits only, so
                // #80FF0000 comes out opaque red; XAML keeps the given alpha.
                var color = named != null ? (Color)named.GetValue(null) : Color.FromArgb(255, System.Convert.ToByte(s.Substring(s.Length - 6, 2), 16), System.Convert.ToByte(s.Substring(s.Length - 4, 2), 16), System.Convert.ToByte(s.Substring(s.Length - 2, 2), 16));
                return type == typeof(Color) ? (object)color : new SolidColorBrush(color);
            }
            if (type == typeof(object))
                return s;
            return System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
        }
    }
}
