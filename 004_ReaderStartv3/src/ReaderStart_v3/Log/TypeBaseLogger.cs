/*
 * Base class giving each subclass an NLog logger named after the type it passes to the
 * constructor.
 */
using System;
using NLog;

namespace ReaderStartV3.Log
{
    public class TypeBaseLogger
    {
        protected Logger Log { get; }


        #region Constructors

        protected TypeBaseLogger(Type declaringType)
        {
            Log = LogManager.GetLogger(declaringType.FullName);
        }

        #endregion
    }
}
