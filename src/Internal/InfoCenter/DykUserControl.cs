using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using Autodesk.Private.InfoCenter;
using Autodesk.Windows;
using System.Windows;

namespace Autodesk.Internal.InfoCenter
{
	/// <summary>
	/// DykUserControl.
	/// Handles the Help command by launching pages in the specified help file.
	/// </summary>
	[InternalUseOnly]
	public class DykUserControl: UserControl
    {
        string mHelpUrl = null;
        string mTopicId = null;
        string mTopic = null;

        /// <summary>
        /// Def Constructoer.
        /// </summary>
        public DykUserControl()
            : base()
        {
            //
            // Add event handlers for the help menu
            //
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Help, HelpExecuted, HelpCanExecute));
        }

        #region private virtual methods
        
        /// <summary>
        /// Event handler for the Application.Help command.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A CommandEventArgs object that contains event args.</param>
        void HelpExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (mHelpUrl != null)
                {
                    if (mTopicId != null)
                    {
                        System.Windows.Forms.Help.ShowHelp(null, mHelpUrl, System.Windows.Forms.HelpNavigator.TopicId, mTopicId);
                    }
                    else if (mTopic != null)
                    {
                        System.Windows.Forms.Help.ShowHelp(null, mHelpUrl, System.Windows.Forms.HelpNavigator.Topic, mTopic);
                    }
                    else
                    {
                        System.Windows.Forms.Help.ShowHelp(null, mHelpUrl);
                    }
                }
            }
            catch (Exception ex)
            {
                Autodesk.Private.InfoCenter.InfoLog.AppendMessage(ex.ToString());
                Trace.WriteLine($"DykUserContrl::HelpExecuted : {ex}");
            }
        }

        /// <summary>
        /// Event handler for the CanExecute for the Application.Help command.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A CanExecuteRoutedEventArgs object that contains event args.</param>
        void HelpCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
#endregion

        #region public properties

        /// <summary>
        /// HelpUrl to be launched by the help system, eg applehelp:///?path=Communicationcenter.  
        /// </summary>
        public string HelpUrl
        {
            get { return mHelpUrl; }
            set { mHelpUrl = value; }
        }

        /// <summary>
        /// HelpTopicId.  if defined will override Topic.
        /// </summary>
        public string TopicId
        {
            get { return mTopicId; }
            set { mTopicId = value; }
        }
        
        /// <summary>
        /// Topic to be launched, eg default.htm.  TopicId will override this.
        /// </summary>
        public string Topic
        {
            get { return mTopic; }
            set { mTopic = value; }
        }
        #endregion
	}
}
