/*
 * Event data for a pending change: its EventType plus a public Abort flag that handlers can set;
 * the single-argument constructors leave the other field at its default.
 */
using System;

namespace Lornerel.Dali
{
    public class DaliObjectChangingEventArgs : System.EventArgs
    {
        public bool Abort;
        public EventType EventType;

        public DaliObjectChangingEventArgs(bool abort)
        {
            Abort = abort;
        }

        public DaliObjectChangingEventArgs(EventType eventType)
        {
            this.EventType = eventType;
        }

        public DaliObjectChangingEventArgs(EventType eventType, bool abort)
        {
            Abort = abort;
            this.EventType = eventType;
        }
    }
}
