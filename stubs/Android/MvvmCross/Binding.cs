// Stand-in for MvvmCross 6's binding engine (not served here): bindings between a view's properties and a data
// context's paths, from fluent binding sets and from layouts' MvxBind attributes, with value converters by name and
// custom target bindings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Converters;
using MvvmCross.UI;

namespace MvvmCross.Binding
{
    public enum MvxBindingMode
    {
        Default,
        TwoWay,
        OneWay,
        OneTime,
        OneWayToSource
    }

    /// <summary>What one binding says: target property, source path, converter and mode.</summary>
    public class MvxBindingDescription
    {
        public string TargetName { get; set; }
        public string SourcePath { get; set; }
        public string Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object CommandParameter { get; set; }
        public MvxBindingMode Mode { get; set; }

        /// <summary>Reads "Text Username; Click SaveCommand; Visibility IsBusy, Converter=Visibility, ConverterParameter=x".</summary>
        public static IEnumerable<MvxBindingDescription> Parse(string text) =>
            text.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(part =>
            {
                // This stub reads only the Swiss form "Target Path, Key=Value"; MvvmCross also
                // reads Tibet expressions such as a converter call Name(Path), which this stub
                // takes whole as a plain source path.
                var pieces = part.Split(',', StringSplitOptions.TrimEntries);
                var head = pieces[0].Split(' ', 2, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                var description = new MvxBindingDescription { TargetName = head[0], SourcePath = head.Length > 1 ? head[1] : string.Empty };
                foreach (var option in pieces.Skip(1).Select(p => p.Split('=', 2, StringSplitOptions.TrimEntries)))
                {
                    switch (option[0])
                    {
                        case "Converter":
                            description.Converter = option[1];
                            break;
                        case "ConverterParameter":
                            description.ConverterParameter = option[1].Trim('\'');
                            break;
                        case "CommandParameter":
                            description.CommandParameter = option[1].Trim('\'');
                            break;
                        case "Mode":
                            description.Mode = Enum.Parse<MvxBindingMode>(option[1]);
                            break;
                    }
                }

                return description;
            }).ToList();
    }

    /// <summary>
    /// One live binding. It follows every INotifyPropertyChanged along the source path and writes the
    /// (converted) value to the target; for a two-way target it writes the target's changes back.
    /// A Click target runs the source command, or the source method of that name.
    /// </summary>
    public class MvxFullBinding : IDisposable
    {
        private readonly object _target;
        private readonly MvxBindingDescription _description;
        private readonly IMvxTargetBinding _customTarget;
        private readonly List<(INotifyPropertyChanged Source, PropertyChangedEventHandler Handler)> _subscriptions = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        private object _dataContext;
        private bool _updatingTarget;
        private Action _detachTarget;

        public MvxFullBinding(object target, MvxBindingDescription description)
        {
            _target = target;
            _description = description;
            _customTarget = Mvx.IoCProvider.CanResolve<MvxTargetBindingFactoryRegistry>()
                ? Mvx.IoCProvider.Resolve<MvxTargetBindingFactoryRegistry>().Create(target, description.TargetName)
                : null;
            AttachTarget();
        }

        public object DataContext
        {
            get => _dataContext;
            set
            {
                _dataContext = value;
                Subscribe();
                UpdateTarget();
            }
        }

        /// <summary>The members of the source path: property names and list indexes such as [0].</summary>
        private string[] Path => System.Text.RegularExpressions.Regex.Matches(_description.SourcePath ?? string.Empty, @"\[\d+\]|[^.\[\]]+").Select(m => m.Value).ToArray();

        /// <summary>The most derived property of that name, as a hiding (new) property hides the others.</summary>
        private static PropertyInfo Property(object owner, string name) => owner?.GetType().GetProperties()
            .Where(p => p.Name == name && p.GetIndexParameters().Length == 0).OrderByDescending(p => Depth(p.DeclaringType)).FirstOrDefault();

        private static int Depth(Type type) => type == null ? 0 : 1 + Depth(type.BaseType);

