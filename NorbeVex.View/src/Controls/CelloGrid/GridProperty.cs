namespace NorbeVex.View.Controls.CelloGrid
{
    /// <summary>
    /// How a CelloGrid is drawn: as an HTML table (Contrib) or as the data a Kendo grid binds to,
    /// and the model prefix its field names carry.
    /// </summary>
    public class GridProperty
    {
        public GridProperty()
        {
            this.GridRenderer = GridRenderer.Contrib;
        }

        public GridRenderer GridRenderer { get; set; }

        public string ModelPrefix { get; set; }
    }
}
