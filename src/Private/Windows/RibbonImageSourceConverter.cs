using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;

using Autodesk.Windows;

namespace Autodesk.Private.Windows
{
    class RibbonImageSourceConverter : TypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, 
                System.Globalization.CultureInfo culture, object value)
        {
            string istr = value as string;
            RibbonImageSource imgSrc = null;
            try
            {
                Uri uri = null; 

                if (istr != null)
                {
                    uri = new Uri(istr, UriKind.RelativeOrAbsolute);
                }
                else
                {
                    uri = (Uri)value;
                }

                //
                // Relative uris are made relative to the base uri of the context
                // they are being loaded from.
                //

                if (!uri.IsAbsoluteUri && context != null)
                {
                    IUriContext uriContext = (IUriContext)context.GetService(typeof(IUriContext));

                    if ((uriContext != null) && (uriContext.BaseUri != null))
                    {
                        uri = new Uri(uriContext.BaseUri, uri.OriginalString);
                    }
                }

                if (uri != null)
                {
                    imgSrc = new RibbonImageSource(uri);
                }
            }
            catch (UriFormatException)
            {
                // Intentionally do nothing. Imgs are often embedded resources 
                // that aren't in file format, so attempting to Convert() them
                // to a file-based URL will almost always throw an exception.
            }

            return (imgSrc);
        }
    }
}