        /// <summary>A member's value: the property of that name, or the list's item at an index such as [0].</summary>
        private static object Value(object owner, string name) => name.StartsWith('[')
            ? owner is IList list && int.Parse(name.Trim('[', ']')) < list.Count ? list[int.Parse(name.Trim('[', ']'))] : null
            : Property(owner, name)?.GetValue(owner);

        private IMvxValueConverter Converter => _description.Converter == null ? null : MvxValueConverterRegistry.Find(_description.Converter);

        private PropertyInfo TargetProperty => _target.GetType().GetProperties().Where(p => string.Equals(p.Name, _description.TargetName, StringComparison.OrdinalIgnoreCase))
            .OrderBy(p => p.DeclaringType == _target.GetType() ? 0 : 1).FirstOrDefault();

        private MvxBindingMode Mode => _description.Mode != MvxBindingMode.Default
            ? _description.Mode
            : _customTarget?.DefaultMode ?? (IsTwoWayTarget ? MvxBindingMode.TwoWay : MvxBindingMode.OneWay);

        private bool IsTwoWayTarget => (_target is EditText && _description.TargetName == "Text") ||
                                       (_target is CompoundButton && _description.TargetName == "Checked") ||
                                       (_target is SeekBar && _description.TargetName == "Progress") ||
                                       (_target is MvvmCross.Platforms.Android.Binding.Views.MvxSpinner && _description.TargetName == "SelectedItem");

        private void Subscribe()
        {
            Unsubscribe();
            object current = _dataContext;
            foreach (var name in Path)
            {
                if (current is INotifyPropertyChanged notify)
                {
                    var member = name;
                    PropertyChangedEventHandler handler = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == member)
                        {
                            OnMainThread(() =>
                            {
                                Subscribe();
                                UpdateTarget();
                            });
                        }
                    };
                    notify.PropertyChanged += handler;
                    _subscriptions.Add((notify, handler));
                }

                current = Value(current, name);
            }
        }

        /// <summary>Views change on the main thread, whichever thread the source changed on.</summary>
        private static void OnMainThread(Action action)
        {
            var looper = Android.OS.Looper.MainLooper;
            if (looper.Thread == null || looper.IsCurrentThread)
            {
                action();
            }
            else
            {
                looper.Post(action);
            }
        }

        private void Unsubscribe()
        {
            foreach (var (source, handler) in _subscriptions)
            {
                source.PropertyChanged -= handler;
            }

            _subscriptions.Clear();
        }

        /// <summary>The object that holds the last member of the path, and that member's name.</summary>
        private (object Owner, string Member) Leaf()
        {
            var path = Path;
            object owner = _dataContext;
            foreach (var name in path.Take(path.Length - 1))
            {
                owner = Value(owner, name);
            }

            return (owner, path.LastOrDefault());
        }

        /// <summary>The value at the path; a method at the end of the path is a command that calls it.</summary>
        private object SourceValue()
        {
            var (owner, member) = Leaf();
            var property = Property(owner, member ?? string.Empty);
            if (member == null || property != null || member.StartsWith('['))
            {
                return member == null ? owner : Value(owner, member);
            }

            var method = owner?.GetType().GetMethods().FirstOrDefault(m => m.Name == member && m.GetParameters().Length <= 1);
            return method == null ? null : new MethodCommand(owner, method);
        }

        private sealed class MethodCommand : ICommand
        {
            private readonly object _owner;
            private readonly MethodInfo _method;

            public MethodCommand(object owner, MethodInfo method)
            {
                _owner = owner;
                _method = method;
            }

            public event EventHandler CanExecuteChanged { add { } remove { } }

            public bool CanExecute(object parameter) => true;

