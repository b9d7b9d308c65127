/*
 * Defines how page content is supplied: the XML document, page, detail and summary text by id and
 * name, and the page list.
 */
using System.Xml;

namespace App
{
    public interface IPageProvider
    {
        XmlDocument GetDocument();
        string GetPageText(int pageRepeatListId);
        string GetPageTextByKey(int pageRepeatListId, string name);
        string GetDetailText(int detailId, string name);
        string GetSummaryText(int summaryId, string name);
        ListItemRecord GetPageList();
    }
}
