using System;

namespace ReaderStartV3Contracts
{
    public class AppRequestEventArgs : EventArgs
    {
        /// <summary>
        /// Дані у повідомленні
        /// </summary>
        public byte[] Data { get; }

        /// <summary>
        /// Код повернення
        /// </summary>
        public byte ReturnValue { get; set; }

        /// <summary>
        /// Ініціює новий екземпляр класу <see
        /// cref="AppRequestEventArgs"/>
        /// </summary>
        /// <param name="data">Дані у повідомленні</param>
        public AppRequestEventArgs(byte[] data)
        {
            // The array is stored as passed, neither copied nor null-checked, so later writes to
            // the caller's array show through Data.
            this.Data = data;
        }
    }
}
