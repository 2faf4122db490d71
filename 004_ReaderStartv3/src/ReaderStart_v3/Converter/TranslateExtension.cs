/*
 * Looks up a resource string by key for XAML and, when Format is set, inserts that string as {0}
 * of the pattern. A key without a resource shows the key itself, and no key gives null.
 */
using System;
using System.Windows.Markup;
using ReaderStartV3.Properties;

namespace ReaderStartV3.Converter
{
    [MarkupExtensionReturnType(typeof(string))]
    public class TranslateExtension : MarkupExtension
    {
        public string? Format { get; set; }

        /// <summary>
        /// Maps the constructor's argument to this property so XAML writers can emit the positional
        /// form.
        /// </summary>
        [ConstructorArgument("ResourceKey")]
        public string? ResourceKey { get; set; }

        public TranslateExtension()
        { }

        public TranslateExtension(string resourceKey)
        {
            this.ResourceKey = resourceKey;
        }

        public override object? ProvideValue(IServiceProvider serviceProvider)
        {
            object? text = null;

            if (ResourceKey != null)
            {
                text = Resources.ResourceManager.GetString(ResourceKey, Resources.Culture);

                if (text == null)
                {
                    text = ResourceKey;
                }

                if (!string.IsNullOrWhiteSpace(Format))
                {
                    text = string.Format(Format!, text);
                }
            }

            return text;
        }
    }
}
