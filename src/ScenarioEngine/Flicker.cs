using UnityEngine;
using System;
using System.Collections.Generic;

namespace ScenarioEngine {
    /// <summary>
    /// Turns a press/release pair into one Direction and calls the callbacks registered for it.
    /// Registrations live in a static table shared by every instance.
    /// </summary>
    public class Flicker : MonoBehaviour {
        public enum Direction {
            Left,
            Right,
            Up,
            Down,
            NoMove,
            TimeOver
        }

        private struct FlickerItem {
            public System.Action callback;
            public Direction direction;
            public bool isAutoDelete;
            public FlickerItem(System.Action callback, Direction direction, bool isAutoDelete) {
                this.callback = callback;
                this.direction = direction;
                this.isAutoDelete = isAutoDelete;
            }
        }

        private float pressTime;
        private Vector2 pressPos = new Vector2();
        /// <summary>
        /// Created lazily by Register; null means nothing is registered.
        /// </summary>
        private static Dictionary<Direction, List<FlickerItem>> list = null;

        /// <summary>
        /// This overload passes isAutoDelete true, so the callback runs once and is then removed.
        /// </summary>
        public static void Register(Direction direction, System.Action callback) {
            Register(direction, callback, true);
        }

        public static void Register(Direction direction, System.Action callback, bool isAutoDelete) {
            if(callback == null) {
                return;
            }

            if(list == null) {
                list = new Dictionary<Direction, List<FlickerItem>>();
            }

            if(!list.ContainsKey(direction)) {
                list[direction] = new List<FlickerItem>();
            }

            list[direction].Add(new FlickerItem(callback, direction, isAutoDelete));
        }

        public static void Unregister(Direction direction, System.Action callback) {
            if(callback == null) {
                return;
            }

            if(list == null) {
                return;
            }

            if(!list.ContainsKey(direction)) {
                return;
            }

            // Removes only the first matching entry. Returning right after Remove keeps the
            // foreach from continuing over the changed list.
            foreach(var item in list[direction]) {
                if(item.callback == callback) {
                    list[direction].Remove(item);
                    return;
                }
            }
        }

        /// <summary>
        /// Destroying any instance drops every registration, including those made for other
        /// instances.
        /// </summary>
        void OnDestroy() {
            list = null;
        }

        public void MouseDown() {
            pressPos = UICamera.currentTouch.pos;
            pressTime = Time.time;
        }

        public void MouseUp() {
            if(list == null) {
                return;
            }

            var nowPos = UICamera.currentTouch.pos;
            var nowTime = Time.time;
            var flickTime = Setting.flick.time;
            var flickDistance = Setting.flick.distance;
            // A press held longer than the flick time reports TimeOver, however far it moved.
            if(nowTime - pressTime > flickTime) {
                Debugger.Log("Flick: click time is ", nowTime - pressTime);
                Dispatch(Direction.TimeOver);
                return;
            }

            var distanceX = Mathf.Abs(nowPos.x - pressPos.x);
            var distanceY = Mathf.Abs(nowPos.y - pressPos.y);
            Debugger.Log("Flick: move distance x is " + distanceX + " and y is " + distanceY);

            // NoMove needs both axes under the threshold; one axis reaching it counts as a flick.
            if(distanceX < flickDistance && distanceY < flickDistance) {
                Dispatch(Direction.NoMove);
                return;
            }

            // When both distances are equal, the vertical branch is taken.
            if(distanceX > distanceY) {
                if(nowPos.x > pressPos.x) {
                    Debugger.Log("Flick: right");
                    Dispatch(Direction.Right);
                }
                else {
                    Debugger.Log("Flick: left");
                    Dispatch(Direction.Left);
                }
            }
            else {
                if(nowPos.y > pressPos.y) {
                    Debugger.Log("Flick: up");
                    Dispatch(Direction.Up);
                }
                else {
                    Debugger.Log("Flick: down");
                    Dispatch(Direction.Down);
                }
            }
        }

        public static void Dispatch(Direction direction) {
            if(!list.ContainsKey(direction)) {
                return;
            }
            var dispatchList = list[direction];
            var i = 0;
            // Count is reread on each pass, so entries a callback adds for this direction also run
            // in this dispatch.
            while(dispatchList.Count > i) {
                var item = dispatchList[i];
                var callback = item.callback;

                // The item is removed before its callback runs. The next entry slides into index
                // i, so i stays put.
                if(item.isAutoDelete) {
                    Unregister(direction, callback);
                    callback();
                }
                else {
                    callback();
                    i++;
                }
            }
        }
    }
}
