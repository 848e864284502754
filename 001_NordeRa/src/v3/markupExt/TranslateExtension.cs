/*
 * XAML markup extension that returns the localized string stored under its Text key. The string
 * comes from the embedded Lang resources for the current UI culture.
 */
using System;
using System.Resources;
using System.Reflection;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NordeRa.v3.markupExt
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        private const string ResourceId = "NordeRa.v3.resources.Lang";

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // With no key set, the markup yields null.
            if (Text == null)
            {
                return null;
            }

            var resmgr = new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly);
            // Uses CultureInfo.CurrentCulture, so the language follows the device's culture when
            // the markup is evaluated.
            return resmgr.GetString(Text, CultureInfo.CurrentCulture);
        }
    }
}
