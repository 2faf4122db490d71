// Stands in for Caliburn.Micro.IoC (Caliburn.Micro 4, not served here): the service locator that
// BootstrapperBase.Initialize feeds with the bootstrapper's GetInstance/GetAllInstances/BuildUp.
// No WPF type in its fields or signatures, so classes built on it load without WPF.
using System;
using System.Collections.Generic;

namespace Caliburn.Micro
{
    public static class IoC
    {
        public static Func<Type, string, object> GetInstance;

        public static Func<Type, IEnumerable<object>> GetAllInstances;

        public static Action<object> BuildUp;

        public static T Get<T>(string key = null)
        {
            return (T)GetInstance(typeof(T), key);
        }
    }
}
