/*
 * Runs a multi-select action mode for list items that can be marked as selected. StartActionMode
 * opens the support action mode with this object as the callback and selects the first item. Later
 * ToggleSelection calls add or remove items, keep each item's IsSelected flag in step with
 * SelectedItems and show the count in the mode title. Menu clicks go to the supplied callback by
 * item id. Finish clears all selections, closes the mode if asked to and then calls the finished
 * callback; the system's destroy callback also leads to Finish, but without closing the mode
 * again.
 */
using Android.Support.V7.App;
using Android.Support.V7.View;
using Android.Views;
using Ixrono.App4Sales.Client.Models.Interfaces;
using Ixrono.MvvmcrossEx.Core.Extensions;
using System;
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Droid.Handlers
{
    public class ActionModeHandler<TObject> : Java.Lang.Object, ActionMode.ICallback
        where TObject : ISelectable
    {
        private App4Sales.Client.Droid.Views.ViewBase _activity;
        private Action _onActionModeFinished;
        private Func<int, bool> _onActionItemClicked;
        /// <summary>
        /// Null until StartActionMode runs; while it is null, ToggleSelection ignores every call.
        /// </summary>
        private ActionMode _actionMode;

        /// <summary>
        /// Should be enabled for the action when SelectedItems is > 0.
        /// </summary>
        public bool ActionModeEnabled
        {
            get => SelectedItems?.Count > 0;
        }
        public Action FinishedCallback { get; }
        public List<TObject> SelectedItems { get; }

        public ActionModeHandler(App4Sales.Client.Droid.Views.ViewBase activity, Func<int, bool> onActionItemClicked, Action onActionModeFinished)
        {
            _activity = activity;
            _onActionItemClicked = onActionItemClicked;
            _onActionModeFinished = onActionModeFinished;
            SelectedItems = new List<TObject>();
        }

        public void ToggleSelection(TObject obj)
        {
            if (_actionMode == null)
            {
                return;
            }

            if (SelectedItems.Contains(obj))
            {
                obj.IsSelected = false;

                // Deselecting the last item ends the whole mode instead of leaving it open with
                // zero items; Finish then empties the list.
                if (SelectedItems.Count == 1)
                {
                    Finish(true);
                    return;
                }
                else
                {
                    SelectedItems.Remove(obj);
                }
            }
            else
            {
                obj.IsSelected = true;

                SelectedItems.Add(obj);
            }

            // E.g. with three items selected, the title shows 3 followed by the translated word.
            _actionMode.Title = string.Format("{0} {1}", SelectedItems.Count, "Selected".Translate());
        }

        public void StartActionMode(TObject obj)
        {
            // The mode must exist before ToggleSelection runs, because that method returns early
            // while _actionMode is null.
            _actionMode = ((AppCompatActivity)_activity).StartSupportActionMode(this);
            ToggleSelection(obj);
        }

        public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
        {
            // The callback's result is ignored and the click is always reported as handled.
            _onActionItemClicked?.Invoke(item.ItemId);

            return true;
        }

        /// <summary>
        /// It only creates the menu on the first pass. Needed if there are multiple actions that should be put in a menu.
        /// </summary>
        public bool OnCreateActionMode(ActionMode mode, IMenu menu)
        {
            mode.MenuInflater.Inflate(Resource.Menu.action_menu, menu);

            return true;
        }

        /// <summary>
        /// To reset the ActionMode to the state it was in when coming out of the Activity.
        /// </summary>
        public void OnDestroyActionMode(ActionMode mode)
        {
            // Passes false because the mode is already being destroyed, so Finish only clears the
            // selection and notifies.
            Finish(false);
        }

        /// <summary>
        /// Used to prepare the item in the menu.
        /// </summary>
        public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
        {
            // Returning false tells the framework that the menu was not changed.
            return false;
        }

        public void Finish(bool shouldFinish = true)
        {
            // Returns early when nothing is selected. So when Finish(true) closes the mode and the
            // framework calls OnDestroyActionMode, the list is already empty and the finished
            // callback does not run a second time.
            if (!ActionModeEnabled)
            {
                return;
            }

            SelectedItems.ForEach(obj => obj.IsSelected = false);

            // The list is cleared before the mode is closed so that the destroy callback this
            // triggers finds nothing selected.
            SelectedItems.Clear();

            if (shouldFinish)
            {
                _actionMode?.Finish();
            }

            _onActionModeFinished?.Invoke();
        }
    }
}
