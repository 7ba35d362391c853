// Stand-in for the phone's Silverlight runtime: the members DoubleTap calls, and a XAML reader that
// builds the embedded .xaml files by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using WindowsPhone;

namespace System.ComponentModel
{
    public static class DesignerProperties { public static bool IsInDesignTool => false; }
}

namespace System.Windows
{
    public class Application
    {
        public Application() { Current = this; }
        public static Application Current { get; private set; }
        public UIElement RootVisual;
        public SilverlightHost Host { get; } = new SilverlightHost();
        public List<object> ApplicationLifetimeObjects { get; } = new List<object>();
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator) => Xaml.Build(
            Xaml.Read(component.GetType().Assembly, resourceLocator.OriginalString.Split(";component/")[1]),
            component, (component as FrameworkElement)?.Names, component);

        // True when a handler marked it handled; an exception from a handler ends the app.
        internal bool Handle(Exception exception)
        {
            var e = new ApplicationUnhandledExceptionEventArgs { ExceptionObject = exception };
            UnhandledException?.Invoke(this, e);
            return e.Handled;
        }
    }

    public class SilverlightHost { public Settings Settings { get; } = new Settings(); }
    /// <summary>
    /// Only stored here; on the phone, turning it on shows the frame-rate counters over the app.
    /// </summary>
    public class Settings { public bool EnableFrameRateCounter; }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public Exception ExceptionObject;
        public bool Handled;
    }

    public class UIElement
    {
        internal Threading.DispatcherTimer Fade;
        public double Opacity = 1;
        public event EventHandler<GestureEventArgs> Tap, DoubleTap;
        internal void Touch(bool twice) => (twice ? DoubleTap : Tap)?.Invoke(this, new GestureEventArgs());
    }

    /// <summary>
    /// One value each in this stub, where Silverlight also has Center, Right, Stretch and Bottom;
    /// the stub's Render places elements by Margin alone.
    /// </summary>
    public enum HorizontalAlignment { Left }
    public enum VerticalAlignment { Top }

    public record struct Thickness(double Left, double Top, double Right, double Bottom);

    public class FrameworkElement : UIElement
    {
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();
        public Thickness Margin;
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        /// <summary>
        /// A fixed 0 here, with no layout pass, where Silverlight gives the element's rendered
        /// height.
        /// </summary>
        public virtual double ActualHeight => 0;
        public object FindName(string name) => Names.GetValueOrDefault(name);
    }

    public class ResourceDictionary : List<object> { }
    public class Style : List<Setter> { public Type TargetType { get; set; } }

    public class Setter { public string Property { get; set; } public object Value { get; set; } }
}

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        internal UIElement TemplateRoot;
        public ControlTemplate Template { get; set; }
        protected object DefaultStyleKey { get; set; }
        public override double ActualHeight => (TemplateRoot as FrameworkElement)?.ActualHeight ?? 0;
        public virtual void OnApplyTemplate() { }

        // The first layout pass: DefaultStyleKey's Style in Themes/Generic.xaml, a new copy of its template.
        internal void ApplyTemplate()
        {
            if (TemplateRoot != null || DefaultStyleKey is not Type key)
                return;
            var styles = (ResourceDictionary)Xaml.Build(Xaml.Read(key.Assembly, "Themes/Generic.xaml"), null, Names);
            foreach (var setter in styles.OfType<Style>().First(s => s.TargetType == key))
                GetType().GetProperty(setter.Property).SetValue(this, setter.Value);
            TemplateRoot = (UIElement)Xaml.Build(Template.Content, this, Names);
            OnApplyTemplate();
        }
    }

    public class ContentControl : Control { public object Content { get; set; } }
    public class ControlTemplate { internal XElement Content; }

    public class Panel : FrameworkElement
    {
        public List<UIElement> Children { get; } = new List<UIElement>();
        public string Background { get; set; }
    }

    public class Grid : Panel { }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
        public string Foreground { get; set; }
        public double FontSize { get; set; }
        /// <summary>
        /// Just the font size here, where Silverlight gives the height the text takes after layout.
        /// </summary>
        public override double ActualHeight => FontSize;
    }
}

