/*
 * Touches Android widget, collection and command members by subscribing to their events and
 * reading or writing their properties, which gives MvvmCross bindings, which reach these members
 * through reflection, static references that keep the Xamarin.Android linker from stripping them.
 * The methods share no state and need no call order. Each body exists only to name members; the
 * values it computes or assigns are not used elsewhere.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Input;

using Android.Widget;

using MvvmCross.Droid.Support.V7.AppCompat.Widget;
using MvvmCross.IoC;

namespace Ixrono.App4Sales.Client.Droid
{
    /// <summary>
    /// Linker please include.
    /// </summary>
    public class LinkerPleaseInclude
    {
        /// <summary>
        /// Linkers the please include.
        /// </summary>
        /// <param name="button">Button.</param>
        public void Include(Android.Widget.Button button)
        {
            // Subscribing keeps the Click add accessor, and the handler reads and writes Text so
            // both Text accessors stay.
            button.Click += (s, e) => {
                button.Text = button.Text + "";
            };

            // Reading and assigning Visibility references both its getter and setter.
            button.Visibility = button.Visibility + 1;
        }

        /// <summary>
        /// Linkers the please include.
        /// </summary>
        /// <param name="button">Button.</param>
        public void IncludeChecked(ToggleButton button)
        {
            // Negating and assigning Checked references both accessors of the ToggleButton
            // property.
            button.Checked = !button.Checked;
        }

        /// <summary>
        /// Linkers the please include.
        /// </summary>
        /// <param name="button">Button.</param>
        public void Include(ImageButton button)
        {
            button.Visibility = button.Visibility + 1;
        }

        /// <summary>
        /// Linkers the please include.
        /// </summary>
        /// <param name="checkBox">Check box.</param>
        public void Include(CheckBox checkBox)
        {
            // Keeps CheckedChange and the Checked getter and setter that two-way checkbox bindings
            // use.
            checkBox.CheckedChange += (sender, args) => {
                checkBox.Checked = !checkBox.Checked;
            };
        }

        /// <summary>
        /// Linkers the please include.
        /// </summary>
        /// <param name="view">View.</param>
        public void Include(Android.Views.View view)
        {
            view.Click += (s, e) => {
                // ContentDescription is read and written inside the Click handler so both of its
                // accessors are referenced.
                view.ContentDescription = view.ContentDescription + "";
            };

            view.Visibility = view.Visibility + 1;
        }

        /// <summary>
        /// Linkers the please include.
        /// </summary>
        /// <param name="text">Text.</param>
        public void Include(TextView text)
        {
            // Keeps TextChanged together with Text, which text bindings watch and update.
            text.TextChanged += (sender, args) => {
                text.Text = text.Text + "";
            };

            // Hint is appended with an empty string only to reference its getter and setter.
            text.Hint = text.Hint + "";
        }

        public void Include(Android.Widget.CompoundButton cb)
        {
            cb.CheckedChange += (sender, args) =>
            {
                cb.Checked = !cb.Checked;
            };
        }
        public void Include(SeekBar sb)
        {
            sb.ProgressChanged += (sender, args) =>
            {
                // ProgressChanged and both Progress accessors are referenced for seek bar
                // bindings.
                sb.Progress = sb.Progress + 1;
            };
        }
        public void Include(INotifyCollectionChanged changed)
        {
            changed.CollectionChanged += (s, e) =>
            {
                // The interpolated string reads every property of the collection change arguments;
                // the string itself is discarded.
                var test = $"{e.Action}{e.NewItems}{ e.NewStartingIndex}{ e.OldItems}{ e.OldStartingIndex}";
            };
        }
        public void Include(ICommand command)
        {
            command.CanExecuteChanged += (s, e) =>
            {
                // References CanExecuteChanged, CanExecute and Execute, with null as the command
                // parameter.
                if (command.CanExecute(null))
                    command.Execute(null);
            };
        }

        /// <summary>
        /// Include the specified switch.
        /// </summary>
        /// <param name="switch">Switch.</param>
        public void Include(Android.Widget.Switch @switch)
        {
            @switch.CheckedChange += (sender, args) =>
            {
                @switch.Checked = !@switch.Checked;
            };
        }

        public void Include(Android.Widget.TabWidget tabWidget)
        {
            // SetCurrentTab, FocusChange and Click are referenced so tab bindings can reach them.
            tabWidget.SetCurrentTab(0);
            tabWidget.FocusChange += (sender, e) =>
            {
                e.ToString();
            };
            tabWidget.Click += (sender, e) =>
            {
                e.ToString();
            };
        }
        public void Include(MvvmCross.IoC.MvxPropertyInjector injector)
        {
            // Constructing the injector references its parameterless constructor; replacing the
            // parameter has no effect on the caller.
            injector = new MvvmCross.IoC.MvxPropertyInjector();
        }

        public void Include(Android.Widget.LinearLayout layout)
        {
            // Each layout method keeps Click and the Visibility accessors for its own layout type.
            layout.Click += (s, e) =>
            {
                layout.Visibility = layout.Visibility - 1;
            };
        }

        public void Include(Android.Widget.RelativeLayout layout)
        {
            layout.Click += (s, e) =>
            {
                layout.Visibility = layout.Visibility - 1;
            };
        }

        public void Include(Android.Widget.TableLayout layout)
        {
            layout.Click += (s, e) =>
            {
                layout.Visibility = layout.Visibility - 1;
            };
        }
    }


}
