/*
 * Tracks a horizontal scroll offset. The offset moves either by dragging the mouse inside an
 * active rectangle or by requested moves that play out in fixed steps. Update must be called once
 * per frame: it handles press and release, adds drag movement or the next step of a pending
 * request, clamps the offset to minScrollX..maxScrollX and sets the movement flags. The GoTo
 * methods only set values that the following Update consumes, except the instant ones, which write
 * the offset directly.
 */
using UnityEngine;
using System;

namespace Assets.common
{
    public class ScrollBase
    {
        public bool draggedNow = false; //IT MUST BE public
        public bool movingNow = false; //IT MUST BE public
        private Rect _activeRect;
        private float _deltaDragX;
        private float _deltaDragY;
        /// <summary>
        /// Holds the distance still to travel from a GoTo request. It is not used up while
        /// dragging, so it resumes after release.
        /// </summary>
        private float _reqDeltaDragX;
        public float minScrollX;
        public float minScrollY;
        public float maxScrollX;
        public float maxScrollY;
        public bool  moving = false;
        private Vector3 _lastMousePos = new Vector3(0,0);
        public System.Action touchUp;
        public System.Action touchDown;
        public ScrollBase(Rect aActiveRect)
        {
            _activeRect = aActiveRect;
        }

        public void SetActiveRect(Rect aActiveRect)
        {
            _activeRect = aActiveRect;
        }


        public void Update()
        {
            var oldPos = _deltaDragX;
            // The direction is taken from the request before this frame's change, so a step can
            // overshoot and the next frame steps back.
            var stepX = _reqDeltaDragX > 0 ? 76f : -76f;
            var curMousePos = Input.mousePosition;
            if (Input.GetMouseButtonDown(0) && !movingNow)
            {
                // Input.mousePosition counts y from the bottom while the active rect counts from
                // the top, so y is flipped before the hit test.
                var mouseTop = Screen.height-curMousePos.y;
                if (mouseTop > _activeRect.y &&
                    curMousePos.x > _activeRect.x &&
                    mouseTop < _activeRect.y + _activeRect.height &&
                    curMousePos.x < _activeRect.x + _activeRect.width)
                {
                    draggedNow = true;
                    _lastMousePos = curMousePos;
                }
                // touchDown fires and moving is reset on any press while not moving, even one
                // outside the active rect.
                moving = false;
                if (touchDown!=null)
                    touchDown();
            }
            if (Input.GetMouseButtonUp(0) && draggedNow)
            {
                draggedNow = false;
                if (touchUp != null)
                    touchUp();
            }
            
            if (draggedNow)
            {
                _deltaDragX += curMousePos.x - _lastMousePos.x;
                _lastMousePos = curMousePos;
            }
            else
            {
                // Steps of 76 are applied until less than half a step remains, which is then added
                // at once. A request of 200 moves 76, 76, 76, then -28.
                if (Mathf.Abs(_reqDeltaDragX) < 38.5f)
                {
                    _deltaDragX += _reqDeltaDragX;
                    _reqDeltaDragX = 0;
                }
                else
                {
                    _deltaDragX += stepX;
                    _reqDeltaDragX -= stepX;
                }

            }

            //проверка и допил
            if (_deltaDragX > maxScrollX) _deltaDragX = maxScrollX; //фиксированный лимит налево
            // The clamp runs after every change, so GoToXInstant values are also brought into
            // range on the next Update.
            if (_deltaDragX < minScrollX) _deltaDragX = minScrollX;  //фиксированный лимит направо


            // A change of less than 0.05 px per frame counts as stopped. moving is set during a
            // drag and cleared at the next press, so the GUI pass of the release still sees it.
            if (Math.Abs(oldPos - _deltaDragX) < 0.05f)
            {
                movingNow = false;
            }
            else
            {
                movingNow = true;
                if (draggedNow)
                {
                    moving = true;
                }
            }
        }

        public void GoToX(float aScrollX)
        {
            // Stores the difference to the target, so the offset reaches aScrollX if nothing else
            // changes it meanwhile.
            _reqDeltaDragX = -_deltaDragX + aScrollX;
        }

        /// <summary>
        /// Смещает экран со скроллом к указаному смещению
        /// </summary>
        /// <param name="aScrollX">смещение в пикселах(типо _deltaDragX, а не ScrollX)</param>
        public void GoToAbsoluteX(float aScrollX)
        {
            // The value is the amount still to move, added on top of the current offset rather
            // than replacing it.
            _reqDeltaDragX = aScrollX;
        }

        public void GoToXInstant(float aScrollX)
        {
            // Takes effect at once but is clamped on the next Update.
            _deltaDragX = aScrollX;
        }

        public void GoToYInstant(float aScrollY)
        {
            // Y is changed only here. Update neither drags nor clamps it.
            _deltaDragY = aScrollY;
        }

        public float GetScrollX()
        {
            return _deltaDragX;
        }

        public float GetScrollY()
        {
            return _deltaDragY;
        }
    }
}
