// Stands in for Caliburn.Micro.IWindowManager, WindowManager and ViewLocator (Caliburn.Micro 4, not served here):
// shows a view model in the view its name gives, activating it while its window is open.
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;

namespace Caliburn.Micro
{
    public interface IWindowManager
    {
        Task ShowWindowAsync(object rootModel, object context = null, IDictionary<string, object> settings = null);

        Task<bool?> ShowDialogAsync(object rootModel, object context = null, IDictionary<string, object> settings = null);
    }

    public class WindowManager : IWindowManager
    {
        public virtual async Task ShowWindowAsync(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            var window = await CreateWindowAsync(rootModel, context, settings);
            window.Show();
        }

        public virtual async Task<bool?> ShowDialogAsync(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            var window = await CreateWindowAsync(rootModel, context, settings);
            if (window.Owner == null && Application.Current?.MainWindow != window)
                window.Owner = Application.Current?.MainWindow;
            return window.ShowDialog();
        }

        /// <summary>Creates the view of the model (in a window if it is none), binds and activates the model.</summary>
        protected virtual async Task<Window> CreateWindowAsync(object rootModel, object context, IDictionary<string, object> settings)
        {
            var view   = ViewLocator.LocateForModel(rootModel, null, context);
            var window = view as Window ?? new Window { Content = view, SizeToContent = SizeToContent.WidthAndHeight };
            window.DataContext = rootModel;

            if (settings != null)
            {
                foreach (var setting in settings)
                    window.GetType().GetProperty(setting.Key)?.SetValue(window, setting.Value);
            }

            if (rootModel is IActivate activate)
                await activate.ActivateAsync();
            if (rootModel is IDeactivate deactivate)
                window.Closed += async (sender, e) => await deactivate.DeactivateAsync(true);

            return window;
        }
    }

    public static class ViewLocator
    {
        /// <summary>
        /// Creates the view of a model by name: <c>N.ViewModels.[Sub.]XxxViewModel</c> gives <c>N.Views.[Sub.]XxxView</c>
        /// in the model's assembly, with its XAML loaded.
        /// </summary>
        public static UIElement LocateForModel(object model, DependencyObject displayLocation, object context)
        {
            var modelName = model.GetType().FullName;
            var tick      = modelName.IndexOf('`');
            if (tick >= 0)
                modelName = modelName.Substring(0, tick);

            var viewName = Regex.Replace(modelName, @"(^|\.)ViewModels\.(.*)ViewModel$", "$1Views.$2View");
            var viewType = model.GetType().Assembly.GetType(viewName)
                           ?? throw new InvalidOperationException($"Cannot find view {viewName} for {modelName}.");
            var view = (UIElement)Activator.CreateInstance(viewType);
            // like Caliburn, load the XAML of a view whose constructor does not
            viewType.GetMethod("InitializeComponent", BindingFlags.Instance | BindingFlags.Public)?.Invoke(view, null);
            return view;
        }
    }
}
