using System;
using System.Windows;
using System.Windows.Controls;

using Autodesk.Windows;

namespace Autodesk.Internal.Windows.ToolBars
{
    class ToolBarThemeDictionary : System.Collections.Generic.Dictionary<string, ToolBarTheme>
    {
        public ToolBarThemeDictionary() : 
            base()
        {
        }
    }

    /// <summary>
    /// This is a helper class for using ToolBar API.
    /// </summary>
    [InternalUseOnly]
    public sealed class ToolBarThemes
    {
        private static ToolBarThemeDictionary mStandardThemes;

        private static ToolBarThemes mInstance;

        #region Public Standard Themes

        /// <summary>
        /// This class is private.
        /// </summary>
        [PrivateUseOnly]
        public static ToolBarThemes Instance
        {
            get
            {
                return mInstance;
            }
        }

        /// <summary>
        /// This is public only because the Developer Toolbox needs access to it.
        /// </summary>
        [InternalUseOnly]
        public static ToolBarTheme Default
        {
            get
            {
                return mStandardThemes["Default"];
            }
        }

        /// <summary>
        /// This is public only because the Developer Toolbox needs access to it.
        /// </summary>
        [InternalUseOnly]
        public static ToolBarTheme DynamicDarkQuickAccessToolBar
        {
            get
            {
                return mStandardThemes["QuickAccessToolBar_DynamicDark"];
            }
        }

        /// <summary>
        /// This is public only because the Developer Toolbox needs access to it.
        /// </summary>
        [InternalUseOnly]
        public static ToolBarTheme DynamicLightQuickAccessToolBar
        {
            get
            {
                return mStandardThemes["QuickAccessToolBar_DynamicLight"];
            }
        }

        /// <summary>
        /// This is public only because the Developer Toolbox needs access to it.
        /// </summary>
        [InternalUseOnly]
        public static ToolBarTheme DarkQuickAccessToolBar
        {
            get
            {
                return mStandardThemes["QuickAccessToolBar_Dark"];
            }
        }

        /// <summary>
        /// This is public only because the Developer Toolbox needs access to it.
        /// </summary>
        [InternalUseOnly]
        public static ToolBarTheme DarkQuickAccessToolBarWithMenuBar
        {
            get
            {
                return mStandardThemes["QuickAccessToolBar_HalfDark"];
            }
        }

        /// <summary>
        /// This is public only because the Developer Toolbox needs access to it.
        /// </summary>
        [InternalUseOnly]
        public static ToolBarTheme LightQuickAccessToolBar
        {
            get
            {
                return mStandardThemes["QuickAccessToolBar_Light"];
            }
        }

        /// <summary>
        /// This is public only because the Developer Toolbox needs access to it.
        /// </summary>
        [InternalUseOnly]
        public static ToolBarTheme LightQuickAccessToolBarWithMenuBar
        {
            get
            {
                return mStandardThemes["QuickAccessToolBar_HalfLight"];
            }
        }

        /// <summary>
        /// This is public only because the Developer Toolbox needs access to it.
        /// </summary>
        [InternalUseOnly]
        public static ToolBarTheme DynamicDarkInfoCenterToolBar
        {
            get
            {
                return mStandardThemes["InfoCenterToolBar_DynamicDark"];
            }
        }

        /// <summary>
        /// This is public only because the Developer Toolbox needs access to it.
        /// </summary>
        [InternalUseOnly]
        public static ToolBarTheme DynamicLightInfoCenterToolBar
        {
            get
            {
                return mStandardThemes["InfoCenterToolBar_DynamicLight"];
            }
        }

        /// <summary>
        /// This is public only because the Developer Toolbox needs access to it.
        /// </summary>
        [InternalUseOnly]
        public static ToolBarTheme DarkInfoCenterToolBar
        {
            get
            {
                return mStandardThemes["InfoCenterToolBar_Dark"];
            }
        }

        /// <summary>
        /// This is public only because the Developer Toolbox needs access to it.
        /// </summary>
        [InternalUseOnly]
        public static ToolBarTheme DarkInfoCenterToolBarWithMenuBar
        {
            get
            {
                return mStandardThemes["InfoCenterToolBar_HalfDark"];
            }
        }

        /// <summary>
        /// This is public only because the Developer Toolbox needs access to it.
        /// </summary>
        [InternalUseOnly]
        public static ToolBarTheme LightInfoCenterToolBar
        {
            get
            {
                return mStandardThemes["InfoCenterToolBar_Light"];
            }
        }

        /// <summary>
        /// This is public only because the Developer Toolbox needs access to it.
        /// </summary>
        [InternalUseOnly]
        public static ToolBarTheme LightInfoCenterToolBarWithMenuBar
        {
            get
            {
                return mStandardThemes["InfoCenterToolBar_HalfLight"];
            }
        }

        /// <summary>
        /// This is theme for the PrimaryStatusBar
        /// </summary>
        [InternalUseOnly]
        public static ToolBarTheme PrimaryStatusBar
        {
            get
            {
                return mStandardThemes["PrimaryStatusBar"];
            }
        }

        /// <summary>
        /// This is theme for the SecondaryStatusBar
        /// </summary>
        [InternalUseOnly]
        public static ToolBarTheme SecondaryStatusBar
        {
            get
            {
                return mStandardThemes["SecondaryStatusBar"];
            }
        }

        internal static System.Collections.Generic.Dictionary<String, ToolBarTheme> StandardThemes
        {
            get
            {
                return mStandardThemes;
            }
        }

        #endregion Public Standard Themes

        static ToolBarThemes()
        {
            mInstance = new ToolBarThemes();

            LoadStandardThemes();
        }
    
        

        #region Load Standard Themes

        private static void LoadStandardThemes()
        {
            // Find the ToolBarThemeDictionary in the resource
            mStandardThemes = ComponentManager.Resources["ToolBarThemeDictionary"]
                as ToolBarThemeDictionary;
            if (mStandardThemes == null)
            {
                throw new System.InvalidOperationException("ToolBarThemeDictionary is not found in xaml resource");
            }

            foreach (ToolBarTheme theme in mStandardThemes.Values)
            {
                theme.CurrentBrush = theme.ActiveBrush;
            }
        }

        #endregion //Load Standard Themes
    }
}
