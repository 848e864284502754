/*
 * XAML markup extension that turns a resource key into a Color. It looks up a hex string under
 * that key in the embedded Color resources for the current culture, then parses it with
 * Color.FromHex.
 */
using System;
using System.Resources;
using System.Reflection;
using System.Globalization;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace NordeRa.v3.markupExt
{
    [ContentProperty("Text")]
    public class ColorExtension : IMarkupExtension
    {
        private const string ResourceId = "NordeRa.v3.resources.Color";
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // A markup usage with no key gives null instead of a color.
            if (Text == null)
            {
                return null;
            }
            // A new ResourceManager over this assembly's resources is built on every call, so
            // nothing is cached between uses.
            ResourceManager resmgr = new ResourceManager(ResourceId, typeof(ColorExtension).GetTypeInfo().Assembly);
            String color = resmgr.GetString(Text, CultureInfo.CurrentCulture);
            return Color.FromHex(color);
        }
    }
}
