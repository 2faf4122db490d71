using System;
using System.Threading.Tasks;

namespace ReaderStartV3Contracts
{
    public interface IAppContract
    {
        //******** STATUS (5 fields) ********//
        ushort AppID { get; set; }
        /// <summary>
        /// Held as a plain string; the type itself enforces no UUID format.
        /// </summary>
        string UUID { get; set; }
        string Name { get; set; }
        string Version { get; set; }
        /// <summary>
        /// Nullable, so null is a third state distinct from both true and false.
        /// </summary>
        bool? IsAlive { get; set; }

        /// <summary>
        /// Примусово відобразити додаток на вкладці "Додатки". 
        /// (!небажано ставити true через витрати процесору)
        /// </summary>
        bool ForceEnableView { get; set; }

        //******** SETTINGS ********//

        /// <summary>
        /// Запускати додаток автоматично при старті. 
        /// Якщо поставити null, то параметр буде видимим користувачеві у конфігураторі.
        /// </summary>
        bool? AutoStart { get; set; }

        /// <summary>
        /// Чи є у додатка активні запити? (якщо да, то він не може бути зупинений)
        /// Переживає перезапуск домена. 
        /// </summary>
        bool IsBusy { get; set; }

        /// <summary>
        /// Чи увімкнено додаток? (якщо ні, то його не буде запущено і не буде видно користувачам)
        /// </summary>
        bool IsEnabled { get; set; }

        /// <summary>
        /// Таймаут на різні дії, в мс
        /// </summary>
        int Timeout { get; set; }

        /// <summary>
        /// The lifecycle hooks return Task, so implementations may work asynchronously; exceptions
        /// surface only when the caller awaits them.
        /// </summary>
        Task DoAfterStart();
        Task DoBeforeStop();
        Task DoAfterStop();
        Task DoOnActivate();
        Task DoOnDeactivate();
    }
}
