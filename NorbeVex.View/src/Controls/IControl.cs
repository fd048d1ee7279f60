/*
 * Contract for a named control with HTML attributes, a value and a visibility permission,
 * producing markup from Render.
 */
using System.Collections.Generic;
using System.Web.Mvc;

namespace NorbeVex.View.Controls
{
	public interface IControl
	{
		HtmlHelper HtmlHelper { get; set; }
		string Name { get; set; }
		Dictionary<string, object> HtmlAttributes { get; set; }
		object Value { get; set; }
		string RequiredPermissionForVisibility { get; set; }
		string Render();
	}
}
