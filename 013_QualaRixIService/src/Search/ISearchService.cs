using System.Threading.Tasks;
using QualaRix.Model.Client;

namespace QualaRix.IService.Search
{
    /// <summary>
    /// 搜索：SearchAsync 供 WPF 模块，Search 与 GetAppStoreUri 供 WinForms 程序
    /// </summary>
    public interface ISearchService
    {
        Task<ClientResult<ResultSearch>> SearchAsync(string keyword);

        QualaRix.Model.Service.ResultSearch Search(string keyword);

        string GetAppStoreUri(string text, bool isKeyword = false);
    }
}
