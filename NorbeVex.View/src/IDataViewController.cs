/*
 * Controller contract for listing, paged searching, showing, adding and editing records, each
 * returning an MVC ActionResult.
 */
using System.Web.Mvc;

namespace NorbeVex.View
{
	public interface IDataViewController
	{
		ActionResult ListRecords();
		ActionResult SearchRecords(int currentPage, int numberOfRecordsPerPage);
		ActionResult ShowDetailRecord(string id);
		ActionResult AddDetailRecord();
		ActionResult EditDetailRecord();
	}
}