namespace System.Windows.Media.Animation
{
    public enum EasingMode { EaseOut }

    public class CubicEase
    {
        public EasingMode EasingMode { get; set; }
        /// <summary>
        /// EasingMode is ignored, so this is always the ease-out curve, which Silverlight's
        /// CubicEase gives only for EaseOut (EaseIn would give t cubed); for time 0.5 it gives 1 -
        /// 0.125 = 0.875.
        /// </summary>
        internal double Ease(double time) => 1 - Math.Pow(1 - time, 3);
    }
}

namespace System.Windows.Input { public class GestureEventArgs : EventArgs { } }

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs { }
    public class NavigationFailedEventArgs : EventArgs { }
}

namespace System.Windows.Threading
{
    public class DispatcherTimer
    {
        readonly Phone phone = Phone.Current;
        internal DateTime Due;
        public TimeSpan Interval { get; set; }
        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            Due = DateTime.Now + Interval;
            phone.Timers.Add(this);
        }

        public void Stop() => phone.Timers.Remove(this);

        internal void Fire()
        {
            Due = DateTime.Now + Interval;
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace WindowsPhone
{
    internal static class Xaml
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        internal static XElement Read(Assembly assembly, string name) => XElement.Load(assembly.GetManifestResourceStream(name));

        // Builds element onto target (a new object when null): events to root's methods, x:Name into names.
        internal static object Build(XElement element, object root, Dictionary<string, object> names, object target = null)
        {
            var obj = target ?? Activator.CreateInstance(TypeOf(element.Name));
            foreach (var a in element.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name != X + "Class"))
            {
                var name = a.Name.LocalName.Split('.');
                if (a.Name == X + "Name")
                    names[a.Value] = obj;
                else if (name.Length == 2)
                {
                    var set = TypeOf(a.Name.Namespace + name[0]).GetMethod("Set" + name[1]);
                    set.Invoke(null, new[] { obj, Value(a.Value, set.GetParameters()[1].ParameterType, element) });
                }
                else if (obj.GetType().GetEvent(a.Name.LocalName) is EventInfo e)
                    e.AddEventHandler(obj, Delegate.CreateDelegate(e.EventHandlerType, root, a.Value));
                else
                {
                    var p = obj.GetType().GetProperty(a.Name.LocalName);
                    p.SetValue(obj, Value(a.Value, p.PropertyType, element));
                }
            }
            foreach (var child in element.Elements())
            {
                var name = child.Name.LocalName.Split('.');
                if (obj is ControlTemplate template)
                    template.Content = child;
                else if (name.Length == 2)
                {
                    var p = obj.GetType().GetProperty(name[1]);
                    foreach (var value in child.Elements().Select(v => Build(v, root, names)))
                        if (p.GetValue(obj) is IList list) list.Add(value); else p.SetValue(obj, value);
                }
                else if (((obj as Panel)?.Children ?? obj as IList) is IList list)
                    list.Add(Build(child, root, names));
                else
                    ((ContentControl)obj).Content = Build(child, root, names);
            }
            return obj;
        }

        // The presentation namespace stands for System.Windows(.Controls), clr-namespace: for that namespace.
        static Type TypeOf(XName name)
        {
            var ns = name.NamespaceName;
            var spaces = ns.StartsWith("clr-namespace:") ? new[] { ns.Substring(14).Split(';')[0] } : new[] { "System.Windows", "System.Windows.Controls" };
            return AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => spaces.Select(s => a.GetType(s + "." + name.LocalName))).First(t => t != null);
        }

        static object Value(string text, Type type, XElement element) => type == typeof(Type)
            ? TypeOf(element.GetNamespaceOfPrefix(text.Split(':')[0]) + text.Split(':')[1])
            : type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }
}
