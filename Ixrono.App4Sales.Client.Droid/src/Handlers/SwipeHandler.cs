/*
 * Gesture listener that turns mostly horizontal flings into SwipedLeft or SwipedRight events and
 * passes single taps back to the wrapped view. Every other gesture is left unhandled.
 */
using Android.Views;
using System;

namespace Ixrono.App4Sales.Client.Droid.Handlers
{
    public class SwipeHandler : Java.Lang.Object, GestureDetector.IOnGestureListener
    {
        private View _control;
        private const int SWIPE_DISTANCE_THRESHOLD = 100;
        private const int SWIPE_VELOCITY_THRESHOLD = 100;

        public SwipeHandler(View control)
        {
            _control = control;
        }

        public event EventHandler SwipedLeft;
        public event EventHandler SwipedRight;

        public bool OnDown(MotionEvent e)
        {
            // Returning true on the down event keeps the detector tracking the gesture, so it can
            // later report the fling.
            return true;
        }

        public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            float distanceX = e2.GetX() - e1.GetX();

            float distanceY = e2.GetY() - e1.GetY();

            // A fling counts only when it moves more sideways than up or down, covers more than
            // 100 horizontally and moves faster than 100 horizontally; e.g. 150 right and 40 down
            // at speed 300 fires SwipedRight, while 150 right and 200 down is ignored.
            if (Math.Abs(distanceX) > Math.Abs(distanceY) && Math.Abs(distanceX) > SWIPE_DISTANCE_THRESHOLD
            && Math.Abs(velocityX) > SWIPE_VELOCITY_THRESHOLD)
            {
                // A positive X distance means the finger moved right.
                if (distanceX > 0)
                {
                    // Trigger right event.
                    SwipedRight?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    // Trigger left event.
                    SwipedLeft?.Invoke(this, EventArgs.Empty);
                }

                return true;
            }

            return false;
        }

        public void OnLongPress(MotionEvent e) { }

        public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
        {
            return false;
        }

        public void OnShowPress(MotionEvent e) { }

        public bool OnSingleTapUp(MotionEvent e)
        {
            // Hands the tap to the control's own touch handling; returning false leaves the event
            // unconsumed.
            _control.OnTouchEvent(e);

            return false;
        }
    }
}
