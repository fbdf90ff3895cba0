using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Markup;
using Autodesk.Windows;

namespace Autodesk.Private.Windows
{
    class UriResolverConverter : TypeConverter
    {
        private readonly char[] kUriKeyCharacters = new char[] { '\\', '/', '.', ':' };

        public override object ConvertFrom(ITypeDescriptorContext context,
            System.Globalization.CultureInfo culture, object value)
        {
            string valueText = value as string;
            Uri uri = null;
            String toolTip = null;

            try
            {
                String uriText = null;

                if (!string.IsNullOrEmpty(valueText))
                {
                    int uriIndex = valueText.IndexOf('?');
                    if (uriIndex >= 0)
                    {
                        if (uriIndex == 1 && valueText[uriIndex - 1] == '\\')
                        {
                            value = valueText.Remove(uriIndex - 1, 1); // Remove the '\' character.
                        }
                        else
                        {
                            String uriValue = valueText.Substring(0, uriIndex);
                            String toolTipValue = valueText.Substring(uriIndex + 1);

                            if (!string.IsNullOrEmpty(uriValue))
                                uriText = uriValue;
                            if (!string.IsNullOrEmpty(toolTipValue))
                                toolTip = toolTipValue;
                        }
                    }
                    else
                    {
                        uriText = valueText;
                    }

                    // The value before '?' will be treated as uri if it is a valid uri.
                    if (!string.IsNullOrEmpty(uriText) &&
                        Uri.IsWellFormedUriString(uriText, UriKind.RelativeOrAbsolute) &&
                        uriText.IndexOfAny(kUriKeyCharacters) >= 0)
                    {
                        uri = new Uri(uriText, UriKind.RelativeOrAbsolute);
                    }
                }
                else
                {
                    // Special case Uri.Empty - string based converters convert it
                    // to empty string which is what it should be.  Will just return
                    // what we were given in that scenario.
                    if ((valueText != null) && (valueText == ""))
                    {
                        return (valueText);
                    }

                    uri = value as Uri;
                }

                //
                // Relative uris are made relative to the base uri of the context
                // they are being loaded from, unless they refer to a component resource.
                //

                if (uri != null && !uri.IsAbsoluteUri && context != null && uri.OriginalString != null
                    && uri.OriginalString.IndexOf(";component") < 0)
                {
                    IUriContext uriContext = (IUriContext)context.GetService(typeof(IUriContext));

                    if ((uriContext != null) && (uriContext.BaseUri != null))
                    {
                        uri = new Uri(uriContext.BaseUri, uri.OriginalString);
                    }
                }

                // If the text before '?' is not a valid uri, the tool tip is dropped too.
                if (toolTip != null && !string.IsNullOrEmpty(uriText) && uri == null)
                    toolTip = null;
            }
            catch (UriFormatException)
            {
                uri = null;
                toolTip = null;
            }

            //
            // Return the Uri if we got one and otherwise return value without conversion.
            //
            if (uri != null || !String.IsNullOrEmpty(toolTip))
            {
                return new UriKey(uri, toolTip);
            }

            return (value);
        }

        protected virtual UriResolver CreateUriResolver()
        {
            return new UriResolver();
        }
    }
}
