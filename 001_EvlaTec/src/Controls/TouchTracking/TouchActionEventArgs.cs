/*
 * Immutable data for one touch step: the finger id, the kind of step, its location, and whether
 * the finger is still touching. All of them are fixed by the constructor.
 */
using System;
using Xamarin.Forms;

namespace EvlaTec.Controls.TouchTracking
{
    public class TouchActionEventArgs : EventArgs
    {
        public TouchActionEventArgs(long id, TouchActionType type, Point location, bool isInContact)
        {
            Id = id;
            Type = type;
            Location = location;
            IsInContact = isInContact;
        }

        /// <summary>
        /// Tells the fingers apart while several touch at once.
        /// </summary>
        public long Id { private set; get; }

        public TouchActionType Type { private set; get; }

        public Point Location { private set; get; }

        public bool IsInContact { private set; get; }
    }
}