            /// <summary>Calls the method; a text parameter (a CommandParameter) is converted to the method's parameter type.</summary>
            public void Execute(object parameter)
            {
                var type = _method.GetParameters().FirstOrDefault()?.ParameterType;
                if (parameter is string text && type != null && type != typeof(string))
                {
                    parameter = Convert.ChangeType(text, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
                }

                if (_method.Invoke(_owner, type == null ? null : new[] { parameter }) is System.Threading.Tasks.Task task)
                {
                    task.ContinueWith(t => Android.App.ActivityThread.Report(t.Exception), System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
                }
            }
        }

        private void UpdateTarget()
        {
            if (Mode == MvxBindingMode.OneWayToSource || _description.TargetName == "Click")
            {
                return;
            }

            object value;
            try
            {
                value = SourceValue();
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                // As MvvmCross does, a source that throws is logged and the target keeps its value.
                System.Diagnostics.Trace.WriteLine($"MvxBind: problem seen reading {_description.SourcePath} - {e.InnerException}");
                return;
            }

            var targetType = _customTarget?.TargetType ?? TargetProperty?.PropertyType ?? typeof(object);
            if (Converter != null)
            {
                value = Converter.Convert(value, targetType, _description.ConverterParameter, CultureInfo.CurrentUICulture);
            }

            _updatingTarget = true;
            try
            {
                if (_customTarget != null)
                {
                    _customTarget.SetValue(value);
                }
                else if (TargetProperty?.CanWrite == true)
                {
                    TargetProperty.SetValue(_target, ToTargetType(value, TargetProperty.PropertyType));
                }
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                // As MvvmCross does, a target that throws is logged and the binding goes on.
                System.Diagnostics.Trace.WriteLine($"MvxBind: problem seen during binding execution for {TargetProperty?.Name} - {e.InnerException}");
            }
            finally
            {
                _updatingTarget = false;
            }
        }

        private static object ToTargetType(object value, Type type)
        {
            if (value is MvxVisibility visibility && type == typeof(ViewStates))
            {
                return visibility == MvxVisibility.Visible ? ViewStates.Visible : visibility == MvxVisibility.Hidden ? ViewStates.Invisible : ViewStates.Gone;
            }

            if (value is bool visible && type == typeof(ViewStates))
            {
                return visible ? ViewStates.Visible : ViewStates.Gone;
            }

            if (type == typeof(string))
            {
                return value?.ToString();
            }

            if (value == null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }

            if (type.IsEnum && value is Enum)
            {
                // An enum of another type takes the member of the same value, as MvvmCross converts it.
                return Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }

            return type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
        }

        private void UpdateSource(object targetValue)
        {
            if (_updatingTarget || Mode == MvxBindingMode.OneWay || Mode == MvxBindingMode.OneTime)
            {
                return;
            }

            var (owner, member) = Leaf();
            var property = Property(owner, member ?? string.Empty);
            if (property?.CanWrite != true)
            {
                return;
            }

            var value = Converter != null
                ? Converter.ConvertBack(targetValue, property.PropertyType, _description.ConverterParameter, CultureInfo.CurrentUICulture)
                : targetValue;
            try
            {
                property.SetValue(owner, ToTargetType(value, property.PropertyType));
            }
            catch (FormatException)
            {
                // Text that is no value of the source's type (an empty or half-typed number) leaves the source as it is.
            }
        }

        /// <summary>Runs the source command, or calls the source method of that name.</summary>
        private void Execute(object parameter)
        {
            if (SourceValue() is ICommand command && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }

        private void AttachTarget()
        {
            // A custom target binding here only receives values: the stub's IMvxTargetBinding has
            // no ValueChanged event or SubscribeToEvents, so a custom target's changes never reach
            // the source, unlike MvvmCross, whose target bindings can report changes back for
            // two-way modes.
            if (_customTarget != null)
            {
                return;
            }

            switch (_target)
            {
                case View view when _description.TargetName == "Click":
                    EventHandler click = (s, e) => Execute(_description.CommandParameter);
                    view.Click += click;
                    _detachTarget = () => view.Click -= click;
                    break;
                case EditText text when _description.TargetName == "Text":
                    EventHandler<TextView.TextChangedEventArgs> changed = (s, e) => UpdateSource(text.Text);
                    text.TextChanged += changed;
                    _detachTarget = () => text.TextChanged -= changed;
                    break;
                case CompoundButton button when _description.TargetName == "Checked":
                    EventHandler<CompoundButton.CheckedChangeEventArgs> checkedChange = (s, e) => UpdateSource(e.IsChecked);
                    button.CheckedChange += checkedChange;
                    _detachTarget = () => button.CheckedChange -= checkedChange;
                    break;
                case MvvmCross.Platforms.Android.Binding.Views.MvxSpinner spinner when _description.TargetName == "SelectedItem":
                    EventHandler<AdapterView.ItemSelectedEventArgs> selected = (s, e) => UpdateSource(spinner.SelectedItem);
                    spinner.ItemSelected += selected;
                    _detachTarget = () => spinner.ItemSelected -= selected;
                    break;
                case SeekBar bar when _description.TargetName == "Progress":
                    EventHandler<SeekBar.ProgressChangedEventArgs> progress = (s, e) => UpdateSource(e.Progress);
                    bar.ProgressChanged += progress;
                    _detachTarget = () => bar.ProgressChanged -= progress;
                    break;
            }
        }

        /// <summary>
        /// The custom target binding is not disposed here, unlike MvvmCross, whose full binding
        /// disposes its target binding along with its source binding.
        /// </summary>
        public void Dispose()
        {
            Unsubscribe();
            _detachTarget?.Invoke();
        }
    }

    /// <summary>The value converters of the setup's assemblies by name: the type name less "Mvx" and "ValueConverter" or "Converter".</summary>
    public static class MvxValueConverterRegistry
    {
        private static readonly Dictionary<string, IMvxValueConverter> Converters = new Dictionary<string, IMvxValueConverter>();

        public static void Fill(IEnumerable<Assembly> assemblies)
        {
            foreach (var type in assemblies.Distinct().SelectMany(a => a.GetTypes())
                         .Where(t => !t.IsAbstract && typeof(IMvxValueConverter).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null))
            {
                var name = type.Name.StartsWith("Mvx") ? type.Name[3..] : type.Name;
                name = name.EndsWith("ValueConverter") ? name[..^"ValueConverter".Length] : name.EndsWith("Converter") ? name[..^"Converter".Length] : name;
                Converters[name] = (IMvxValueConverter)Activator.CreateInstance(type);
            }
        }

        public static IMvxValueConverter Find(string name) =>
            Converters.TryGetValue(name, out var converter) ? converter : throw new InvalidOperationException("No value converter named " + name);
    }
}

namespace MvvmCross.Binding.Bindings.Target
{
    public interface IMvxTargetBinding : IDisposable
    {
        Type TargetType { get; }
        MvxBindingMode DefaultMode { get; }
        void SetValue(object value);
    }
}

namespace MvvmCross.Binding.Bindings.Target.Construction
{
    public interface IMvxPluginTargetBindingFactory
    {
        IMvxTargetBinding CreateBinding(object target, string targetName);
    }

