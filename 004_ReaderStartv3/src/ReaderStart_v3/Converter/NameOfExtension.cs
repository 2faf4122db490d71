/*
 * Gives XAML the last segment of a binding's path as text.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace ReaderStartV3.Converter
{
    public class NameOfExtension : MarkupExtension
    {
        private readonly PropertyPath? _propertyPath;

        public NameOfExtension(Binding binding)
        {
            _propertyPath = binding.Path;
        }

        public override object? ProvideValue(IServiceProvider? serviceProvider)
        {
            // With no dot, LastIndexOf gives -1 and the whole path is kept. Item.Name yields Name.
            int index1 = _propertyPath!.Path.LastIndexOf('.');

            return _propertyPath!.Path.Substring(index1 + 1);
        }
    }
}
