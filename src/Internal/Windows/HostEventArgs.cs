using System;
using System.Windows;
using Autodesk.Windows;

namespace Autodesk.Internal.Windows
{
    /// <summary>
    /// Event args class to implement custom bubbling and tunneling for the ribbon host.  The StopIfHandled
    /// property can be set to halt bubbling or tunneling if the event has been dealt with in the event
    /// handler. For example, if the window should be dragged based on a MouseDown event, the handler
    /// for that event might look like this:
    /// <code>
    ///    private void OnMouseDown(object sender, HostEventArgs e)
    ///    {
    ///        if (e.Target == RibbonHostEventTargets.CaptionBar)
    ///        {
    ///            if (e.ClickCount == 2)
    ///            {
    ///                ToggleMaximize();
    ///                e.StopIfHandled = true;
    ///            }
    ///            else
    ///            {
    ///                 e.OriginalEventArgs.Handled = true;
    ///                 Window.DragMove();
    ///                 e.StopIfHandled = true;
    ///             }
    ///         }
    /// </code>
    /// This causes the DragMove function to be called in the handler, rather than the normal
    /// action taken on mouse down (which would be to generate a system menu from the left- and
    /// right-clicking on the icon in the caption bar).
    /// </summary>
    [InternalUseOnly]
    public class HostEventArgs : RoutedEventArgs
    {
        private object mOriginalSender;
        private EventArgs mOriginalEventArgs;
        private bool MBStopIfHandled = false;
        private RibbonHostEventTargets mnTarget = RibbonHostEventTargets.Visited;
        /// <summary>
        /// Constructor that takes no arguments. Sets MBStopIfHandled to false.
        /// </summary>
        public HostEventArgs()
            : base()
        {
        }
        /// <summary>
        /// Constructor that takes a boolean representing the state of the StopIfHandled.
        /// </summary>
        /// <param name="stopIfHandled"></param>
        [InternalUseOnly]
        public HostEventArgs(bool stopIfHandled)
        {
            MBStopIfHandled = stopIfHandled;
        }
        /// <summary>
        /// Identifies the original sender of the event, which may be different from the sender
        /// specified in the parent class.
        /// </summary>
        [InternalUseOnly]
        public object OriginalSender
        {
            get { return mOriginalSender; }
            set { mOriginalSender = value; }
        }
        /// <summary>
        /// Identifies the event args that were passed to the original sender of the event.
        /// </summary>
        [InternalUseOnly]
        public EventArgs OriginalEventArgs
        {
            get { return mOriginalEventArgs; }
            set { mOriginalEventArgs = value; }
        }
        /// <summary>
        /// Identifies the visual object that the event occurred on.
        /// </summary>
        [InternalUseOnly]
        public RibbonHostEventTargets Target
        {
            get { return mnTarget; }
            set { mnTarget = value; }
        }
        /// <summary>
        /// Identifies whether event handling should stop if this event has been handled. If 
        /// the event has been handled (<see cref="System.Windows.RoutedEventArgs.Handled"/>
        /// is set to <c>true</c>) and StopIfHandled is set to <c>false</c>, handling
        /// will continue.
        /// </summary>
        [InternalUseOnly]
        public bool StopIfHandled
        {
            get { return MBStopIfHandled; }
            set { MBStopIfHandled = value; }
        }
    }
}