    public interface IMvxTargetBindingFactoryRegistry
    {
        void RegisterFactory(IMvxPluginTargetBindingFactory factory);
    }

    /// <summary>Makes the custom binding of a target name for views of type TTarget.</summary>
    public class MvxCustomBindingFactory<TTarget> : IMvxPluginTargetBindingFactory where TTarget : class
    {
        private readonly string _targetName;
        private readonly Func<TTarget, IMvxTargetBinding> _create;

        public MvxCustomBindingFactory(string targetName, Func<TTarget, IMvxTargetBinding> create)
        {
            _targetName = targetName;
            _create = create;
        }

        public IMvxTargetBinding CreateBinding(object target, string targetName) =>
            target is TTarget typed && targetName == _targetName ? _create(typed) : null;
    }

    public class MvxTargetBindingFactoryRegistry : IMvxTargetBindingFactoryRegistry
    {
        private readonly List<IMvxPluginTargetBindingFactory> _factories = new List<IMvxPluginTargetBindingFactory>();

        public void RegisterFactory(IMvxPluginTargetBindingFactory factory) => _factories.Add(factory);

        public IMvxTargetBinding Create(object target, string targetName) =>
            _factories.Select(f => f.CreateBinding(target, targetName)).FirstOrDefault(b => b != null);
    }
}


namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxBindingContext
    {
        object DataContext { get; set; }
        void Add(object target, MvxBindingDescription description);
        void ClearAllBindings();
    }

    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }

