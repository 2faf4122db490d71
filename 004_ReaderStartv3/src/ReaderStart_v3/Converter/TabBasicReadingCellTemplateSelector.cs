/*
 * Chooses the cell template for read tags from the view model of the nearest enclosing
 * UserControl. Whether data is read and whether it is shown decoded decide between the plain EPC
 * and EPC-with-data templates, and the selected coding picks the UTF-8, ISO 17367 or default
 * variant. The six templates are looked up from the application resources once and shared by every
 * instance.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ReaderStartV3.Utilities;
using ReaderStartV3.ViewModels;
using static ReaderStartV3.ViewModels.TabBasicReadingViewModel;

namespace ReaderStartV3.Converter
{
    public class TabBasicReadingCellTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// These properties are static and settable, so replacing one changes the choice for all
        /// selectors.
        /// </summary>
        public static DataTemplate EPCTemplate { get; set; }
        public static DataTemplate EPCUTF8Template { get; set; }
        public static DataTemplate EPCISO17367Template { get; set; }
        public static DataTemplate EPCDataTemplate { get; set; }
        public static DataTemplate EPCDataUTF8Template { get; set; }
        public static DataTemplate EPCDataISO17367Template { get; set; }

        /// <summary>
        /// Runs once before the type is first used and needs Application.Current to exist.
        /// TryFindResource yields null for a missing key, and that null is later returned as the
        /// template.
        /// </summary>
        static TabBasicReadingCellTemplateSelector()
        {
            EPCTemplate = (DataTemplate)Application.Current.TryFindResource("_epcTemplate");
            EPCUTF8Template = (DataTemplate)Application.Current.TryFindResource("_epcUTF8Template");
            EPCISO17367Template = (DataTemplate)Application.Current.TryFindResource("_epcISO17367Template");
            EPCDataTemplate = (DataTemplate)Application.Current.TryFindResource("_epcDataTemplate");
            EPCDataUTF8Template = (DataTemplate)Application.Current.TryFindResource("_epcDataUTF8Template");
            EPCDataISO17367Template = (DataTemplate)Application.Current.TryFindResource("_epcDataISO17367Template");
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Fallback used when there is no UserControl ancestor or when its DataContext is
            // another type.
            DataTemplate result = EPCTemplate;

            var itemsControl = UtilityFunctions.TryFindParent<UserControl>(container);
            if (itemsControl?.DataContext is TabBasicReadingViewModel tblvm)
            {
                // Example: reading data with decoded display off gives EPCDataTemplate, and with
                // UTF8 selected it gives EPCDataUTF8Template.
                if (tblvm.ReadDataChecked)
                {
                    if (tblvm.IsShowDataAsChecked)
                    {
                        switch (tblvm.ShowDataAsSelectedItem.Value)
                        {
                            case EnumCoding.UTF8:
                                result = EPCDataUTF8Template;
                                break;
                            case EnumCoding.ISO17367:
                                result = EPCDataISO17367Template;
                                break;
                            // Codings other than UTF8 and ISO17367 use the undecoded data
                            // template.
                            default:
                                result = EPCDataTemplate;
                                break;
                        }
                    }
                    else
                    {
                        result = EPCDataTemplate;
                    }
                }
                else if (tblvm.IsShowDataAsChecked)
                {
                    switch (tblvm.ShowDataAsSelectedItem.Value)
                    {
                        case EnumCoding.UTF8:
                            result = EPCUTF8Template;
                            break;
                        case EnumCoding.ISO17367:
                            result = EPCISO17367Template;
                            break;
                        default:
                            result = EPCTemplate;
                            break;
                    }
                }
                else
                {
                    result = EPCTemplate;
                }
            }

            return result;
        }
    }
}
