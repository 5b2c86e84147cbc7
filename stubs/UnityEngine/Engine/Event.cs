// Stand-in for the Unity engine (UnityEngine): a plain headless replacement, not the engine.
// GUI events for OnGUI. Input.Press/Release queue a KeyDown/KeyUp event; the frame loop hands
// them out through Event.Dispatch, which sets Event.current for each OnGUI pass.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum EventType
    {
        KeyDown = 4,
        KeyUp = 5,
        Repaint = 7,
    }

    public class Event
    {
        public EventType type;
        public KeyCode keyCode;

        public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }

        /// <summary>The event being handled; null outside OnGUI.</summary>
        public static Event current { get; set; }

        struct Queued
        {
            public Event ev;
            public int frame;
        }

        static readonly List<Queued> queue = new List<Queued>();

        // Each event is for the next frame; Dispatch drops one whose frame passed without it.
        internal static void Queue(EventType type, KeyCode key)
        {
            queue.Add(new Queued { ev = new Event { type = type, keyCode = key }, frame = Time.frameCount + 1 });
        }

        internal static void ClearQueue() { queue.Clear(); }

        /// <summary>
        /// For the frame loop, once a frame after LateUpdate: runs onGUI (which sends OnGUI to every
        /// enabled Behaviour) once for each key event fed before this frame, then once for Repaint,
        /// with Event.current set to that event; Event.current is null again afterwards.
        /// </summary>
        public static void Dispatch(System.Action onGUI)
        {
            var due = new List<Event>();
            queue.RemoveAll(q =>
            {
                if (q.frame > Time.frameCount) return false;
                if (q.frame == Time.frameCount) due.Add(q.ev);
                return true;
            });
            due.Add(new Event { type = EventType.Repaint });
            try
            {
                foreach (Event e in due)
                {
                    current = e;
                    onGUI();
                }
            }
            finally
            {
                current = null;
            }
        }
    }
}
