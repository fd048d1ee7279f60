namespace NorbeVex.EventScheduler.ServiceProxies.Documention
{
    /// <summary>
    /// The data of a jsTree node: { title, icon }.
    /// </summary>
    public class Pair<TTitle, TIcon>
    {
        public Pair(TTitle title, TIcon icon)
        {
            this.title = title;
            this.icon = icon;
        }

        public TTitle title { get; private set; }

        public TIcon icon { get; private set; }
    }
}
