namespace NorbeVex.EventScheduler.ServiceProxies.Documention
{
    /// <summary>
    /// The attributes of a jsTree leaf: { id, title }.
    /// </summary>
    public class DoublePair<TId, TTitle>
    {
        public DoublePair(TId id, TTitle title)
        {
            this.id = id;
            this.title = title;
        }

        public TId id { get; private set; }

        public TTitle title { get; private set; }
    }

    /// <summary>
    /// The attributes of a jsTree folder node: { class, id, rel }.
    /// </summary>
    public class DoublePair<TClass, TId, TRel>
    {
        public DoublePair(TClass @class, TId id, TRel rel)
        {
            this.@class = @class;
            this.id = id;
            this.rel = rel;
        }

        public TClass @class { get; private set; }

        public TId id { get; private set; }

        public TRel rel { get; private set; }
    }
}