    /// <summary>A data context and the bindings to it: setting the data context moves every binding to it.</summary>
    public class MvxBindingContext : IMvxBindingContext
    {
        private readonly List<MvxFullBinding> _bindings = new List<MvxFullBinding>();
        private object _dataContext;

        public MvxBindingContext(object dataContext = null)
        {
            _dataContext = dataContext;
        }

        public object DataContext
        {
            get => _dataContext;
            set
            {
                _dataContext = value;
                foreach (var binding in _bindings.ToList())
                {
                    binding.DataContext = value;
                }
            }
        }

        public void Add(object target, MvxBindingDescription description)
        {
            var binding = new MvxFullBinding(target, description);
            _bindings.Add(binding);
            binding.DataContext = _dataContext;
        }

        public void ClearAllBindings()
        {
            _bindings.ForEach(b => b.Dispose());
            _bindings.Clear();
        }
    }

    public class MvxFluentBindingDescription<TTarget, TSource>
    {
        private readonly IMvxBindingContextOwner _owner;
        private readonly TTarget _target;
        private bool _applied;

        internal MvxFluentBindingDescription(IMvxBindingContextOwner owner, TTarget target)
        {
            _owner = owner;
            _target = target;
        }

        internal MvxBindingDescription Description { get; } = new MvxBindingDescription();

        private static string PathOf(LambdaExpression expression)
        {
            var names = new List<string>();
            var body = expression.Body is UnaryExpression unary ? unary.Operand : expression.Body;
            while (body is MemberExpression member)
            {
                names.Insert(0, member.Member.Name);
                body = member.Expression;
            }

            return string.Join(".", names);
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetProperty)
        {
            Description.TargetName = PathOf(targetProperty);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(string targetName)
        {
            Description.TargetName = targetName;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourceProperty)
        {
            Description.SourcePath = PathOf(sourceProperty);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(string sourcePath)
        {
            Description.SourcePath = sourcePath;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(string converterName, object converterParameter = null)
        {
            Description.Converter = converterName;
            Description.ConverterParameter = converterParameter;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> OneWay() => Mode(MvxBindingMode.OneWay);

        public MvxFluentBindingDescription<TTarget, TSource> Mode(MvxBindingMode mode)
        {
            Description.Mode = mode;
            return this;
        }

        public void Apply()
        {
            if (_applied)
            {
                return;
            }

            _applied = true;
            Description.TargetName ??= "Text";
            _owner.BindingContext.Add(_target, Description);
        }
    }

    /// <summary>Bindings of an owner's views to its data context of type TSource, made on Apply.</summary>
    public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource> where TOwningTarget : class, IMvxBindingContextOwner
    {
        private readonly TOwningTarget _owner;
        private readonly List<Action> _descriptions = new List<Action>();

        public MvxFluentBindingDescriptionSet(TOwningTarget owner)
        {
            _owner = owner;
        }

        public MvxFluentBindingDescription<TChildTarget, TSource> Bind<TChildTarget>(TChildTarget target)
        {
            var description = new MvxFluentBindingDescription<TChildTarget, TSource>(_owner, target);
            _descriptions.Add(description.Apply);
            return description;
        }

        public void Apply()
        {
            foreach (var apply in _descriptions.ToList())
            {
                apply();
            }
        }
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TOwningTarget, TSource> CreateBindingSet<TOwningTarget, TSource>(this TOwningTarget owner)
            where TOwningTarget : class, IMvxBindingContextOwner => new MvxFluentBindingDescriptionSet<TOwningTarget, TSource>(owner);
    }
}
