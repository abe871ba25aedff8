// Stand-in for Xamarin.Forms' element tree: elements with parents, layouts with children, content
// views, the controls with the properties the app sets, bindings (BindingContext flows down the tree;
// Entry.Text and DatePicker.Date write back to the source), taps and clicks. No layout, no drawing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    public abstract class BindableObject
    {
        object bindingContext;
        readonly Dictionary<string, Binding> bindings = new Dictionary<string, Binding>();
        bool updatingFromSource;

        public object BindingContext
        {
            get { return bindingContext ?? (this as Element)?.Parent?.BindingContext; }
            set
            {
                bindingContext = value;
                ApplyBindings();
            }
        }

        public void SetBinding(string propertyName, Binding binding)
        {
            bindings[propertyName] = binding;
            ApplyBindings();
        }

        /// <summary>
        /// Target values are read from the source only here, when a context, parent or binding is
        /// set. A source that raises PropertyChanged later does not update them, unlike Forms,
        /// which listens for that event.
        /// </summary>
        internal void ApplyBindings()
        {
            var context = BindingContext;
            if (context != null)
            {
                updatingFromSource = true;
                foreach (var binding in bindings)
                    GetType().GetProperty(binding.Key).SetValue(this, binding.Value.Read(context));
                updatingFromSource = false;
            }
            foreach (var child in (this as Element)?.LogicalChildren ?? Enumerable.Empty<Element>())
                child.ApplyBindings();
        }

        /// <summary>A two-way property changed: the value goes back to its binding's source.</summary>
        protected void OnPropertyChanged(string propertyName)
        {
            // Unlike Forms, no PropertyChanged event is raised here; the value only goes back to
            // the source. Setters that don't call this, such as Picker.SelectedIndex, which Forms
            // binds two-way by default, never write back.
            if (!updatingFromSource && bindings.TryGetValue(propertyName, out var binding) && BindingContext != null)
                BindingContext.GetType().GetProperty(binding.Path)?.SetValue(BindingContext, GetType().GetProperty(propertyName).GetValue(this));
        }
    }

    public abstract class Element : BindableObject
    {
        Element parent;

        public Element Parent
        {
            get { return parent; }
            set
            {
                parent = value;
                ApplyBindings();
            }
        }

        public string StyleId { get; set; }

        public IList<string> StyleClass { get; set; }

        public virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();

        public INavigation Navigation
        {
            get
            {
                for (Element e = this; e != null; e = e.Parent)
                {
                    if (e is NavigationPage navigationPage)
                        return navigationPage;
                }
                return null;
            }
        }
    }

    /// <summary>A list of elements that sets their parent.</summary>
    public class ElementCollection<T> : ObservableCollection<T> where T : Element
    {
        readonly Element owner;

        public ElementCollection(Element owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Removing a child leaves its Parent set, unlike Forms, which clears it.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            item.Parent = owner;
        }
    }

    public abstract class VisualElement : Element
    {
        public bool IsVisible { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
        public Color BackgroundColor { get; set; }
        public double HeightRequest { get; set; } = -1;
        public double WidthRequest { get; set; } = -1;
    }

    public abstract class View : VisualElement
    {
        public Thickness Margin { get; set; }
        public LayoutOptions HorizontalOptions { get; set; }
        public LayoutOptions VerticalOptions { get; set; }
        public IList<TapGestureRecognizer> GestureRecognizers { get; } = new List<TapGestureRecognizer>();
    }

    public class TapGestureRecognizer
    {
        public int NumberOfTapsRequired { get; set; } = 1;

        public event EventHandler Tapped;

        public void SendTapped(View sender) => Tapped?.Invoke(sender, EventArgs.Empty);
    }

    public abstract class Layout : View
    {
        public Thickness Padding { get; set; }
    }

    public abstract class Layout<T> : Layout where T : View
    {
        protected Layout()
        {
            Children = new ElementCollection<T>(this);
        }

        public ElementCollection<T> Children { get; }

        public override IEnumerable<Element> LogicalChildren => Children;
    }

    public class StackLayout : Layout<View>
    {
        public StackOrientation Orientation { get; set; }
        public double Spacing { get; set; } = 6;
    }

    public class Grid : Layout<View>
    {
        static readonly ConditionalWeakTable<BindableObject, Tuple<int, int>> cells = new ConditionalWeakTable<BindableObject, Tuple<int, int>>();

        public new GridChildren Children { get; }

        public Grid()
        {
            Children = new GridChildren(this);
        }

        public IList<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public IList<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();

        public static void SetRow(BindableObject view, int row) => cells.AddOrUpdate(view, Tuple.Create(row, GetColumn(view)));

        public static void SetColumn(BindableObject view, int column) => cells.AddOrUpdate(view, Tuple.Create(GetRow(view), column));

        public static int GetRow(BindableObject view) => cells.TryGetValue(view, out var cell) ? cell.Item1 : 0;

        public static int GetColumn(BindableObject view) => cells.TryGetValue(view, out var cell) ? cell.Item2 : 0;

        public class GridChildren
        {
            readonly Grid grid;

            public GridChildren(Grid grid)
            {
                this.grid = grid;
            }

            public void Add(View view) => ((Layout<View>)grid).Children.Add(view);

            public void Add(View view, int left, int top)
            {
                SetRow(view, top);
                SetColumn(view, left);
                Add(view);
            }
        }
    }

    public class ContentView : Layout
    {
        View content;

        public View Content
        {
            get { return content; }
            set
            {
                content = value;
                if (value != null)
                    value.Parent = this;
            }
        }

        public override IEnumerable<Element> LogicalChildren => content == null ? Enumerable.Empty<Element>() : new[] { content };
    }

    public class ScrollView : ContentView
    {
    }

    public class Frame : ContentView
    {
        public bool HasShadow { get; set; }
        public float CornerRadius { get; set; }
    }

    public class Label : View
    {
        public string Text { get; set; }
        public Color TextColor { get; set; }
        public TextDecorations TextDecorations { get; set; }
        public TextAlignment HorizontalTextAlignment { get; set; }
        public TextAlignment VerticalTextAlignment { get; set; }
    }

    public class Button : View
    {
        public string Text { get; set; }
        public Color TextColor { get; set; }
        public ImageSource ImageSource { get; set; }

        public event EventHandler Clicked;

        public void SendClicked() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public class Image : View
    {
        public ImageSource Source { get; set; }
        public Aspect Aspect { get; set; }
    }

    public class BoxView : View
    {
    }

    public class ActivityIndicator : View
    {
        public bool IsRunning { get; set; }
    }

    public class Entry : View
    {
        string text;

        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        public string Placeholder { get; set; }
        public TextAlignment HorizontalTextAlignment { get; set; }
    }

    public class DatePicker : View
    {
        DateTime date = DateTime.Today;

        public DateTime Date
        {
            get { return date; }
            set
            {
                date = value;
                OnPropertyChanged(nameof(Date));
            }
        }
    }

    public class TimePicker : View
    {
        public TimeSpan Time { get; set; }
        public string Format { get; set; }
    }

    public class Picker : View
    {
        int selectedIndex = -1;

        public string Title { get; set; }
        public Color TitleColor { get; set; }
        IList itemsSource;

        public IList ItemsSource
        {
            get { return itemsSource; }
            set
            {
                itemsSource = value;
                if (value is INotifyCollectionChanged changing)
                    changing.CollectionChanged += (s, e) => SelectedIndex = Math.Min(SelectedIndex, itemsSource.Count - 1);
            }
        }
        public Binding ItemDisplayBinding { get; set; }

        public event EventHandler SelectedIndexChanged;

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                // An index outside the items is stored as given, unlike Forms, which clamps
                // SelectedIndex to between -1 and the item count minus one.
                if (value == selectedIndex)
                    return;
                selectedIndex = value;
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public object SelectedItem
        {
            get { return selectedIndex >= 0 && ItemsSource != null && selectedIndex < ItemsSource.Count ? ItemsSource[selectedIndex] : null; }
            set { SelectedIndex = ItemsSource?.IndexOf(value) ?? -1; }
        }

        /// <summary>The texts the picker shows for its items.</summary>
        public IEnumerable<string> ItemTexts => (ItemsSource ?? new object[0]).Cast<object>()
            .Select(item => ItemDisplayBinding == null ? item?.ToString() : ItemDisplayBinding.Read(item)?.ToString());
    }
}
