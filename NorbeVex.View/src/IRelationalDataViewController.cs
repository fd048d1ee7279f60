/*
 * Extends the record controller contract with actions that list, show, add and edit records of a
 * named entity identified by a relation id.
 */
using System.Web.Mvc;

namespace NorbeVex.View
{
	public interface IRelationalDataViewController : IDataViewController
	{
		ActionResult ListRelationalRecords(string entityName, string relationId);
		ActionResult ShowRelationalRecord(string entityName, string relationId, string id);
		ActionResult AddRelationalRecord(string entityName, string relationId);
		ActionResult EditRelationalRecord(string entityName, string relationId);
	}
}
