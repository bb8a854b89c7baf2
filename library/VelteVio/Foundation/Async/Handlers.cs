using System;
using System.Threading.Tasks;

namespace VelteVio.Foundation.Async
{
    /// <summary>A query whose answer is of type T.</summary>
    public interface IQuery<T>
    {
    }

    public interface IQueryAsyncHandler<TQuery, TResult>
    {
        Promise<TResult> Handle(TQuery query);
    }

    public interface ICommandAsyncHandler<TCommand>
    {
        Promise Handle(TCommand command);
    }

    public interface IPromiseTimer
    {
        /// <summary>A promise fulfilled once the given seconds have passed.</summary>
        Promise WaitFor(float seconds);
    }

    /// <summary>Waits on the thread pool; zero or negative seconds wait no time.</summary>
    public class PromiseTimer : IPromiseTimer
    {
        public Promise WaitFor(float seconds)
        {
            return new Promise((resolve, reject) =>
                Task.Delay(TimeSpan.FromSeconds(Math.Max(0f, seconds))).ContinueWith(t => resolve()), null);
        }
    }
}
