/*
 * Converts WPF image sources to and from other forms: ToIcon reads the resource behind a source's
 * URI string into a System.Drawing icon, and CreateImageSourceFromPackUri loads a bitmap from an
 * absolute pack URI.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Foundation.Annotations;

namespace Foundation.Sdk.Presentation.Extensions
{
    public static class ImageSourceExtensions
    {
        public static Icon? ToIcon(this System.Windows.Media.ImageSource source)
        {
            Check.NotNull(source, nameof(source));

            try
            {
                // The source's invariant string form is used as the resource URI; a relative
                // string makes the Uri constructor throw, and that exception is not caught.
                var s = Application.GetResourceStream(new Uri(source.ToString(CultureInfo.InvariantCulture)));
                if (s is not null)
                {
                    using var icoStream = s.Stream;
                    return new System.Drawing.Icon(icoStream);
                }
            }
            catch (IOException)
            {
            }

            // Reached when the resource lookup gives no stream or an IOException is thrown.
            return null;
        }

        /// <summary>
        ///     Instantiates <see cref="System.Windows.Media.ImageSource" /> using a pack URI source.
        /// </summary>
        /// <param name="uriString">
        ///     The absolute pack URI of the picture.
        /// </param>
        /// <returns>The image source instance.</returns>
        public static ImageSource CreateImageSourceFromPackUri(string uriString)
        {
            var imageSource = new BitmapImage();
            // UriSource has to be set between BeginInit and EndInit; EndInit starts loading from
            // it.
            imageSource.BeginInit();
            imageSource.UriSource = new Uri(uriString, UriKind.Absolute);
            imageSource.EndInit();
            return imageSource;
        }
    }
}
