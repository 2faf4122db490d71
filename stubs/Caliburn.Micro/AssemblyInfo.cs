// Stands in for the XAML namespace of Caliburn.Micro (not served here).
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.caliburnproject.org", "Caliburn.Micro")]
