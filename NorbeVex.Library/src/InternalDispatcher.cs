using System;
using System.Collections.Generic;
using System.Linq;

namespace NorbeVex.Library
{
    /// <summary>
    /// Keeps a list of interceptors of type T and calls them around an operation or in place of
    /// one.
    /// </summary>
    internal class InternalDispatcher<T> where T : class, IIntrospection
    {
        /// <summary>
        /// Copy-on-write: Add and Remove build a new list under _lock and swap the reference.
        /// Dispatch methods therefore enumerate without locking and never see a list change
        /// mid-loop, and volatile makes the latest list visible to other threads.
        /// </summary>
        private volatile List<T> _interceptors = new List<T>();
        private readonly object _lock = new object();

        public void Add(IIntrospection interceptor)
        {
            T t = interceptor as T;
            if (t == null)
            {
                // Objects that do not implement T are ignored silently.
                return;
            }

            lock (_lock)
            {
                var interceptors = _interceptors.ToList();
                interceptors.Add(t);
                _interceptors = interceptors;
            }
        }

        public void Remove(IIntrospection interceptor)
        {
            T t = interceptor as T;
            if (t == null)
            {
                return;
            }

            lock (_lock)
            {
                var interceptors = _interceptors.ToList();
                // List.Remove drops only the first equal entry, so an interceptor added twice
                // needs two calls.
                interceptors.Remove(t);
                _interceptors = interceptors;
            }
        }

        public TResult Dispatch<TResult>(TResult result, Func<TResult, T, TResult> accumulator)
        {
            // Folds result through every interceptor in order, with each accumulator call getting
            // the previous call's output.
            return (_interceptors.Count > 0) ? _interceptors.Aggregate(result, accumulator) : result;
        }

        public void Dispatch(Action<T> action)
        {
            if (_interceptors.Count > 0)
            {
                _interceptors.Each(action);
            }
        }

        public TResult Dispatch<TContext, TResult>(Func<TResult> operation, TContext context, Action<T> executing, Action<T> executed)
            where TContext : IIntrospectionContext
        {
            if (_interceptors.Count == 0)
            {
                return operation();
            }
            _interceptors.Each(executing);
            TResult result = default(TResult);
            try
            {
                result = operation();
            }
            catch (Exception e)
            {
                // The exception is put on the context before executed runs so interceptors can see
                // the failure; throw then rethrows it with its original stack.
                context.Exception = e;
                _interceptors.Each(executed);
                throw;
            }
            _interceptors.Each(executed);
            return result;
        }
    }
}
