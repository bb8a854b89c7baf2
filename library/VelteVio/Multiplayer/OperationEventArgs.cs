/*
 * Reports an operation's outcome as a success flag plus an optional exception, and a generic
 * subclass adds a typed result. Implicit conversions let a bool, an Exception or a result value be
 * used directly wherever the event data is expected.
 */
using System;
using VelteVio.Foundation.RandomExtensions;
using VelteVio.Foundation;

namespace VelteVio.Multiplayer
{
    public class OperationEventArgs : EventArgs
    {
        public OperationEventArgs(bool success = true)
        {
            Success = success;
        }

        public OperationEventArgs(Exception exception)
        {
            // A null exception counts as success, so passing a null Exception gives Success true.
            Success = (exception == null);
            Exception = exception;
        }
        
        public bool Success { get; private set; }
        public Exception Exception { get; private set; }

        public static implicit operator OperationEventArgs(bool success)
        {
            return new OperationEventArgs(success);
        }

        public static implicit operator OperationEventArgs(Exception exception)
        {
            return new OperationEventArgs(exception);
        }

        public override string ToString()
        {
            return string.Format("[OperationEventArgs: Success={0}, Exception={1}]", Success, Exception);
        }
    }

	
    public class OperationEventArgs<T> : OperationEventArgs
    {
        public OperationEventArgs(T result)
            : base(true)
        {
            // Supplying a result always sets Success to true and leaves Exception null.
            Result = result;
        }

        /// <summary>
        /// On this path Result stays default(T), for example 0 for int, whether or not the
        /// exception is null.
        /// </summary>
        public OperationEventArgs(Exception exception)
            : base(exception)
        {
        }




        public T Result { get; private set; }

		public static implicit operator OperationEventArgs<T>(T result)
		{
			return new OperationEventArgs<T>(result);
		}

		public static implicit operator OperationEventArgs<T>(Exception exception)
		{
			return new OperationEventArgs<T>(exception);
		}

		public override string ToString()
        {
            // Nests the base text, for example "[[OperationEventArgs: Success=True, Exception=]
            // Result=5]".
            return string.Format("[{1} Result={0}]", Result, base.ToString());
        }
    }
}
