namespace NorbeVex.Introspection
{
    /// <summary>
    /// A store of values that lasts as long as the current request.
    /// </summary>
    interface IRequestState
    {
        T Get<T>(object key);

        void Add(object key, object value);

        void Remove(object key);

        void Clear();
    }
}
