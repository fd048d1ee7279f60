namespace NorbeVex.View.Controls.TelerikGrid
{
    /// <summary>
    /// Specifies the options for GridBinding
    /// </summary>
    public enum CelloGridBinding
    {
        /// <summary>
        /// for Client
        /// </summary>
        Client,
        /// <summary>
        /// for Server
        /// </summary>
        Server
    }
}
