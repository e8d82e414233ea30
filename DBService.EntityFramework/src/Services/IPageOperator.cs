/*
 * Declares a public contract for DbUiPage records: creation under a category id, deletion, update,
 * reordering, lookup by page id and loading all pages.
 */
using System.Collections.Generic;
using DBService.Common;
using DBService.DBData;
using System.Data.Entity;
using DBService.DBUtils;

namespace DBService.Services
{
    public interface IPageOperator
    {
        int AddPage(DbUiPage uiPage, int cateogryId);
        int DeletePage(DbUiPage uiPage);
        int UpdatePage(DbUiPage uiPage);
        int MoveUp(DbUiPage uiPage);
        int MoveDown(DbUiPage uiPage);
        DbUiPage FindUiPage(int pageId);
        ICollection<DbUiPage> LoadPages();
    }
}
