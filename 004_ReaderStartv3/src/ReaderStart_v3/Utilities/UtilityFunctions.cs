/*
 * Gathers static helpers for the WPF program: choosing the UI culture ID, deep copying by binary
 * serialization, walking the visual tree to an element of a given type, and rendering an element
 * to PNG bytes. The helpers share no state; each works on its arguments, with GetLCID also reading
 * the application settings file and the executable's folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using ReaderStartV3.Globals;
using System.Windows.Media.Imaging;

namespace ReaderStartV3.Utilities
{
    static class UtilityFunctions
    {
        /// <summary>
        /// Takes the LCID from the settings file but keeps it only if an available culture has it:
        /// English (1033) always counts, plus each culture named like a subfolder of the
        /// executable's folder; otherwise the current culture's LCID is returned.
        /// </summary>
        public static int GetLCID()
        {
            int lcid = CultureInfo.CurrentCulture.LCID;

            try
            {
                XmlDocument applicationSettingsXDoc = new XmlDocument();
                applicationSettingsXDoc.Load(GlobalStrings.Paths.ApplicationSettings);

                // A missing LCID node or non-numeric text falls back to the current culture; a
                // missing or unreadable file throws, is swallowed, and leaves the current culture
                // too.
                if (int.TryParse(applicationSettingsXDoc.DocumentElement?.SelectSingleNode("LCID")?.InnerText, out int i) == false)
                {
                    i = CultureInfo.CurrentCulture.LCID;
                }

                lcid = i;
            }
            catch { }

            List<CultureInfo> cultures = new List<CultureInfo>()
            {
                new CultureInfo(1033)
            };

            string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (folder != null)
            {
                // Only folders whose name equals a culture name add that culture; any other folder
                // matches nothing and is skipped.
                foreach (string directory in Directory.GetDirectories(folder))
                {
                    try
                    {
                        CultureInfo culture = CultureInfo.GetCultures(CultureTypes.AllCultures).FirstOrDefault(c => (c.Name == new DirectoryInfo(directory).Name));
                        if (culture != null)
                        {
                            cultures.Add(culture);
                        }
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        // Invalid cultures. We can simply jump over them...
                    }
                }
            }


            // Example: settings hold 1033, English is in the list, so 1033 is returned; a number
            // no listed culture has yields the current culture's LCID.
            return (cultures.FirstOrDefault(c => c.LCID == lcid) ?? CultureInfo.CurrentCulture).LCID;
        }


        /// <summary>
        /// Copies by serializing with BinaryFormatter into memory and reading back, so every type
        /// in the graph must be serializable, though only T is checked up front.
        /// </summary>
        public static T DeepCopy<T>(this T source)
        {
            if (!typeof(T).IsSerializable)
            {
                throw new ArgumentException("The type must be serializable.", "source");
            }

            // This runs after the type test, so a null of a non-serializable type still throws.
            if (source == null)
            {
                return default(T);
            }

#pragma warning disable SYSLIB0011
            var serializer = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                try
                {
                    serializer.Serialize(stream, source);
                    stream.Seek(0, SeekOrigin.Begin);
                    return (T)serializer.Deserialize(stream);
#pragma warning restore SYSLIB0011
                }
                catch
                {
                    // A failing serialize or deserialize returns the default value instead of
                    // throwing, breaking into an attached debugger first.
                    if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                    return default(T);
                }
            }
        }

        /// <summary>
        /// Returns the element itself if it already is T, else climbs VisualTreeHelper parents
        /// until one is T, and returns null at the top of the tree.
        /// </summary>
        public static T TryFindParent<T>(this DependencyObject current)
            where T : DependencyObject
        {
            if (current is T)
            {
                return (T)current;
            }

            while (true)
            {
                DependencyObject parent = VisualTreeHelper.GetParent(current);
                if (parent == null)
                {
                    return null;
                }

                T parentT = parent as T;
                if (parentT != null)
                {
                    return parentT;
                }

                current = parent;
            }
        }

        /// <summary>
        /// Descends only through the first child at each level, so a match under a later sibling is
        /// never found; returns null once a level has no children.
        /// </summary>
        public static T TryFindChild<T>(DependencyObject current)
            where T : DependencyObject
        {
            if (current is T)
            {
                return (T)current;
            }

            while (true)
            {
                if (VisualTreeHelper.GetChildrenCount(current) == 0)
                {
                    return null;
                }

                DependencyObject child = VisualTreeHelper.GetChild(current, 0);
                if (child == null || child is T)
                {
                    return child as T;
                }

                current = child;
            }
        }

        #region GetPNGImage(this FrameworkElement uiElement, double scale = 1, double width = Double.NaN, double height = Double.NaN)
        public static byte[] GetPNGImage(this FrameworkElement uiElement, double scale = 1, double width = Double.NaN, double height = Double.NaN)
        {
            Size measureSize = new Size(Double.IsNaN(width) ? uiElement.ActualWidth : width, Double.IsNaN(height) ? uiElement.ActualHeight : height);

            // The current size is saved before the temporary layout so it can be restored after
            // rendering.
            Double actualHeight = uiElement.ActualHeight;
            Double actualWidth  = uiElement.ActualWidth;

            uiElement.Measure(measureSize);
            uiElement.Arrange(new Rect(measureSize));
            uiElement.UpdateLayout();

            Double renderHeight = uiElement.RenderSize.Height;
            Double renderWidth  = uiElement.RenderSize.Width;

            Double renderHeightScaled = renderHeight * scale;
            Double renderWidthScaled  = renderWidth  * scale;

            Int32 dpix = 96;
            Int32 dpiy = 96;
            // Example: a render size of 200 by 100 with scale 2 gives a 400 by 200 pixel bitmap at
            // 96 DPI; fractional sizes are truncated by the Int32 cast.
            RenderTargetBitmap renderTarget = new RenderTargetBitmap((Int32)renderWidthScaled, (Int32)renderHeightScaled, dpix, dpiy, PixelFormats.Default);
            renderTarget.Render(uiElement);

            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(renderTarget));

            using (MemoryStream memoryStream = new MemoryStream())
            {
                encoder.Save(memoryStream);

                byte[] result = memoryStream.ToArray();


                // Lays the element out again at its saved size so the visible UI returns to its
                // previous layout.
                measureSize = new Size(actualWidth, actualHeight);

                uiElement.Measure(measureSize);
                uiElement.Arrange(new Rect(measureSize));
                uiElement.UpdateLayout();

                return result;
            }
        }
        #endregion
    }
}
