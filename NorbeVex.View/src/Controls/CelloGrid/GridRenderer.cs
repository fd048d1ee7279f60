/*
 * Chooses whether CelloGridRenderer writes cell text or builds Kendo JSON.
 */
namespace NorbeVex.View.Controls.CelloGrid
{
	public enum GridRenderer
	{
		Contrib,
		Kendo
	}
}
