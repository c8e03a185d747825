/*
 * Displays a matrix whose columns are headers and whose rows are children, with one cell per
 * header and child pair. When the bound Matrix is set, LoadMatrix rebuilds the header strip and
 * both row lists. Touches on the scroll view and the touch layout all go through OnTouchEvent. It
 * scrolls the header scroll view and both recycler views together by hand. It turns taps and long
 * presses into clicks by mapping raw screen coordinates to the row column, the header strip or a
 * cell. That mapping rests on the fixed sizes set in OnResume.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using Ixrono.App4Sales.Client.Core;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Adapters;
using Ixrono.App4Sales.Client.Droid.Controls;
using Ixrono.App4Sales.Client.Droid.Extensions;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core;
using Ixrono.App4Sales.Client.Droid.Controls.Matrix;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    /// <summary>
    /// Exposes properties and operations of the Matrix view.
    /// </summary>
    [Activity]
    public class MatrixView :
        ViewBase<MatrixView, MatrixViewModel, Item, bool>, View.IOnTouchListener
    {
        #region Fields

        private static readonly Logger Log = new Logger(typeof(MatrixView));
        private HScrollView _horizontalScrollView;
        private MatrixRecyclerView _childrenLayout;
        private MatrixRecyclerView _cellsLayout;
        private LinearLayout _touchLayout;
        private LinearLayout _headersLayout;
        /// <summary>
        /// The last anchor point for scrolling; it is reset on Down and moved to the current point
        /// after each scroll step.
        /// </summary>
        private float mx, my;
        private float curX, curY;

        /// <summary>
        /// Stays true from Down until a move past the threshold, a long click or the Up that
        /// consumes it, so a gesture yields at most one click.
        /// </summary>
        private bool _shouldHandleClick;
        /// <summary>
        /// Set when a long click fires, so the next Move does not scroll; every Move clears it
        /// again.
        /// </summary>
        private bool _moveNotAllowed;

        /// <summary>
        /// Fixed sizes used for hit testing. The child column is taken as _childWidth wide, every
        /// cell as _cellWidth wide, the header strip as _headerHeight tall and every row as
        /// _rowHeight tall.
        /// </summary>
        private int _childWidth;
        private int _cellWidth;
        private int _headerHeight;
        private int _rowHeight;
        private Matrix _matrix;

        /// <summary>
        /// A one-shot timer for the long press. It runs on a thread pool thread, so its callback
        /// moves to the UI thread.
        /// </summary>
        private Timer _longClickTimer;

        #endregion
        /// <summary>
        /// Creates a new instance of this object.
        /// </summary>
        public MatrixView() : base(Resource.Layout.Matrix)
        {
        }

        public Matrix Matrix
        {
            get
            {
                return _matrix;
            }
            // Only a non-null matrix triggers a rebuild; setting null leaves the existing views in
            // place.
            set
            {
                _matrix = value;
                if (_matrix != null)
                {
                    LoadMatrix();
                }
            }
        }

        /// <inheritdoc />
        protected override void OnResume()
        {
            base.OnResume();

            _childWidth = this.DpToPx(110);
            _cellWidth = this.DpToPx(120);
            _headerHeight = this.DpToPx(162);
            _rowHeight = this.DpToPx(94);

            _horizontalScrollView = FindViewById<HScrollView>(Resource.Id.HScrollView);
            _horizontalScrollView.SetOnTouchListener(this);

            _cellsLayout = FindViewById<MatrixRecyclerView>(Resource.Id.RecyclerView);
            _cellsLayout.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));

            _childrenLayout = FindViewById<MatrixRecyclerView>(Resource.Id.ChildrenRecyclerView);
            _childrenLayout.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));

            _headersLayout = FindViewById<LinearLayout>(Resource.Id.HeadersLayout);

            _touchLayout = FindViewById<LinearLayout>(Resource.Id.touchLayout);
            _touchLayout.SetOnTouchListener(this);

            // Tablets get 12 dp of padding on every side of the info button.
            if (Mvx.IoCProvider.Resolve<IClientService>().IsTablet)
            {
                var paddingPx = this.DpToPx(12);
                this.FindViewById<ImageButton>(Resource.Id.infoButton).SetPadding(paddingPx, paddingPx, paddingPx, paddingPx);
            }

            // The binding can set Matrix straight away, and LoadMatrix reads the layouts, so it is
            // made after they are looked up.
            BindingSet.Bind(this).For(v => v.Matrix).To(vm => vm.Matrix);
        }

        /// <summary>
        /// Headers are recreated from scratch on every load, one view per header in the view
        /// model's order, so the column order matches the cell order built in DrawRows.
        /// </summary>
        private void LoadMatrix()
        {
            _headersLayout.RemoveAllViews();
            foreach (var header in ViewModel.Headers)
            {
                var view = new A4SMatrixHeader(this, header, ViewModel);
                _headersLayout.AddView(view);
            }

            DrawRows();
        }

        /// <summary>
        /// Builds one list per child, each with one entry per header in header order. Pairs without
        /// an item add null, so columns stay aligned. With 2 children and 3 headers this gives 2
        /// lists of 3. When several items match a pair, the first one is used.
        /// </summary>
        private void DrawRows()
        {
            var inflater = (LayoutInflater)GetSystemService(Context.LayoutInflaterService);

            var itemLists = new List<List<Item>>();

            foreach (var child in ViewModel.Children)
            {
                var itemList = new List<Item>();
                itemLists.Add(itemList);
                var picUrlList = new List<string>();
                foreach (var header in ViewModel.Headers)
                {
                    var item = ViewModel.Items.FirstOrDefault(x => x.MatrixHeaderId == header.Id && x.MatrixChildId == child.Id);

                    if (!string.IsNullOrEmpty(item?.PictureId))
                    {
                        picUrlList.Add(item.PictureId);
                    }

                    itemList.Add(item);
                }
            }


            _childrenLayout.SetAdapter(new MatrixChildRecyclerAdapter(ViewModel.Children, ViewModel));
            _cellsLayout.SetAdapter(new MatrixRowRecyclerAdapter(itemLists, ViewModel));
        }

        /// <inheritdoc />
        public override bool OnTouchEvent(MotionEvent e)
        {
            try
            {
                // The current point is recorded for every action, before the switch.
                curX = e.GetX();
                curY = e.GetY();
                switch (e.Action)
                {
                    // Each press disposes any pending long-click timer, so only the latest press
                    // can fire one. Only presses right of the child column and below the header
                    // strip, which is the cell area, start a new 750 ms timer.
                    case MotionEventActions.Down:
                        _longClickTimer?.Dispose();
                        _shouldHandleClick = true;
                        mx = e.GetX();
                        my = e.GetY();
                        if (e.RawX > _childWidth && e.RawY > _headerHeight)
                        {
                            _longClickTimer = new Timer(state => RunOnUiThread(() =>
                            {
                                // If the gesture already moved or was released, the long click is
                                // skipped.
                                if (!_shouldHandleClick)
                                {
                                    return;
                                }

                                _shouldHandleClick = false;
                                _moveNotAllowed = true;
                                var cell = GetCellAtPosition(e, out var _);
                                cell?.PerformLongClick();
                            }), null, 750, Timeout.Infinite);
                        }
                        break;

                    case MotionEventActions.Move:

                        // Scrolling starts only once the finger is more than 15 px from the anchor
                        // on either axis. The distance from anchor to current point is applied to
                        // all three views, so they move by the same amount. For example, an anchor
                        // x of 200 and a current x of 170 scroll by 30.
                        if (Math.Abs(mx - curX) > 15 || Math.Abs(my - curY) > 15)
                        {
                            if (!_moveNotAllowed)
                            {
                                _shouldHandleClick = false;
                                _horizontalScrollView.ScrollBy((int)(mx - curX), (int)(my - curY));
                                _childrenLayout.ScrollBy((int)(mx - curX), (int)(my - curY));
                                _cellsLayout.ScrollBy((int)(mx - curX), (int)(my - curY));

                                // Moving the anchor makes each later step relative to the last
                                // applied point, not to the original press.
                                mx = curX;
                                my = curY;
                            }
                        }

                        _moveNotAllowed = false;
                        break;

                    case MotionEventActions.Up:

                        if (_shouldHandleClick)
                        {
                            _shouldHandleClick = false;
                            // Taps in the child column below the header strip go to the row under
                            // the finger.
                            if (e.RawX < _childWidth && e.RawY > _headerHeight)
                            {
                                var child = FindViewBasedOnPosition<A4SMatrixChild>(_childrenLayout, e, out var _);
                                child?.PerformClick();
                            }

                            // Header and cell areas are split by the header height; both lie right
                            // of the child column.
                            if (e.RawX > _childWidth && e.RawY < _headerHeight)
                            {
                                var header = GetHeaderAtPosition(e);
                                header?.PerformClick();
                            }
                            else if (e.RawX > _childWidth && e.RawY > _headerHeight)
                            {
                                var cell = GetCellAtPosition(e, out var positionInArea);
                                if (cell != null)
                                {
                                    // Offsets inside the tapped cell: x from the scrolled column
                                    // position modulo the cell width, y from the row offset modulo
                                    // the row height. A tap within the top-left 29 dp square of a
                                    // cell counts as the info button; any other tap clicks the
                                    // cell.
                                    float xPositionInArea = (_horizontalScrollView.ScrollX + e.RawX - _childWidth) % _cellWidth;
                                    float yPositionInArea = positionInArea % _rowHeight;

                                    var infoButtonArea = this.DpToPx(29);
                                    if (xPositionInArea < infoButtonArea && yPositionInArea < infoButtonArea)
                                    {
                                        cell?.InfoButtonClicked();
                                    }
                                    else
                                    {
                                        cell?.PerformClick();
                                    }
                                }
                            }
                        }

                        break;
                }
                return true;
            }
            catch (Java.Lang.Exception error)
            {
                // A Java exception is logged, and the event is still reported as handled by the
                // return below.
                Log.Error($"OnTouchEvent failed for matrixView on action: {e.Action}", error);
            }

            return true;
        }

        #region Implementation of IOnTouchListener

        /// <summary>
        /// Hands touches from the scroll view and the touch layout to the same handler, so the
        /// whole matrix shares one gesture state.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            return OnTouchEvent(e);
        }

        #endregion

        /// <summary>
        /// Finds the row under the finger from the first visible row's top, which is negative when
        /// that row is partly scrolled off. It assumes every row is _rowHeight tall and the list
        /// starts at _headerHeight on screen. For example, first visible row 5, its y at -30, raw y
        /// 400 and header height 324 give an offset of 106. With a row height of 188 that is row 5
        /// + 0 = 5. A row without a bound view holder, or of another type, gives null.
        /// </summary>
        private TView FindViewBasedOnPosition<TView>(MatrixRecyclerView recyclerView, MotionEvent e, out float positionInArea) where TView : View
        {
            var childPosition = 0;
            var firstVisiblePosition = ((recyclerView.GetLayoutManager()) as LinearLayoutManager).FindFirstVisibleItemPosition();
            // A list with no visible row has no view at the touch.
            var firstVisibleView = recyclerView.FindViewHolderForAdapterPosition(firstVisiblePosition)?.ItemView;
            positionInArea = 0;
            if (firstVisibleView == null)
                return null;
            var viewY = firstVisibleView.GetY();

            positionInArea = e.RawY - _headerHeight - viewY;
            childPosition = firstVisiblePosition + (int)(positionInArea / _rowHeight);

            var view = recyclerView.FindViewHolderForAdapterPosition(childPosition)?.ItemView;
            return view as TView;
        }

        private A4SMatrixCell GetCellAtPosition(MotionEvent e, out float positionInArea)
        {
            var parent = this.FindViewBasedOnPosition<A4SMatrixRow>(_cellsLayout, e, out positionInArea);
            // The column index adds the horizontal scroll to the x past the child column and
            // divides by the cell width. An index outside the row makes GetChildAt return null, so
            // no cell is clicked.
            int childPosition = (int)(_horizontalScrollView.ScrollX + e.RawX - _childWidth) / _cellWidth;

            return parent?.GetChildAt(childPosition) as A4SMatrixCell;
        }

        private A4SMatrixHeader GetHeaderAtPosition(MotionEvent e)
        {
            // Uses the same column formula as the cells, so a header tap and a cell tap at the
            // same x pick the same column.
            int childPosition = (int)(_horizontalScrollView.ScrollX + e.RawX - _childWidth) / _cellWidth;

            return _headersLayout?.GetChildAt(childPosition) as A4SMatrixHeader;
        }
    }
}
