// Stand-in for Xamarin.Forms.Xaml's run-time loader: builds the element tree of a page or view from
// its XAML (embedded by Xamarin.Forms.targets as "<x:Class>.xaml"): default xmlns = Xamarin.Forms
// types, clr-namespace types from the loaded assemblies, attribute values converted to the
// property's type, {x:Static}, {StaticResource}, {Binding}, Grid.Row/Column, property elements,
// x:Name fields and event handlers of the code-behind.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            using (var stream = callingType.Assembly.GetManifestResourceStream(callingType.FullName + ".xaml"))
            {
                Apply(view, XDocument.Load(stream).Root, view);
            }
            return view;
        }

        static void Apply(object instance, XElement element, object root)
        {
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                if (attribute.Name == X + "Name")
                    root.GetType().GetField(attribute.Value, All)?.SetValue(root, instance);
                else if (attribute.Name.Namespace == XNamespace.None)
                    SetAttribute(instance, attribute.Name.LocalName, attribute.Value, element, root);
            }
            foreach (var child in element.Elements())
            {
                if (child.Name.LocalName.Contains('.'))
                    SetPropertyElement(instance, child, root);
                else
                    AddContent(instance, Create(child, root));
            }
        }

        static void SetAttribute(object instance, string name, string value, XElement element, object root)
        {
            var type = instance.GetType();
            if (name.Contains('.'))
            {
                var parts = name.Split('.');
                // The owner of an attached property is looked up only among Xamarin.Forms types,
                // through its static Set method.
                var owner = typeof(Element).Assembly.GetType("Xamarin.Forms." + parts[0]);
                var setter = owner.GetMethod("Set" + parts[1]);
                setter.Invoke(null, new[] { instance, Convert(value, setter.GetParameters()[1].ParameterType) });
                return;
            }
            var eventInfo = type.GetEvent(name);
            if (eventInfo != null)
            {
                var handler = root.GetType().GetMethod(value, All);
                eventInfo.AddEventHandler(instance, Delegate.CreateDelegate(eventInfo.EventHandlerType, root, handler));
                return;
            }
            var property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                ?? type.GetProperty(name);
            // Only x:Static, StaticResource and Binding are understood. Any other braced value,
            // such as DynamicResource or x:Reference, goes on to Convert as literal text, where
            // Forms would resolve it.
            if (value.StartsWith("{"))
            {
                var words = value.Trim('{', '}').Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                switch (words[0])
                {
                    case "x:Static":
                        var prefix = words[1].Split(':');
                        var member = prefix[1].Split('.');
                        var staticType = ResolveType(element.GetNamespaceOfPrefix(prefix[0]).NamespaceName, member[0]);
                        var staticMember = (MemberInfo)staticType.GetProperty(member[1], All) ?? staticType.GetField(member[1], All);
                        property.SetValue(instance, staticMember is PropertyInfo p ? p.GetValue(null) : ((FieldInfo)staticMember).GetValue(null));
                        return;
                    case "StaticResource":
                        // Only the application's resources are searched, whereas Forms looks in
                        // the element's own Resources and its ancestors' before the application's.
                        property.SetValue(instance, Application.Current.Resources[words[1]]);
                        return;
                    // Only the path is kept: Mode, Converter, StringFormat and other arguments are
                    // dropped, unlike Forms.
                    case "Binding":
                        ((BindableObject)instance).SetBinding(name, new Binding(words[1].Replace("Path=", "")));
                        return;
                }
            }
            property.SetValue(instance, Convert(value, property.PropertyType));
        }

        static void SetPropertyElement(object instance, XElement element, object root)
        {
            var property = instance.GetType().GetProperty(element.Name.LocalName.Split('.')[1]);
            if (property.GetValue(instance) is ResourceDictionary resources)
            {
                foreach (var child in element.Elements().SelectMany(e => e.Name.LocalName == "ResourceDictionary" ? e.Elements() : new[] { e }))
                    resources[(string)child.Attribute(X + "Key")] = Create(child, root);
            }
            else if (property.GetValue(instance) is IList list && !property.CanWrite)
            {
                foreach (var child in element.Elements())
                    list.Add(Create(child, root));
            }
            else
            {
                property.SetValue(instance, Create(element.Elements().Single(), root));
            }
        }

        /// <summary>
        /// Child elements go to Children or to a property named Content, whereas Forms uses the
        /// type's ContentProperty attribute.
        /// </summary>
        static void AddContent(object instance, object child)
        {
            if (instance is Layout<View> layout)
                layout.Children.Add((View)child);
            else
                instance.GetType().GetProperty("Content").SetValue(instance, child);
        }

        static object Create(XElement element, object root)
        {
            var type = ResolveType(element.Name.NamespaceName, element.Name.LocalName);
            if (!element.HasElements && !string.IsNullOrWhiteSpace(element.Value))
                return Convert(element.Value.Trim(), type);
            var instance = Activator.CreateInstance(type);
            Apply(instance, element, root);
            return instance;
        }

        static Type ResolveType(string xmlns, string name)
        {
            if (!xmlns.StartsWith("clr-namespace:"))
                return typeof(Element).Assembly.GetType("Xamarin.Forms." + name, true);
            string fullName = xmlns.Substring(14).Split(';')[0] + "." + name;
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).First(t => t != null);
        }

        static object Convert(string value, Type type)
        {
            var invariant = CultureInfo.InvariantCulture;
            var numbers = value.Split(',').Select(v => double.Parse(v, invariant)).ToArray;
            if (type == typeof(string) || type == typeof(object))
                return value;
            if (type.IsEnum)
                return Enum.Parse(type, value);
            if (type == typeof(bool))
                return bool.Parse(value);
            if (type == typeof(int) || type == typeof(double) || type == typeof(float))
                return System.Convert.ChangeType(value, type, invariant);
            if (type == typeof(TimeSpan))
                return TimeSpan.Parse(value, invariant);
            if (type == typeof(Color))
                return value.StartsWith("#") ? Color.FromHex(value) : typeof(Color).GetField(value).GetValue(null);
            if (type == typeof(LayoutOptions))
                return typeof(LayoutOptions).GetField(value).GetValue(null);
            if (type == typeof(GridLength))
                return GridLength.Parse(value);
            if (type == typeof(ImageSource))
                return (ImageSource)value;
            if (type == typeof(System.Collections.Generic.IList<string>))
                return value.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            var n = numbers();
            if (type == typeof(Thickness))
                return n.Length == 1 ? new Thickness(n[0], n[0], n[0], n[0]) : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
            if (type == typeof(CornerRadius))
                return n.Length == 1 ? new CornerRadius(n[0], n[0], n[0], n[0]) : new CornerRadius(n[0], n[1], n[2], n[3]);
            throw new XamlParseException($"no conversion of \"{value}\" to {type.Name}");
        }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message) : base(message)
        {
        }
    }
}
